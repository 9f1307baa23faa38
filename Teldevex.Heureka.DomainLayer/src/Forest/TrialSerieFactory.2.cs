namespace Teldevex.Heureka.DomainLayer.Forest
{
    using Teldevex.Heureka.BaseLayer.DbHandling;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using System.Linq;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.BaseLayer;

    /// <summary>
    /// klassen används till att skapa experimentytor med rätt trädliggare och behandlingsbestämmelser i kontextdatastrukturen.
    /// Efter det att klassen har exekverats så kommer experimentytorna att finnas i TreatmentUnit.
    /// </summary>
    public class TrialSerieFactory
    {
        /// <summary>
        /// Komposition av real trädliggare och real behandlingspec baserat på aktuellt TreatmentUnit
        /// </summary>
        /// <param name="treatmentUnit"></param>
        /// <param name="dsTarget"></param>
        public static void AssignTrialSeries(TreatmentUnit treatmentUnit, DB.dsForest dsTarget)
        {
            //först través alla trialseries
            var revisions = from x in dsTarget.TrialSerieRevision
                            where x.TreatmentUnitGuid == treatmentUnit.TreatmentUnitGuid
                            select x;           
           

            // ToList fixes the revision rows before treatmentUnit is changed below.
            foreach (var r in revisions.Select(row => row).ToList())
            {
                //först fyll på der Revisions med rätt trädliggare
                var currentRevisionGuid = r.TrialSerieGuid;
                var trialserierev = new TrialSerieRevision(r);

                var trees = dsTarget.TrialSerieTree.Where(x => currentRevisionGuid == x.TrialSerieGuid).ToList();
                var ts = dsTarget.TrialSerieTreatment.Where(x => currentRevisionGuid == x.TrialSerieGuid).ToList();

                // The set of reference units is the union of the units that have trees and those
                // that have treatment rows. A unit with only one of the two still gets an entry,
                // with an empty list for the other.
                var tguids = trees.Select(x => x.ReferenceUnitGuid).Distinct().ToList();
                var tsguids = ts.Select(x => x.ReferenceUnitGuid).Distinct().ToList();

                foreach (Guid guid in tguids.Union(tsguids).ToList())
                {
                    List<TrialSerieTree> revisionTrees = trees.Where(x => x.ReferenceUnitGuid == guid).Select(row => new TrialSerieTree(row)).ToList();
                    List<DB.dsForest.TrialSerieTreatmentRow> revisionSpecification = ts.Where(x => x.ReferenceUnitGuid == guid).Select(row => row).ToList();

                    // With no treatment rows for the unit, the treatment is None and its
                    // specifications are empty.
                    var trst = new TrialSerieTreatment(guid, revisionSpecification);
                    trst.RevisionTrees = revisionTrees;
                    trialserierev.AddPredictionUnitRevision(trst);
                }

                treatmentUnit.AddTrialSerieRevision(trialserierev);
            }                           
        }
    }      
}
