/*
 * Builds a start-year record of one treatment unit, either by reading a stored dataset row with
 * its child treatment rows, or by deriving it from a simulated TreatmentUnit. The derived path
 * walks the periods up to the unit's current period and skips treatments of database origin. It
 * remembers the period of the latest planting or sowing and files later final fellings under that
 * start period, with plot ids per reference unit gathered by getPlotId. If a planting has no
 * felling after it yet, the first future felling is added as well.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement.DB;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement
{
    public class StartYearTreatmentUnit
    {
        public Guid TreatmentUnitGuid { get; private set; }

        public Guid ControlCategoryId { get; private set; }

        public Guid DomainControlCategoryId { get; private set; }

        public double? NCFraction { get; private set; }

        public Guid? NCControlCategoryId { get; private set; }
        public int? IntensiveFertilizationPeriod { get; private set;}

        public List<StartYearTreatment> Treatments { get; private set; }


        /// <summary>
        /// Each nullable column is checked with its Is...Null method before it is read, because
        /// reading a null column of a typed DataSet row throws.
        /// </summary>
        public StartYearTreatmentUnit(StartYearDataSet.StartYearTreatmentUnitRow datarow)
        {
            TreatmentUnitGuid = datarow.TreatmentUnitGuid;
            ControlCategoryId = datarow.ControlCategoryGuid;
            DomainControlCategoryId = datarow.DomainControlCategoryGuid;
            // The stored value is kept at full double precision.
            NCFraction = datarow.IsNCFractionNull() ? (double?)null : (double)datarow.NCFraction;
            NCControlCategoryId = datarow.IsNCControlCategoryGuidNull() ? (Guid?)null : datarow.NCControlCategoryGuid;
            IntensiveFertilizationPeriod = datarow.IsIntensiveFertilizationPeriodNull() ? (int?)null : datarow.IntensiveFertilizationPeriod;

            Treatments = new List<StartYearTreatment>();
            // Child treatment rows come through the dataset relation and are added in the order it
            // returns them.
            foreach (var treatmentRow in datarow.GetStartYearTreatmentRows())
            {
                Treatments.Add(new StartYearTreatment(treatmentRow));
            }
        }

        public StartYearTreatmentUnit(TreatmentUnit treatmentUnit,Guid controlCategoryId, Guid domainControlCategoryId, double? ncFraction,Guid? ncControlCategoryGuid)
        {
            TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid;
            ControlCategoryId = controlCategoryId;
            DomainControlCategoryId = domainControlCategoryId;
            NCFraction = ncFraction;
            NCControlCategoryId = ncControlCategoryGuid;
            // A negative reservation period means there is none. For example, -1 becomes null and
            // 3 stays 3.
            IntensiveFertilizationPeriod = treatmentUnit.LastReservationForIntensiveFertilization >= 0 ? (int?)treatmentUnit.LastReservationForIntensiveFertilization : null;

            Treatments = new List<StartYearTreatment>();
            var period = treatmentUnit.CurrentPeriod;
            // organizationalId numbers the added treatments 1, 2, 3 in insertion order across both
            // loops. startperiod stays -1 until a planting or sowing is seen.
            var organizationalId = 0;
            var endRot = false;
            var soilTreatment = TreatmentModel.SoilPreparationTreatmentCode.SoilScarification;
            var startperiod = -1;

            for (var p = 0; p <= period; p++)
            {
                var realperiod = p;
                foreach (var tr in treatmentUnit.Treatments[p])
                {
                    if (tr.DataBaseOrigin)
                        // those come from history, need to handle those through PredictionUnit->PreviousTreatments
                        continue;
                    // A planting or sowing bit marks the start of a rotation. Its period becomes
                    // startperiod, and endRot records that no felling has closed the rotation yet.
                    // The planting itself is still added below.
                    if (((int)tr.TreatmentType & (int)(CommonForestModels.TreatmentType.Planting | CommonForestModels.TreatmentType.Sowing)) > 0)
                    {
                        startperiod = p;
                        endRot = true;                
                    }

                    // Soil preparation is not added as a treatment of its own. It only sets the
                    // soil code passed to later treatments.
                    if (((int)tr.TreatmentType & (int)(CommonForestModels.TreatmentType.SoilPreparation)) > 0)
                    {
                        soilTreatment = TreatmentModel.SoilPreparationTreatmentCode.SoilScarification;
                        //aktiviteten räknas som soil prep
                        continue;                        
                    }

                    var plotids = new Dictionary<Guid, int>();


                    if (((int)tr.TreatmentType & (int)(CommonForestModels.TreatmentType.FinalFelling |
                                                    CommonForestModels.TreatmentType.RemovalOfOverstorey |
                                                    CommonForestModels.TreatmentType.FinalFellingSeedTrees)) > 0)
                    {
                        // add activity for all units -> need to calculate this for every time step. 

                        endRot = false;
                        plotids = getPlotId(treatmentUnit, tr, p);
                        // A felling after a planting is filed under the planting's period. For
                        // example, a planting in period 1 and a final felling in period 3 give
                        // realperiod 1. Without an earlier planting, the felling keeps its own
                        // period.
                        realperiod = startperiod > -1 ? startperiod : p;
                    }

                    // Treatments that are not fellings get an empty plot map and their own period.
                    Treatments.Add(new StartYearTreatment(++organizationalId, realperiod, tr, plotids,soilTreatment));
                }               
            }

            // add activities after endpoint
            if (endRot)
            {
                // Starts after CurrentPeriod, whose fellings were already recorded above.
                for (int p = period + 1; p < treatmentUnit.MaxPeriod; p++)
                {
                    foreach (var tr in treatmentUnit.Treatments[p])
                    {
                        if (!tr.DataBaseOrigin)
                            if (((int)tr.TreatmentType & (int)(CommonForestModels.TreatmentType.FinalFelling |
                                CommonForestModels.TreatmentType.RemovalOfOverstorey |
                                CommonForestModels.TreatmentType.FinalFellingSeedTrees)) > 0)
                            {
                                var plotids = getPlotId(treatmentUnit, tr, p);                              
                                // The future felling is also filed under startperiod, the period
                                // of the last planting or sowing.
                                Treatments.Add(new StartYearTreatment(++organizationalId, startperiod, tr, plotids, soilTreatment));
                                return; //only add the first one
                            }
                    }
                }
            }



        }
        /// <summary>
        /// For each prediction unit, takes the first previous treatment in the given period that
        /// shares a type bit with the treatment and has a plot id, and maps the unit's
        /// ReferenceUnitGuid to that plot id. Units with no match get no entry. A repeated
        /// ReferenceUnitGuid would make Dictionary.Add throw.
        /// </summary>
        private static Dictionary<Guid, int> getPlotId(TreatmentUnit treatmentUnit, Treatment treatment, int period)
        {
            var plotids = new Dictionary<Guid, int>();
            foreach (var predictionUnit in treatmentUnit.PredictionUnits)
            {
                foreach (var hisTreatment in predictionUnit.PreviousTreatments[period])
                {
                    if ((hisTreatment.TreatmentType & treatment.TreatmentType) > 0 && hisTreatment.RegenerationDetails != null)
                        if (hisTreatment.RegenerationDetails.PlotId != null)
                        {
                            plotids.Add(predictionUnit.ReferenceUnitGuid, (int)hisTreatment.RegenerationDetails.PlotId);
                            break;
                        }
                }
            }
            return plotids;
        }
    }
}
