using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// Makes the trial serie tree of one line of a tree file: a tree of a plot at a revision,
    /// whether it was dead and the part of it harvested.
    /// </summary>
    public class TrialSerieTreeRowImporter
    {
        public enum TrialSerieTreeFile
        {
            StandId,
            PlotName,
            RevisionNumber,
            TreeId,
            IsDead,
            HarvestProportion,
        }

        private readonly dsForest _target;
        private readonly Dictionary<string, Guid> _revisionDict;
        private readonly Dictionary<string, Guid> _referenceUnitDict;

        public TrialSerieTreeRowImporter(dsForest target, Dictionary<string, Guid> revisionDict, Dictionary<string, Guid> referenceUnitDict)
        {
            _target = target;
            _revisionDict = revisionDict;
            _referenceUnitDict = referenceUnitDict;
        }

        /// <summary>
        /// A line of an unknown revision or plot, or a cell that is no value of its field, throws.
        /// </summary>
        public void ImportRow(string[] values)
        {
            dsForest.TrialSerieTreeRow tree = _target.TrialSerieTree.NewTrialSerieTreeRow();
            tree.TrialSerieTreeGuid = Guid.NewGuid();
            tree.TrialSerieGuid = Find(_revisionDict, values[(int)TrialSerieTreeFile.StandId], values[(int)TrialSerieTreeFile.RevisionNumber], "Revision");
            tree.ReferenceUnitGUID = Find(_referenceUnitDict, values[(int)TrialSerieTreeFile.StandId], values[(int)TrialSerieTreeFile.PlotName], "Plot");
            CommonFunctions.AssignIntValue(values[(int)TrialSerieTreeFile.TreeId], x => tree.TreeId = x);
            CommonFunctions.AssignBoolValue(values[(int)TrialSerieTreeFile.IsDead], x => tree.IsDead = x, false);
            CommonFunctions.AssignPositiveDoubleValue(values[(int)TrialSerieTreeFile.HarvestProportion], x => tree.HarvestProportion = x, 0);
            _target.TrialSerieTree.AddTrialSerieTreeRow(tree);
        }

        /// <summary>
        /// The revision or plot a line names within its stand (a blank revision is the first).
        /// </summary>
        internal static Guid Find(Dictionary<string, Guid> dict, string standId, string name, string what)
        {
            Guid id;
            if (!dict.TryGetValue(TreeListImporterBase.Key(standId, string.IsNullOrEmpty(name) && what == "Revision" ? "1" : name), out id))
                throw new FormatException(string.Format("{0} '{1}' of stand '{2}' is not imported", what, name, standId));
            return id;
        }
    }
}
