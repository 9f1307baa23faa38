/*
 * Computes per-tree height growth for saplings in a prediction unit from a per-species mean-height
 * curve. The private method first makes sure the unit has mean heights and ages for the current
 * period. When every species age is zero, it initialises them through MainSaplingCalculator. It
 * then advances each species with an age above zero by five years using
 * MainSaplingSpeciesCalculator, and stores the result for the next period when one exists. Each
 * listed tree then gets growth derived from the old and new mean heights, adjusted for competition
 * and for how far its own height deviates from the mean. The two public overloads differ only in
 * which trees receive growth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;

using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Calculates the height growth for saplings
    /// </summary>
    internal class SaplingHeightGrowthElfving : ISaplingHeightGrowth
    {
        /// <summary>
        /// Configuration used to look up the regeneration specification of the treatment unit and
        /// passed on to BreedingEffectCalculator.
        /// </summary>
        private readonly TreatmentModelControlTable _treatmentModelConfiguration;
        /// <summary>
        /// Number of species slots in the mean-height and mean-age arrays; the loops index these
        /// arrays by MainPlantCalculatorSpecies value.
        /// </summary>
        private static readonly int _speciesLength = MainSaplingCalculatorBase.MainSaplingCalculatorSpeciesCount;

        internal SaplingHeightGrowthElfving(TreatmentModelControlTable treatmentModelConfiguration)
        {
            _treatmentModelConfiguration = treatmentModelConfiguration;
        }

        /// <summary>
        /// recStems is used only when the mean values must be initialised, and siteIndexFactor
        /// scales both the pine and spruce site indices. Growth is written only to
        /// plantsToAssignGrowthTo, but competition is computed from all saplings in the unit.
        /// </summary>
        private void assignSaplingHeightGrowth(PredictionUnit pUnit, double recStems, IList<Tree> plantsToAssignGrowthTo, double siteIndexFactor=1)
        {
            var listedSaplings = pUnit.Trees.SaplingsOnly;
            if (listedSaplings.Count > 0)
            {
                List<Tree> sapLingList = new List<Tree>(listedSaplings); // added 080201
                // TotalHeightSqr summarises all saplings in the unit and later sets the
                // competition factor bh.
                SaplingHeightCalculator heightSqrtCalc = new SaplingHeightCalculator(listedSaplings, false);
                double totalHeightSqr = heightSqrtCalc.TotalHeightSqr;
                SpeciesGroupCode breedingEffectSpecies = SpeciesGroupCode.Unknown;
                // These stay Unknown and NaN unless the unit turns out to be planted with bred
                // material.
                double theTransferDistanceInDegrees = double.NaN;

                bool isPlanted = false;

                RegenerationSpecification regSpec = _treatmentModelConfiguration.GetRegenerationSpecificationForTreatmentUnit(pUnit.TreatmentUnit);
                // The breeding-specific calculator constructors are used only when breeding is
                // enabled for the treatment unit and the unit is planted with bred material.
                if (regSpec.UseBreeding)
                {
                    BreedingEffectCalculator bc = new BreedingEffectCalculator(_treatmentModelConfiguration);
                    if (bc.IsPlantedWithBreededMaterials(pUnit, out breedingEffectSpecies, out theTransferDistanceInDegrees) == true)
                    {
                        isPlanted = true;
                    }
                }

                int period = pUnit.TreatmentUnit.CurrentPeriod;
                // Cloned so that the in-place age increments below work on a private copy.
                double[] speciesAge = (double[])pUnit.GetMainSaplingFunctionMeanAge(period).Clone(); // height is selected on the "mid" species rather than the main species

                double[] newMeanHeight = new double[_speciesLength];
                double[] newSpeciesAge = new double[_speciesLength];

                bool hasDefinedMeanHeight = false;
                // Any age above Double.Epsilon means mean values already exist for this period; if
                // all ages are zero they must be initialised first.
                for (int i = 0; i < speciesAge.Length; i++)
                {
                    if (speciesAge[i] > Double.Epsilon)
                    {
                        hasDefinedMeanHeight = true;
                        break;
                    }
                }

                if (hasDefinedMeanHeight == false)
                {
                    MainSaplingCalculator msCalc;
                    if (isPlanted)
                    {
                        msCalc = new MainSaplingCalculator(pUnit, sapLingList, recStems, breedingEffectSpecies, theTransferDistanceInDegrees, siteIndexFactor); // added 080201
                    }
                    else
                    {
                        msCalc = new MainSaplingCalculator(pUnit, sapLingList, recStems, siteIndexFactor); // added 080201
                    }
                    pUnit.SetMainSaplingFunctionMeanHeight(period, msCalc.GetMeanHeightStart());
                    pUnit.SetMainSaplingFunctionMeanAge(period, msCalc.GetSpeciesAge());
                    speciesAge = (double[])pUnit.GetMainSaplingFunctionMeanAge(period).Clone(); // IMPOTANT TO REDO THIS CLONE OPERATION SINCE GetMainSaplingFunctionMeanAge WILL CLONE RESULT THEREFORE, THE CLONING ABOVE IS NOT REFERENCING THE SAME ARRAY ANY MORE BUT A NEW CLONED ONE
                }

                // Current-period mean heights; after the loop, newSpeciesAge holds the projected
                // mean heights five years on, not ages.
                newMeanHeight = pUnit.GetMainSaplingFunctionMeanHeight(period);
                for (int speciesNum = 0; speciesNum < _speciesLength; speciesNum++)
                {
                    MainSaplingSpeciesCalculator msHtCalc;
                    if (isPlanted)
                    {
                        msHtCalc = new MainSaplingSpeciesCalculator((MainSaplingCalculatorBase.MainPlantCalculatorSpecies)speciesNum, siteIndexFactor * pUnit.After.SiteIndexPine, siteIndexFactor * pUnit.After.SiteIndexSpruce, breedingEffectSpecies, theTransferDistanceInDegrees, pUnit.SiteData.County); // added 080201
                    }
                    else
                    {
                        msHtCalc = new MainSaplingSpeciesCalculator((MainSaplingCalculatorBase.MainPlantCalculatorSpecies)speciesNum, siteIndexFactor * pUnit.After.SiteIndexPine, siteIndexFactor * pUnit.After.SiteIndexSpruce); // added 080201
                    }


                    // Species with no age are skipped, so their projected height stays zero and
                    // their trees later get zero growth.
                    if (speciesAge[speciesNum] > Double.Epsilon)
                    {
                        const double C_deltaAge = 5.0;
                        double age = C_deltaAge;
                        // For spruce, the step passed to the growth function is divided by the
                        // fertilisation time gain, while the stored age still advances by the full
                        // five years; for example, g0 = 1.25 gives a step of 4.
                        if (speciesNum == (int)MainSaplingCalculatorBase.MainPlantCalculatorSpecies.Spruce)
                        {
                            double g0 = IntensiveFertilizer.GetTimeGain(pUnit); // returnerar hur länge backåt olika åldrar har antagits leva om intensivfertilisering i unga år istället skulle ha antagits göras. 
                            age = age / g0;                                     // Här antas i praktiken gång g0 med kortare åldersintervall 
                        }

                        newSpeciesAge[speciesNum] = newMeanHeight[speciesNum] + msHtCalc.CalculateMeanHeightGrowth(newMeanHeight[speciesNum], speciesAge[speciesNum], age);
                        speciesAge[speciesNum] += C_deltaAge;
                    }
                }


                // The projection is stored only when period + 1 is below MaxPeriod, so the last
                // period gets no next values.
                if (period + 1 < pUnit.TreatmentUnit.MaxPeriod)
                {
                    pUnit.SetMainSaplingFunctionMeanHeight(period + 1, newSpeciesAge);
                    pUnit.SetMainSaplingFunctionMeanAge(period + 1, speciesAge);
                }

                foreach (Tree s in plantsToAssignGrowthTo)
                {
                    // compute tree growth
                    double htDm = s.Height * 0.1;
                    // The tree height is scaled by 0.1 to match the units of the mean curve, and
                    // the final growth is multiplied back by 10.
                    int speciesPosition = (int)MainSaplingCalculatorBase.GetMainPlantCalculatorSpecies(s.Species);
                    double hGrowthOld = newMeanHeight[speciesPosition];
                    double hGrowthNew = newSpeciesAge[speciesPosition];

                    // A projected mean below 0.0001, which includes species never advanced, gives
                    // zero growth and skips the formulas below, which divide by the old mean.
                    if (hGrowthNew < 0.0001)
                    {
                        s.HeightGrowth = (float)(0); // keep, otherwise error since float
                        continue;
                    }

                    // bh grows with competition relative to the squared mean height and is capped
                    // at 1, where the mean increment vanishes; for example, totalHeightSqr 200 and
                    // mean 10 give bh = 0.0005 * 200 / 100 = 0.001.
                    double bh = Math.Min(1, 0.0005 * totalHeightSqr / Math.Pow(hGrowthOld, 2));

                    double k_n = hGrowthNew - hGrowthOld;
                    hGrowthNew -= k_n * bh;
                    
                    // Deviation of the tree from the mean, floored at -9.9 so that ci below stays
                    // positive (at -9.9, ci = 0.0199).
                    double dHeight = htDm - hGrowthOld;
                    dHeight = Math.Max(-9.9, dHeight);

                    double cc;
                    // Below the mean, the exponent cc also depends on competition through cs;
                    // above the mean, it shrinks as 0.7 / (1 + dHeight), so dHeight 1 gives 0.35.
                    if (dHeight < 0)
                    {
                        double ci = 1 - 0.01 * Math.Pow(dHeight, 2);
                        double cs = (totalHeightSqr + 200) / 200;
                        cc = Math.Pow(0.7, Math.Pow(ci, cs));
                    }
                    else
                    {
                        cc = 0.7 / (1 + (dHeight));
                    }

                    // The tree keeps its deviation from the mean, scaled by the growth ratio
                    // raised to cc, so h - htDm is the mean increment plus the change in
                    // deviation.
                    double h = hGrowthNew + dHeight * Math.Pow(hGrowthNew / hGrowthOld, cc); // avoid adding reported growth from Elfving formula and use own calculation

                    float hGrowth = (float)(h - htDm);
                    // Float noise near zero is snapped to zero before the sign check.
                    if (hGrowth > (float)(-0.0000001) && hGrowth < (float)(0.0000001))
                    {
                        hGrowth = (float)(0);
                    }
                    // Negative or NaN growth stops the model with an exception instead of being
                    // stored.
                    if (hGrowth < (float)0 || double.IsNaN(hGrowth))
                    {
                        throw new HeurekaModelErrorException("Invalid growth of height value, must be >= 0");
                    }

                    s.HeightGrowth = (float)hGrowth*10;
                }
            }
            else
            {
                // With no saplings in the unit, every requested tree gets zero growth.
                foreach (Tree s in plantsToAssignGrowthTo)
                {
                    s.HeightGrowth = 0.0f;
                }
            }
        }

        /// <summary>
        /// Assign saplings height growth
        /// </summary>
        public void AssignSaplingHeightGrowth(PredictionUnit pUnit)
        {
            double recStems = 1600; // in a hectar 1600 are assigned growth, the rest zero
            assignSaplingHeightGrowth(pUnit, recStems, pUnit.Trees.SaplingsOnly);
        }

        /// <summary>
        /// Assign a single sapling height growth
        /// </summary>
        public void AssignSaplingHeightGrowth(PredictionUnit pUnit, Tree sapling)
        {
            double recStems = 1600; // in a hectar 1600 are assigned growth, the rest zero
            // Only this sapling receives growth, but competition still comes from all saplings in
            // the unit.
            assignSaplingHeightGrowth(pUnit, recStems, new Tree[] { sapling });
        }
    }
}
