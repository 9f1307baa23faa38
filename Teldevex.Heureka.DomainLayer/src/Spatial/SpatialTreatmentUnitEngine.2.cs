/*
 * Runs a treatment unit's simulation with an ISpatialModel handling the tree-level work, passed in
 * once at construction and kept for the engine's lifetime. Initialize resets or rewinds the unit
 * and then hands it to the spatial model. Grow lets the spatial model make the growth prognosis
 * before the period is advanced by five years. Thinning, fertilizing and height and volume
 * assignment go to the spatial model alone. Regeneration, cleaning and final felling run the base
 * engine first and then the matching spatial step.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;


namespace Teldevex.Heureka.DomainLayer.Spatial
{
    public class SpatialTreatmentUnitEngine : TreatmentUnitEngine
    {
        /// <summary>
        /// Spatial model used by every override below; it is assigned only in the constructor.
        /// </summary>
        ISpatialModel _spatialModel;
        public SpatialTreatmentUnitEngine(IControlCategory us, IControlCategory domainCategory,
                                        ISpatialModel spatialModel,DBInfo dbInfo)
            : base(us,domainCategory, dbInfo)
        {
            _spatialModel = spatialModel;
        }
        public override void Initialize(Forest.TreatmentUnit tUnit, bool applyTreatmentProposals = false, bool keepSimulatedTrees=false)
        {
            // The control category is set before the unit is reset or rewound, so both paths start
            // from this engine's setting.
            tUnit.TreatmentControlCategory = ISetting;
            // Keeping simulated trees rewinds the unit to period 0 with Back(0); otherwise Reset
            // rebuilds it.
            if (keepSimulatedTrees)
            {
                tUnit.Back(0);
            }
            else
            {
                tUnit.Reset();
            }
            // The spatial model is initialized only after the reset or rewind. UpdateBefore and
            // AssignHeightAndVolume then work on the state it produced.
            _spatialModel.Initialize(this.ProductionModel, tUnit);
            tUnit.UpdateBefore();
            AssignHeightAndVolume(tUnit, true);
        }

        /// <summary>
        /// Grow the TUnit 5 yrs, assign height and volume
        /// </summary>
        /// <param name="t"></param>
        /// <param name="calculateBiomass"></param>
        public override void Grow(TreatmentUnit t, bool calculateBiomass = true)
        {
            // The growth prognosis comes first, then CalculateNextPeriod advances the unit by a
            // 5-year step. The control category is assigned again after the period has moved on.
            _spatialModel.PrognosGrowth(Configuration,this.ProductionModel, t);
            CalculateNextPeriod(t, 5);
            t.TreatmentControlCategory = ISetting;

            AssignHeightAndVolume(t, calculateBiomass);
            t.AdjustGrowth(false);
        }

        public override bool Thin(TreatmentUnit treatmentUnit,  ThinningSpecification specification,
                                IThinningGuide thinningGuide = null, bool enforced = false, bool updateSpecification = true)
        {
            // The specification is refreshed as a thinning only when updateSpecification is true;
            // otherwise the caller's specification is used as given.
            if (updateSpecification)
            {
                specification.Update(Configuration, thinningGuide, treatmentUnit, TreatmentType.Thinning);
            }
            // The result comes entirely from the spatial model; the base Thin is not called.
            return _spatialModel.Thin(this.ProductionModel, treatmentUnit, specification,this);
        }

        public override void SimulateRegeneration(TreatmentUnit treatmentUnit, RegenerationSpecification specification, IList<double> yearsToStartPeriod)
        {
            // Base regeneration runs first so the spatial model plants into the regenerated unit.
            base.SimulateRegeneration(treatmentUnit, specification, yearsToStartPeriod);
            _spatialModel.Plant(treatmentUnit);
        }

        public override bool Fertilize(TreatmentUnit treatmentUnit)
        {
            // The spatial model does all of the fertilizing, and this override returns true on
            // every call.
            _spatialModel.Fertilize(treatmentUnit,this, AgeSetting);
            return true;
        }

        public override bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0.0)
        {
            // The spatial cleaning runs only when the base cleaning reports success. Otherwise
            // false is returned and the spatial model is left untouched.
            if (base.Clean(treatmentUnit, recStem, yearOffset))
            {
                _spatialModel.Clean(treatmentUnit);
                return true;
            }
            return false;
       }

        public override bool DoFinalFelling(TreatmentUnit treatmentUnit,FinalFellingSpecification specification)
        {
            // The spatial final felling runs whatever the base result is, and the returned value
            // is the base engine's.
            bool ok = base.DoFinalFelling(treatmentUnit, specification);
            _spatialModel.DoFinalFelling(treatmentUnit);
            return ok;
        }

        public float[] GetThinning(TreeCollection trees, double intensity, double form)
        {
            // Each call builds a new simulator from the engine's Configuration.
            HeurekaThinningSimulator htm = new HeurekaThinningSimulator(Configuration);
            return htm.GetThinning( trees, intensity, form);
        }

        protected override void AssignDiameterToPlants(PredictionUnit p)
        {
            _spatialModel.AssignAgeAndDiameterToPlants(this.ProductionModel, p);
        }


        protected override void AssignHeightAndVolume(PredictionUnit p, bool calculateBiomass)
        {
            _spatialModel.AssignHeightAndVolume(this.ProductionModel, p);
        }
    }
}
