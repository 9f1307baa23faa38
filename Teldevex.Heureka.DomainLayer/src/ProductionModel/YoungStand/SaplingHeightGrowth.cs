/*
 * Two interchangeable sapling height-growth models set HeightGrowth on the saplings of a
 * prediction unit. Each has two public overloads, one for all saplings and one for a single tree,
 * that share one private method. The first predicts growth per five years from a sapling's height
 * and age, stand mean height, squared-height sums, temperature sum and site dummies, then scales
 * it to the period. The second projects each main plant species' mean height one period ahead and
 * keeps mean heights and ages on the prediction unit between periods. It moves each tree's offset
 * from the species mean along with that mean, and its first call seeds the stored start values.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using static System.Double;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    class SaplingHeightGrowth : ISaplingHeightGrowth, IPlugin
    {
        public string Name => "Height Growth Nyström";

        /// <summary>
        /// Sixteen coefficients per array, read by position in getSaplingHeightGrowth; Pine and
        /// Larch share pineCoeff, Spruce uses spruceCoeff and every other group uses birchCoeff.
        /// </summary>
        static double[] pineCoeff   = new[] { -1.6170351, -0.09890405,  0.74973747,  0.15139422, +0.00000000, -0.00015691, -0.37810886, -0.13974062, -0.79427916, -0.06467414, -0.00017948, 0.38994071,  0.03761598, -0.06217754, -0.06578999, -0.14593780 };
        static double[] spruceCoeff = new[] { -4.588450376, -0.077548344, 0.782370462, 2.761515391, -1.163131649, -0.000907114, -0.618976003, -0.285590921, -0.791554568, -0.017895983, -0.000208723, 0.804316077, 0.055900313, -0.139089705, -0.035249680, -0.027587962 };
        static double[] birchCoeff  = new[] { -6.174292420, -0.099668750, 0.808056050, 0.244021120, +0.000000000, +0.000000000, -0.306520430, -0.459703610, -1.375119100, +0.000000000, -0.000088210, 0.962216200,  0.148889690, -0.185206940, -0.075412510, -0.121458900 };

        private void assignSaplingHeightGrowth(PredictionUnit p, RegenerationSpecification regenSpec, IList<Tree> saplingsToAssignGrowthTo, double periodLength )
        {
            // Stand variables come from all saplings of the unit even when growth is asked for one
            // tree; with no saplings nothing is assigned, and every target keeps its previous
            // HeightGrowth.
            var saplings = p.Trees.SaplingsOnly;
            if ( saplings.Count > 0)
            {
                // Supplies the sapling mean height and the total of squared heights, used as stand
                // terms in the growth formula.
                var saplingAux = new SaplingHeightAuxilliaryVariables(saplings, false);
                var meanHeight = saplingAux.MeanHeight;

                var totHSqr = saplingAux.TotalHeightSqr;
                // Calculate totHSqrStd
                double totHSqrStd = 0;

                // This sums stems times squared height over trees of a standing category (Sapling or below)
                // and are neither saplings nor dead. The HasFlag-style mask test excludes a tree
                // if either bit is set.
                foreach (var t in p.Trees)
                    if (t.TreeCategoryResidual <= TreeCategoryType.Sapling && (t.TreeTypeResidual & (TreeType.Sapling | TreeType.Dead)) == 0)
                        totHSqrStd += t.Stems * t.Height * t.Height;
                // Scale by the tree expansion factor and convert units
                totHSqrStd *= p.TreeExpansionFactor * 0.0001;

                // Get the stand data production variables from the Prediction Unit info
                int rich     = p.SiteData.IsRich ? 1 : 0;
                // The four site flags are 0/1 dummies for c[12] to c[15]; a site that is neither
                // rich nor poor and neither dry nor wet adds none of them.
                int poor     = p.SiteData.IsPoor ? 1 : 0;
                int dry      = p.SiteData.SoilMoistCode == SoilMoistureType.Dry ? 1 : 0;
                int wet      = p.SiteData.SoilMoistCode == SoilMoistureType.Wet  ? 1 : 0;
                // The temperature sum is taken after the period and enters as a logarithm, so it
                // must be positive.
                double tempSum = p.After.TemperatureSum;

                foreach (var saplingToGrow in saplingsToAssignGrowthTo)
                {
                    // Trees with near-zero stems are skipped and keep their previous HeightGrowth.
                    if (saplingToGrow.Stems < Epsilon)
                        continue;
                    // Select species group
                    double [] coeffs;
                    if (saplingToGrow.SpeciesGroup == SpeciesGroupCode.Pine || saplingToGrow.SpeciesGroup == SpeciesGroupCode.Larch)
                        coeffs = pineCoeff;
                    else if (saplingToGrow.SpeciesGroup == SpeciesGroupCode.Spruce)
                        coeffs = spruceCoeff;
                    else
                        coeffs = birchCoeff;

                    float heightGrowth = getSaplingHeightGrowth(saplingToGrow.Height, saplingToGrow.AgeBH, meanHeight, totHSqr, totHSqrStd, tempSum,
                        rich, poor, dry, wet, coeffs);

                    // The five-year value is scaled linearly to the period: a 10-year period
                    // doubles it, and a 3-year period keeps 0.6 of it.
                    saplingToGrow.HeightGrowth = heightGrowth * (float)(periodLength / 5d);
                }
            }
        }

        private static float getSaplingHeightGrowth(double height, double age, double meanHeight, double totHSqr, double totHSqrStd, double tempSum, int rich, int poor, int dry, int wet, double[] c)
        {
            // Convert dm to m (also the stand variables).
            // h       stand mean height (m).
            if (age < 0)
                age = 1;

            // hden is a tenth of the height below 13 and 1.3 plus age from 13 up, and it enters as
            // log(hden + 8); e.g. height 10 gives log 9, and height 20 at age 3 gives log 12.3.
            // Negative ages were raised to 1 just above.
            double hden;
            if (height < 13)
                hden = 0.1 * height;
            else
                hden = 1.3 + age;

            // Taking the log of dm needs a height above zero, and meanHeight is a divisor in two
            // terms, so it must be non-zero.
            var dm = 0.1 * height;

            // Linear predictor on the log scale; since growth is exp of it, any finite predictor
            // yields positive growth.
            var heightGrowthNormal = c[0] +
                c[1] * dm +
                c[2] * Math.Log(dm) +
                c[3] * Math.Log(1 + dm / meanHeight) +
                c[4] * dm / meanHeight +
                c[5] * totHSqr / Math.Pow(meanHeight, 2) +
                c[6] * Math.Log(hden + 8) +
                c[10] * totHSqrStd +
                c[11] * Math.Log(tempSum) +
                c[12] * rich +
                c[13] * poor +
                c[14] * dry +
                c[15] * wet;

            // return in cm per five years
            return (float)(10 * Math.Exp(heightGrowthNormal));
        }


        /// <summary>
        /// Every sapling of the unit receives growth.
        /// </summary>
        public void AssignSaplingHeightGrowth( PredictionUnit pUnit, RegenerationSpecification regenSpec, double periodLength = 5.0 )
        {
            assignSaplingHeightGrowth( pUnit, regenSpec, pUnit.Trees.SaplingsOnly, periodLength );
        }

        /// <summary>
        /// Wraps the one tree in an array; the stand terms are still built from every sapling of
        /// the unit.
        /// </summary>
        public void AssignSaplingHeightGrowth(PredictionUnit pUnit, RegenerationSpecification regenSpec, Tree sapling, double periodLength = 5)
        {
            assignSaplingHeightGrowth(pUnit, regenSpec, new[] { sapling }, periodLength);
        }
    }

    class SaplingHeightGrowthElfving : ISaplingHeightGrowth, IPlugin
    {
        /// <summary>
        /// Length of every per-species array here; the arrays are indexed by
        /// MainPlantCalculatorSpecies cast to int.
        /// </summary>
        private static readonly int _speciesLength = SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount;
        /// <summary>
        /// Source of the fallback regeneration specification, the ideal crop-tree count, the
        /// breeding-effect setup and the calibration switch.
        /// </summary>
        private readonly TreatmentModel.TreatmentModelControlTable _treatmentModelConfiguration;

        public string Name => "Height Growth Elfving";

        /// <summary>
        /// Uses a default control table.
        /// </summary>
        public SaplingHeightGrowthElfving() : this(new TreatmentModel.TreatmentModelControlTable())
        {
        }
        internal SaplingHeightGrowthElfving(TreatmentModel.TreatmentModelControlTable treatmentModelConfiguration)
        {
            _treatmentModelConfiguration = treatmentModelConfiguration;
        }
        private void assignSaplingHeightGrowth( PredictionUnit pUnit, RegenerationSpecification regenSpec, double recStems, IList<Tree> plantsToAssignGrowthTo,
            double periodLength = 5.0, double siteIndexFactor = 1.0)
        {
            TreeCollection.InnerTreeCollection sapling = pUnit.Trees.SaplingsOnly;
            // With no saplings in the unit, every target tree gets zero growth and no stored mean
            // heights or ages change.
            if (sapling.Count > 0)
            {
                // A separate list of the saplings is handed to SaplingGrowthCalculator when the
                // start state is seeded.
                var saplingAsList = new List<Tree>(pUnit.Trees.SaplingsOnly);
                var saplingAuxT = new SaplingHeightAuxilliaryVariables(sapling, false);
                var totHSqr = saplingAuxT.TotalHeightSqr;

                // If no specification is passed, it is taken from the configuration; the
                // parameterless constructor gives a default treatment model control table.
                RegenerationSpecification regSpec = regenSpec ?? _treatmentModelConfiguration.GetRegenerationSpecificationForTreatmentUnit(pUnit.TreatmentUnit);


                BreedingEffectCalculator breedingEffectCalc = new BreedingEffectCalculator( _treatmentModelConfiguration, regSpec);

                var breedingEffect = breedingEffectCalc.GetBreedingEffect( pUnit );

                // Any positive breeding effect counts as seed tree regeneration for the species
                // calculators.
                var isSeedTreeRegeneration = breedingEffect > 0.0;

                // The bred species is used only when it is set, is not Unknown and the breeding
                // effect is positive; otherwise the specification's species to plant is used.
                SpeciesGroupCode breedingSpeciesUsed = breedingEffectCalc.BreededSpecies != null && breedingEffect > 0 && breedingEffectCalc.BreededSpecies != SpeciesGroupCode.Unknown ? breedingEffectCalc.BreededSpecies.GetValueOrDefault() : regSpec.SpeciesToPlant;
                var currentPeriod = pUnit.TreatmentUnit.CurrentPeriod;

                // Cloned, so advancing the ages below does not alter the array stored for the
                // current period before it is written to the next one.
                double[] ages = (double[])pUnit.GetMainSaplingFunctionMeanAge(currentPeriod).Clone();
                double[] mH = new double[_speciesLength];

                // Calculate the mean height depending if the planted plants is the first height data or not.
                bool dontCalculateMeanHeightStart = false;
                // Any species with a positive age marks the unit as already seeded; only when all
                // ages are about zero is the start state computed.
                for (int i = 0; i < ages.Length; i++)
                {
                    if (ages[i] > double.Epsilon)
                    {
                        // Mean heights for planted plants has been calculated for previous 5 years already.
                        dontCalculateMeanHeightStart = true;
                        break;
                    }
                }

                // Mean height for planted plants has not been calculated yet, i.e. this is the first iteration.
                if (!dontCalculateMeanHeightStart)
                {
                    SaplingGrowthCalculator saplingGrowthcalc = new SaplingGrowthCalculator(
                        pUnit, saplingAsList, recStems, breedingSpeciesUsed, breedingEffect,
                        siteIndexFactor);
                    // Start mean heights and ages are stored for the current period, and the ages
                    // are then re-read so the loop below sees the seeded values.
                    pUnit.SetMainSaplingFunctionMeanHeight(currentPeriod, saplingGrowthcalc.GetMeanHeightStart());
                    pUnit.SetMainSaplingFunctionMeanAge(currentPeriod, saplingGrowthcalc.GetSpeciesAge());
                    ages = (double[])pUnit.GetMainSaplingFunctionMeanAge(currentPeriod).Clone();
                }

                // Retrieve old height
                mH = pUnit.GetMainSaplingFunctionMeanHeight(currentPeriod);
                // ssin stays 1 unless the spruce fertiliser branch runs; its last value is reused
                // for spruce trees in the per-tree loop.
                double ssin = 1.0;
                double periodLengthPine = periodLength;
                // Iterate all species of plants
                double[] plantMeanHeight = new double[_speciesLength];
                for (int iSpecies = 0; iSpecies < _speciesLength; iSpecies++)
                {
                    periodLengthPine = periodLength;
                    // Pine and spruce site indices are each taken as SIH when present, else as the
                    // climate-modified index when climate change is activated, else as the plain
                    // index, and both are scaled by siteIndexFactor.
                    SaplingGrowthSpeciesCalculator saplingGrowthSpecies = new SaplingGrowthSpeciesCalculator(
                        (SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies)iSpecies,
                        siteIndexFactor * (pUnit.After.SiteIndexManager.GetSih(SpeciesGroupCode.Pine) ??
                               (pUnit.After.SiteIndexManager.ClimateChangeActivated ? pUnit.After.SiteIndexManager.GetClimateModifiedSiteIndex(SpeciesGroupCode.Pine) : pUnit.After.SiteIndexManager.GetSiteIndexPine())),
                        siteIndexFactor * (pUnit.After.SiteIndexManager.GetSih(SpeciesGroupCode.Spruce) ??
                               (pUnit.After.SiteIndexManager.ClimateChangeActivated ? pUnit.After.SiteIndexManager.GetClimateModifiedSiteIndex(SpeciesGroupCode.Spruce) : pUnit.After.SiteIndexManager.GetSiteIndexSpruce())),
                        breedingSpeciesUsed, isSeedTreeRegeneration, breedingEffect, pUnit.SiteData.County
                        );
                    // Check if age of current plant species has been updated.
                    if (ages[iSpecies] > double.Epsilon)
                    {
                        // If spruce and planting is selected and we do have fertilizer
                        // then divide period length with fertilizer effect
                        if (((int)SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.Spruce == iSpecies) &&
                            (saplingGrowthSpecies.PlantedSpecies ==
                             SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.Spruce))
                        {
                            // For example, a time gain of 1.25 leaves 4 of the 5 years of growth
                            // for planted spruce.
                            ssin = Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization.IntensiveFertilizer.GetTimeGain(pUnit);
                            periodLengthPine = periodLengthPine / ssin;
                        }

                        // Species whose age is about zero are skipped and keep a projected mean of
                        // 0, which later gives their trees zero growth.
                        plantMeanHeight[iSpecies] = mH[iSpecies] + saplingGrowthSpecies.CalculateMeanHeightGrowth(mH[iSpecies], ages[iSpecies], periodLengthPine);
                        if (IsNaN(plantMeanHeight[iSpecies]))
                            System.Diagnostics.Debug.WriteLine("Nan in Mean height.");
                        // Ages advance by the full period, not by the fertiliser-shortened one.
                        ages[iSpecies] = ages[iSpecies] + periodLength;
                    }
                }

                // The projection is stored for the next period only if that period exists; the
                // trees below use it either way.
                if (currentPeriod + 1 < pUnit.TreatmentUnit.MaxPeriod)
                {
                    pUnit.SetMainSaplingFunctionMeanHeight(currentPeriod + 1, plantMeanHeight);
                    pUnit.SetMainSaplingFunctionMeanAge( currentPeriod + 1, ages) ;
                }

                foreach (Tree regenerationTallerThan13Cm in plantsToAssignGrowthTo)
                {
                    // Tree heights are in decimetres and are converted to metres here; trees of
                    // zero or negative height are skipped and keep their previous HeightGrowth.
                    double height = regenerationTallerThan13Cm.Height * 0.1;
                    if (height <= 0)
                        continue;
                    
                    int species_index = (int) SaplingGrowthCalculatorBase.GetMainPlantCalculatorSpecies( regenerationTallerThan13Cm.Species, regenerationTallerThan13Cm.TreeOrigin );
                    // mH1 is the species mean at the start of the period and mH2 the projected
                    // mean at its end.
                    double mH1 = mH[species_index];
                    double mH2 = plantMeanHeight[species_index];
                    if (mH2 < 1e-4) //In this case the stand has gone from young saplings to sapling class between two assignments
                        regenerationTallerThan13Cm.HeightGrowth = 0;
                    else
                    {
                        // lambda damps the mean's growth by competition; e.g. totHSqr 500 and mH1
                        // 1 give lambda 0.25, so the end mean moves only 75 % of the way from mH1
                        // to mH2. At the cap of 1, the end mean stays at mH1.
                        var lambda = Math.Min(1, 0.0005 * totHSqr / Math.Pow(mH1, 2));
                        periodLengthPine = regenerationTallerThan13Cm.SpeciesGroup == SpeciesGroupCode.Spruce ?
                                          periodLength / ssin : 
                                          periodLength;
                        double hEst = mH2 - mH1;
                        mH2 = mH2 - (hEst) * lambda;

                        // hPred is the tree's offset from the start mean, negative for trees below
                        // it.
                        var hPred = height - mH1;
                        if (Single.IsNaN((float) hPred))
                            System.Diagnostics.Debug.WriteLine("Nan in hPred.");
                        // Cap at -9.9, as larger negative values would give a zero or NaN denominator
                        hPred = Math.Max(-9.9, hPred);

                        double denominator;
                        // The exponent is 0.7 at hPred 0 from both branches; above the mean it
                        // falls as 0.7 / (1 + hPred), e.g. 0.35 at hPred 1, while below it also
                        // depends on totHSqr.
                        if (hPred < 0)
                            denominator = Math.Pow(0.7,
                                                   Math.Pow(1 - 0.01 * (Math.Pow(hPred, 2)),
                                                            (totHSqr + 200) / 200));
                        else
                            denominator = 0.7 / (1 + hPred);

                        var valForNumerator = mH2 / mH1;
                        if (Single.IsNaN((float) valForNumerator))
                            System.Diagnostics.Debug.WriteLine("Nan in valForNumerator.");
                        // The offset is scaled by the mean's growth ratio raised to that exponent
                        // and added to the end mean. For mH1 1, mH2 1.5, lambda 0 and a tree of
                        // 1.5 m, the offset is 0.5 and the exponent 0.467; 1.5^0.467 ≈ 1.208, so
                        // growth is about 0.604 m.
                        float heightAfter = (float) (mH2 + hPred * Math.Pow(valForNumerator,
                                                                            denominator) - height);
                        if (heightAfter > -0.0000001f && heightAfter < 0.0000001f)
                            heightAfter = 0; // Avoid numerical noise near zero

                        // Convert from m to dm
                        regenerationTallerThan13Cm.HeightGrowth = heightAfter * 10f;
                    }
                }
                // When enabled, calibration shifts growth so each species' weighted mean matches
                // its projected mean before the lambda damping.
                if (_treatmentModelConfiguration.CalibrateSaplingHeightGrowth)
                    calibrateHeightGrowth(plantsToAssignGrowthTo, plantMeanHeight);
            }
            else
                foreach (Tree item in plantsToAssignGrowthTo)
                    item.HeightGrowth = 0f;
        }

        /// <summary>
        /// Per species, the weighted mean end height of the given trees, with crop-tree probability
        /// times stems as weight, is compared with ten times the projected mean (metres to
        /// decimetres). The difference is added to every tree of that species; e.g. a projection of
        /// 1.2 m against a weighted mean of 11 dm adds 1 dm to each tree.
        /// </summary>
        private void calibrateHeightGrowth(IList<Tree> plants,
            double[] meanHeightEnd)
        {
            var heightSum = new double[_speciesLength];
            var stemSum = new double[_speciesLength];
            foreach (var plant in plants)
            {
                var species_index = (int) SaplingGrowthCalculatorBase.GetMainPlantCalculatorSpecies(plant.Species, plant.TreeOrigin );
                heightSum[species_index] += (plant.Height + plant.HeightGrowth) * plant.Stems * plant.CropTreeProbablity;
                stemSum[species_index] += plant.Stems * plant.CropTreeProbablity;
            }

            var mHDiff = new double[_speciesLength];
            for (int i = 0; i < _speciesLength; i++)
            {
                // Species with no weighted stems have no mean to calibrate, so their difference
                // stays 0.
                heightSum[i] = stemSum[i] > 0 ? heightSum[i] / stemSum[i] : 0;
                mHDiff[i] = stemSum[i] > 0 ? 10 * (meanHeightEnd[i]) - heightSum[i] : 0;
            }

            foreach (var plant in plants)
            {
                var species_index = (int) SaplingGrowthCalculatorBase.GetMainPlantCalculatorSpecies(plant.Species, plant.TreeOrigin );
                float h2 = (plant.Height + plant.HeightGrowth) + (float) mHDiff[species_index];
                plant.HeightGrowth = h2 - plant.Height;
            }
        }

        public void AssignSaplingHeightGrowth( PredictionUnit pUnit, RegenerationSpecification regenSpec, double periodLength = 5.0 )
        {
            // The ideal crop-tree count for this specification is used by the start calculation
            // when the state is seeded.
            double recStems = _treatmentModelConfiguration.GetIdealNumberOfCropTrees( pUnit.TreatmentUnit, regenSpec);
            assignSaplingHeightGrowth( pUnit, regenSpec, recStems, pUnit.Trees.SaplingsOnly, periodLength );
        }

        public void AssignSaplingHeightGrowth(PredictionUnit pUnit, RegenerationSpecification regenSpec, Tree sapling, double periodLength = 5)
        {
            // Here the ideal crop-tree count is requested with a null specification, while
            // regenSpec is still passed on for the remaining steps.
            double recStems = _treatmentModelConfiguration.GetIdealNumberOfCropTrees( pUnit.TreatmentUnit, null);
            assignSaplingHeightGrowth(pUnit, regenSpec, recStems, new[] { sapling }, periodLength);
        }
    }
}
