/*
 * Exception for a cancelled operation, carrying a settable Cancel flag that both constructors
 * default to true.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ErrorHandling {
    public class HeurekaCancelException : ApplicationException {
        public bool Cancel { get; set;}
        public HeurekaCancelException(string message, Exception innerException, bool cancel=true)
            : base(message, innerException) {
            Cancel = cancel;
        }
        public HeurekaCancelException(string message, bool cancel = true) : base(message) {
            Cancel = cancel;
        }

    }
}
