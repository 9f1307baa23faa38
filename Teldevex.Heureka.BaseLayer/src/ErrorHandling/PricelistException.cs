using System;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ErrorHandling
{
    /// <summary>
    /// Class used for exceptions that is related to pricelists to provide extra information.
    /// </summary>
    public class PricelistException : Exception
    {
        /// <summary>
        /// Recalc operation instance that can be used later to recalc prices
        /// </summary>
        public ILongRunningOperation RecalculateOperation { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="recalculateOperation">Recalc operation instance that can be used later to recalc prices</param>
        /// <param name="message">inner exception message</param>
        public PricelistException(ILongRunningOperation recalculateOperation, string message) : base(message)
        {
            // May be null; callers use it only to recompute prices later, not here.
            RecalculateOperation = recalculateOperation;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="recalculateOperation">Recalc operation instance that can be used later to recalc prices</param>
        /// <param name="message">inner exception message</param>
        /// <param name="innerException">inner exception</param>
        public PricelistException(ILongRunningOperation recalculateOperation, string message, Exception innerException) : base(message, innerException)
        {
            // Same rule as the other constructor: the operation is kept for later recalculation.
            RecalculateOperation = recalculateOperation;
        }
    }
}
