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
            var t = treatmentType & (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees | TreatmentType.Selection | TreatmentType.Thinning | (TreatmentType)64 | (TreatmentType)32768);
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
        /// Returns null for any type that is not exactly FinalFelling, FinalFellingSeedTrees, Thinning
        /// or Selection, so combined flag values reach the Treatment with null details.
        /// </summary>
        private Treatment.ITreatmentDetails getDefaultDetails(TreatmentType trmt)
        {
            // Stays Unknown unless the type is a thinning and the compartment has been initialized,
            // since the engine only exists after Initialize.
            ThinningNumber tn = ThinningNumber.Unknown;
            
            // Calculate thinning number
            if (TreatmentCollection.IsThinning(trmt) && _compartment?.TreatmentUnitEngine != null)
            {

                FirstThinningThresholds firstThinningThresholds =
                    _compartment.TreatmentUnitEngine.Configuration?.FirstThinningThresholds;
                // A missing threshold configuration gives -1, which the switch below maps to Unknown.
                var nThinnings = firstThinningThresholds == null ? -1 : ThinningGuideBase.GetNumberOfThinnings(
                    _compartment.TreatmentUnitObject, firstThinningThresholds, 
                    _compartment.TreatmentUnitObject.CurrentPeriod);
                // Counts already done map to the next thinning: 0 done gives First, 1 gives Second, 2
                // gives Later; three or more, or -1, give Unknown.
                switch (nThinnings)
                {
                    case 0:
                        tn = ThinningNumber.First;
                        break;
                    case 1:
                        tn = ThinningNumber.Second;
                        break;
                    case 2:
                        tn = ThinningNumber.Later;
                        break;
                    default:
                        tn = ThinningNumber.Unknown;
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
                                                                 fctbl.ForestFuelExtractionFinalFelling, false, 0);
                }

                if (trmt == TreatmentType.FinalFellingSeedTrees)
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

                if (trmt == TreatmentType.Selection)
                    return new Treatment.CuttingTreatmentDetails(mctbl.MinDiameterThinning,
                                                                 fctbl.ForestFuelExtractionSelectionFelling,
                                                                 mctbl.ThinningType,tn);

            }
            else
            {
                // Fallback defaults when no growth calculator is attached yet.
                if (trmt == TreatmentType.FinalFelling)
                    return new Treatment.CuttingTreatmentDetails(0, false, false, 0);

                if (trmt == TreatmentType.FinalFellingSeedTrees)
                    return new Treatment.CuttingTreatmentDetails(0, false, false, 0);

                if (trmt == TreatmentType.Thinning)
                    return new Treatment.CuttingTreatmentDetails(0, false, ThinningSystem.NotSpecified,ThinningNumber.Unknown);

                if (trmt == TreatmentType.Selection)
                    return new Treatment.CuttingTreatmentDetails(0, false, ThinningSystem.NotSpecified,ThinningNumber.Unknown);

            }

            return null;
        }
    }
}
