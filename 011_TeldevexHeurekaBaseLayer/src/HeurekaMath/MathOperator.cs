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
        /// No operator: the name the newer condition code gives Unknown.
        /// </summary>
        None = Unknown,

        // Other versions' names of the same operators.
        Noop = Unknown,

        NoOperation = Unknown,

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

        DivideBy = Division,
        // ReSharper restore InconsistentNaming
    }
}
