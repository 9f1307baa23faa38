using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.GIS;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// Makes the rows of one plot line: a reference unit, the cell that places it in its stand's
    /// treatment unit, and a treatment history row per historic treatment.
    /// </summary>
    public class PlotRowImporter
    {
        /// <summary>
        /// The fields of the plot file; a column named as a field is read into it.
        /// </summary>
        public enum PlotFile
        {
            StandId,
            PlotName,
            PlotArea,
            PlotType,
            SoilWater,
            CountyCode,
            HistoricTreatment1,
            HistoricTreatment2,
            HistoricTreatment3,
            HistoricTreatmentYear1,
            HistoricTreatmentYear2,
            HistoricTreatmentYear3,
            HgvPine,
            HgvSpruce,
            HgvBirch,
            HgvAspen,
            HgvOak,
            HgvBeech,
            HgvSouthernBroadleaf,
            HgvContorta,
            HgvOtherBroadleaf,
            SiteIndex,
            Altitude,
            Latitude,
            VegetationType,
            SoilMoisture,
            East,
            North,
        }

        private readonly dsForest _target;
        private readonly Dictionary<string, Guid> _treatmentUnitDict;
        private readonly bool _useCalculatedSIS;

        /// <param name="treatmentUnitDict">The stand ids of the file and the treatment units they name.</param>
        /// <param name="useCalculatedSIS">The site index is calculated from the site later; the file's is not read.</param>
        public PlotRowImporter(dsForest target, Dictionary<string, Guid> treatmentUnitDict, bool useCalculatedSIS)
        {
            _target = target;
            _treatmentUnitDict = treatmentUnitDict;
            _useCalculatedSIS = useCalculatedSIS;
        }

        /// <summary>
        /// Whether the last row gave a mean height for any species group.
        /// </summary>
        public bool LastParseHadMeanHeight { get; private set; }

        /// <summary>
        /// Reads one plot line. A cell that is no value of its field is reported for the row and
        /// column, and the plot is not added; a plot of an unknown stand or one named twice in a
        /// stand throws.
        /// </summary>
        public void ImportRow(string[] row, Dictionary<string, ReferenceUnitInfo> referenceUnitDict, CoordinateConverter coordinateConv, ErrorSummary errors, int rowIndex)
        {
            LastParseHadMeanHeight = false;
            string standId = row[(int)PlotFile.StandId];
            string plotName = row[(int)PlotFile.PlotName];
            Guid treatmentUnitId;
            if (!_treatmentUnitDict.TryGetValue(standId, out treatmentUnitId))
                throw new FormatException(string.Format("Stand '{0}' is not in the area", standId));
            string key = TreeListImporterBase.Key(standId, plotName);
            if (string.IsNullOrEmpty(plotName) || referenceUnitDict.ContainsKey(key))
                throw new FormatException(string.Format("Plot '{0}' of stand '{1}' is unnamed or named twice", plotName, standId));

            int errorCount = errors.Count;
            dsForest.ReferenceUnitRow unit = _target.ReferenceUnit.NewReferenceUnitRow();
            unit.ReferenceUnitGUID = Guid.NewGuid();
            unit.CreatedDate = DateTime.Now;
            unit.CreatedBy = Environment.UserName;
            ReferenceUnitInfo info = new ReferenceUnitInfo(unit);
            dsForest.CellRow cell = _target.Cell.NewCellRow();
            cell.CellGUID = Guid.NewGuid();
            cell.TreatmentUnitGUID = treatmentUnitId;
            cell.ReferenceUnitGUID = unit.ReferenceUnitGUID;
            cell.Description = plotName;
            cell.CoordinateTypeCode = (int)CoordinateType.Other;

            read(row, PlotFile.PlotArea, errors, rowIndex, s => CommonFunctions.AssignPositiveFloatValue(s, x => unit.PlotArea = x));
            read(row, PlotFile.PlotType, errors, rowIndex, s => CommonFunctions.AssignEnum(s, x => unit.PlotTypeCode = x, typeof(PlotTypes), (int)PlotTypes.Trees));
            read(row, PlotFile.SoilWater, errors, rowIndex, s => CommonFunctions.AssignIntValue(s, x => unit.GroundWaterCode = x));
            read(row, PlotFile.CountyCode, errors, rowIndex, s => CommonFunctions.AssignEnum(s, x => cell.DirectCountyCode = x, typeof(CountyCode), null));
            read(row, PlotFile.Altitude, errors, rowIndex, s => CommonFunctions.AssignFloatValue(s, x => unit.Altitude = x));
            read(row, PlotFile.Latitude, errors, rowIndex, s => CommonFunctions.AssignFloatValue(s, x => unit.Latitude = x));
            read(row, PlotFile.VegetationType, errors, rowIndex, s => CommonFunctions.AssignEnum(s, x => unit.VegetationTypeCode = x, typeof(VegetationType), null));
            read(row, PlotFile.SoilMoisture, errors, rowIndex, s => CommonFunctions.AssignEnum(s, x => unit.SoilMoistCode = x, typeof(SoilMoistureType), null));
            read(row, PlotFile.East, errors, rowIndex, s => CommonFunctions.AssignDoubleValue(s, x => cell.GPSEast = x));
            read(row, PlotFile.North, errors, rowIndex, s => CommonFunctions.AssignDoubleValue(s, x => cell.GpsNorth = x));
            if (!_useCalculatedSIS)
                read(row, PlotFile.SiteIndex, errors, rowIndex, s => CommonFunctions.AssignPositiveFloatValue(s, x => unit.SiteIndex = x));

            for (PlotFile hgv = PlotFile.HgvPine; hgv <= PlotFile.HgvOtherBroadleaf; hgv++)
            {
                string group = hgv.ToString().Substring(3);
                read(row, hgv, errors, rowIndex, s => CommonFunctions.AssignPositiveFloatValue(s, x => info.MeanHeights[group] = x));
            }
            LastParseHadMeanHeight = info.MeanHeights.Count > 0;

            // Where the stand's coordinates are given, the county and climate come from the maps
            // unless the file names them.
            if (coordinateConv != null && !cell.IsGPSEastNull() && !cell.IsGpsNorthNull())
            {
                if (cell.IsDirectCountyCodeNull())
                {
                    CountyCode? county = coordinateConv.GetCountyCode(cell.GPSEast, cell.GpsNorth);
                    if (county.HasValue)
                        cell.DirectCountyCode = (int)county.Value;
                }
                ClimateCode? climate = coordinateConv.GetClimateCode(cell.GPSEast, cell.GpsNorth);
                if (climate.HasValue)
                    unit.ClimateCode = (int)climate.Value;
            }

            List<dsForest.TreatmentHistoryRow> history = new List<dsForest.TreatmentHistoryRow>();
            for (int i = 0; i < 3; i++)
            {
                PlotFile codeField = PlotFile.HistoricTreatment1 + i;
                PlotFile yearField = PlotFile.HistoricTreatmentYear1 + i;
                if (string.IsNullOrEmpty(row[(int)codeField]))
                    continue;
                dsForest.TreatmentHistoryRow treatment = _target.TreatmentHistory.NewTreatmentHistoryRow();
                treatment.TreatmentHistoryGUID = Guid.NewGuid();
                treatment.ReferenceUnitGUID = unit.ReferenceUnitGUID;
                treatment.TreatmentUnitGUID = treatmentUnitId;
                read(row, codeField, errors, rowIndex, s => CommonFunctions.AssignEnum(s, x => treatment.TreatmentTypeCode = x, typeof(TreatmentType), null));
                read(row, yearField, errors, rowIndex, s => CommonFunctions.AssignYear(s, x => treatment.YearsSinceTreatment = DateTime.Now.Year - x.Year, null, yearField.ToString()));
                history.Add(treatment);
            }

            if (errors.Count > errorCount)
                return;

            _target.ReferenceUnit.AddReferenceUnitRow(unit);
            _target.Cell.AddCellRow(cell);
            foreach (dsForest.TreatmentHistoryRow treatment in history)
                _target.TreatmentHistory.AddTreatmentHistoryRow(treatment);
            referenceUnitDict.Add(key, info);
        }

        /// <summary>
        /// Reads one cell, reporting a cell that is no value of its field for the row and column.
        /// </summary>
        internal static void read<TField>(string[] row, TField field, ErrorSummary errors, int rowIndex, Action<string> assign) where TField : struct, Enum
        {
            try
            {
                assign(row[Convert.ToInt32(field)]);
            }
            catch (FormatException e)
            {
                errors.ReportError(e.Message, rowIndex, field.ToString());
            }
            catch (OverflowException e)
            {
                errors.ReportError(e.Message, rowIndex, field.ToString());
            }
        }
    }
}
