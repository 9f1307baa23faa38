using System;
using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    /// <summary>
    /// List of treatments sorted by treatment year
    /// </summary>
    public class ApiTreatmentList : InsertSortList<ApiTreatment>
    {
        // Represents the stand these treatments will be applied to -- used to do light-weight 
        // projection for thinning thresholds
        private readonly ApiCompartment _compartment;

        /// <summary>
        /// Constructor
        /// </summary>
        public ApiTreatmentList(ApiCompartment compartment=null)
        {
            _compartment = compartment;
        }

        /// <summary>
        /// Represents a specific treatment for a treatment list
        /// </summary>
        /// <param name="treatmentType"> Treatment type</param>
        /// <param name="treatmentYear"> Year of treatment</param>
        /// <param name="regenerateAfterLastFinalFelling"> Whether or not to regenerate after secondary final fellings (not first)</param>
        public void AddTreatment(TreatmentType treatmentType, DateTime treatmentYear, bool regenerateAfterLastFinalFelling = false)
        {
            Treatment treatment;
            // Only cutting kinds get default details; the mask also keeps the two raw flag values
            // 64 and 32768, so a type carrying either bit takes the details branch too.
            var t = treatmentType & (TreatmentType.FinalFelling | TreatmentType.FirstFinalFelling | TreatmentType.SelectionFelling | TreatmentType.Thinning | (TreatmentType)64 | (TreatmentType)32768);
            // Any overlap with the mask is enough, so a combined flag value that includes one
            // cutting bit also gets default details.
            if (t > 0)
            {
                var details1 = getDefaultDetails(treatmentType);
                treatment = new Treatment(treatmentType, details1);
            }
            else
                treatment = new Treatment(treatmentType);
            Add(new ApiTreatment(treatmentYear, treatment, regenerateAfterLastFinalFelling));
        }

        /// <summary>
        /// Represents a specific treatment for a treatment list
        /// </summary>
        /// <param name="treatmentType"> Treatment type</param>
        /// <param name="details"> Treatment details</param>
        /// <param name="treatmentYear"> Year of treatment</param>
        /// <param name="regenerateAfterLastFinalFelling"> Whether or not to regenerate after secondary final fellings (not first)</param>
        public void AddTreatment(TreatmentType treatmentType, DateTime treatmentYear, Treatment.ITreatmentDetails details, bool regenerateAfterLastFinalFelling = false)
        {
            Treatment treatment = new Treatment(treatmentType, details);
            Add(new ApiTreatment(treatmentYear, treatment, regenerateAfterLastFinalFelling));
        }

        /// <summary>
        /// Returns null for any type that is not exactly FinalFelling, FirstFinalFelling, Thinning
        /// or SelectionFelling, so combined flag values reach the Treatment with null details.
        /// </summary>
        private Treatment.ITreatmentDetails getDefaultDetails(TreatmentType trmt)
        {
            // Stays NA unless the type is a thinning and the compartment has been initialized,
            // since the engine only exists after Initialize.
            ThinningNumber tn = ThinningNumber.NA;
            
            // Calculate thinning number
            if (TreatmentCollection.IsThinning(trmt) && _compartment?.TreatmentUnitEngine != null)
            {

                FirstThinningThresholds firstThinningThresholds =
                    _compartment.TreatmentUnitEngine.Configuration?.FirstThinningThresholds;
                // A missing threshold configuration gives -1, which the switch below maps to NA.
                var nThinnings = firstThinningThresholds == null ? -1 : ThinningGuideBase.GetNumberOfThinnings(
                    _compartment.TreatmentUnitObject, firstThinningThresholds, 
                    _compartment.TreatmentUnitObject.CurrentPeriod);
                // Counts already done map to the next thinning: 0 done gives N1, 1 gives N2, 2
                // gives N3; three or more, or -1, give NA.
                switch (nThinnings)
                {
                    case 0:
                        tn = ThinningNumber.N1;
                        break;
                    case 1:
                        tn = ThinningNumber.N2;
                        break;
                    case 2:
                        tn = ThinningNumber.N3;
                        break;
                    default:
                        tn = ThinningNumber.NA;
                        break;
                }
            }
            
            
            // With a growth calculator the minimum diameters and fuel extraction come from its
            // control tables; without one, zero diameter and no extraction are used.
            if (_compartment != null && _compartment.GrowthCalculator != null)
            {
                var mctbl = _compartment.GrowthCalculator.GetControlTable<DomainLayer.TreatmentModel.TreatmentModelControlTable>();
                var fctbl = _compartment.GrowthCalculator.GetControlTable<TpgControlTable>();
                if (trmt == TreatmentType.FinalFelling)
                {
                    return new Treatment.CuttingTreatmentDetails(mctbl.MinDiameterFinalFelling,
                                                                 fctbl.ForestFuelExtractionFinalFelling);
                }

                if (trmt == TreatmentType.FirstFinalFelling)
                {
                    // Unlike FinalFelling, the first final felling passes false and 0 explicitly
                    // for the thinning arguments.
                    return new Treatment.CuttingTreatmentDetails(mctbl.MinDiameterFinalFelling,
                        fctbl.ForestFuelExtractionFinalFelling, false, 0);
                }

                if (trmt == TreatmentType.Thinning)
                    return new Treatment.CuttingTreatmentDetails(mctbl.MinDiameterThinning,
                                                                 fctbl.ForestFuelExtractionThinning,
                                                                 mctbl.ThinningType,tn);

                if (trmt == TreatmentType.SelectionFelling)
                    return new Treatment.CuttingTreatmentDetails(mctbl.MinDiameterThinning,
                                                                 fctbl.ForestFuelExtractionSelectionFelling,
                                                                 mctbl.ThinningType,tn);

            }
            else
            {
                // Fallback defaults when no growth calculator is attached yet.
                if (trmt == TreatmentType.FinalFelling)
                    return new Treatment.CuttingTreatmentDetails(0, false);

                if (trmt == TreatmentType.FirstFinalFelling)
                    return new Treatment.CuttingTreatmentDetails(0, false);

                if (trmt == TreatmentType.Thinning)
                    return new Treatment.CuttingTreatmentDetails(0, false, ThinningSystem.SmallTree,ThinningNumber.NA);

                if (trmt == TreatmentType.SelectionFelling)
                    return new Treatment.CuttingTreatmentDetails(0, false, ThinningSystem.SmallTree,ThinningNumber.NA);

            }

            return null;
        }
    }
}
