using System;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement
{
    /// <summary>
    /// Thrown when an optimization model cannot be built, read or solved; callers catch it as a
    /// HeurekaModelErrorException and show the message.
    /// </summary>
    public class HeurekaOptimizationModelError : HeurekaModelErrorException
    {
        public HeurekaOptimizationModelError(string message) : base(message) { }

        public HeurekaOptimizationModelError(string message, Exception innerException) : base(message, innerException) { }
    }
}
