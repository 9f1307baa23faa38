/*
 * Arithmetic operators with fixed values 1 to 4. Unknown is zero, so a default-initialized
 * MathOperator is Unknown and never silently one of the real operators.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaMath
{
    public enum MathOperator
    {
        // ReSharper disable InconsistentNaming
        Unknown = 0,

        /// <summary>
        /// Indicates addition + (plus).
        /// </summary>
        Addition = 1,

        /// <summary>
        /// Indicates subtraction - (minus).
        /// </summary>
        Subtraction = 2,

        /// <summary>
        /// Indicates multiplication * (star)
        /// </summary>
        Multiplication = 3,

        /// <summary>
        /// Indicates division / (slash)
        /// </summary>
        Division = 4,
        // ReSharper restore InconsistentNaming
    }
}
