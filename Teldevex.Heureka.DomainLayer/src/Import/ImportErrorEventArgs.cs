/*
 * Carries an import error message to handlers, with a Cancel flag that starts false and handlers
 * may set.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.Import
{
    public class ImportErrorEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public string Message { get; private set; }

        public ImportErrorEventArgs(string message)
        {
            this.Cancel = false;
            this.Message = message;
        }
    }
}
