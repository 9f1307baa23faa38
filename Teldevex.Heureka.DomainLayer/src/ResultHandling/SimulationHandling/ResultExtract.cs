/*
 * Records hold a value extracted for a result property at a period: either one value or a list of
 * values, which are compared by value.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling
{
    public abstract record ResultExtract(ResultProperty ResultProperty, int Period);

    public sealed record SingleResultExtract(ResultProperty ResultProperty, int Period, object Value)
        : ResultExtract(ResultProperty, Period);

    public sealed record MultiPeriodResultExtract(ResultProperty ResultProperty, int Period, IList<object> Values)
        : ResultExtract(ResultProperty, Period);
}
