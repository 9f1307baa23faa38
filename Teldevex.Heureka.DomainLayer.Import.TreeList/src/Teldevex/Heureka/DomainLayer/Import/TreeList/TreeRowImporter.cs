using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// Makes the tree row of one line of a tree file, on the plot the plot file gave.
    /// </summary>
    public class TreeRowImporter
    {
        /// <summary>
        /// The fields of the tree file; a column named as a field is read into it.
        /// </summary>
        public enum TreeFile
        {
            StandId,
            PlotName,
            TreeId,
            Species,
            Diameter,
            Stems,
            Age,
            TreeType,
            Height,
            East,
            North,
        }

        private readonly dsForest _target;
        private readonly Dictionary<string, ReferenceUnitInfo> _referenceUnits;

        public TreeRowImporter(dsForest target, Dictionary<string, ReferenceUnitInfo> referenceUnits)
        {
            _target = target;
            _referenceUnits = referenceUnits;
        }

        /// <summary>
        /// The file gives heights in metres; they are stored in decimetres.
        /// </summary>
        public bool HeightsInMeters { get; set; }

        /// <summary>
        /// Reads one tree line. A tree of a plot the plot file lacks, or a cell that is no value of
        /// its field, is reported for the row and the tree is not added. A tree without height gets
        /// -1, a tree without stems stands for one stem.
        /// </summary>
        public void ImportRow(string[] row, Dictionary<Guid, PlotTypes> unitTypes, ErrorSummary errors, int rowIndex)
        {
            ReferenceUnitInfo plot;
            if (!_referenceUnits.TryGetValue(TreeListImporterBase.Key(row[(int)TreeFile.StandId], row[(int)TreeFile.PlotName]), out plot))
            {
                errors.ReportError(string.Format("Plot '{0}' of stand '{1}' is not in the plot file", row[(int)TreeFile.PlotName], row[(int)TreeFile.StandId]), rowIndex, TreeFile.PlotName.ToString());
                return;
            }

            int errorCount = errors.Count;
            dsForest.TreeRow tree = _target.Tree.NewTreeRow();
            tree.TreeGUID = Guid.NewGuid();
            tree.ReferenceUnitGUID = plot.ReferenceUnitRow.ReferenceUnitGUID;
            PlotRowImporter.read(row, TreeFile.TreeId, errors, rowIndex, s => CommonFunctions.AssignIntValue(s, x => tree.OriginalId = x, rowIndex + 1));
            PlotRowImporter.read(row, TreeFile.Species, errors, rowIndex, s =>
            {
                if (string.IsNullOrEmpty(s))
                    throw new FormatException("The species is missing");
                CommonFunctions.AssignEnum(s, x => tree.SpeciesCode = x, typeof(SpeciesCode), null);
            });
            PlotRowImporter.read(row, TreeFile.Diameter, errors, rowIndex, s =>
            {
                if (string.IsNullOrEmpty(s))
                    throw new FormatException("The diameter is missing");
                CommonFunctions.AssignPositiveDoubleValue(s, x => tree.Diameter = x);
            });
            PlotRowImporter.read(row, TreeFile.Stems, errors, rowIndex, s => CommonFunctions.AssignPositiveDoubleValue(s, x => tree.Stems = x, 1));
            PlotRowImporter.read(row, TreeFile.Age, errors, rowIndex, s => CommonFunctions.AssignPositiveDoubleValue(s, x => tree.Age = x));
            PlotRowImporter.read(row, TreeFile.TreeType, errors, rowIndex, s => CommonFunctions.AssignEnum(s, x => tree.TypeCode = x, typeof(ExternalTreeType), (int)ExternalTreeType.OrdinaryTree));
            PlotRowImporter.read(row, TreeFile.Height, errors, rowIndex, s => CommonFunctions.AssignDoubleValue(s, x => tree.Height = x > 0 && HeightsInMeters ? x * 10 : x, -1));
            PlotRowImporter.read(row, TreeFile.East, errors, rowIndex, s => CommonFunctions.AssignDoubleValue(s, x => tree.GPSEast = x));
            PlotRowImporter.read(row, TreeFile.North, errors, rowIndex, s => CommonFunctions.AssignDoubleValue(s, x => tree.GPSNorth = x));
            if (errors.Count > errorCount)
                return;

            tree.TreeOrigin = (int)TreeOrigin.Unknown;
            _target.Tree.AddTreeRow(tree);
            unitTypes[tree.ReferenceUnitGUID] = (PlotTypes)plot.ReferenceUnitRow.PlotTypeCode;
        }
    }
}
