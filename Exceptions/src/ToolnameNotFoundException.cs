/*
 * Declares another data-free exception type, shaped like GeneralException.
 */
using System;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.exceptions
{
    public class ToolnameNotFoundException : Exception
    {
        /// <summary>
        /// Callers cannot pass a message or inner exception.
        /// </summary>
        public ToolnameNotFoundException()
        {
        }
    }
}
