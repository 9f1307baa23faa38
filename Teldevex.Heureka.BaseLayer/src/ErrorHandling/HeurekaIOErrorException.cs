using System;

namespace Teldevex.Heureka
{
    /// <summary>
    /// Thrown when a file cannot be read, written or parsed; the message is shown to the user and HelpLink may name a help page.
    /// </summary>
    public class HeurekaIOErrorException : ApplicationException
    {
        public HeurekaIOErrorException(string message) : base(message) { }

        public HeurekaIOErrorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
