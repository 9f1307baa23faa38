/*
 * The thinning of one group of species in one treatment unit, as the configuration converter
 * works it out: the row's priority, the group's basal area before and after thinning, and the
 * row's shape parameters.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public class HeurekaThinningSpeciesSettings
    {
        public int Priority { get; set; }
        public double BasalAreaBeforeThinning { get; set; }
        public double BasalAreaAfterThinning { get; set; }
        public double RelativeDiameter { get; set; }
        public double AboveBelow { get; set; }
        public double LargestSecondLargest { get; set; }
        public double SecondSmallestSmallest { get; set; }
    }
}
