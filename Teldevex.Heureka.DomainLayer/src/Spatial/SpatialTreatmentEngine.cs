/*
 * Runs the TreatmentEngine's simulation steps with spatially sensitive work delegated to an
 * injected ISpatialModel. Initialization and growth go to the model, followed by height and volume
 * assignment, which this class also routes to the model. Thinning, fertilizing and plant
 * assignment go to the model alone. Regeneration, cleaning and final felling run the base engine
 * first and then let the model act on the unit.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.Operations;
using Teldevex.Heureka.DomainLayer.ProductionModel;

using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilizing;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;

namespace Teldevex.Heureka.DomainLayer.Spatial
{
    /// <summary>
    /// Overrides some TreatmentEngine behavior to change
    /// growth functions to spatially sensitive functions.
    /// </summary>
	public class SpatialTreatmentEngine : TreatmentEngine
	{
		/// <summary>
		/// This field is assigned only by the constructor, and every spatial step calls through it.
		/// </summary>
		private ISpatialModel _spatialModel;

        /// <summary>
        /// Constructs a SpatialTreatmentEngine.
        /// </summary>
		public SpatialTreatmentEngine(Teldevex.Heureka.BaseLayer.ConfigurationHandling.IControlCategory us,
			Teldevex.Heureka.BaseLayer.ConfigurationHandling.IControlCategory domainCategory,
			ISpatialModel spatialModel, DBInfo dbInfo) : base(us, domainCategory, dbInfo)
		{
			_spatialModel = spatialModel;
		}

        /// <summary>
        /// Initializes a treatment unit with spatial simulation specific functions.
        /// </summary>
        public override void Initialize(TreatmentUnit aTreatmentUnit, bool applyTreatmentProposals = false)
        {
            // The unit is reset and given this engine's control category before the spatial model
            // initializes it. The before state is then recomputed from the new stem numbers before
            // heights and volumes are assigned.
            aTreatmentUnit.Reset();
            aTreatmentUnit.TreatmentControlCategory = (Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory)ISetting;

            _spatialModel.Initialize(ProductionModel, aTreatmentUnit);
			
			aTreatmentUnit.UpdateBefore();		// Updates stand volume with new stem numbers

			AssignHeightAndVolume(aTreatmentUnit);
        }

        /// <summary>
        /// Grows a treatment unit one step with spatial simulation specific functions.
        /// </summary>
		public override void Grow(TreatmentUnit t)
		{
			// The spatial model grows the unit first. CalculateNextPeriod then runs with the
			// constant 5, before heights and volumes are reassigned and AdjustGrowth(false) runs.
			_spatialModel.PrognosGrowth(Configuration, ProductionModel, t);

			CalculateNextPeriod(t, 5);

			t.TreatmentControlCategory = (Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory)ISetting;
			AssignHeightAndVolume(t);
			t.AdjustGrowth(false);
		}

		public override bool Thin(TreatmentUnit treatmentUnit, ThinningSpecification specification, IThinningGuide thinningGuide = null, bool enforced = false, bool updateSpecification=true)
		{
			// When updateSpecification is false, the caller's specification is used as given.
			if (updateSpecification)
				specification.Update(Configuration, thinningGuide, treatmentUnit, TreatmentType.Thinning, null);

			return _spatialModel.Thin(ProductionModel, treatmentUnit, specification, this);

		}

		public override void SimulateRegeneration(TreatmentUnit treatmentUnit, RegenerationSpecification specification, System.Collections.Generic.List<double> yearsToStartPeriod)
		{
			// Base regeneration runs first, so the spatial model plants into the unit as the base
			// engine left it.
			base.SimulateRegeneration(treatmentUnit, specification, yearsToStartPeriod);

			_spatialModel.Plant(treatmentUnit);
		}

		public override bool Fertilize(TreatmentUnit treatmentUnit)
		{
			// This returns true whatever the spatial model does.
			_spatialModel.Fertilize(treatmentUnit, this, AgeSetting);

			return true;
		}

		public override bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0)
		{
			// The spatial model cleans only when base cleaning reports that it acted.
			if (base.Clean(treatmentUnit, recStem, yearOffset))
			{
				_spatialModel.Clean(treatmentUnit);
				return true;
			}
			return false;
		}

		public override bool DoFinalFelling(TreatmentUnit treatmentUnit, FinalFellingSpecification specification)
		{
			// Unlike cleaning, spatial final felling runs even when the base felling returns
			// false; the caller sees the base result.
			bool ret = base.DoFinalFelling(treatmentUnit, specification);
			_spatialModel.DoFinalFelling(treatmentUnit);
			return ret;
		}

		/// <summary>
		/// Basal area is scaled by 10000 and its square by 100000000, which is 10000², so both are
		/// rescaled consistently; the limits and tolerance come from Configuration.
		/// </summary>
		public float[] GetThinning(Teldevex.Heureka.DomainLayer.Forest.TreeCollection trees, double intensity, double form)
		{
			return Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.HeurekaThinningSimulator.
				GetThinning(trees, trees.Before.BasalArea * 10000, trees.Before.BasalAreaSqr * 100000000, trees.Before.NoOfStems,
					intensity, form, Configuration.UMin, Configuration.UMax, Configuration.Tolerance);
		}

        /// <summary>
        /// Assigns age and diameter to new plants with spatial simulation specific functions.
        /// </summary>
		protected override void AssignAgeAndDiameterToPlants(PredictionUnit p)
		{
			_spatialModel.AssignAgeAndDiameterToPlants(ProductionModel, p);
		}

        /// <summary>
        /// Assigns height and volume with spatial simulation specific functions.
        /// </summary>
		protected override void AssignHeightAndVolume(PredictionUnit p)
		{
			// Because these are overrides, the calls in Initialize and Grow above reach the
			// spatial model.
			_spatialModel.AssignHeightAndVolume(ProductionModel, p);
		}
	}
}
