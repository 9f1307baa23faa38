/*
 * Carries an error message to event handlers, which may set Cancel; Cancel starts false and the
 * message is fixed by the constructor.
 */
using System;
namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    public class ErrorEventArgs : EventArgs
    {
        private bool _cancel;
        private string _message;
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
        public string Message
        {
            get { return _message; }
        }

        public ErrorEventArgs(string message)
        {
            _cancel = false;
            _message = message;
        }
    }
}
