using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    /// <summary>
    /// One log cut from a stem: its place on the stem, size, volume and how its volume splits into
    /// timber, pulpwood, fuelwood and cull (the four shares add up to 1 for a merchantable log).
    /// The log tally multiplies by Stems to get values per hectare.
    /// </summary>
    public class CrossCutSection
    {
        public SpeciesGroupCode SpeciesGroup { get; set; }

        public QualityType Quality { get; set; }

        /// <summary>Height of the cut below the log above the stump, m.</summary>
        public double StartHeight { get; set; }

        /// <summary>Length of the log, dm.</summary>
        public double Length { get; set; }

        /// <summary>Top diameter under bark, cm.</summary>
        public double TopDiameter { get; set; }

        /// <summary>Volume under bark, m3.</summary>
        public double Volume { get; set; }

        /// <summary>Stems per hectare of the tree the log comes from.</summary>
        public double Stems { get; set; } = 1;

        public double TimberProportion { get; set; }
        public double PulpProportion { get; set; }
        public double FuelWoodProportion { get; set; }
        public double CullProportion { get; set; }

        /// <summary>Value of the log at the price list's prices.</summary>
        public double Value { get; set; }

        public override string ToString() => $"{SpeciesGroup} {Quality} {Length:0} dm, {TopDiameter:0.#} cm, {Volume:0.###} m3";
    }
}
