/*
 * Scores a treatment unit's recreation value for one period as a number from 0 to 1 by blending up
 * to three linear models, chosen by the stand's mean height. Calculate first loads the period's
 * recreation control table into _recrConfig, then calculateCommonVariables fills the shared
 * protected state from the unit's results, treatments and trees, taken either before the period's
 * treatment or after it. That state covers dead wood levels, harvest residue level, soil damage,
 * species proportions, diameter-class stem totals, mean height, volume and age type. Each model
 * method reads this state together with a multi-storied flag from getMultiStoried, and getWeights
 * turns mean height into weights that fade one model into the next. The state lives in instance
 * fields, so each Calculate call overwrites what the previous call left, and the model methods
 * read whatever the last call stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices
{
    /// <summary>
    /// One instance keeps all per-call values in the properties and fields below, so two Calculate
    /// calls running at once on the same instance would share and overwrite each other's values.
    /// </summary>
    public class RecreationModelLindHagen : IRecreationModel
    {

        /// <summary>
        /// Used only as a number: getSoilDamage casts these levels to double to get a base scale
        /// from 0 to 3, before the recovery factor is applied.
        /// </summary>
        protected enum SoilDamageLevel
        {
            None = 0,
            Low,
            High,
            VeryHigh
        }

        /// <summary>
        /// The model methods multiply a coefficient by the integer value, so None to VeryHigh act
        /// as 0 to 3 and the declared order must stay as it is.
        /// </summary>
        protected enum VolumeLevel
        {
            None = 0,
            Low,
            High,
            VeryHigh
        }

        /// <summary>
        /// Cast to 0 to 3 in the same way; getCuttingRest picks the level from how recent a cutting
        /// is and whether its residues were taken out.
        /// </summary>
        protected enum HarvestResidueLevel
        {
            None = 0,
            Low,
            High,
            VeryHigh
        }

        /// <summary>
        /// Acts as 0 or 1, so each model either adds its multi-storied coefficient or leaves it
        /// out.
        /// </summary>
        protected enum MultiStoriedType
        {
            SingleStoried = 0,
            MultiStoried
        }

        protected enum RecreationModel
        {
            One = 1,
            Two = 2,
            Three = 3
        }

        protected MultiStoriedType MultiLayeredType { get; set; }
        protected VolumeLevel DeadTrees { get; set; }
        /// <summary>
        /// Backed by _coarseWoodyDebris, which the rest of the class reads and writes directly, so
        /// a change through either name is seen through the other.
        /// </summary>
        protected VolumeLevel LyingStems
        {
            get { return _coarseWoodyDebris; }
            set { _coarseWoodyDebris = value; }
        }
        private VolumeLevel _coarseWoodyDebris;
        protected HarvestResidueLevel CuttingRest { get; set; }
        /// <summary>
        /// Holds a 0 to 3 scale taken from the soil moisture class and reduced by exponential
        /// recovery since the latest cutting; it is 0 when configuration excludes it or when there
        /// was no cutting in the last 30 years.
        /// </summary>
        protected double SoilDamage { get; set; }
        protected double PropPine { get; set; }
        protected double PropSpruce { get; set; }
        protected double PropLeaf { get; set; }
        /// <summary>
        /// Weighted stem totals per diameter class: under 20, from 20 up to but not including 48,
        /// and 48 or more.
        /// </summary>
        protected double SmallStems { get; set; }
        protected double MediumStems { get; set; }
        protected double LargeStems { get; set; }
        /// <summary>
        /// Decides both which models run in Calculate and how much weight each one gets.
        /// </summary>
        protected double MeanHeight { get; set; }
        /// <summary>
        /// Read only by getMultiStoried, which treats any stand with Volume below 50 as
        /// single-storied.
        /// </summary>
        protected double Volume { get; set; }

        /// <summary>
        /// Model 1 terms in this order: intercept, multi-storied, standing dead wood, lying dead
        /// wood and harvest residue level.
        /// </summary>
        private static double[] _coeffModel1 = { 0.300, 0.100, -0.0100, -0.0200, -0.0100 };
        /// <summary>
        /// Model 2 uses the same first five terms, then pine proportion, spruce proportion and
        /// small stems.
        /// </summary>
        private static double[] _coeffModel2 = { 0.568, 0.169, -0.0630, -0.0965, -0.0190, -0.0004, -0.0202, -0.0000900 };
        /// <summary>
        /// Model 3 uses the same first five terms, then leaf proportion, small, medium and large
        /// stems, and soil damage.
        /// </summary>
        private static double[] _coeffModel3 = { 0.569, 0.0491, -0.0580, -0.0990, -0.0693, 0.0106, -0.0000760, 0.000103, 0.00176, -0.0549 };
        private RecreationControlTable _recrConfig;
        /// <summary>
        /// Set by calculateCommonVariables from EvenAgedData, and read by getMultiStoried for
        /// models 2 and 3.
        /// </summary>
        private AgeType _ageType;
        /// <summary>
        /// Returns the height-weighted mix of the model scores. Each score is already clamped to
        /// [0, 1] and the weights add up to 1, so the mix stays in that range; the final clamp is
        /// an extra guard. For example, MeanHeight 2 runs models 1 and 2 and weights each by 0.5.
        /// </summary>
        public double Calculate(TreatmentUnit tUnit, int period, bool before, IList<Result> results)
        {
            // time diff.
            var timeDiff = period - tUnit.StartPeriod;

            // The control table has to be loaded before calculateCommonVariables runs, because
            // that method and getSoilDamage read IgnoreDeadWood and the soil damage settings from
            // _recrConfig.
            var treatmentControlCategory = tUnit.GetTreatmentControlCategory(period);
            _recrConfig = (RecreationControlTable)treatmentControlCategory.GetControlTable(typeof(RecreationControlTable), true);

            // timeDiff is the period counted from the unit's start and is used as the index into
            // the unit's result list, while the absolute period indexes the tree arrays and the
            // treatments.
            calculateCommonVariables(tUnit, period, timeDiff, before);

            var ret = new double[3];
            var weights = getWeights(MeanHeight);

            // The height ranges overlap, so each model is computed wherever getWeights can give it
            // a weight above 0. At heights 1 and 12 a model runs with weight 0, and at heights 3
            // and 16 a model whose weight is 0 is skipped. Below 0 no model runs, so the result is
            // 0 even though getWeights puts all weight on model 1.
            if ((MeanHeight >= 0) && (MeanHeight < 3))
            {
                var multiCoeff1 = getMultiStoried(tUnit, period, before, RecreationModel.One);
                ret[0] = calculateRecreationIndexModel1(multiCoeff1);
            }

            if ((MeanHeight >= 1) && (MeanHeight < 16))
            {
                var multiCoeff2 = getMultiStoried(tUnit, period, before, RecreationModel.Two);
                ret[1] = calculateRecreationIndexModel2(multiCoeff2);
            }

            if (MeanHeight >= 12)
            {
                var multiCoeff3 = getMultiStoried(tUnit, period, before, RecreationModel.Three);
                ret[2] = calculateRecreationIndexModel3(multiCoeff3);
            }

            // A model that didn't run leaves 0 in ret and adds nothing to the sum.
            var result = (weights[0] * ret[0] + weights[1] * ret[1] + weights[2] * ret[2]);

            // MinMax - just to be sure it's within the range [0, 1] as we have seen some wrong results.
            result = HMath.MinMax(0.0, result, 1.0);

            return result;
        }

        /// <summary>
        /// Example: a multi-storied stand with DeadTrees Low, no lying wood and CuttingRest High
        /// gives 0.300 + 0.100 - 0.0100 - 0 - 0.0200 = 0.37.
        /// </summary>
        protected double calculateRecreationIndexModel1(MultiStoriedType multiStoriedType)
        {
            var recreationIndex = _coeffModel1[0]
                                  + _coeffModel1[1] * (int)multiStoriedType
                                  + _coeffModel1[2] * (int)DeadTrees
                                  + _coeffModel1[3] * (int)_coarseWoodyDebris
                                  + _coeffModel1[4] * (int)CuttingRest;
            return HMath.MinMax(0.0, recreationIndex, 1.0);
        }

        /// <summary>
        /// Species proportions enter in tenths, and small stems lower the score by 0.00009 each, so
        /// 1000 small stems take off 0.09.
        /// </summary>
        protected double calculateRecreationIndexModel2(MultiStoriedType multiStoriedType)
        {
            var recreationIndex = _coeffModel2[0]
                                  + _coeffModel2[1] * (int)multiStoriedType
                                  + _coeffModel2[2] * (int)DeadTrees
                                  + _coeffModel2[3] * (int)_coarseWoodyDebris
                                  + _coeffModel2[4] * (int)CuttingRest
                                  + _coeffModel2[5] * PropPine
                                  + _coeffModel2[6] * PropSpruce
                                  + _coeffModel2[7] * SmallStems;

            return HMath.MinMax(0.0, recreationIndex, 1.0);
        }

        /// <summary>
        /// Soil damage enters at -0.0549 for each unit of its 0 to 3 scale, so an unrecovered scale
        /// of 3 lowers the score by about 0.16.
        /// </summary>
        protected double calculateRecreationIndexModel3(MultiStoriedType multiStoriedType)
        {
            var recreationIndex = _coeffModel3[0]
                                  + _coeffModel3[1] * (int) multiStoriedType
                                  + _coeffModel3[2] * (int) DeadTrees
                                  + _coeffModel3[3] * (int) _coarseWoodyDebris
                                  + _coeffModel3[4] * (int) CuttingRest
                                  + _coeffModel3[5] * PropLeaf
                                  + _coeffModel3[6] * SmallStems
                                  + _coeffModel3[7] * MediumStems
                                  + _coeffModel3[8] * LargeStems
                                  + _coeffModel3[9] * (double) SoilDamage;
            return HMath.MinMax(0.0, recreationIndex, 1.0);
        }

        /// <summary>
        /// Produce three weights for the recreation models
        /// </summary>
        private static double[] getWeights(double meanHeight)
        {
            var ret = new double[3];

            if (meanHeight <= 1)
            {
                ret[0] = 1.0;
            }
            else if (meanHeight <= 3)
            {
                ret[1] = (meanHeight - 1.0) / 2.0;
                ret[0] = 1.0 - ret[1];
            }
            else if (meanHeight <= 12)
            {
                ret[1] = 1.0;
            }
            else if (meanHeight <= 16)
            {
                ret[2] = (meanHeight - 12.0) / 4.0;
                ret[1] = 1.0 - ret[2];
            }
            else
            {
                ret[2] = 1.0;
            }

            return ret;

        }

        /// <summary>
        /// The before flag chooses the state before the period's treatment or the residual state
        /// after it, for the stand-level results as well as for each tree's arrays.
        /// </summary>
        private void calculateCommonVariables(TreatmentUnit tUnit, int period, int periodIndex, bool before)
        {
            // Takes the first EvenAgedData entry of the before or after results; indexing [0]
            // requires at least one such entry.
            _ageType = before ? ((EvenAgedData)tUnit.GetResults()[periodIndex].Before(typeof(EvenAgedData))[0]).EvenAgedType : ((EvenAgedData)tUnit.GetResults()[periodIndex].After(typeof(EvenAgedData))[0]).EvenAgedType;


            if (!_recrConfig.IgnoreDeadWood)
            {
                // Dead wood is read from the period's treatment results whatever the before flag
                // says; a null entry gives None for both levels through the two helper methods.
                var deadWood = (DeadWoodData)tUnit.GetResults()[periodIndex].Treatment(typeof(DeadWoodData))[0];

                DeadTrees = getDeadWoodStanding(_recrConfig.LimitsDeadWoodStanding, deadWood);
                _coarseWoodyDebris = getDeadWoodLying(_recrConfig.LimitsDeadWoodLying, deadWood);
            }
            else
            {
                DeadTrees = VolumeLevel.None;
                _coarseWoodyDebris = VolumeLevel.None;
            }
            CuttingRest = getCuttingRest(tUnit, period, before);
            SoilDamage = getSoilDamage(tUnit, period);


            var forestData = before ? tUnit.GetBefore(periodIndex) : tUnit.GetAfter(periodIndex);

            Volume = forestData.Volume;
            // Proportions are in tenths (0 to 10), from stem counts when the stand has a sapling
            // plot and from basal area otherwise; all three stay 0 when neither count is there.
            PropPine = PropSpruce = PropLeaf = 0;
            // Example: 600 pine and 300 spruce stems out of 1000 sapling stems give PropPine 6,
            // PropSpruce 3 and PropLeaf 1, because PropLeaf takes every species that is neither
            // pine nor spruce. A stand that has a sapling plot but no sapling stems does not fall
            // back to basal area.
            if ((forestData.PlotTypes & PlotTypes.Saplings) > 0 && forestData.NoOfStemsSaplings > 0)
            {
                PropPine = SpeciesCodeConverter.Pines.Sum(sp => forestData.SpeciesNoOfStemsSaplings[sp]) / forestData.NoOfStemsSaplings * 10.0;
                PropSpruce = forestData.SpeciesNoOfStemsSaplings[SpeciesGroupCode.Spruce] / forestData.NoOfStemsSaplings * 10.0;
                PropLeaf = 10.0 - (PropPine + PropSpruce);
            }
            else if ((forestData.PlotTypes & PlotTypes.Saplings) <= 0 && forestData.BasalArea > 0)
            {
                PropPine = SpeciesCodeConverter.Pines.Sum(sp => forestData.SpeciesBasalArea[sp]) / forestData.BasalArea * 10.0;
                PropSpruce = forestData.SpeciesBasalArea[SpeciesGroupCode.Spruce] / forestData.BasalArea * 10.0;
                PropLeaf = 10.0 - (PropPine + PropSpruce);
            }


            SmallStems = 0;
            MediumStems = 0;
            LargeStems = 0;
            // With a sapling plot, overstorey trees are left out of the mean height, so they don't
            // raise the height that picks the models.
            MeanHeight = (forestData.PlotTypes & PlotTypes.Saplings) > 0 ? forestData.MeanHeightExclOverstorey : forestData.MeanHeightAll;
            // Stems are scaled by the prediction unit's weight and tree expansion factor, in the
            // same way as in getNoOfOverstoreyTreesPerHa. Trees whose category value is 32 or more
            // are not counted in any class.
            foreach (var pUnit in tUnit.PredictionUnits)
            {
                var areaWeight = pUnit.Weight;

                foreach (var tree in pUnit.Trees)
                {
                    var treeCategory = before ? tree.TreeCategoryArray[period] : tree.TreeCategoryResidualArray[period];
                    if ((int)treeCategory >= 32) continue;

                    
                    var nHas = areaWeight * pUnit.TreeExpansionFactor * (before ? tree.StemsArray[period] : tree.StemsResidualArray[period]);
                    var treeDia = tree.DiameterArray[period];

                    // A diameter of exactly 20 counts as medium and exactly 48 as large; a NaN
                    // diameter matches none of the branches and is not counted.
                    if (treeDia < 20)
                    {
                        SmallStems += nHas;
                    }
                    else if (treeDia >= 20 && treeDia < 48)
                    {
                        MediumStems += nHas;
                    }
                    else if (treeDia >= 48)
                    {
                        LargeStems += nHas;
                    }
                }
            }
        }

        /// <summary>
        /// Each model has its own rule, but all of them treat a stand with Volume below 50 as
        /// single-storied. Example: Volume 120 with 80 overstorey stems is multi-storied for models
        /// 1 and 2, but for model 3 only if the stand is uneven-aged.
        /// </summary>
        private MultiStoriedType getMultiStoried(TreatmentUnit tUnit, int period, bool before,
            RecreationModel modelNo)
        {
            if (Volume < 50) return MultiStoriedType.SingleStoried; // Always Single stoired if volume < 50.


            switch (modelNo)
            {
                case RecreationModel.One:
                    // What's a multy-storied stand?
                    // - exists any overstory trees > 50 trees / ha or 
                    // - has the stand been naturally regenerated (or had a shelter-wood cutting (natuvårdshuggning in Swedish) 
                    if (getNoOfOverstoreyTreesPerHa(tUnit, period, before) > 50 ||
                        getNaturalRegeneration(tUnit, period, before))
                        return MultiStoriedType.MultiStoried;
                    break;
                case RecreationModel.Two:
                    // So Recreation model 2: Multi-storied stand = an uneven-aged stand or with > 50 trees per hectare overstorey trees
                    if (getNoOfOverstoreyTreesPerHa(tUnit, period, before) > 50 || _ageType == AgeType.UnevenAged)
                        return MultiStoriedType.MultiStoried;
                    break;
                case RecreationModel.Three:
                    // and recreation model 3: Multi-storied stand = an uneven-aged stand
                    if (_ageType == AgeType.UnevenAged)
                        return MultiStoriedType.MultiStoried;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(String.Format("Model no {0} for RecreationData does not exist.",
                        modelNo.ToString()));
            }

            // ELSE
            return MultiStoriedType.SingleStoried;
        }

        /// <summary>
        /// Adds up the stems of the trees that IsOverstoreyTree marks for the period, weighted like
        /// the diameter classes, and uses residual stems when before is false.
        /// </summary>
        private double getNoOfOverstoreyTreesPerHa(TreatmentUnit tUnit, int period, bool before)
        {
            var noOfOverstoreyTreesPerHa = tUnit.PredictionUnits.Sum(pUnit =>
                pUnit.Weight * pUnit.TreeExpansionFactor *
                pUnit.Trees.Where(s => s.IsOverstoreyTree(period, before))
                    .Sum(s => before ? s.StemsArray[period] : s.StemsResidualArray[period]));

            return noOfOverstoreyTreesPerHa;
        }

        private bool getNaturalRegeneration(TreatmentUnit tUnit, int period, bool before)
        {
            // When before is true the period's own treatment has not happened yet, so the previous
            // period is searched; a result above -1 counts as a match.
            var periodLastTreeTreatment = before ? period - 1 : period;

            return tUnit.Treatments.Find(periodLastTreeTreatment,
                       CommonForestModels.TreatmentType.NaturalRegeneration,
                       CommonForestModels.TreatmentType.FinalFelling | CommonForestModels.TreatmentType.FinalFellingSeedTrees, false) > -1;
        }

        /// <summary>
        /// The limits are inclusive upper bounds checked in the order None, Low, High, so they need
        /// to increase. Example: with limits 5, 10 and 20, a standing volume of 12 is High, 20.5 is
        /// VeryHigh, and a null deadWood gives None.
        /// </summary>
        protected VolumeLevel getDeadWoodStanding(DeadWoodCategoryLimits limits, DeadWoodData deadWood= null)
        {
            if (deadWood == null) return VolumeLevel.None;

            var deadWoodStanding = deadWood.VolumeStanding;

            if (deadWoodStanding <= limits.None) return VolumeLevel.None;
            if (deadWoodStanding <= limits.Low) return VolumeLevel.Low;
            if (deadWoodStanding <= limits.High) return VolumeLevel.High;
            return VolumeLevel.VeryHigh;

        }

        /// <summary>
        /// Uses the same inclusive thresholds as getDeadWoodStanding, applied to the lying volume.
        /// </summary>
        protected VolumeLevel getDeadWoodLying(DeadWoodCategoryLimits limits, DeadWoodData deadWood = null)
        {
            if (deadWood == null) return VolumeLevel.None;

            var deadWoodLying = deadWood.VolumeLying;

            if (deadWoodLying <= limits.None) return VolumeLevel.None;
            if (deadWoodLying <= limits.Low) return VolumeLevel.Low;
            if (deadWoodLying <= limits.High) return VolumeLevel.High;
            return VolumeLevel.VeryHigh;
        }

        /// <summary>
        /// Looks at three periods: the current one, only when before is false because its treatment
        /// belongs to the after state, the previous one, and the one before that. No cutting in any
        /// of them, or residues extracted at a cutting in the previous period, gives None.
        /// Otherwise the checks below run in order and the first match decides the level.
        /// </summary>
        private HarvestResidueLevel getCuttingRest(TreatmentUnit tUnit, int period, bool before)
        {
            //CuttingRest = No cutting = No cutting (or thinning (gallring in Swedish), pre-commercial thinning (röjning), or regeneration cutting (föryngringsavverkning)) have occurred in the stand during the previous three years (no cuttings left residues).
            var ret = false;

            // cuttings this year?
            var isThinning = false;
            var isCleaning = false;
            var isFinalFelling = false;
            var residueExtracted = false;
            var residueExtractedFinalFelling = false;


            // last year?
            var isThinningLastPeriod = false;
            var isCleaningLastPeriod = false;
            var isFinalFellingLastPeriod = false;
            var residueExtractedLastPeriod = false;

            // 2 years ago?
            var isThinning2yftl = false;
            var isCleaning2yftl = false;
            var isFinalFelling2yftl = false;


            var treatmentsT = tUnit.Treatments[period];
            var treatmentsT_1 = tUnit.Treatments[period - 1];
            var treatmentsT_2 = tUnit.Treatments[period - 2];

            if (!before)
            {
                // this year (This is a result value - so use treatmentsT if used in connection to result).
                foreach (var treatment in treatmentsT)
                {
                    // When several thinning-type treatments carry cutting details, the last one in
                    // the list decides residueExtracted.
                    if (TreatmentCollection.IsOfTreatmentType(treatment.TreatmentType, TreatmentType.Thinning | TreatmentType.Selection, TreatmentType.OtherFelling))
                    {
                        isThinning = true;
                        if (treatment.CuttingDetails != null)
                            residueExtracted = treatment.CuttingDetails.HarvestResiduesExtracted;
                    }

                    // Kept once set, so a cleaning counts although other treatments follow it in
                    // the list, as do the flags for the earlier periods below.
                    isCleaning |= treatment.TreatmentType == TreatmentType.Cleaning;

                    if (TreatmentCollection.IsOfTreatmentType(treatment.TreatmentType,
                        TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees))
                    {
                        isFinalFelling = true;
                        if (treatment.CuttingDetails != null)
                            residueExtractedFinalFelling = treatment.CuttingDetails.HarvestResiduesExtracted;
                    }
                }
            }


            foreach (var treatment in treatmentsT_1)
            {
                isThinningLastPeriod |= TreatmentCollection.IsOfTreatmentType(treatment.TreatmentType, TreatmentType.Thinning | TreatmentType.Selection, TreatmentType.OtherFelling);
                isCleaningLastPeriod |= treatment.TreatmentType == TreatmentType.Cleaning;
                isFinalFellingLastPeriod |= TreatmentCollection.IsOfTreatmentType(treatment.TreatmentType, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
                // Once residueExtractedLastPeriod is true it stays true; it is read from
                // treatments with cutting details only after some cutting flag has been set.
                if ((isThinningLastPeriod || isCleaningLastPeriod || isFinalFellingLastPeriod) && !residueExtractedLastPeriod && treatment.CuttingDetails != null)
                    residueExtractedLastPeriod = treatment.CuttingDetails.HarvestResiduesExtracted;
            }

            foreach (var treatment in treatmentsT_2)
            {
                isThinning2yftl |= TreatmentCollection.IsOfTreatmentType(treatment.TreatmentType, TreatmentType.Thinning | TreatmentType.Selection, TreatmentType.OtherFelling);
                isCleaning2yftl |= treatment.TreatmentType == TreatmentType.Cleaning;
                isFinalFelling2yftl |= TreatmentCollection.IsOfTreatmentType(treatment.TreatmentType, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
            }
            // No harvest residues extracted = no cutting - (default).
            if (isThinning || isCleaning || isFinalFelling
                || isThinningLastPeriod || isCleaningLastPeriod || isFinalFellingLastPeriod
                || isThinning2yftl || isCleaning2yftl || isFinalFelling2yftl)
            {
                ret = true;
            }

            // Residues extracted at a cutting in the previous period give None, even when a final
            // felling this period left its residues.
            if (!ret || residueExtractedLastPeriod)
            {
                return HarvestResidueLevel.None;
            }

            // 1 year ago?
            if (isFinalFelling2yftl || isThinningLastPeriod || isCleaningLastPeriod || residueExtractedFinalFelling || residueExtracted || residueExtractedLastPeriod)
            //   A. If the residues from cuttings were extracted (the default) then the value should be "(A) Low". 
            {
                // Example: a thinning in the previous period without extraction gives Low, and so
                // does a final felling this period whose residues were extracted.
                return HarvestResidueLevel.Low;
            }

            //   B. If the residues were not extracted, then the range of possible values depends on how old the cuttings are.
            // Younger than two years?
            if (isFinalFellingLastPeriod || isThinning || isCleaning)
            {
                // Example: a final felling in the previous period with residues left, or a
                // thinning or cleaning this period without extraction, gives High.
                return HarvestResidueLevel.High;
            } 

            // Older than two years?
            if (isFinalFelling)
            {
                // Example: a final felling this period with residues left, and no thinning or
                // cleaning alongside it, gives VeryHigh.
                return  HarvestResidueLevel.VeryHigh;
            }

            // Reached when the only cuttings are a thinning or a cleaning two periods back; these
            // count as cuttings above but match none of the levels.
            return  HarvestResidueLevel.None;
        }

        /// <summary>
        /// Returns 0 when configuration excludes soil damage, or when the latest of the listed
        /// cuttings is missing or more than 30 years back. Otherwise it takes a base from soil
        /// moisture and scales it by exp(coefficient × years). Example: Wet soil without
        /// AvoidSoilDamage starts at 3, and a final felling 5 years ago with coefficient -0.23
        /// gives 3 × exp(-1.15) ≈ 0.95.
        /// </summary>
        private double getSoilDamage(TreatmentUnit tUnit, int period)
        {
            if (_recrConfig.ExcludeSoilDamageVariable)
                return 0;

         
            int treatmLocation;
            // 1 Is there any regeneration cuttings in the past 30 years?
            // Age based
            var yearsSinceLastRegeneration = tUnit.Treatments.GetYearsSinceLastTreatment(TreatmentType.Thinning |
                                                                   TreatmentType.FinalFelling | TreatmentType.OtherFelling | 
                                                                   TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees |
                                                                   TreatmentType.RemovalOfOverstorey, null, period);

            if (yearsSinceLastRegeneration == null || yearsSinceLastRegeneration > 30)
                return 0;

            var treatment = tUnit.Treatments.FindTreatment( TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, out treatmLocation);

            var stumpExtraction =  false;
            double? yearsSinceFinalFelling = null;
            double? yearsSinceSoilPreperation = null;

            if (treatment != null )
            {
                yearsSinceFinalFelling = tUnit.Treatments.GetYearsSinceLastTreatment(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, null, period);

                // Stump extraction and soil preparation are looked up only when the final felling
                // is no further back than the latest listed cutting. Otherwise
                // yearsSinceFinalFelling is still set, so the decay below uses the FinalFelling
                // coefficient.
                if (yearsSinceFinalFelling != null && yearsSinceFinalFelling <= yearsSinceLastRegeneration.Value)
                {
                    stumpExtraction = treatment.CuttingDetails != null && treatment.CuttingDetails.StumpsExtracted;

                    // Get soil preperation after final felling
                    yearsSinceSoilPreperation = tUnit.Treatments.GetYearsSinceLastTreatment(TreatmentType.SoilPreparation, null, period);
                }
            }


            // Base scale: Dry 0, Mesic and MesicMoist 1, Moist 2, Wet 3, and any other code 1.
            // With AvoidSoilDamage, Mesic, MesicMoist and Moist become 0 and Wet becomes 1.
            double soilDamageScale;

            // Soil moisture code
            switch (tUnit.SiteData.SoilMoistCode)
            {
                case Teldevex.Heureka.DomainLayer.CommonForestModels.SoilMoistureType.Dry:
                    soilDamageScale = (double)SoilDamageLevel.None;
                    break;
                case Teldevex.Heureka.DomainLayer.CommonForestModels.SoilMoistureType.Mesic:
                case Teldevex.Heureka.DomainLayer.CommonForestModels.SoilMoistureType.MesicMoist:
                    soilDamageScale = _recrConfig.AvoidSoilDamage ? (double)SoilDamageLevel.None : (double)SoilDamageLevel.Low;
                    break;
                case Teldevex.Heureka.DomainLayer.CommonForestModels.SoilMoistureType.Moist:
                    soilDamageScale = _recrConfig.AvoidSoilDamage ? (double)SoilDamageLevel.None : (double)SoilDamageLevel.High;
                    break;
                case Teldevex.Heureka.DomainLayer.CommonForestModels.SoilMoistureType.Wet:
                    soilDamageScale = _recrConfig.AvoidSoilDamage ? (double)SoilDamageLevel.Low : (double)SoilDamageLevel.VeryHigh;
                    break;
                default:
                    // We estimate that the soil damage on a 'Mesic' soil is 'Low'
                    soilDamageScale = (double)SoilDamageLevel.Low;
                    break;
            }

            // A base of 0 skips the decay. In C#, a comparison with a null nullable is false, so
            // each branch needs its years value to be present. The first branch that applies wins:
            // stump extraction, then soil preparation, then final felling, then the latest cutting
            // with the Thinning coefficient.
            if (soilDamageScale > 0)
            {
                if (yearsSinceFinalFelling >= 0 && stumpExtraction)
                {
                    soilDamageScale *= Math.Exp(_recrConfig.SoilDamageRecoveryCoefficients.StumpExtraction * (double)yearsSinceFinalFelling);
                }
                else if (yearsSinceSoilPreperation >= 0)
                {
                    soilDamageScale *= Math.Exp(
                        _recrConfig.SoilDamageRecoveryCoefficients.FinalFellingWithSoilPreperation *
                        (double)yearsSinceSoilPreperation);
                }
                else if (yearsSinceFinalFelling >= 0)
                {
                    soilDamageScale *= Math.Exp(
                        _recrConfig.SoilDamageRecoveryCoefficients.FinalFelling * (double)yearsSinceFinalFelling);
                }
                else if (yearsSinceLastRegeneration >= 0)
                {
                    soilDamageScale *= Math.Exp(_recrConfig.SoilDamageRecoveryCoefficients.Thinning * (double)yearsSinceLastRegeneration);
                }
            }

            return soilDamageScale;

        }


    }
}
