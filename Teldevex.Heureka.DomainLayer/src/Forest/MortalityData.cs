/*
 * Sums per-hectare mortality for one treatment unit and one period, both for all species together
 * and per species, to be shown as a treatment unit result. The constructor goes through every
 * prediction unit and each of its trees. Storm mortality volume is read from the current period's
 * arrays. Ordinary mortality stems, volume, basal area and the damaged-sapling count come from the
 * previous period, so period 0 yields only storm figures and no biomass entries. A private helper
 * gathers biomass mortality per prediction unit, and Clone copies the result with its own species
 * collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Biomass;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	/// <summary>
	/// Represent mortality info.
	/// This class is used in a TreatmentUnitResult
	/// </summary>
	[TreatmentUnitResult(true,"Mortality", RequiresOtherResults = true)]
	[HelpPage("Mortality_Results", HelpPageType.Help)]
	public class MortalityData : ICloneable
	{
	    private const string MortalityAllSpeciesCategory = "Mortality All Species";
	    private const string MortalityPerSpeciesCategory = "Mortality Per Species";

	    [Unit("m3sk/ha, period")]
	    [Description("Mortality volume")]
        [DisplayName("Mortality Volume")]
        [Category(MortalityAllSpeciesCategory)]
	    public double MortalityVolumeTotal
	    {
            get; private set;
	    }


	    [Unit("trees/ha, period")]
	    [Description("Mortality")]
        [DisplayName("Mortality Stems")]
        [Category(MortalityAllSpeciesCategory)]
        public double MortalityStemsTotal
	    {
            get; private set;
	    }

	    [Unit("m2/ha, period")]
	    [Description("Mortality basal area")]
        [DisplayName("Mortality Basal Area")]
	    [Category(MortalityAllSpeciesCategory)]
	    public double MortalityBasalAreaTotal
	    {
            get; private set;
	    }

	    [Unit("m3sk/ha, period")]
	    [Description("Mortality volume per species")]
        [DisplayName("Mortality Volume Per Species")]
	    [Category(MortalityPerSpeciesCategory)]
	    public SpeciesCollection MortalityVolume { get; private set; }


	    [Unit("trees/ha, period")]
	    [Description("Mortality per species")]
        [DisplayName("Mortality Stems Per Species")]
	    [Category(MortalityPerSpeciesCategory)]
	    public SpeciesCollection MortalityStems { get; private set; }


	    [Unit("m2/ha, period")]
	    [Description("Mortality basal area per species")]
        [DisplayName("Mortality Basal Area Per Species")]
	    [Category(MortalityPerSpeciesCategory)]
	    public SpeciesCollection MortalityBasalArea { get; private set; }

		[Unit("m3sk/ha, period")]
		[Description("Storm Mortality volume")]
		[DisplayName("Storm Mortality Volume")]
		[Category(MortalityAllSpeciesCategory)]
		public double WindMortalityVolumeTotal { get; private set; }
		
		[Unit("m3sk/ha, period")]
		[Description("Storm Mortality volume per species")]
		[DisplayName("Storm Mortality Volume Per Species")]
		[Category(MortalityPerSpeciesCategory)]
		public SpeciesCollection WindMortalityVolume { get; private set; }

        [Unit("trees/ha")]
        [Description("Predicted number of damaged but not dead saplings")]
        [DisplayName("Damaged Survived Saplings")]
        [Browsable(true)]
        public double NbDamagedNotDeadSaplings { get; private set; }
        
        /// <summary>
        /// Used in a post-processing step to further analyze the biomass mortality. 
        /// </summary>
        [Unit("kg/ha")]
        [Browsable(false)]
        public IDictionary<PredictionUnit,PredictionUnitBiomass> BiomassMortality {get; private set;}

		/// <summary>
		/// period indexes every per-tree array and must lie within their length; results is not
		/// read here. Each tree's contribution is scaled by factor, which is the prediction unit's
		/// weight times its tree expansion factor.
		/// </summary>
		public MortalityData (TreatmentUnit treatmentUnit, int period, IList<Result> results)
		{
			
			MortalityStems = new SpeciesCollection();
			MortalityVolume = new SpeciesCollection();
			MortalityBasalArea = new SpeciesCollection();
			WindMortalityVolume = new SpeciesCollection();
            BiomassMortality = new Dictionary<PredictionUnit, PredictionUnitBiomass>();
			
			MortalityVolumeTotal = 0;
			WindMortalityVolumeTotal = 0;
			
			MortalityStemsTotal = 0;
			MortalityBasalAreaTotal = 0;
			NbDamagedNotDeadSaplings = 0d;

		    int prevPeriod = period - 1;
			
			foreach (PredictionUnit p in treatmentUnit.PredictionUnits)
			{
				// Example: weight 0.25 and expansion factor 40 give factor 10, so one stem on the
				// plot counts as 10 trees/ha in the sums.
				double factor = p.Weight * p.TreeExpansionFactor;

                if (prevPeriod >= 0)
                {
                    // Dictionary.Add throws if the same prediction unit appears twice in the
                    // treatment unit; an entry is added only when a previous period exists.
                    BiomassMortality.Add(p, calculateBiomassMortality(p, prevPeriod));
                }
				
				foreach (Tree t in p.Trees)
				{	
					//when running from before run we should not fetch mortality, since it has died prior 
					//to starting this interval 
					if (t.IsValidAndNotRemoved(true, period))
					{
						double windMortalityStems = t.WindMortalityArray[period] * factor;
					    // Volume per tree is scaled by 0.001 and multiplied by dying stems per
					    // hectare; e.g. volume 200 and 2 storm stems/ha give 0.4.
					    double windMortalityVolumeHa = 0.001 * t.VolumeArray[period] * windMortalityStems;
						
						WindMortalityVolume[t.SpeciesGroup] += windMortalityVolumeHa;
						WindMortalityVolumeTotal += windMortalityVolumeHa;
					}
					
					// The short-circuit keeps the index -1 from reaching the tree arrays in period
					// 0.
					if (prevPeriod >= 0 && t.IsValidAndNotRemoved(false, prevPeriod))
					{
                        // Dead stems are the residual stems after the previous period times that
                        // period's mortality rate; e.g. 500 residual stems, rate 0.02 and factor 1
                        // give 10 trees/ha.
                        double stemsMortality = t.StemsResidualArray[prevPeriod] * t.MortalityArray[prevPeriod] * factor;
						MortalityStems[t.SpeciesGroup] += stemsMortality;
						MortalityStemsTotal += stemsMortality;
						
						double volumeMortalityHa = 0.001 * t.VolumeArray[prevPeriod] * stemsMortality;

					    // Only the volume result is checked; a NaN or infinite value aborts the
					    // whole construction with a model error instead of spreading into the
					    // totals.
					    if (double.IsNaN(volumeMortalityHa) || double.IsInfinity(volumeMortalityHa))
					    {
					        throw new HeurekaModelErrorException("Invalid mortality volume detected in MortalityData");
					    }
						MortalityVolume[t.SpeciesGroup] += volumeMortalityHa;
						MortalityVolumeTotal += volumeMortalityHa;
						
						// Dying stems times tree basal area is divided by 10000; e.g. 10 stems/ha
						// with basal area 314 add 0.314.
						double basalAreaMortality = stemsMortality * t.BasalAreaArray[prevPeriod] / 10000d;
						MortalityBasalArea[t.SpeciesGroup] += basalAreaMortality;
						MortalityBasalAreaTotal += basalAreaMortality;

                        //Count the number of damaged saplings that dead the very same period as the treatment is applied 
                        //and hence not included in regeneration output
                        if (t.TreeCategoryResidualArray[prevPeriod] == TreeCategoryType.Sapling &&
                            (t.DamageDegreeArray[prevPeriod] == ProductionModel.YoungStand.SaplingDamageSimulator.DamageDegree.LessSevere || 
                            t.DamageDegreeArray[prevPeriod] == ProductionModel.YoungStand.SaplingDamageSimulator.DamageDegree.Severe))
                        {
                            // This adds the tree's stems in the current period, not the dying
                            // stems computed above.
                            NbDamagedNotDeadSaplings += t.StemsArray[period] * factor;
                        }
					}
				}
			}
		}

        /// <summary>
        /// Builds the biomass of trees dying during prevPeriod by adding each tree's biomass
        /// weighted by its dying stems. These stems use only the tree expansion factor, without the
        /// prediction unit weight applied to the other sums.
        /// </summary>
        private PredictionUnitBiomass calculateBiomassMortality(PredictionUnit p, int prevPeriod)
        {
            PredictionUnitBiomass mortPredictionUnitBiomass = new PredictionUnitBiomass();

            // The constructor calls this only when prevPeriod is zero or more, so this branch
            // returns an empty biomass only for other callers.
            if (prevPeriod < 0)
            {
                return mortPredictionUnitBiomass; // Zero mortality for the first period
            }

            foreach (Tree t in p.Trees)
            {
                // Relies on the order of the TreeCategoryType values: only categories that come
                // before RemovedTree are counted.
                if (t.TreeCategoryResidualArray[prevPeriod] < TreeCategoryType.RemovedTree)
                {
                    // Calculate the biomass and add it to the prediction unit biomass
                    double stemsMortality = t.MortalityArray[prevPeriod] * t.StemsResidualArray[prevPeriod] * p.TreeExpansionFactor;
                    {
                        // Trees with zero dying stems, and trees whose biomass is null, add
                        // nothing.
                        if (stemsMortality > 0)
                        {
                            TreeBiomass tBio = t.GetBiomass(prevPeriod);
                            if (tBio != null)
                            {
                                mortPredictionUnitBiomass.Add(tBio, stemsMortality, t.SpeciesGroup);
                            }
                        }
                    }
                }
            }
            return mortPredictionUnitBiomass;
        }

		public MortalityData Clone()
		{
			// MemberwiseClone copies the totals; the four species collections are then replaced by
			// clones so the copy can change independently, while BiomassMortality stays the same
			// dictionary object in both.
			MortalityData c = (MortalityData) MemberwiseClone();
			c.MortalityVolume = MortalityVolume.Clone();
			c.MortalityBasalArea = MortalityBasalArea.Clone();
			c.MortalityStems = MortalityStems.Clone();
			c.WindMortalityVolume = WindMortalityVolume.Clone();
			return c;
		}

        object ICloneable.Clone()
        {
            return Clone();
        }
	}
}
