using System;

namespace Teldevex.Heureka
{
    /// <summary>
    /// Thrown when a model or a calculation fails or gets data it cannot use; the message is shown to the user and HelpLink may name a help page.
    /// </summary>
    public class HeurekaModelErrorException : ApplicationException
    {
        public HeurekaModelErrorException(string message) : base(message) { }

        public HeurekaModelErrorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
