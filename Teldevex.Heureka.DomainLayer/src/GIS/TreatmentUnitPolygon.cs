/*
 * Holds one treatment unit's map polygon as a DotSpatial feature, together with its stand id, area
 * description, selection flag, display colour and value, and its coordinate system. The polygon
 * comes either from a stored shape or from WKB bytes, and a positive SRID is turned into a
 * ProjectionInfo. Clone returns a copy that shares neither colour nor geometry with the original.
 */
using DotSpatial.Data;
using DotSpatial.Projections;
using System;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    public class TreatmentUnitPolygon : ICloneable
    {

        public TreatmentUnitPolygon(BaseLayer.Database.ForestDb.Models.GIS_Polygon polygon, string standId, string areaDescription)
        {
            // polygon is read here and again at the SRID check, so it must not be null.
            TreatmentUnitGuid = polygon.TreatmentUnitGuid;
            Polygon = new Feature(polygon?.Shape);

            StandId = standId;
            AreaDescription = areaDescription;
            PropertyColor = null;
            PropertyValue = null;

            // Only a positive SRID sets Srid and a projection; otherwise Srid stays 0 and
            // CurrentProjection stays null.
            if (polygon.Shape.SRID > 0)
            {
                Srid = polygon.Shape.SRID;
                CurrentProjection = BaseLayer.GIS.GISHelpers.ProjectionInfoFromSrid(Srid);
            }
        }

        public TreatmentUnitPolygon(Guid guid, byte[] data, string standId, string areaDesc, int? srid = null)
        {
            TreatmentUnitGuid = guid;
            if (data != null)
            {
                // Only the first polygon feature of the WKB data is kept. With null data Polygon
                // stays null, and a clone then has a null Polygon as well.
                FeatureSetPack featureSetPack = WkbFeatureReader.GetFeatureSets(data);
                Polygon = featureSetPack.Polygons.GetFeature(0);
            }
            StandId = standId;
            AreaDescription = areaDesc;
            PropertyColor = null;
            PropertyValue = null;

            // A null srid compares as false here, so it is handled like 0.
            if (srid > 0)
            {
                Srid = srid.Value;
                CurrentProjection = BaseLayer.GIS.GISHelpers.ProjectionInfoFromSrid(Srid);
            }
        }

        public Guid TreatmentUnitGuid { get; private set; }
        public IFeature Polygon { get; private set; }
        public string StandId { get; private set; }
        public string AreaDescription { get; private set; }
        public bool Selected { get; set; }
        public Color? PropertyColor { get; set; }
        public object PropertyValue { get; set; }
        public int Srid { get; private set; }
        public ProjectionInfo CurrentProjection { get; set; }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public TreatmentUnitPolygon Clone()
        {
            var colorToClone = (Color?)PropertyColor;

            // Clone must be a deep a clone as possible since it will be sent to other thread.
            TreatmentUnitPolygon newPolygon = (TreatmentUnitPolygon)MemberwiseClone();

            // MemberwiseClone copies references, so the colour is rebuilt from its ARGB value to
            // give the copy its own instance.
            newPolygon.PropertyColor = PropertyColor == null ? null : (Color?)Color.FromArgb(colorToClone.Value.ToArgb());
            // The geometry is copied so that changes on one side do not reach the other.
            // CurrentProjection and PropertyValue remain shared references.
            newPolygon.Polygon = Polygon?.Copy();
            return newPolygon;
        }
    }
}
