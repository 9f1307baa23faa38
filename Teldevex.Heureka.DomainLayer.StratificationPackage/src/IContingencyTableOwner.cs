namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
    /// <summary>
    /// The object a contingency table belongs to: the stratification, for its plot-count and
    /// plot-radius tables, or one of its domains, for the table whose cells are grouped into strata.
    /// A cell takes a stratum only of the domain that owns its table.
    /// </summary>
    public interface IContingencyTableOwner
    {
    }
}
