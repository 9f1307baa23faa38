/*
 * Shared part of the thinning simulators (the Hugin model, the older Heureka model). Thin and
 * SelectionFelling go through the thinnable plots of a treatment unit and, for each species class
 * of the specification, let the subclass remove stems from the trees that are thinning candidates:
 * trees of the class's species with residual stems, at least the minimum diameter, and neither
 * retained nor overstorey trees. Each plot is thinned by the stand grade, or by its own grade when
 * the guide decides per plot; the class intensities of the specification are scaled by the ratio
 * of the two. Plots that lose stems get the treatment, and the unit records it with the treated
 * area, as the cleaning simulator does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public abstract class ThinningSimulatorBase : IThinningSimulator
    {
        /// <summary>
        /// The tree variable that thinning grades are shares of.
        /// </summary>
        public enum ThinningVariable
        {
            BasalArea,
            Stems
        }

        protected ThinningSpecification.ThinningClassSpecification _currentClass;
        protected double _minDiameter;
        protected double _standGrade;

        protected ThinningSimulatorBase(TreatmentModelControlTable configuration)
        {
            Configuration = configuration;
            ThinVariable = ThinningVariable.BasalArea;
        }

        public TreatmentModelControlTable Configuration { get; }

        protected ThinningVariable ThinVariable { get; set; }

        /// <summary>
        /// Removes stems of the trees of one species class in one plot. totalThinningGrade is the
        /// grade of the plot; specification holds the class's share and shape.
        /// </summary>
        /// <summary>
        /// Thins the class's trees of a plot. The Hugin model overrides this; the older Heureka
        /// model thins by the grade and the class's form (relative diameter) instead.
        /// </summary>
        protected internal virtual bool Thin(TreeCollection trees, double totalThinningGrade, ThinningSpecification.ThinningClassSpecification specification)
        {
            return Thin(trees, totalThinningGrade, specification.Form);
        }

        /// <summary>
        /// The older Heureka model's thinning of a plot's trees by a grade and a form; models
        /// without it thin nothing here.
        /// </summary>
        protected internal virtual bool Thin(TreeCollection trees, double intensity, double form)
        {
            return false;
        }

        public virtual bool Thin(TreatmentUnit treatmentUnit, ThinningSpecification specification, bool enforced)
        {
            return thin(treatmentUnit, specification, TreatmentType.Thinning);
        }

        public virtual bool SelectionFelling(TreatmentUnit treatmentUnit, ThinningSpecification specification)
        {
            return thin(treatmentUnit, specification, TreatmentType.Selection);
        }

        private bool thin(TreatmentUnit treatmentUnit, ThinningSpecification specification, TreatmentType treatmentType)
        {
            var guide = specification.ThinningGuide;
            ThinVariable = guide?.ThinningVariable ?? ThinningVariable.BasalArea;
            _minDiameter = specification.MinDiameter;
            _standGrade = specification.Intensity;
            if (_standGrade <= 0)
            {
                return false;
            }

            var thinnedPlots = new List<PredictionUnit>();
            for (int i = 0; i < treatmentUnit.PredictionUnits.Count; i++)
            {
                PredictionUnit pu = treatmentUnit.PredictionUnits[i];
                if (!pu.Before.PlotType.HasFlag(PlotTypes.Trees))
                {
                    continue;
                }
                double grade = guide?.PlotThinningGrade != null && i < guide.PlotThinningGrade.Count
                    ? Math.Min(guide.PlotThinningGrade[i], specification.Intensity)
                    : _standGrade;
                if (grade <= 0)
                {
                    continue;
                }
                bool plotThinned = false;
                foreach (var classSpecification in specification.GetClasses())
                {
                    _currentClass = classSpecification;
                    plotThinned |= Thin(pu.Trees, grade, classSpecification);
                }
                if (plotThinned)
                {
                    thinnedPlots.Add(pu);
                }
            }
            _currentClass = null;

            if (thinnedPlots.Count == 0)
            {
                return false;
            }

            var thinningNumber = ThinningGuideBase.GetNumberOfThinnings(treatmentUnit, Configuration.FirstThinningThresholds, treatmentUnit.CurrentPeriod) == 0
                ? ThinningNumber.First : ThinningNumber.Later;
            Func<Treatment> createTreatment = () => new Treatment(treatmentType, specification.YearOffset,
                new Treatment.CuttingTreatmentDetails(_minDiameter, specification.ExtractHarvestResidues, Configuration.ThinningType,
                    thinningNumber, specification.Intensity * 100.0, false, 0, specification.IsBiofuelThinning));
            foreach (var pu in thinnedPlots)
            {
                pu.UpdateAfter(createTreatment());
            }
            var unitTreatment = createTreatment();
            unitTreatment.TreatedArea = thinnedPlots.Sum(pu => pu.Weight);
            treatmentUnit.Treatments.Add(unitTreatment);
            treatmentUnit.UpdateAfter();
            return true;
        }

        /// <summary>
        /// The weight of a tree in the chosen thinning variable: its basal area per hectare or
        /// its stems per hectare.
        /// </summary>
        protected Func<Tree, double> GetTreeVariable(ThinningVariable variable)
        {
            switch (variable)
            {
                case ThinningVariable.Stems:
                    return t => t.StemsResidual;
                default:
                    return t => t.BasalArea * t.StemsResidual;
            }
        }

        /// <summary>
        /// The factor that turns the class intensities, which were set for the stand grade, into
        /// intensities for a plot thinned by totalThinningGrade.
        /// </summary>
        protected double GetAdjustedThinningGrade(double totalThinningGrade, IEnumerable<Tree> trees, double classIntensity)
        {
            if (_standGrade <= 0 || classIntensity <= 0)
            {
                return 0.0;
            }
            return totalThinningGrade / _standGrade;
        }

        /// <summary>
        /// Whether a tree may be thinned in the class being handled.
        /// </summary>
        protected Func<Tree, bool> ThinningCandidate()
        {
            var species = _currentClass?.SpeciesSet;
            double minDiameter = _minDiameter;
            return t => t.StemsResidual > 0 && t.Diameter >= minDiameter &&
                        (species == null || species.Contains(t.SpeciesGroup)) &&
                        !t.IsTypeOf(TreeType.Retained) && !t.IsTypeOf(TreeType.Overstorey);
        }
    }
}
