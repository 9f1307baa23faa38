using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    /// <summary>
    /// What a map shows: the selected stands of an analysis area, coloured by the conditions of
    /// MapPropertyList on the result of Simulation in Period, and the stand selected on the map.
    /// </summary>
    public class MapSettings
    {
        public AnalysisArea AnalysisArea { get; set; }

        public IResultHeader Simulation { get; set; }

        public int Period { get; set; }

        public MapPropertyCollection MapPropertyList { get; set; }

        public Guid? SelectedTreatmentUnit { get; set; }

        /// <summary>
        /// The polygons of the area's selected treatment units, each with the colour and value of
        /// the first condition its result meets. Stops, returning what it has, once cancel is set.
        /// </summary>
        public IList<TreatmentUnitPolygon> GetPolygons(CancelEventArgs cancel)
        {
            var polygons = new List<TreatmentUnitPolygon>();
            if (AnalysisArea == null)
            {
                return polygons;
            }
            var forestManager = new ForestManager(AnalysisArea.ForestDb);
            foreach (Guid treatmentUnitGuid in AnalysisArea.SelectedTreatmentUnitGuids)
            {
                if (cancel != null && cancel.Cancel)
                {
                    return polygons;
                }
                TreatmentUnitPolygon polygon = forestManager.GetPolygon(treatmentUnitGuid);
                if (polygon != null)
                {
                    // A chosen stand of the area: the map colours it by the conditions.
                    polygon.Selected = true;
                    polygons.Add(polygon);
                }
            }
            setPropertyColors(polygons);
            return polygons;
        }

        /// <summary>
        /// Reads the conditions' property for Period and colours each polygon by the first
        /// condition its value meets, as the old map did.
        /// </summary>
        private void setPropertyColors(IList<TreatmentUnitPolygon> polygons)
        {
            if (MapPropertyList == null || MapPropertyList.Count == 0 || Simulation == null)
            {
                return;
            }
            MapDataTypes.MapProperty mapProperty = MapPropertyList[0];
            ResultReader resultReader = Simulation.GetResultReader();
            if (Attribute.GetCustomAttribute(mapProperty.Property, typeof(LookUpPropertyAttribute)) != null)
            {
                resultReader.GetValuesFromLookUpTable = true;
            }
            resultReader.AddProperty(mapProperty.Property, mapProperty.Species.HasValue ? new[] { mapProperty.Species.Value } : null, mapProperty.TreatmentUnitResultType);
            if (resultReader is SimulationReader simulationReader)
            {
                simulationReader.TreatmentUnitGuid = null;
                simulationReader.Period = Period;
                simulationReader.AlternativeNo = null;
            }
            resultReader.ReadArea = false;

            var colors = new Dictionary<Guid, KeyValuePair<Color, object>>();
            try
            {
                DataSet resultDataSet = resultReader.GetResultDataSet();
                var resultAttribute = Attribute.GetCustomAttribute(mapProperty.Property.DeclaringType, typeof(TreatmentUnitResultAttribute)) as TreatmentUnitResultAttribute;
                // Result types with several rows per treatment unit keep them in the table of
                // treatment results, one row per period.
                DataTable resultDataTable = resultAttribute != null && resultAttribute.MultipleResultRows
                    ? resultDataSet.Tables["Treatment result"]
                    : resultDataSet.Tables[0];
                string column = resultReader.GetColumnName(mapProperty.Property, mapProperty.Species, mapProperty.TreatmentUnitResultType);
                Type type = BaseLayer.Reflection.HGeneric.ConvertNullableToUnderlyingType(mapProperty.Property.PropertyType);
                foreach (DataRow dr in resultDataTable.Rows)
                {
                    if (!dr.Table.Columns.Contains(column) || dr.IsNull(column)
                        || (dr.Table.Columns.Contains("Period") && !dr.IsNull("Period") && Convert.ToInt32(dr["Period"]) != Period))
                    {
                        continue;
                    }
                    Guid treatmentUnitGuid = (Guid)dr["TreatmentUnitGuid"];
                    object value = dr[column];
                    // The reader hands values on as text; the conditions compare an enum's number or a bool.
                    object typed = value is string text && (type.IsEnum || type == typeof(bool))
                        ? (type.IsEnum ? Convert.ToInt32(Enum.Parse(type, text)) : bool.Parse(text)) : value;
                    foreach (MapDataTypes.MapProperty condition in MapPropertyList)
                    {
                        if (condition.Evaluate(typed) && !colors.ContainsKey(treatmentUnitGuid))
                        {
                            colors.Add(treatmentUnitGuid, new KeyValuePair<Color, object>(condition.ImageColor, value));
                        }
                    }
                }
            }
            catch (DbException)
            {
                // A result database that cannot be read leaves the stands uncoloured.
            }

            foreach (TreatmentUnitPolygon polygon in polygons)
            {
                if (colors.TryGetValue(polygon.TreatmentUnitGuid, out var color))
                {
                    polygon.PropertyColor = color.Key;
                    polygon.PropertyValue = color.Value;
                }
            }
        }
    }
}
