using Xunit;

// The tests share the stand-in's data file, the working directory and LogManager's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
