using System;

namespace Teldevex.Heureka.DomainLayer.Import.Xml
{
    /// <summary>
    /// Represents event argument for errors that occured during xml import
    /// </summary>
    public class XmlImportErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Level of this error
        /// </summary>
        public ErrorLevel ErrorLevel { get; private set; }
        /// <summary>
        /// Message of error that occured, which should give user an idea what went wrong
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Creates new instance of <see cref="XmlImportErrorEventArgs"/>
        /// </summary>
        /// <param name="level">Level of error that occured</param>
        /// <param name="message">Message to give user suggestion what went wrong</param>
        public XmlImportErrorEventArgs(ErrorLevel level, string message)
        {
            // Both values are set only here, and the private setters keep them unchanged for every
            // listener once the event is raised.
            ErrorLevel = level;

            // Stored as passed with no checks, so a null or empty message reaches listeners
            // unchanged.
            Message = message;
        }
    }
}
