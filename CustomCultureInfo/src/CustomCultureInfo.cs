using System.Globalization;
using System.Threading;

namespace de.mirinia.quaberen.mobile.silverline2.common.CultureInfo
{
  #region class CustomCultureInfo
  /// <summary>
  /// This is a workaround for .Net Compact. There we cannot use static properties of .Net CultureInfo classes.
  /// So, this is a custom CultureInfo class with static methods
  /// to access the current information of the actual CultureInfo.
  /// It could be inherits from .Net CultureInfo class, only constructors will be inherited.
  /// </summary>
  public class CustomCultureInfo : System.Globalization.CultureInfo
  {
    /// <summary>
    /// Gets the CultureInfo object that represents the culture used by the current thread.
    /// </summary>
    /// <value>The user's current culture.</value>
    /// <remarks>
    /// The current culture is determined by the current thread's CurrentCulture property.
    /// </remarks>
    public static CustomCultureInfo CurrentCulture
    {
      // Each read builds a new instance from the thread culture's name only, so the result is not
      // the same object as the thread's culture: customizations made to that CultureInfo instance
      // (changed NumberFormat or DateTimeFormat) are not carried over, and the base constructor
      // applies user overrides by default. The invariant culture has an empty name, so it yields
      // an invariant instance too.
      get { return new CustomCultureInfo(Thread.CurrentThread.CurrentCulture.Name); }
    }
    #region constructors

    /// <summary>
    /// See .Net class CultureInfo#CultureInfo(int culture)
    /// </summary>
    public CustomCultureInfo(int p_iValue) : base(p_iValue) {}

    /// <summary>
    /// See .Net class CultureInfo#CultureInfo(string name)
    /// </summary>
    public CustomCultureInfo(string p_strValue) : base(p_strValue) {}

    /// <summary>
    /// See .Net class CultureInfo#CultureInfo(int culture, bool useUserOverride)
    /// </summary>
    public CustomCultureInfo(int p_value, bool p_bValue) : base(p_value, p_bValue) {}

    /// <summary>
    /// See .Net class CultureInfo#CultureInfo(string name, bool useUserOverride)
    /// </summary>
    public CustomCultureInfo(string p_strValue, bool p_bValue) : base(p_strValue, p_bValue) {}
    #endregion
  }
  #endregion
}
