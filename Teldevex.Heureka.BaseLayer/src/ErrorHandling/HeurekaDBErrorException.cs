using System;

namespace Teldevex.Heureka
{
    /// <summary>
    /// Thrown when a database cannot be reached or a database operation fails; the message is shown to the user and HelpLink may name a help page.
    /// </summary>
    public class HeurekaDBErrorException : ApplicationException
    {
        public HeurekaDBErrorException(string message) : base(message) { }

        public HeurekaDBErrorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
