/*
 * Holds prognosis output as a dictionary that maps layer IDs to layer results. It also carries the
 * result's period and an internal list of treatment records. PeriodResults records one treatment:
 * its period and layer, the volume before and after, and the Dgv, Dg and stems before it.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.HeurekaAPI.Data;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    public class HeurekaPrognosisResult : Dictionary<Guid, HeurekaLayerResult>
    {
        internal List<PeriodResults> ResultsBeforeAfterList { get; set; }   

        public int ResultPeriod { get; internal set; }
    }
    
    internal class PeriodResults 
    {
        public PeriodResults()
        {
        }

        public int PeriodTreatmentOccured { get; set; }  
        
        public Guid LayerTreatmentOccured { get; set; }  

        public double VolumePerLayerBefore { get; set; }

        public double VolumePerLayerAfter { get; set; }

        public double DgvPerLayerBefore { get; set; }

        public double DgPerLayerBefore { get; set; }

        public double StemsPerLayerBefore { get; set; }

    }
}
