using System;

namespace Teldevex.Heureka
{
    /// <summary>
    /// Thrown when a setting or a configured database that the operation needs is missing or wrong; the message is shown to the user and HelpLink may name a help page.
    /// </summary>
    public class HeurekaConfigurationErrorException : ApplicationException
    {
        public HeurekaConfigurationErrorException(string message) : base(message) { }

        public HeurekaConfigurationErrorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
