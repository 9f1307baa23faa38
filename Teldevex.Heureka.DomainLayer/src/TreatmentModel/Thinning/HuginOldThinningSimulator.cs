/*
 * The old Hugin thinning, steered by the five selection control parameters instead of rows per
 * species. It is used when a thinning configuration has no species rows of its own. The grade of
 * the stand is split between deciduous trees and conifers by ThinMoreDeciduousThanConifers, and
 * the conifers' grade between spruce and pine (with contorta and larch) by ThinMoreSpruceThanPine,
 * each split weighted by basal area in the same way as the Hugin simulator splits a grade between
 * diameter classes. Each species group is then thinned by the Hugin simulator with the remaining
 * three parameters as its above/below and class shape. A seed-tree final felling fells all trees
 * of other species from the minimum diameter and thins the retained species by the given share.
 */
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public class HuginOldThinningSimulator : HuginThinningSimulator
    {
        private static readonly SpeciesGroupCode[] Pines = { SpeciesGroupCode.Pine, SpeciesGroupCode.Contorta, SpeciesGroupCode.Larch };
        private static readonly SpeciesGroupCode[] Spruces = { SpeciesGroupCode.Spruce };

        private readonly SelectionControlParameters _parameters;

        public HuginOldThinningSimulator(TreatmentModelControlTable configuration)
            : this(configuration, configuration.ThinningConfigurationManager.ThinningConfiguration.OldHuginThinningParametersLater)
        {
        }

        public HuginOldThinningSimulator(TreatmentModelControlTable configuration, SelectionControlParameters parameters)
            : base(configuration)
        {
            _parameters = parameters ?? new SelectionControlParameters();
        }

        public override bool Thin(TreatmentUnit treatmentUnit, ThinningSpecification specification, bool enforced)
        {
            addSpeciesClasses(treatmentUnit, specification);
            return base.Thin(treatmentUnit, specification, enforced);
        }

        public override bool SelectionFelling(TreatmentUnit treatmentUnit, ThinningSpecification specification)
        {
            addSpeciesClasses(treatmentUnit, specification);
            return base.SelectionFelling(treatmentUnit, specification);
        }

        private void addSpeciesClasses(TreatmentUnit treatmentUnit, ThinningSpecification specification)
        {
            specification.ResetClasses();
            var basalArea = treatmentUnit.After.SpeciesBasalAreaExclOverstorey;
            var all = SpeciesCollectionBase<double>.Keys.Where(sp => sp != SpeciesGroupCode.Unknown).ToList();
            var pines = all.Where(Pines.Contains).ToList();
            var spruces = all.Where(Spruces.Contains).ToList();
            var deciduous = all.Except(pines).Except(spruces).ToList();

            double total = all.Sum(sp => basalArea[sp]);
            if (total <= 0)
            {
                return;
            }
            double pineBa = pines.Sum(sp => basalArea[sp]), spruceBa = spruces.Sum(sp => basalArea[sp]);
            double coniferBa = pineBa + spruceBa, deciduousBa = total - coniferBa;
            double grade = specification.Intensity;

            distributeThinningGradeBetweenClasses(grade, deciduousBa / total, coniferBa / total,
                _parameters.ThinMoreDeciduousThanConifers, out double deciduousGrade, out double coniferGrade);
            double spruceGrade = 0, pineGrade = 0;
            if (coniferBa > 0)
            {
                distributeThinningGradeBetweenClasses(coniferGrade, spruceBa / coniferBa, pineBa / coniferBa,
                    _parameters.ThinMoreSpruceThanPine, out spruceGrade, out pineGrade);
            }

            addClass(specification, deciduous, basalArea, deciduousGrade);
            addClass(specification, spruces, basalArea, spruceGrade);
            addClass(specification, pines, basalArea, pineGrade);
        }

        private void addClass(ThinningSpecification specification, IList<SpeciesGroupCode> species, SpeciesCollection basalArea, double intensity)
        {
            double before = species.Sum(sp => basalArea[sp]);
            if (before <= 0 || intensity <= 0)
            {
                return;
            }
            specification.AddClassSpecification(new KeySet<SpeciesGroupCode>(species), before, before * (1 - intensity), intensity,
                1.0, _parameters.ThinMoreFromAboveThanFromBelow, _parameters.ThinMoreLargeWithinLarge, _parameters.ThinMoreLargeWithinSmall);
        }

        /// <summary>
        /// Fells the trees of the other species from minDiameter and the retained species by
        /// intensity, records the felling on the thinned plots and on the unit, and tells whether
        /// any stems were felled.
        /// </summary>
        public new bool SeedTreeFinalFelling(TreatmentUnit treatmentUnit, double minDiameter, double intensity, Treatment seedTreeFinalFelling, SpeciesGroupCode retainedSpecies)
        {
            var retained = new KeySet<SpeciesGroupCode> { retainedSpecies };
            var specification = new ThinningSpecification(1, false, minDiameter);
            // The retained species is thinned by the felling's own share, as a thinning of that grade.
            _standGrade = intensity;
            _minDiameter = minDiameter;
            var felled = new List<PredictionUnit>();
            foreach (PredictionUnit pu in treatmentUnit.PredictionUnits)
            {
                bool plotFelled = false;
                foreach (Tree tree in pu.Trees.Valid)
                {
                    if (tree.SpeciesGroup != retainedSpecies && tree.Diameter >= minDiameter && tree.StemsResidual > 0 &&
                        !tree.IsTypeOf(TreeType.Retained))
                    {
                        tree.StemsResidual = 0;
                        plotFelled = true;
                    }
                }
                if (intensity > 0)
                {
                    double before = pu.Trees.After.SpeciesBasalAreaExclOverstorey[retainedSpecies];
                    specification.ResetClasses();
                    specification.AddClassSpecification(retained, before, before * (1 - intensity), intensity, 1.0,
                        _parameters.ThinMoreFromAboveThanFromBelow, _parameters.ThinMoreLargeWithinLarge, _parameters.ThinMoreLargeWithinSmall);
                    _currentClass = specification.GetClasses()[0];
                    plotFelled |= Thin(pu.Trees, intensity, _currentClass);
                }
                if (plotFelled)
                {
                    felled.Add(pu);
                }
            }
            if (felled.Count == 0)
            {
                return false;
            }
            foreach (var pu in felled)
            {
                pu.UpdateAfter(seedTreeFinalFelling);
            }
            seedTreeFinalFelling.TreatedArea = felled.Sum(pu => pu.Weight);
            treatmentUnit.Treatments.Add(seedTreeFinalFelling);
            treatmentUnit.UpdateAfter();
            return true;
        }
    }
}
