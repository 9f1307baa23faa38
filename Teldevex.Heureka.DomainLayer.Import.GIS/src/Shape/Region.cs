/*
 * Loads region shapes from region.shp and their ID attributes from region.dbf in the application's
 * startup folder into a static RegionData, and finds which shape contains a point. GetRegion first
 * filters shapes by bounding box. It then tests each polygon that is not a hole with an even-odd
 * ray cast in isInsidePolygon and rejects points that lie in one of that polygon's holes. The
 * result is the shape's zero-based position in ShpField.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Teldevex.Heureka.DomainLayer.GIS.Data;
using Teldevex.Heureka.DomainLayer.GIS.DBase;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class Region
    {

        private static Boolean _IsLoaded = false;

        /// <summary>
        /// Static, so every Region instance reads the same loaded data.
        /// </summary>
        private static RegionData _RegData = new RegionData();

        private const Char FIELDTYPE_CONSTANT_CHAR = '_';
        private const Char FIELDTYPE_NONE = (Char)126;
        private const String _RegionShapeName = "region.shp";
        private const String _RegionDbaseName = "region.dbf";


        public Region()
        {
            Load();
        }

        private void Load()
        {
            if (!_IsLoaded)
            {

                // The property list asks the dBase reader for the "ID" field only.
                DBaseReaderRegion regionDBSF = new DBaseReaderRegion();
                ShapeReader regionSR = new ShapeReader();
                /*Start: Creating a list of DBASE fields to read*/
                DBaseProperty dbp = new DBaseProperty();
                dbp.FieldName = "ID";
                dbp.FieldType = FIELDTYPE_NONE;
                List<DBaseProperty> lstDbp = new List<DBaseProperty>();
                lstDbp.Add(dbp);

                /*End*/

                _RegData = new RegionData();

                // Both files are resolved against Application.StartupPath with a backslash
                // separator, not the working directory.
                _RegData.AddShpField(regionSR.GetData(Application.StartupPath + "\\" + _RegionShapeName));
                _RegData.AddDbfField(regionDBSF.GetData(Application.StartupPath + "\\" + _RegionDbaseName, lstDbp));


            }
        }

        /// <summary>
        /// Returns the index of the first shape that contains the point, or -1 when none does.
        /// Example: with three shapes and the point inside the second, region is incremented once
        /// and 1 is returned.
        /// </summary>
        private Int32 GetRegion(ShapeDot mouseCurrentPos)
        {

            Int32 region = 0;
            Int32 regionValue = -1;
            foreach (ShapeField sf in _RegData.ShpField)
            {
                // The single & binds tighter than &&, so all four strict comparisons must hold; a
                // point exactly on a box edge is rejected.
                if
                (
                     sf.BBox.Xmin < mouseCurrentPos.X & mouseCurrentPos.X < sf.BBox.Xmax &&
                     sf.BBox.Ymin < mouseCurrentPos.Y & mouseCurrentPos.Y < sf.BBox.Ymax
                 )
                {

                    foreach (ShapePolygon pol in sf.Polygon)
                    {
                        Boolean closeInnerLoop = false;

                        // Hole rings stored as polygons are skipped; holes are checked only
                        // through the PolygonHole list of their outer ring.
                        if (!pol.IsHole && isInsidePolygon(mouseCurrentPos, pol.Dots))
                        {

                            closeInnerLoop = false;
                            foreach (ShapePolygonHole polh in pol.PolygonHole)
                            {
                                if (isInsidePolygon(mouseCurrentPos, polh.Dots))
                                {
                                    closeInnerLoop = true;
                                }
                            }

                            // A point that falls in a hole does not end the search, so another
                            // ring of the same shape can still claim it.
                            if (!closeInnerLoop)
                            {
                                return region;
                            }

                        }
                    }
                }
                // Incremented for every shape, including those whose box misses, so the count
                // matches the position in ShpField.
                region++;
            }
            return regionValue;
        }

        /// <summary>
        /// Even-odd crossing test: a ray is cast toward +X from the point, and each edge crossed to
        /// the right of it flips odd. Example: for the square (0,0),(10,0),(10,10),(0,10) and the
        /// point (5,5), only the edge at x=10 lies to the right, so the result is true. An empty
        /// list gives false.
        /// </summary>
        private Boolean isInsidePolygon(ShapeDot currentPos, List<ShapeDot> listOfDots)
        {

            Boolean odd = false;
            for (int i = 0; i < listOfDots.Count; i++)
            {
                int j;
                if (i != 0)
                {
                    j = i - 1;
                }
                else
                {
                    // For i = 0 the previous vertex wraps to the last one, so the closing edge of
                    // the ring is tested too.
                    j = listOfDots.Count - 1;
                }
                // The half-open Y tests skip horizontal edges, which also keeps the division below
                // from having a zero denominator.
                if
                (
                    (listOfDots[i].Y < currentPos.Y & currentPos.Y <= listOfDots[j].Y | listOfDots[j].Y < currentPos.Y & currentPos.Y <= listOfDots[i].Y) &&
                     currentPos.X < (listOfDots[j].X - listOfDots[i].X) * (currentPos.Y - listOfDots[i].Y) / (listOfDots[j].Y - listOfDots[i].Y) + listOfDots[i].X
                )
                {
                    if (odd)
                    {
                        odd = false;
                    }
                    else
                    {
                        odd = true;
                    }
                }
            }

            return odd;
        }

    }

}
