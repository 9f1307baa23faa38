/*
 * Declares a contract for simulating a treatment unit's stand spatially, covering setup from a
 * production model, growth periods and silvicultural treatments, plus filling in tree attributes
 * for a prediction unit.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Spatial
{
    public interface ISpatialModel
    {
        void Initialize(ProductionModel.Production pModel, TreatmentUnit t);

        /// <summary>
        /// Unlike the other treatments, thinning returns a bool and takes both a thinning
        /// specification and the engine that drives the unit.
        /// </summary>
        bool Thin(ProductionModel.Production pModel, TreatmentUnit t,
            TreatmentModel.Thinning.ThinningSpecification specification,
            SpatialTreatmentUnitEngine tUnitEngine);

        void PrognosGrowth(
            TreatmentModel.TreatmentModelControlTable tModelSettings, ProductionModel.Production pModel,
            TreatmentUnit t);

        void Plant(TreatmentUnit treatmentUnit);

        void Fertilize(TreatmentUnit treatmentUnit, SpatialTreatmentUnitEngine treatmentUnitEngine,
            ProductionModel.AgeSettingType ageSetting);

        void DoFinalFelling(TreatmentUnit treatmentUnit);
        void Clean(TreatmentUnit treatmentUnit);

        void AssignAgeAndDiameterToPlants(ProductionModel.Production pModel, PredictionUnit predictionUnit);

        void AssignHeightAndVolume(ProductionModel.Production pModel, PredictionUnit predictionUnit);
    }
}
