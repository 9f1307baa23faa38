/*
 * Declares an importer for trial series files that adds no behaviour of its own and only passes
 * the target forest dataset and progress handler to its base.
 */
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.Import.TreeList;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// import com. forest trialserie files
    /// </summary>
    public class TrialSerieImporter : TreeListImporterBase
    {
        public TrialSerieImporter(dsForest dsTarget, CancelEventHandler progressChanged) : base(dsTarget, progressChanged) { }
    }
}
