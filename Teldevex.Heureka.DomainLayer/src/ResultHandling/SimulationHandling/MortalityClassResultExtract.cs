/*
 * Holds one value per user-defined mortality class for a single result property and period. The
 * property and period are kept by the ResultExtract base.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.UserMortality;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

public sealed record MortalityClassResultExtract : ResultExtract
{
    public IList<(UserMortalityResultClass Category, object Value)> ClassValues { get; init; }

    public MortalityClassResultExtract(ResultProperty ResultProperty, int Period,
        IList<(UserMortalityResultClass Category, object Value)> ClassValues) : base(ResultProperty, Period)
    {
        this.ClassValues = ClassValues;
    }

    /// <summary>
    /// Unpacks the extract positionally into property, period and the class value list, in that
    /// order.
    /// </summary>
    public void Deconstruct(out ResultProperty ResultProperty, out int Period,
        out IList<(UserMortalityResultClass Category, object Value)> ClassValues)
    {
        ResultProperty = this.ResultProperty;
        Period = this.Period;
        ClassValues = this.ClassValues;
    }
}
