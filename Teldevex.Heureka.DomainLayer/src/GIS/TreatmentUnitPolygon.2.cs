/*
 * Wraps one treatment unit's map polygon with its stand and area text, a selection flag, a
 * property color and value for display, and a projection derived from an SRID. The WKB bytes are
 * kept, so Clone can parse a fresh geometry instead of sharing the feature with the original.
 */
using DotSpatial.Data;
using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.GIS;
using System;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    public class TreatmentUnitPolygon : ICloneable
    {
        /// <summary>
        /// Clone parses these bytes again to give each copy its own feature.
        /// </summary>
        private byte[] _cachedData;

        public Guid TreatmentUnitGuid { get; private set; }
        public IFeature Polygon { get; private set; }
        public string StandId { get; private set; }
        public string AreaDescription { get; private set; }
        public bool Selected { get; set; }
        public System.Drawing.Color? PropertyColor { get; set; }
        public object PropertyValue { get; set; }
        public int Srid { get; private set; }
        public ProjectionInfo CurrentProjection { get; set; }

        public TreatmentUnitPolygon(Guid guid, byte[] data, string standId, string areaDesc, int? srid = null)
        {
            TreatmentUnitGuid = guid;

            // With null data the Polygon property stays null, and Clone then leaves the
            // clone's Polygon null as well.
            if (data != null)
            {
                _cachedData = data;
                var features = WKBFeatureReader.GetFeatureSets(data);
                // Only the first polygon feature in the WKB is kept.
                Polygon = features.Polygons.GetFeature(0);
            }

            StandId = standId;
            AreaDescription = areaDesc;
            PropertyColor = null;
            PropertyValue = null;

            // When srid is null, zero or negative, Srid stays 0 and CurrentProjection stays null.
            if (srid > 0)
            {
                Srid = srid.Value;
                CurrentProjection = GISHelpers.ProjectionInfoFromSrid(Srid);
            }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public TreatmentUnitPolygon Clone()
        {
            // MemberwiseClone copies every field, so the byte array, CurrentProjection and
            // PropertyValue are shared with the original. Only the color and Polygon are replaced
            // below.
            TreatmentUnitPolygon retval = (TreatmentUnitPolygon)this.MemberwiseClone();
            retval.PropertyColor = PropertyColor == null ? (Color?)null : Color.FromArgb(PropertyColor.Value.ToArgb());
            
            if (_cachedData != null)
            {
                var features = WKBFeatureReader.GetFeatureSets(_cachedData);
                retval.Polygon = features.Polygons.GetFeature(0);
            }
            else
            {
                retval.Polygon = Polygon?.Copy();
            }
            
            return retval;
        }
    }
}
