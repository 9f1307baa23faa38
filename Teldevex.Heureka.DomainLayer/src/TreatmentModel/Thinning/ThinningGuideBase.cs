/*
 * Shared machinery for thinning guides: holds the settings, treatment unit, dominant height and
 * guide outputs, and decides whether a thinning may be applied. Subclasses supply
 * SetThinningGuide, SetThinningGrade and PredictionUnitValue; IsThinningApplicable runs a fixed
 * sequence of checks and returns the first failing status, and EnoughPlots weighs the prediction
 * units that pass the virtual PlotShouldBeThinned. GetNumberOfThinnings counts past thinnings for
 * the first-thinning height limit, and GetThinningGuideMessage maps each status to text.
 * Strip-road proportions are derived from stem counts and read TreatmentUnit, so it must be
 * assigned before they are computed.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    using System;
    using System.Linq;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.DomainLayer.Properties;
    using System.Collections.Generic;

    public abstract class ThinningGuideBase : IThinningGuide
    {
        public double MinThinningDiameter { get; set; }
        public double RelativeAge { get; set; }

        public ThinningSimulatorBase.ThinningVariable ThinningVariable { get; protected set; }

        public TreatmentModelControlTable Settings { get; protected set; }

        /// <summary>
        /// Set by subclasses; the base PlotShouldBeThinned compares each plot's value with 90 % of
        /// it.
        /// </summary>
        public double MinValueBeforeThinning { get; protected set; }

        public double TargetValueAfterThinning { get; protected set; }

        /// <summary>
        /// Compared with Settings.MinThinningIntensity in IsThinningApplicable when the guide check
        /// is requested.
        /// </summary>
        public double ThinningIntensity { get; protected set; }

        public double ThinningIntensityUncorrected { get; protected set; }

        public double DomHeight { get; protected set; }

        public TreatmentUnit TreatmentUnit { get; protected set; }

        public double StripRoadAreaProportion { get; set; }

        /// <summary>
        /// Per-plot thinning proportions, indexed like TreatmentUnit.PredictionUnits when a
        /// subclass fills it.
        /// </summary>
        public IList<double> PlotThinningGrade { get; set; }

        #region Constructors

        /// <summary>
        /// Leaves TreatmentUnit and DomHeight unset; a subclass assigns them later through
        /// SetThinningGuide.
        /// </summary>
        internal ThinningGuideBase(double minThinningDiameter, TreatmentModelControlTable settings)
        {
            MinThinningDiameter = minThinningDiameter;
            Settings = settings;
        }

        protected ThinningGuideBase(TreatmentUnit treatmentUnit, double domHeight, double minThinningDiameter, TreatmentModelControlTable settings)
            : this(minThinningDiameter, settings)
        {
            // TreatmentUnit is assigned before GetStripRoadAreaProportion because that computation
            // reads it.
            TreatmentUnit = treatmentUnit;
            DomHeight = domHeight;
            StripRoadAreaProportion = GetStripRoadAreaProportion(treatmentUnit);
        }

        #endregion Constructors

        public double GetStripRoadAreaProportion(TreatmentUnit treatmentUnit)
        {
            return stripRoadAreaProportion(treatmentUnit.Before.NoOfStems);
        }

        public double GetStripRoadAreaProportion(PredictionUnit predictionUnit)
        {
            return stripRoadAreaProportion(predictionUnit.Trees.Before.NoOfStems);
        }

        /// <summary>
        /// Estimates mean stem spacing as 100/sqrt(stems) and charges the part of the strip-road
        /// width not covered by that spacing; e.g. 2500 stems give spacing 2.0, and a width of 4
        /// with roads 20 apart gives (4-2)/20 = 0.1.
        /// </summary>
        private double stripRoadAreaProportion(double stems)
        {
            if(TreatmentUnit.Before.YoungStandNotThinned)
                return 0;
            // Zero stems make the spacing infinite, so the width difference clamps to 0 and the
            // result is 0.
            var distanceBetweenStems = 100.0 / Math.Sqrt(stems); // ha

            double retVar = 0.0;
            // Without strip-road harvesting or with a non-positive road spacing the proportion
            // stays 0, which also avoids dividing by zero.
            if (Settings.HarvestStriproads && !TreatmentUnit.Before.YoungStandNotThinned && Settings.DistanceBetweenStripRoads > 0)
            {
                retVar = Math.Max(Settings.StripRoadWidth - distanceBetweenStems, 0.0) / Settings.DistanceBetweenStripRoads;
            }
            return retVar;
        }

        public abstract void SetThinningGuide(TreatmentUnit treatmentUnit, double domHeight);

        /// <summary>
        /// Runs the guide-dependent checks with no minimum final-felling age or relative age.
        /// </summary>
        public ThinningGuideStatus IsThinningApplicable()
        {
            return IsThinningApplicable(true);
        }

        public ThinningGuideStatus IsThinningApplicable(bool checkThinningGuide)
        {
            return IsThinningApplicable(checkThinningGuide, null, null);
        }

        public ThinningGuideStatus IsThinningApplicable(double? minFinalFellingAge, double? relativeAge)
        {
            return IsThinningApplicable(true, minFinalFellingAge, relativeAge);
        }

        /// <summary>
        /// The first failure wins, so the height tests come before anything that reads
        /// TreatmentUnit; passing checkThinningGuide as false skips only the intensity and
        /// plot-count tests.
        /// </summary>
        public virtual ThinningGuideStatus IsThinningApplicable(bool checkThinningGuide, double? minFinalFellingAge,
            double? relativeAge)
        {
            // check minimum dominant height
            if (DomHeight < Settings.MinHeightThinning)
            {
                return ThinningGuideStatus.DominantHeightTooLow;
            }

            if (DomHeight >= Settings.MaxHeightAnyThinning)
            {
                return ThinningGuideStatus.DominantHeightTooHigh;
            }

            // Also guards against a null TreatmentUnit, which the later checks dereference; a
            // basal area of exactly 5 counts as too small.
            if (TreatmentUnit == null || TreatmentUnit.Before.BasalArea <= 5)
            {
                return ThinningGuideStatus.BasalAreaTooSmall;
            }

            if (TooOldForThinning(minFinalFellingAge, ref relativeAge))
            {
                return ThinningGuideStatus.RelativeAgeTooHigh;
            }

            if (NotEnoughSpeciesProportionForThreshold(TreatmentUnit)) 
            {
                return ThinningGuideStatus.SpeciesVolumeTooLow;
            }

            if (checkThinningGuide && ThinningIntensity < Settings.MinThinningIntensity)
            {
                return ThinningGuideStatus.ThinningGradeTooSmall;
            }

            // The first-thinning height limit applies only while no thinning is counted;
            // GetNumberOfThinnings may count one for sparse untreated stands and so lift this
            // limit.
            if (GetNumberOfThinnings(TreatmentUnit, Settings.FirstThinningThresholds, TreatmentUnit.CurrentPeriod) == 0 &&
                DomHeight >= Settings.MaxHeightFirstThinning) // check on "first" thinning
            {
                return ThinningGuideStatus.DominantHeightTooHighFirstThinning;
            }            
            
            if (checkThinningGuide && !EnoughPlots())
            {
                return ThinningGuideStatus.TooFewThinnablePlots;
            }

            return ThinningGuideStatus.OK;
        }

        /// <summary>
        /// A supplied relativeAge wins; otherwise mean total age excluding overstorey is divided by
        /// 1.1 times the minimum final-felling age, e.g. 55/(1.1*50) = 1.0, and without that age
        /// RelativeAge.GetRelativeAge is used. The result is written back through ref so the caller
        /// can reuse it.
        /// </summary>
        public bool TooOldForThinning(double? minFinalFellingAge, ref double? relativeAge)
        {
            var relAge = relativeAge ?? (minFinalFellingAge.HasValue
                ? TreatmentUnit.Before.MeanAgeTotalExclOverstorey / (1.1 * minFinalFellingAge.Value)
                : Teldevex.Heureka.DomainLayer.TreatmentModel.RelativeAge.GetRelativeAge(TreatmentUnit));

            relativeAge = relAge;
            return relAge > Settings.MaxRelativeAgeThinning;
        }

        /// <summary>
        /// Example: plot weights 0.3, 0.3 and 0.4 with the last two thinnable give 0.7/1.0, which
        /// passes a MinPropThinnablePlots of 0.5.
        /// </summary>
        public bool EnoughPlots()
        {
            double thinnablePlotWeights = 0.0;
            double weights = 0.0;
            foreach (PredictionUnit predictionUnit in TreatmentUnit.PredictionUnits)
            {
                // Impediment plots are left out of the denominator, so they do not lower the
                // proportion.
                if (!predictionUnit.Before.PlotType.HasFlag(PlotTypes.Impediment))
                {
                    weights += predictionUnit.Weight;
                }

                if (predictionUnit.Before.PlotType.HasFlag(PlotTypes.Trees)
                    && PlotShouldBeThinned(predictionUnit))
                {
                    thinnablePlotWeights += predictionUnit.Weight;
                }
            }
            // With no thinnable weight the method returns false before dividing, which also covers
            // a unit with no prediction units.
            if (thinnablePlotWeights <= float.Epsilon)
            {
                return false;
            }
            return thinnablePlotWeights / weights >= Settings.MinPropThinnablePlots;
        }

        /// <summary>
        /// Requires a tree plot whose largest diameter reaches MinThinningDiameter; with
        /// MinValueBeforeThinning at 20, for example, a plot value of 18 still qualifies.
        /// </summary>
        public virtual bool PlotShouldBeThinned(PredictionUnit predictionUnit)
        {
            if (!predictionUnit.Before.PlotType.HasFlag(PlotTypes.Trees))
            {
                return false;
            }

            if (predictionUnit.Trees.Before.MaxDiameter < MinThinningDiameter)
            {
                return false;
            }
            // Only include plots that reach at least 90 % of the minimum value before thinning
            return PredictionUnitValue(predictionUnit) >= 0.9 * MinValueBeforeThinning;
        }

        /// <summary>
        /// True only when the threshold is enabled, the unit's current-period volume is positive
        /// and the configured species group's share is below MinProportion, e.g. 30 of 100 against
        /// a minimum of 0.4.
        /// </summary>
        public bool NotEnoughSpeciesProportionForThreshold(TreatmentUnit tUnit) 
        {
            if (!Settings.ThinningSpeciesProportionThreshold.EnableThreshold)
                return false;

            var data = tUnit.GetBefore(tUnit.CurrentPeriod);

            if (data.Volume <= 0)
                return false;

            return (data.SpeciesVolume[Settings.ThinningSpeciesProportionThreshold.SpeciesGroup] / data.Volume) < Settings.ThinningSpeciesProportionThreshold.MinProportion;
        }

        /// <summary>
        /// Gets the enforced thinning criteria.
        /// </summary>
        /// <value>
        /// The enforced thinning criteria.
        /// </value>
        public virtual EnforcedThinningCriteria EnforcedThinningCriteria => EnforcedThinningCriteria.BasalArea;

        public abstract void SetThinningGrade(TreatmentUnit treatmentUnit);

        /// <summary>
        /// Statuses without a case here, such as SpeciesVolumeTooLow, receive the default text.
        /// </summary>
        public string GetThinningGuideMessage(ThinningGuideStatus code)
        {
            string message;

            switch (code)
            {
                case ThinningGuideStatus.OK:
                    message = "Thinning is applicable";
                    break;

                case ThinningGuideStatus.DominantHeightTooLow:
                    message = Resources.ThinningGuideBase_statusDominantHeightTooLow;
                    break;

                case ThinningGuideStatus.TooFewThinnablePlots:
                    message = "Too few thinnable plots (fewer than parameter \"Min Prop. Thinnable Plots\" in control table TreatmentModel)";
                    break;

                case ThinningGuideStatus.DominantHeightTooHigh:
                    message = "Dominant height is too high (higher than parameter \"Max Height Any Thinning\" in control table TreatmentModel)";
                    break;

                case ThinningGuideStatus.DominantHeightTooHighFirstThinning:
                    message = "Dominant height is too high for first thinning (higher than parameter \"Max Height First Thinning\" in control table TreatmentModel)";
                    break;

                case ThinningGuideStatus.ThinningGradeTooSmall:
                    message = "Thinning grade is zero or too small (less than parameter \"Min Thinning Grade\" in control table TreatmentModel). Basal area may be below upper field or line.";
                    break;

                case ThinningGuideStatus.RelativeAgeTooHigh:
                    message = "Relative age is too high (higher than parameter \"Max Relative Age\" in control table TreatmentModel)";
                    break;


                case ThinningGuideStatus.BasalAreaTooSmall:
                    message = "Basal area is too small for thinning";
                    break;

                case ThinningGuideStatus.NotApplicable:
                    message = "Thinning does not meet some of the criteria";
                    break;

                default:
                    message = "Thinning guide crieria not met";
                    break;
            }
            return message;
        }

        protected abstract double PredictionUnitValue(PredictionUnit predictionUnit);


        /// <summary>
        /// Counts thinnings from the treatment history and may add one: an untreated pine or spruce
        /// stand with relative age above 0.4 whose weighted stem count is below that species'
        /// threshold counts as already thinned, e.g. 1200 stems against a pine threshold of 1500
        /// turns 0 into 1.
        /// </summary>
        public static int GetNumberOfThinnings(TreatmentUnit tUnit, FirstThinningThresholds thresholds, int period, double? relativeAge = null)
        {
            int noOfThinnings = tUnit.Treatments.Occurences(period, TreatmentType.Thinning, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);

            // A match is taken to exist when Find returns more than -1.
            bool hasStandEstablishment =
                tUnit.Treatments.Find(tUnit.CurrentPeriod,
                    TreatmentType.Planting | TreatmentType.Cleaning | TreatmentType.FinalFelling |
                    TreatmentType.NaturalRegeneration | TreatmentType.Sowing |
                    TreatmentType.FinalFellingSeedTrees | TreatmentType.ExtensiveRegeneration,
                    tUnit.CurrentPeriod) > -1;

            int otherTreatments =
                   tUnit.Treatments.Occurences(-1, TreatmentType.Planting | TreatmentType.Cleaning | TreatmentType.Thinning |
                                                                   TreatmentType.FinalFelling | TreatmentType.SoilPreparation |
                                                                   TreatmentType.Fertilization | TreatmentType.OtherFelling |
                                                                   TreatmentType.Ditching | TreatmentType.Selection | TreatmentType.Burning |
                                                                   TreatmentType.Pruning | TreatmentType.Fencing |
                                                                   TreatmentType.NaturalRegeneration | TreatmentType.Sowing |
                                                                   TreatmentType.FinalFellingSeedTrees  | TreatmentType.RemovalOfOverstorey |
                                                                   TreatmentType.ClosingDitch | TreatmentType.StumpExtraction | TreatmentType.HarvestResiduesExtraction |
                                                                   TreatmentType.NatureConservationUnderstoreyCleaning,
                       TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees); // Ignore final fellings that are conducted at the same time

            // A missing relative age is computed for the requested period, not necessarily the
            // current one.
            if (!relativeAge.HasValue)
            {
                relativeAge = Teldevex.Heureka.DomainLayer.TreatmentModel.RelativeAge.GetRelativeAge(tUnit, period);
            }

            // first thinning assumed not yet executed if no stand establishment (or other treatment) has yet been executed
            if (!hasStandEstablishment && otherTreatments == 0 && relativeAge > 0.4 &&
                (tUnit.SiteData.SiteIndexSpecies == SpeciesGroupCode.Pine || tUnit.SiteData.SiteIndexSpecies == SpeciesGroupCode.Spruce))
            {
                // When an earlier thinning is found, stems are read at period minus Find's result,
                // e.g. period 5 and a result of 3 read GetBefore(2).
                int thinPeriod = period;
                int prevThinningPeriod = tUnit.Treatments.Find(period, TreatmentType.Thinning, period);
                if (prevThinningPeriod > -1)
                {
                    thinPeriod = period - prevThinningPeriod;
                }

                // Stem counts are summed over prediction units, each weighted by its plot weight.
                double stems = tUnit.PredictionUnits.Sum(p => p.Trees.GetBefore(thinPeriod).NoOfStems * p.Weight);

                switch (tUnit.SiteData.SiteIndexSpecies)
                {
                    case SpeciesGroupCode.Pine:
                        if (stems < thresholds.PineThreshold)
                        {
                            noOfThinnings++; // Increase number of thinnings to receive "First thinning" intensities (located in thinning guide settings)
                        }
                        break;
                    case SpeciesGroupCode.Spruce:
                        if (stems < thresholds.SpruceThreshold)
                        {
                            noOfThinnings++; // Increase number of thinnings to receive "First thinning" intensities (located in thinning guide settings)
                        }
                        break;
                }
            }

            return noOfThinnings;
        }
    }
}
