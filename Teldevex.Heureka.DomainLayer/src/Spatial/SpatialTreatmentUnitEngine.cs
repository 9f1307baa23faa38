/*
 * Runs treatment unit simulation through a spatial model while reusing the general engine's period
 * handling. Each override lets the base engine or the stored spatial model, or both, do the work,
 * in a fixed order. Initialization resets or trims the unit before the spatial model sets it up.
 * Growth lets the spatial model project the trees before the period advances and heights and
 * volumes are assigned. Regeneration, cleaning and final felling run the base logic first and then
 * tell the spatial model. Thinning and fertilization are handled by the spatial model alone.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.Spatial
{
    public class SpatialTreatmentUnitEngine : TreatmentUnitEngine
    {
        #region Data members

        /// <summary>
        /// Set once in the constructor. Every spatial step below goes through it, so it must not be
        /// null.
        /// </summary>
        private ISpatialModel _spatialModel;
        #endregion

        #region Constructors

        public SpatialTreatmentUnitEngine(IControlCategory us, IControlCategory domainCategory, ISpatialModel spatialModel, DBInfo dbInfo)
            : base(us, domainCategory, dbInfo)
        {
            _spatialModel = spatialModel;
        }
        #endregion

        #region Method overrides

        public override void Initialize(TreatmentUnit tUnit, bool applyTreatmentProposals = false, bool keepSimulatedTrees = false)
        {
            // Sets the control category before anything else, so the reset and model
            // initialization that follow see this engine's settings.
            tUnit.TreatmentControlCategory = this.ISetting;
            // keepSimulatedTrees chooses between trimming with Back(0) and a full Reset. In both
            // cases the spatial model is initialized afterwards.
            if (keepSimulatedTrees)
            {
                // If the treatment unit is in projection, keep what has been assigned while removing the back part.
                tUnit.Back(0);
            }
            else
            {
                // if we just start the treatment unit, tabula rasa!!
                tUnit.Reset();
            }
            // The spatial model is set up only after the reset, so it starts from the cleared or
            // trimmed state.
            _spatialModel.Initialize(this.ProductionModel, tUnit);
            // The before summary is refreshed before heights and volumes are assigned with biomass
            // enabled.
            tUnit.UpdateBefore();
            AssignHeightAndVolume(tUnit, true);
        }


        /// <summary>
        /// performs the calculations for a periodic progress simulation for a <see cref="TreatmentUnit"/>
        /// </summary>
        /// <param name="t">The treatment unit to use in the simulation</param>
        public override void Grow(TreatmentUnit t, bool calculateBiomass = true)
        {
            // The spatial model projects growth first, and only then does the base engine advance
            // the period with 5.0.
            _spatialModel.PrognosGrowth(this.Configuration,  this.ProductionModel, t);
            CalculateNextPeriod(t, 5.0);

            // The control category is assigned again after the period advance and before heights,
            // volumes and growth adjustment.
            t.TreatmentControlCategory = this.ISetting;
            AssignHeightAndVolume(t, calculateBiomass);
            t.AdjustGrowth(false);
        }

        public override bool Thin(TreatmentUnit treatmentUnit, ThinningSpecification specification, IThinningGuide thinningGuide = null, bool enforced = false, bool updateSpecification = true)
        {
            // When updateSpecification is false, the caller's specification is used unchanged.
            if (updateSpecification)
            {
                specification.Update(this.Configuration, thinningGuide, treatmentUnit, TreatmentType.Thinning);
            }

            // Thinning is left entirely to the spatial model, which receives this engine as well.
            // Its result is returned directly, and enforced is not passed on.
            return _spatialModel.Thin( this.ProductionModel, treatmentUnit, specification, this);
        }

        public override void SimulateRegeneration(TreatmentUnit treatmentUnit, RegenerationSpecification specification, IList<double> yearsToStartPeriod)
        {
            // Base regeneration runs first, and the spatial model then plants on the updated unit.
            base.SimulateRegeneration(treatmentUnit, specification, yearsToStartPeriod);
            _spatialModel.Plant(treatmentUnit); 
        }

        /// <summary>
        /// Fertilizes using the spatial model. Always returns true.
        /// </summary>
        public override bool Fertilize(TreatmentUnit treatmentUnit)
        {
            // The spatial model fertilizes with this engine and its age setting. There is no
            // failure path, so callers always get true.
            _spatialModel.Fertilize(treatmentUnit, this, this.AgeSetting);
            return true;
        }
        public override bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0)
        {
            // The spatial model only cleans when the base clean reports success. Otherwise false
            // is returned and the spatial model is not called.
            if (base.Clean(treatmentUnit, recStem, yearOffset))
            {
                _spatialModel.Clean(treatmentUnit);
                return true;
            }
            return false;
        }

        public override bool DoFinalFelling(TreatmentUnit treatmentUnit,
            FinalFellingSpecification specification)
        {
            bool retBool = base.DoFinalFelling(treatmentUnit, specification);
            // The spatial model is informed even when base felling returned false. The returned
            // value is the base result.
            _spatialModel.DoFinalFelling(treatmentUnit);

            return retBool;
        }

        public float[] GetThinning(TreeCollection trees, double intensity, double form)
        {
            // The fractions come from the thinning simulator's function with the engine's
            // configuration, on the scales HeurekaThinningSimulator.Thin passes.
            return HeurekaThinningSimulator.GetThinning(trees, trees.After.BasalArea * 10000, trees.After.BasalAreaSqr * 100000000,
                trees.After.NoOfStems, intensity, form, Configuration.UMin, Configuration.UMax, Configuration.Tolerance,
                Configuration.MinDiameterThinning);
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Assigns age and diameter to new plants using the spatial model.
        /// </summary>
        protected override void AssignDiameterToPlants(PredictionUnit p)
        {
            // Plant age and diameter come from the spatial model, which replaces the base engine's
            // assignment.
            _spatialModel.AssignAgeAndDiameterToPlants(this.ProductionModel, p);
        }

        protected override void AssignHeightAndVolume(PredictionUnit p, bool calculateBiomass)
        {
            // Height and volume are assigned only through the spatial model. The calculateBiomass
            // argument is not passed on.
            _spatialModel.AssignHeightAndVolume(this.ProductionModel, p);
        }
        #endregion
    }
}
