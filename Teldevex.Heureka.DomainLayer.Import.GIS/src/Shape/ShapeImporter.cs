using System;
using System.Collections.Generic;
using System.Linq;
using DotSpatial.Data;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.DBase;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    /// <summary>
    /// Imports the polygons of a shapefile as the outlines (GIS_Polygon rows) of an area's treatment
    /// units. A polygon belongs to the treatment unit whose description equals the polygon's key:
    /// the values of the chosen attribute fields, joined as DBaseReader builds descriptions. A unit
    /// that already has an outline gets the new one.
    /// </summary>
    public class ShapeImporter
    {
        private readonly Area _area;
        private readonly string _shapeFileName;
        private readonly DBInfo _dbInfo;

        public ShapeImporter(Area area, string shapeFileName, DBInfo dbInfo)
        {
            _area = area;
            _shapeFileName = shapeFileName;
            _dbInfo = dbInfo;
            NotMatched = new List<string>();
        }

        /// <summary>
        /// Keys of the last import that matched no treatment unit.
        /// </summary>
        public IList<string> NotMatched { get; private set; }

        /// <summary>
        /// Returns the number of outlines written.
        /// </summary>
        public int Import(List<DBaseProperty> keyFields, bool spaceBetweenFields)
        {
            NotMatched = new List<string>();
            var units = new Dictionary<string, Guid>();
            foreach (TreatmentUnit unit in _area.AllTreatmentUnits)
            {
                if (unit.Description != null && !units.ContainsKey(unit.Description))
                {
                    units.Add(unit.Description, unit.TreatmentUnitGuid);
                }
            }

            var featureSet = FeatureSet.OpenFile(_shapeFileName);
            try
            {
                // One key a feature, in the order of the features.
                var keys = new DBaseReader().GetData(featureSet, keyFields, spaceBetweenFields);
                int written = 0;
                using (var context = _dbInfo.CreateForestContext())
                {
                    for (int i = 0; i < featureSet.Features.Count && i < keys.Count; i++)
                    {
                        Guid unitGuid;
                        if (!units.TryGetValue(keys[i].Description, out unitGuid))
                        {
                            NotMatched.Add(keys[i].Description);
                            continue;
                        }

                        var polygon = context.GIS_Polygons.FirstOrDefault(p => p.TreatmentUnitGuid == unitGuid);
                        if (polygon == null)
                        {
                            polygon = new GIS_Polygon() { TreatmentUnitGuid = unitGuid };
                            context.GIS_Polygons.Add(polygon);
                        }
                        polygon.Shape = featureSet.Features[i].Geometry;
                        written++;
                    }
                    context.SaveChanges();
                }
                return written;
            }
            finally
            {
                featureSet.Close();
            }
        }
    }
}
