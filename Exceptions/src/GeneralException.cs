/*
 * Declares an exception type with no added data.
 */
using System;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.exceptions
{
    public class GeneralException : Exception
    {
        /// <summary>
        /// Message falls back to Exception's default text.
        /// </summary>
        public GeneralException()
        {
        }
    }
}
