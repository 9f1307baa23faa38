/*
 * The value of one treatment of a treatment unit in a period, one row per treatment (RowNo as in
 * TreatmentData): gross value by assortment, harvesting and extraction costs, net value, harvested
 * volumes per assortment and species group, and the biomass available and extracted. The rows are
 * read from and written to the result database's value table through ValueDataResultEntityMap.
 * Net is Value less Cost, both per hectare of the unit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [TreatmentUnitResult(true, "Value", MultipleResultRows = true, RequiresOtherResults = true)]
    public class ValueData : ICloneable
    {
        public ValueData()
        {
        }

        public ValueData(int rowNo)
        {
            RowNo = rowNo;
        }

        /// <summary>
        /// A period's rows as a simulation makes them. The value calculation of a treatment (bucking
        /// against the price list, harvesting costs) is not in the program: no rows.
        /// </summary>
        public ValueData(TreatmentUnit treatmentUnit, int period, IList<Result> results, List<object> resultRows)
        {
        }

        /// <summary>Zero-based number of the treatment in the period, the same as its TreatmentData row.</summary>
        [Browsable(false)]
        public int RowNo { get; private set; }

        public double AboveGroundBiomassExtractedTotal { get; set; }
        public double AllBiomassExtracted { get; set; }
        public double AvailableBranchesDeadAndLivingAllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection AvailableBranchesDeadAndLivingPerSpecies { get; private set; } = new SpeciesCollection();
        public double AvailableFoliageAllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection AvailableFoliagePerSpecies { get; private set; } = new SpeciesCollection();
        public double AvailableHarvestResiduesAllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection AvailableHarvestResiduesPerSpecies { get; private set; } = new SpeciesCollection();
        public double AvailableStumpsAndRootsPlus5AllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection AvailableStumpsAndRootsPlus5PerSpecies { get; private set; } = new SpeciesCollection();
        public double AvailableTreeTopsAllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection AvailableTreeTopsPerSpecies { get; private set; } = new SpeciesCollection();
        public double AvoidSoilDamageCost { get; set; }
        public double Cost { get; set; }
        public double ExtractedBranchesDeadAndLivingAllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection ExtractedBranchesDeadAndLivingPerSpecies { get; private set; } = new SpeciesCollection();
        public double ExtractedFoliageAllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection ExtractedFoliagePerSpecies { get; private set; } = new SpeciesCollection();
        public double ExtractedHarvestedResiduesAllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection ExtractedHarvestedResiduesPerSpecies { get; private set; } = new SpeciesCollection();
        public double ExtractedStumpsAndRootsPlus5AllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection ExtractedStumpsAndRootsPlus5PerSpecies { get; private set; } = new SpeciesCollection();
        public double ExtractedTreeTopsAllSpecies { get; set; }
        [Browsable(false)]
        public SpeciesCollection ExtractedTreeTopsPerSpecies { get; private set; } = new SpeciesCollection();
        public double ForwarderCost { get; set; }
        public double FuelWoodVolumeTotal { get; set; }
        public double FuelwoodRevenue { get; set; }
        public double HarvestResidueExtractionCost { get; set; }
        public double HarvestResidueValue { get; set; }
        public double HarvestVolumeM3FubTotal { get; set; }
        public double HarvesterCost { get; set; }
        public double LogCullValue { get; set; }
        public double LogCullVolumeTotal { get; set; }
        public double MeanTreeVolumeHarvestedM3fub { get; set; }
        public double Net { get; set; }
        public double PulpValue { get; set; }
        [Browsable(false)]
        public SpeciesCollection PulpVolume { get; private set; } = new SpeciesCollection();
        public double PulpVolumeTotal { get; set; }
        public double StemsCutPulpAndTimber { get; set; }
        public double StumpHarvestCost { get; set; }
        public double StumpRevenue { get; set; }
        public double TimberValue { get; set; }
        [Browsable(false)]
        public SpeciesCollection TimberVolume { get; private set; } = new SpeciesCollection();
        public double TimberVolumeTotal { get; set; }
        public double UnderStoreyCleaningCost { get; set; }
        public double Value { get; set; }

        /// <summary>
        /// True when the treatment was a thinning whose harvest went to forest fuel: harvest
        /// residues were extracted and no timber or pulpwood was harvested.
        /// </summary>
        public bool PerformedForestFuelThinning()
        {
            return ExtractedHarvestedResiduesAllSpecies > 0 && TimberVolumeTotal <= 0 && PulpVolumeTotal <= 0;
        }

        /// <summary>
        /// Biomass taken out of each prediction unit by the treatment, per biomass fraction (indexed
        /// as BiomassData's fractions) and species group, keyed by the unit's guid. Filled by the
        /// value calculation of the treatment; the carbon and nitrogen model subtracts it from the
        /// harvest residue litter.
        /// </summary>
        [Browsable(false)]
        public Dictionary<Guid, SpeciesCollection[]> UtilizedPredictionUnitBiomass { get; private set; } = new Dictionary<Guid, SpeciesCollection[]>();

        /// <summary>Tree top biomass harvested from each prediction unit, per species group, keyed by the unit's guid.</summary>
        [Browsable(false)]
        public Dictionary<Guid, SpeciesCollection> HarvestedTopPredictionUnitBiomass { get; private set; } = new Dictionary<Guid, SpeciesCollection>();

        /// <summary>The unit's utilized biomass, or null when none was recorded for it.</summary>
        public SpeciesCollection[] GetUtilizedPredictionUnitBiomass(Guid predictionUnitGuid) =>
            UtilizedPredictionUnitBiomass.TryGetValue(predictionUnitGuid, out var masses) ? masses : null;

        /// <summary>The unit's harvested top biomass, or null when none was recorded for it.</summary>
        public SpeciesCollection GetHarvestedTopPredictionUnitBiomass(Guid predictionUnitGuid) =>
            HarvestedTopPredictionUnitBiomass.TryGetValue(predictionUnitGuid, out var masses) ? masses : null;

        public ValueData Clone()
        {
            var c = (ValueData)MemberwiseClone();
            foreach (var p in typeof(ValueData).GetProperties())
            {
                if (p.PropertyType == typeof(SpeciesCollection) && p.GetValue(this) is SpeciesCollection sc)
                    p.SetValue(c, sc.Clone());
            }
            return c;
        }

        object ICloneable.Clone() => Clone();
    }
}
