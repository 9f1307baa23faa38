namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Enumeration defining the range (boundries) for a variable.
    /// The types are Default=0..∞ , NonNegative=0..∞ , NonPositive=-∞..0, All= -∞..∞,
    /// Binary=0 or 1, Integer= -∞..∞ (integer only), Custom=Lowerbound..UpperBound
    /// </summary>
    public enum Range
    {
        /// <summary>
        /// Default and NoneNegative are written identically to both Zimpl and AMPL. Values are
        /// serialized as ints, so members may only be added at the end.
        /// </summary>
        Default,
        NoneNegative,
        NonePositive,
        All,
        Binary,
        Integer, 
        Custom
    }
}
