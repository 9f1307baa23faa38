/*
 * Keeps the treatment-unit polygons read from a forest database, the bounding box around all of
 * them and the user's current selection, and renders them to bitmaps for a map view.
 * ReadPolygonsFromDatabase must run first, since every draw, selection and search method reads the
 * polygon list directly. The two renderers project world coordinates to pixels relative to the
 * box's xMin and yMax. They color included units either from a result column matched against map
 * property conditions or with a fixed green, and outline selected units. Click and rectangle
 * selection work in world units against polygon boxes and outlines, and the chosen guids are what
 * the renderers then highlight.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;


namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Manager for the map nessecary for the map logg
    /// </summary>
    public class Map
    {
        /// <summary>
        /// Every part drawn, hit-tested or searched comes from this list; it stays null until
        /// ReadPolygonsFromDatabase runs, and the drawing, selection and search methods index into
        /// it without a null check.
        /// </summary>
        private List<PolygonShape> _polygons; // Tabell med objekt av typen PolygonShape innehållande koordinater från shape-filerna       
        /// <summary>
        /// Union of the loaded polygons' boxes; xMin and yMax act as the world origin of the pixel
        /// transform, so the world point (xMin, yMax) lands at pixel (offsetX / scale, (imageHeight
        /// + offsetY) / scale).
        /// </summary>
        private BoundingBoxOld _bboxMinMax;//Minimum och maximum värden på X och Y axlarna
        /// <summary>
        /// True until the first polygon's box has been copied into _bboxMinMax; after that each
        /// further box can only widen it.
        /// </summary>
        private bool _firstPolygon;
        private CoordPoint _UpperLeftCorner;
        /// <summary>
        /// Offsets from the latest render call; they also place the background map so that it lines
        /// up with the polygons.
        /// </summary>
        private CoordPoint _Offset;
        /// <summary>
        /// Guids picked by click, rectangle or the SelectedPolygons setter; null until one of these
        /// runs, and both renderers outline these units in red.
        /// </summary>
        private List<Guid> _selectedTreatmentUnits; //Guid selectade TreatmentUnits.
        /// <summary>
        /// Rebuilt by each color match; when several conditions match one unit, the first condition
        /// in list order keeps its color.
        /// </summary>
        private Dictionary<Guid, Color> _includedTreatmentUnitsColor; // Colors for the TreatmentUnits to be included in the result.
        /// <summary>
        /// Set whenever a click toggles a unit, and cleared to null when a click leaves the
        /// selection empty.
        /// </summary>
        private Guid? _LastSelectedTratmentUnitGUID; // Last selected Treatment unit
        /// <summary>
        /// Box of the last clicked unit in world units, with yMin from the polygon box's Y and yMax
        /// from Y + Height.
        /// </summary>
        private BoundingBoxOld _LastSelectedBBox; // Bounding box for the last selected treatment unit
        /// <summary>
        /// Filled only by drawScale and handed out by GetScaleImage; it is never drawn into the map
        /// bitmap itself.
        /// </summary>
        private Bitmap _scaleBitmap; // scale bitmap
        private bool _MarkPolygon; // shall marked  polygons be markeds under Sv list in Project Info screen.
        /// <summary>
        /// Holds the guid given to MarkPolygonInMap.
        /// </summary>
        private Guid _TreatmentGuidSearch;

        /// <summary>
        /// World-coordinate pair used for click and rectangle input and for the points parsed by
        /// decodeShapeData.
        /// </summary>
        public struct CoordPoint
        {
            public double X;
            public double Y;
        }

        /// <summary>
        /// Map construktor
        /// </summary>
        public Map()
        {
            // The last-selected guid starts non-null; SetSelectedPolygon sets it to null only when
            // a click leaves nothing selected.
            _LastSelectedTratmentUnitGUID = new Guid?(new Guid());
        }

        /// <summary>
        /// Collecting the bounding box
        /// </summary>
        /// <returns></returns>
        public BoundingBoxOld GetBoundingbox()
        {
            // Reflects every polygon box seen since the last ReadPolygonsFromDatabase, including
            // boxes from later AddPolygonsFromDatabase calls.
            return _bboxMinMax;
        }

        /// <summary>
        /// Readin GUID for last selcted treatmentunit
        /// </summary>
        public Guid? LastSelectedGUID
        {
            get { return _LastSelectedTratmentUnitGUID; }
        }

        /// <summary>
        /// Read-in last selecte bounding box
        /// </summary>
        public BoundingBoxOld LastSelectedBoundingBox
        {
            get { return _LastSelectedBBox; }            
        }

        public bool MarkPolygon
        {
            get { return _MarkPolygon; }
            set { _MarkPolygon = value; }                   
        }

        /// <summary>
        /// Walks an area and all its descendants depth first, appending each area's polygons to
        /// _polygons and widening _bboxMinMax; returns true if this area or any descendant yielded
        /// at least one polygon.
        /// </summary>
        private bool loadPolygonsFromArea(ForestManager forestManager, Area area)
        {
            bool polygonsFound = false;

            // Areas without treatment units skip the database query, but their children are still
            // visited below.
            if (area.TreatmentUnitCount > 0)
            {
                IList<PolygonShape> polygons = forestManager.GetPolygons(area.AreaGuid);
                foreach (PolygonShape polygon in polygons)
                {
                    double xMin = polygon.BoundingBox.X;
                    // Max edges are X + Width - 1, which undoes the + 1 that decodeShapeData adds
                    // to widths; a box with X 100 and Width 51 gives xMax 150, and Width 50 gives
                    // 149.
                    double xMax = xMin + polygon.BoundingBox.Width - 1;
                    double yMin = polygon.BoundingBox.Y;
                    double yMax = yMin + polygon.BoundingBox.Height - 1;
                    // The very first box seeds all four limits; every later box can only push them
                    // outward.
                    if (_firstPolygon)
                    {
                        _bboxMinMax.xMin = xMin;
                        _bboxMinMax.xMax = xMax;
                        _bboxMinMax.yMin = yMin;
                        _bboxMinMax.yMax = yMax;
                        _firstPolygon = false;
                    }
                    else
                    {
                        if (_bboxMinMax.xMin > xMin)
                        {
                            _bboxMinMax.xMin = xMin;
                        }
                        if (_bboxMinMax.xMax < xMax)
                        {
                            _bboxMinMax.xMax = xMax;
                        }
                        if (_bboxMinMax.yMin > yMin)
                        {
                            _bboxMinMax.yMin = yMin;
                        }
                        if (_bboxMinMax.yMax < yMax)
                        {
                            _bboxMinMax.yMax = yMax;
                        }
                    }
                }
                _polygons.AddRange(polygons);
                // Only this area's own polygons set the flag here; the child loop below can turn
                // it true but never back to false.
                polygonsFound = polygons.Count != 0;
            }
            foreach (Area child in area.Children)
            {
                // The recursive call runs for every child even after a polygon was found, so the
                // whole subtree is always loaded.
                polygonsFound = loadPolygonsFromArea(forestManager, child) ? true : polygonsFound;
            }
            return polygonsFound;

        }

        /// <summary>
        /// Has Polygons been loaded?
        /// </summary>
        /// <returns>false, if the database has to be read before it is possible to visualize the polygons</returns>
        public bool IsPolygonsLoaded()
        {
            // Null means no read has happened yet and an empty list means the last read found
            // nothing; both report not loaded.
            if (_polygons == null)
            {
                return false;
            }
            return _polygons.Count > 0;
        }

        /// <summary>
        /// Starts a fresh load with a new list and a reset bounding-box seed, then does the same
        /// walk as AddPolygonsFromDatabase; this must run before any draw, selection or search.
        /// </summary>
        public IList<Area> ReadPolygonsFromDatabase(IList<Area> rootAreas, DBInfo forestDb)
        {
            _polygons = new List<PolygonShape>();
            _firstPolygon = true;
            return AddPolygonsFromDatabase(rootAreas, forestDb);
        }

        /// <summary>
        /// Loads polygons from a database, replacing the polygons in memory
        /// </summary>
        /// <param name="rootAreas">Area(s) with polygons to be added</param>
        /// <param name="forestDb">Database with polygons</param>
        /// <returns>Areas where no polygons were found in the database</returns>
        public IList<Area> AddPolygonsFromDatabase(IList<Area> rootAreas, DBInfo forestDb)
        {
            // A new ForestManager is created for the given database on each call.
            ForestManager forestManager = new ForestManager(forestDb);
            List<Area> noPolygonAreas = new List<Area>();
            // The list is emptied but _firstPolygon is not reset, so the bounding box keeps the
            // extent of earlier loads and grows to cover the new polygons; _polygons must already
            // exist, which ReadPolygonsFromDatabase ensures.
            _polygons.Clear();
            foreach (Area rootArea in rootAreas)
            {
                // Only root areas are reported; a root counts as found when any area beneath it
                // had polygons.
                if (!loadPolygonsFromArea(forestManager, rootArea))
                {
                    noPolygonAreas.Add(rootArea);
                }
            }
            return noPolygonAreas;
        }

        /// <summary>
        ///  Function for matching the Color and MapProperties to create the Map.
        /// </summary>
        private void MatchTreatmentUnitAndColor(List<MapProperty> mapProperties, ResultReader resultReader, int period, int periodRowNo)
        {
            // Builds the unit-to-color dictionary from one result column: the first map property
            // picks the property, species and result type to read, and every property in the list
            // then acts as a condition tested against each unit's value. With no properties or no
            // reader it returns an empty dictionary.
            _includedTreatmentUnitsColor = new Dictionary<Guid, Color>();
            if (mapProperties.Count == 0 || resultReader == null)
            {
                return;
            }
            MapProperty mapProperty = mapProperties[0];
            // Forest domain numbers in an initial state are resolved to domain names through the
            // active template instead, so conditions are compared with names rather than numbers.
            if (resultReader.Simulation is InitialState && mapProperty.Property.DeclaringType == typeof(TreatmentUnit)
                && mapProperty.Property.Name == "ForestDomainNo")
            {
                matchTreatmentUnitAndColorForForestDomainsInInitialState(mapProperties, resultReader.Simulation);
                return;
            }
            // The reader is cleared so that only the single mapped column is read; properties
            // carrying the lookup attribute are read as their lookup-table values.
            resultReader.ClearProperties();
            if (Attribute.GetCustomAttribute(mapProperty.Property, typeof(LookUpPropertyAttribute)) != null)
            {
                resultReader.GetValuesFromLookUpTable = true;
            }
            resultReader.AddProperty(mapProperty.Property, mapProperty.Species.HasValue ? new[] { mapProperty.Species.Value } : null, mapProperty.TreatmentUnitResultType);
            // A simulation reader is asked for all treatment units and all alternatives in the
            // given period.
            if (resultReader is SimulationReader)
            {
                ((SimulationReader)resultReader).TreatmentUnitGuid = null;
                ((SimulationReader)resultReader).Period = period;
                ((SimulationReader)resultReader).AlternativeNo = null;
            }
            resultReader.ReadArea = false;
            // A DbException during the read ends matching, and the map is then drawn with whatever
            // colors were matched before it, possibly none.
            try
            {
                DataSet resultDataSet = resultReader.GetResultDataSet();
                DataTable resultDataTable = null;
                DataRow[] dataRows = null;
                string filter = "";
                TreatmentUnitResultAttribute resultAttribute =
                    Attribute.GetCustomAttribute(mapProperty.Property.DeclaringType, typeof(TreatmentUnitResultAttribute)) as TreatmentUnitResultAttribute;
                // Result types flagged with multiple rows per unit are read from the Treatment
                // result table and narrowed to one row number, so periodRowNo 3 gives the filter
                // [RowNo] = 3; other types use the first table as it is.
                if (resultAttribute != null && resultAttribute.MultipleResultRows)
                {
                    //result table with period(s)
                    resultDataTable = resultDataSet.Tables["Treatment result"];
                    filter = string.Format("[RowNo] = {0}", periodRowNo);
                }
                else
                {
                    //result table without period(s)
                    resultDataTable = resultDataSet.Tables[0];
                }
                if (filter != "")
                {
                    // Select the correct rows with help of the filter expression.
                    dataRows = resultDataTable.Select(filter);
                }
                else
                {
                    // Without a filter all rows are copied into an array so that both cases share
                    // the loop below.
                    dataRows = new DataRow[resultDataTable.Rows.Count];
                    resultDataTable.Rows.CopyTo(dataRows, 0);
                }
                // The column name is asked for with the same property, species and result type
                // that were added to the reader, so it names the column just read.
                string property = resultReader.GetColumnName(mapProperty.Property, mapProperty.Species, mapProperty.TreatmentUnitResultType);
                foreach (DataRow dr in dataRows)
                {
                    // Rows lacking the column or holding DBNull are skipped, and those units get
                    // no color.
                    if (dr.Table.Columns.Contains(property)
                        && !dr.IsNull(property))
                    {
                        Guid treatmentUnitGuid = (Guid)dr["TreatmentUnitGuid"];
                        object value = dr[property];
                        foreach (MapProperty condition in mapProperties)
                        {
                            // The ContainsKey check keeps the first matching condition per unit:
                            // with conditions A then B both true the unit gets A's color, and a
                            // unit appearing in several rows keeps its earliest match.
                            if (condition.Evaluate(value) && !_includedTreatmentUnitsColor.ContainsKey(treatmentUnitGuid))
                            {
                                _includedTreatmentUnitsColor.Add(treatmentUnitGuid, condition.ImageColor);
                            }
                        }
                    }
                } // foreach (DataRow dr in dataRows)
            }
            catch (DbException)
            {
                //Ingenting...
            }
        }

        /// <summary>
        /// This function matches color to forest domains in a forest domain template. It do this according to the active 
        /// forest domain area mapping in initial state.
        /// </summary>
        /// <param name="mapProperties"></param>
        private void matchTreatmentUnitAndColorForForestDomainsInInitialState(List<MapProperty> mapProperties, ISimulation simulation)
        {
            // Colors units by forest domain name: for each unit selected in the analysis area it
            // reads the unit's ForestDomainNo from the initial state, finds that domain in the
            // active forest domain template, and tests each condition against the domain's name.
            _includedTreatmentUnitsColor = new Dictionary<Guid, Color>();
            InitialState initState = simulation as InitialState;
            if (mapProperties.Count == 0 || initState == null)
            {
                return;
            }
            MapProperty mapProperty = mapProperties[0];
            if (!(mapProperty.Property.DeclaringType == typeof(TreatmentUnit)))
            {
                return;
            }
            // Relies on an active project and on the item FindItem returns for Active; the casts
            // throw if either object is of another type.
            Project project = (Project)Teldevex.Heureka.BaseLayer.Services.Service<IProjectService>.Get().ActiveProject;
            ForestDomainTemplate fdTemplate = (ForestDomainTemplate)project.FindItem(typeof(ForestDomainTemplate), "Active", true);
            IEnumerable<Guid> treatmentUnitGuids = initState.AnalysisArea.SelectedTreatmentUnitGuids;
            ResultReader resultReader = initState.GetResultReader();
            // Only ForestDomainNo with the Before result type is requested, so the table holds one
            // domain number per unit row.
            resultReader.AddProperty(typeof(TreatmentUnit).GetProperty("ForestDomainNo"), null, TreatmentUnitResultType.Before);
            DataSet initResultDataSet = resultReader.GetResultDataSet();
            DataTable initDataTable = initResultDataSet.Tables["Treatment Units"];
            foreach (Guid treatmentUnitGuid in treatmentUnitGuids)
            {
                // Only the first matching row is used when a guid occurs in several rows.
                DataRow[] rows = initDataTable.Select(string.Format("TreatmentUnitGuid = '{0}'", treatmentUnitGuid));
                if (rows.Length == 0)
                {
                    // always so (for instance if in a lola area) ... TreatmentUnitGuid is not guaranteed to be unique though
                    continue;
                }
                // First throws InvalidOperationException when no active domain has the unit's
                // number, which ends the whole match.
                ForestDomain fd = fdTemplate.ActiveForestDomains.First(d => d.DomainNo == (int)rows[0]["ForestDomainNo"]);
                foreach (MapProperty condition in mapProperties)
                {
                    // As in MatchTreatmentUnitAndColor, the first matching condition in list order
                    // decides the color.
                    if (condition.Evaluate(fd.Name) && !_includedTreatmentUnitsColor.ContainsKey(treatmentUnitGuid))
                    {
                        _includedTreatmentUnitsColor.Add(treatmentUnitGuid, condition.ImageColor);
                    }
                }
            }
        }

        /// <summary>
        ///  Function for creating an image for the treatmentunits
        /// </summary>
        /// <param name="imageHeight"></param>
        /// <param name="imageWidth"></param>
        /// <param name="scaleFactor"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <param name="viewScale"></param>
        /// <param name="viewBackgroundMap"></param>
        /// <param name="map"></param>
        /// <param name="opacity"></param>
        /// <param name="transparency"></param>
        /// <returns></returns>
        public Bitmap GetPolygonImage(DBInfo dbInfo, int imageHeight, int imageWidth, double scaleFactor,
                            double offsetX, double offsetY, bool viewScale, bool viewBackgroundMap, string map, int opacity, int transparency,
                            List<MapProperty> mapProperties, List<Guid> includedTreatmentUnits, ResultReader resultReader, int period, int periodRowNo)
        {
            // Renders every loaded polygon part onto one bitmap: a background map or white fill
            // first, then for each part a fill for included units, a black outline, and red
            // outlines for selected units on a transparent layer that is composited last. Fills
            // use the matched result color, a default green when no map properties are given, or
            // nothing. Requires loaded polygons and a non-null includedTreatmentUnits, since the
            // part loop calls Contains on it.
            _Offset.X = offsetX;
            _Offset.Y = offsetY;
            Bitmap bitmap = new Bitmap(imageWidth, imageHeight); //Image resulting from the polygons drawn
            GraphicsPath polyPath = new GraphicsPath(FillMode.Alternate); // all the polygons are added to this path
            int red = 50;
            int green = 50;
            int blue = 50;
            //Match property and color for the Treatmentunits to be included in the result.
            if (mapProperties != null && includedTreatmentUnits != null)
            {
                MatchTreatmentUnitAndColor(mapProperties, resultReader, period, periodRowNo);            
            }

            //Image resulting from the background map
            if (viewBackgroundMap)
            {
                // MapImage returns a new bitmap that replaces the blank one; its world corner
                // (xMin - offsetX, yMax + offsetY + imageHeight) is exactly the point the polygon
                // transform sends to pixel (0, 0), whatever the scale.
                MapImage mapImage = new MapImage(dbInfo);
                bitmap = mapImage.GetImage(imageHeight, imageWidth,
                                           _bboxMinMax.xMin - _Offset.X, _bboxMinMax.yMax + _Offset.Y + imageHeight,
                                           scaleFactor, map, transparency);
            }
            //Creates the final product
            Graphics imageGraph = Graphics.FromImage(bitmap); //Image resulting from the map and the polygons

            //Image resulting from the SelectedTreatmentUnits drawing
            Bitmap selectedTreatmentImage = new Bitmap(bitmap.Width, bitmap.Height);
            // Red outlines go to this separate transparent layer so that later fills of
            // neighbouring units cannot paint over them; it is drawn on top at the end.
            Graphics selectedTreatmentGraph = Graphics.FromImage(selectedTreatmentImage);
            selectedTreatmentGraph.Clear(Color.Transparent);

            if (!viewBackgroundMap)
            {
                // Without a background the bitmap is filled white so that fills and outlines have
                // an opaque base.
                imageGraph.FillRectangle(new SolidBrush(Color.White), 0, 0, imageWidth, imageHeight);
            }

            // holePath holds just the current part for simple fills, while polyPath holds the
            // current part plus, through punchOutHoles, its holes.
            GraphicsPath holePath = new GraphicsPath(FillMode.Alternate);
            Rectangle currRectangle = new Rectangle();

            _UpperLeftCorner.X = 0;
            _UpperLeftCorner.Y = 0;
            for (int i = 0; i < _polygons.Count; i++)
            {
                PolygonShape polygon = _polygons[i];

                for (int numPart = 0; numPart < polygon.NumParts; numPart++)
                {
                    Point[] myPoint = new Point[polygon[numPart].Count];
                    for (int pointIndex = 0; pointIndex < polygon[numPart].Count; pointIndex++)
                    {
                        // World to pixel is X = (x - xMin + offsetX) / scale and Y = (yMax - y +
                        // imageHeight + offsetY) / scale, truncated to int; with xMin 1000, x
                        // 1500, offsetX 0 and scale 2 the pixel X is 250, and pixel Y grows as
                        // world Y falls.
                        myPoint[pointIndex].X = (int)((polygon[numPart][pointIndex].X - _bboxMinMax.xMin + offsetX) / scaleFactor);
                        myPoint[pointIndex].Y = (int)((_bboxMinMax.yMax - polygon[numPart][pointIndex].Y + imageHeight + offsetY) / scaleFactor);
                    }
                    try
                    {
                        // A part that GDI+ cannot build a polygon from is skipped entirely, with
                        // no fill, outline or selection mark.
                        polyPath.AddPolygon(myPoint);
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }
                    // Units outside includedTreatmentUnits get only a black outline and, if
                    // selected, their red mark.
                    if (includedTreatmentUnits.Contains(polygon.Guid))
                    {
                        holePath.Reset();
                        holePath.AddPolygon(myPoint);

                        if (mapProperties != null)
                        {
                            if (_includedTreatmentUnitsColor.ContainsKey(polygon.Guid))
                            {
                                // The dictionary color supplies RGB while alpha comes from
                                // opacity, so opacity 128 gives a half-transparent fill over the
                                // background.
                                Color polyColor = _includedTreatmentUnitsColor[polygon.Guid];
                                red = polyColor.R;
                                green = polyColor.G;
                                blue = polyColor.B;

                                // In a multi-part shape an outer part is filled with its holes cut
                                // out by punchOutHoles, and a hole part only gets outlines, since
                                // the fill of its outer part already left it empty.
                                if (polygon.NumParts > 1) // that is polygons with holes
                                {
                                    if (!_polygons[i].IsAHole(numPart))
                                    {
                                        imageGraph.DrawPolygon(new Pen(Color.Black), myPoint);
                                        // hålen behöver stansas så de ej fylls med färg !!!!
                                        punchOutHoles(i, numPart, offsetX, offsetY, scaleFactor, imageGraph, polyPath, imageHeight,
                                                        opacity, red, green, blue);

                                        DrawSelectedPolygon(currRectangle, selectedTreatmentGraph, scaleFactor, polygon, offsetX, offsetY, myPoint, imageHeight);
                                        polyPath.Reset();
                                    }
                                    else // if (polygon.isahole)
                                    {
                                        imageGraph.DrawPolygon(new Pen(Color.Black), myPoint);
                                        DrawSelectedPolygon(currRectangle, selectedTreatmentGraph, scaleFactor, polygon, offsetX, offsetY, myPoint, imageHeight);
                                        polyPath.Reset();
                                    }
                                }
                                else // if (polygon.numparts == 1)
                                {
                                    // A single-part shape is filled from holePath, which holds
                                    // just this part.
                                    imageGraph.FillPath(new SolidBrush(Color.FromArgb(opacity, red, green, blue)), holePath);
                                    imageGraph.DrawPolygon(new Pen(Color.Black), myPoint);
                                    DrawSelectedPolygon(currRectangle, selectedTreatmentGraph, scaleFactor, polygon, offsetX, offsetY, myPoint, imageHeight);
                                    polyPath.Reset();
                                }
                            }
                            else // if(polygonHashTable.ContainsKey(polygon.guid))
                            {
                                // An included unit that no condition matched keeps the background
                                // visible and gets just an outline.
                                imageGraph.DrawPolygon(new Pen(Color.Black), myPoint);
                                DrawSelectedPolygon(currRectangle, selectedTreatmentGraph, scaleFactor, polygon, offsetX, offsetY, myPoint, imageHeight);
                                polyPath.Reset();
                            }
                        }
                        else // if (mapProperties != null)
                        {
                            // Without map properties every included unit is filled with the fixed
                            // green (50, 180, 50) at the given opacity.
                            red = 50;
                            green = 180;
                            blue = 50;

                            if (polygon.NumParts > 1) // that is polygons with holes
                            {
                                if (!_polygons[i].IsAHole(numPart))
                                {
                                    punchOutHoles(i, numPart, offsetX, offsetY, scaleFactor, imageGraph, polyPath, imageHeight, 
                                                  opacity, red, green, blue);

                                    DrawSelectedPolygon(currRectangle, selectedTreatmentGraph, scaleFactor, polygon, offsetX, offsetY, myPoint, imageHeight);
                                    polyPath.Reset();
                                }
                                else
                                {
                                    imageGraph.DrawPolygon(new Pen(Color.Black), myPoint);
                                    DrawSelectedPolygon(currRectangle, selectedTreatmentGraph, scaleFactor, polygon, offsetX, offsetY, myPoint, imageHeight);
                                    polyPath.Reset();
                                }
                            }
                            else // if (polygon.numparts == 1)
                            {
                                imageGraph.FillPath(new SolidBrush(Color.FromArgb(opacity, red, green, blue)), holePath);
                                imageGraph.DrawPolygon(new Pen(Color.Black), myPoint);
                                DrawSelectedPolygon(currRectangle, selectedTreatmentGraph, scaleFactor, polygon, offsetX, offsetY, myPoint, imageHeight);
                                polyPath.Reset();
                            }
                        }
                    }
                    else // if (includedTreatmentUnits.Contains(polygonList[polygonIndex].guid))
                    {
                        DrawSelectedPolygon(currRectangle, selectedTreatmentGraph, scaleFactor, polygon, offsetX, offsetY, myPoint, imageHeight);
                        imageGraph.DrawPolygon(new Pen(Color.Black), myPoint);
                        polyPath.Reset();
                    }
                }
            }

            // The scale is rendered to its own bitmap for GetScaleImage and is not drawn into this
            // image.
            if (viewScale) drawScale(scaleFactor);            

            // The no-match notice is drawn before the selection layer, so red outlines may lie
            // over it.
            numberOfMatchingGuids(ref imageGraph, includedTreatmentUnits); 
            // Composites the selection layer over fills and outlines; the temporary graphics and
            // paths are disposed afterwards, and the returned bitmap is left to the caller.
            imageGraph.DrawImage(selectedTreatmentImage, 0, 0);
            selectedTreatmentGraph.Dispose();
            selectedTreatmentImage.Dispose();
            imageGraph.Dispose();
            holePath.Dispose();
            polyPath.Dispose();

            return bitmap;
        }

        // Write text in the map to that no Treatment units match the available result.
        private void numberOfMatchingGuids(ref Graphics myGraphic, List<Guid> includedTreatmentUnits)
        {
            // Counts loaded polygons whose guid is in includedTreatmentUnits; a unit with several
            // polygons counts more than once, but only zero matters, and then a black strip of 200
            // by 15 pixels at (5, 20) with white text tells the user that the result holds no
            // units on this map.
            int numMatch = 0;
            for (int i = 0; i < _polygons.Count; i++)
            {
                PolygonShape polygon = _polygons[i];
                if (includedTreatmentUnits.Contains(polygon.Guid))
                { numMatch++; }
            }            

            if (numMatch == 0)
            {
                myGraphic.FillRectangle(new SolidBrush(Color.Black), 5, 20, 200, 15);
                myGraphic.DrawString("Result does not match selected area!", new Font("Ariel", 8), new SolidBrush(Color.White), 5, 20);
            }
        }


        private void punchOutHoles(int posPol, int posPart, double offsetX, double offsetY, double scaleFactor, 
                                   Graphics myGraphic, GraphicsPath graphicsPath, int imageHeight, 
                                   int opacity, int r, int g, int b)
        {
            // Expects graphicsPath to already hold the outer part at posPart. Every later part
            // flagged as a hole is appended, and because the path uses FillMode.Alternate, points
            // inside a hole lie within two rings and stay unfilled. All parts of the shape, the
            // outer one included, are then outlined in black using the same transform as the
            // renderers.
            PolygonShape polygon = _polygons[posPol];

            // Only parts after posPart are searched, so a hole must come after its outer part in
            // the shape to be cut out.
            for (int numPartHole = posPart + 1; numPartHole < polygon.NumParts; numPartHole++)
            {
                if (_polygons[posPol].IsAHole(numPartHole))
                {
                    Point[] myPointHole = new Point[_polygons[posPol][numPartHole].Count];
                    for (int pointIndexHole = 0; pointIndexHole < _polygons[posPol][numPartHole].Count; pointIndexHole++)
                    {
                        myPointHole[pointIndexHole].X = (int)((polygon[numPartHole][pointIndexHole].X - _bboxMinMax.xMin + offsetX) / scaleFactor);
                        myPointHole[pointIndexHole].Y = (int)((_bboxMinMax.yMax - polygon[numPartHole][pointIndexHole].Y + imageHeight + offsetY) / scaleFactor);
                    }
                    graphicsPath.AddPolygon(myPointHole);
                }
            }
            myGraphic.FillPath(new SolidBrush(Color.FromArgb(opacity, r, g, b)), graphicsPath);

            for (int numPart = 0; numPart < polygon.NumParts; numPart++)
            {
                Point[] myPoint = new Point[_polygons[posPol][numPart].Count];
                for (int pointIndex = 0; pointIndex < _polygons[posPol][numPart].Count; pointIndex++)
                {
                    myPoint[pointIndex].X = (int)((polygon[numPart][pointIndex].X - _bboxMinMax.xMin + offsetX) / scaleFactor);
                    myPoint[pointIndex].Y = (int)((_bboxMinMax.yMax - polygon[numPart][pointIndex].Y + imageHeight + offsetY) / scaleFactor);
                }
                myGraphic.DrawPolygon(new Pen(Color.Black), myPoint);
            }            
        }


        private void DrawSelectedPolygon(Rectangle currRectangle, Graphics myGraphic, double scaleFactor, PolygonShape polygon, double offsetX, double offsetY, Point[] myPoint, int imageHeight)
        {
            // Draws a 5-pixel red outline of this part on the given layer when the unit is in the
            // current selection, and nothing before any selection exists. The pixel rectangle of
            // the unit's box is also worked out, with its top taken from the box's Y + Height,
            // since pixel Y runs downward.
            if (_selectedTreatmentUnits != null && _selectedTreatmentUnits.Contains(polygon.Guid))
            {
                myGraphic.DrawPolygon(new Pen(Color.Red, 5), myPoint);
                currRectangle.X = (int)((polygon.BoundingBox.X - _bboxMinMax.xMin + offsetX) / scaleFactor);
                currRectangle.Width = (int)(polygon.BoundingBox.Width / scaleFactor);
                currRectangle.Y = (int)((_bboxMinMax.yMax - polygon.BoundingBox.Y - polygon.BoundingBox.Height + imageHeight + offsetY) / scaleFactor);
                currRectangle.Height = (int)(polygon.BoundingBox.Height / scaleFactor);
                           
            }
        }

        private void DrawBoundingBox(Pen myPen, ref Graphics myGraphic, double scaleFactor, 
                                        double offsetX, double offsetY, int imageHeight)
        {
            // The xMin and yMax terms cancel, so the corner sits at (offsetX / scale, (imageHeight
            // + offsetY) / scale), where the polygon transform puts the top-left corner of the
            // overall box.
            float rectX = (int)((_bboxMinMax.xMin - _bboxMinMax.xMin + offsetX) / scaleFactor);
            float rectY = (int)((_bboxMinMax.yMax - _bboxMinMax.yMax + imageHeight + offsetY) / scaleFactor);
            float rectW = (int)((_bboxMinMax.yMax - _bboxMinMax.yMin) / scaleFactor);
            float rectH = (int)((_bboxMinMax.xMax - _bboxMinMax.xMin) / scaleFactor);
            myGraphic.DrawRectangle(myPen, rectX, rectY, rectH, rectW);              
        }

        /// <summary>
        /// Ritar en skala i kartan
        /// </summary>
        /// <param name="scaleFactor"></param>
        private void drawScale(double scaleFactor)
        {
            // The bar is 120 pixels wide in two halves split at pixel 60, the left one white and
            // the right one red, each outlined in black.
            int scaleX = 120;
            int scaleY = 12;

            // Create a new graphics and draw a rectangle.
            _scaleBitmap = new Bitmap(160, 30);
            // The new bitmap replaces any earlier one in _scaleBitmap; the graphics object is
            // disposed at the end while the bitmap is kept for GetScaleImage.
            Graphics myGraphic = Graphics.FromImage(_scaleBitmap);
            myGraphic.FillRectangle(new SolidBrush(Color.White), 0, 0, scaleX + 40, scaleY + 4);
            // Rectangle with the 10 first meters white
            myGraphic.FillRectangle(new SolidBrush(Color.White), 5, scaleY / 2, scaleX / 2 - 5, scaleY / 2);
            // Border of the rectangle with the 10 first meters
            myGraphic.DrawRectangle(new Pen(Color.Black), 5, scaleY / 2, scaleX / 2 - 5, scaleY / 2);
            // Red rectangle for 10 to 20
            myGraphic.FillRectangle(new SolidBrush(Color.Red), scaleX / 2, scaleY / 2, scaleX / 2 - 5, scaleY / 2);
            myGraphic.DrawRectangle(new Pen(Color.Black), scaleX / 2, scaleY / 2, scaleX / 2 - 5, scaleY / 2);

            // Extra markings for 0, 10 and 20 meters

            myGraphic.DrawLine(new Pen(Color.Black), 5, 0, 5, scaleY);
            myGraphic.DrawLine(new Pen(Color.Black), scaleX / 2, 0, scaleX / 2, scaleY);
            myGraphic.DrawLine(new Pen(Color.Black), scaleX - 5, 0, scaleX - 5, scaleY);

            // Markings for 2, 4, 6, 8 meters
            int tenPart = (scaleX / 2) / 10;

            myGraphic.DrawLine(new Pen(Color.Black), 5 + tenPart, scaleY / 4, 5 + tenPart, scaleY / 2);
            myGraphic.DrawLine(new Pen(Color.Black), 5 + tenPart * 2, scaleY / 4, 5 + tenPart * 2, scaleY / 2);
            myGraphic.DrawLine(new Pen(Color.Black), 5 + tenPart * 3, scaleY / 4, 5 + tenPart * 3, scaleY / 2);
            myGraphic.DrawLine(new Pen(Color.Black), 5 + tenPart * 4, scaleY / 4, 5 + tenPart * 4, scaleY / 2);
            myGraphic.DrawLine(new Pen(Color.Black), 5 + tenPart * 5, scaleY / 4, 5 + tenPart * 5, scaleY / 2);

            // The bar spans from pixel 5 to pixel 115, that is 110 pixels, so the label is
            // scaleFactor times 110 rounded; at scaleFactor 2 it reads 220 m, taking scaleFactor
            // as world units per pixel as the polygon transform does.
            int sx = Convert.ToInt32(scaleFactor * ((scaleX / 2 - 5) * 2));
            // Lägg till text med största skalan högst upp i skalan.
            myGraphic.DrawString(sx + " m", new Font("Ariel", 8), new SolidBrush(Color.Black), scaleX, 0);
            myGraphic.Dispose();

        }

        /// <summary>
        /// Returns the bitmap from the last render that had viewScale set, or null if there has
        /// been none.
        /// </summary>
        public Image GetScaleImage()
        {
            return _scaleBitmap;
        }


        /// <summary>
        /// Decodes information for a polygon shape.
        /// </summary>
        /// <param name="buffer">Buffer containing the information</param>
        /// <param name="treatmentUnitGUID">Guid for the treatmentunit</param>
        private void decodeShapeData(byte[] buffer, Guid treatmentUnitGUID)
        {

            // Reads one shape record: an int type at offset 0, box doubles at 4 (xMin), 12 (yMin),
            // 20 (xMax) and 28 (yMax), part and point counts as ints at 36 and 40, part start
            // indexes from 44, then X and Y doubles in 16-byte pairs. Records of other types add
            // nothing, though _firstPolygon is still cleared.
            int shapeType = BitConverter.ToInt32(buffer, 0); //Verkar fungera, alltid 5.

            // Check the type of shape before reading it.
            if (shapeType == 5)
            {
                // Read the bounding box from the buffer.
                double xMin = BitConverter.ToDouble(buffer, 4);
                double xMax = BitConverter.ToDouble(buffer, 20);
                double yMin = BitConverter.ToDouble(buffer, 12);
                double yMax = BitConverter.ToDouble(buffer, 28);

                // Seeds or widens the overall box in the same way as loadPolygonsFromArea.
                if (_firstPolygon) //Stämmer in med det gamla sättet. Tycks funka.
                {
                    _bboxMinMax.xMin = xMin;
                    _bboxMinMax.xMax = xMax;
                    _bboxMinMax.yMin = yMin;
                    _bboxMinMax.yMax = yMax;
                }
                else
                {
                    if (_bboxMinMax.xMin > xMin)
                    {
                        _bboxMinMax.xMin = xMin;
                    }
                    if (_bboxMinMax.xMax < xMax)
                    {
                        _bboxMinMax.xMax = xMax;
                    }
                    if (_bboxMinMax.yMin > yMin)
                    {
                        _bboxMinMax.yMin = yMin;
                    }
                    if (_bboxMinMax.yMax < yMax)
                    {
                        _bboxMinMax.yMax = yMax;
                    }
                }

                //Read number of parts (baseline 56)
                int numParts = BitConverter.ToInt32(buffer, 36);
                int numPoints = BitConverter.ToInt32(buffer, 40);

                // Width and height add 1, matching the - 1 that loadPolygonsFromArea subtracts
                // when it turns a box back into max edges.
                double width = (xMax - xMin) + 1; // Shall be calculated from the Double format. From bounding box values ?
                double height = (yMax - yMin) + 1;

                // Read the part start in the point array for each polygon.
                int[] parts = new int[numParts];
                for (int i = 0; i < numParts; i++)
                {
                    parts[i] = BitConverter.ToInt32(buffer, 44 + (4 * i)); //44 är där det börjar (sedan värde för antal delpolygoner)
                }

                // Read the points for the polygons (x1, y1, x2, y2,...)
                CoordPoint[] points = new CoordPoint[numPoints];
                // Points start right after the part index table; with 2 parts they begin at byte
                // 52, and point i sits at 52 + 16i.
                int pointBase = 44 + (4 * numParts);
                for (int i = 0; i < numPoints; i++)
                {
                    points[i].X = BitConverter.ToDouble(buffer, pointBase + (16 * i));
                    points[i].Y = BitConverter.ToDouble(buffer, pointBase + (16 * i) + 8);
                }

                // Create new polygon shape and add it to the treatmentunit.
                PolygonShape polygonShape = new PolygonShape(numParts);

                // Set the guid for the polygon that shall match with the one assigned to the treatmentunit.
                polygonShape.Guid = treatmentUnitGUID;

                // Set bounding box.
                polygonShape.BoundingBox = new RectangleF((float)xMin, (float)yMin, (float)width, (float)height);

                // Set point chunk for each part in polygon shape
                for (int i = 0; i < numParts; i++)
                {
                    // Each part runs from its start index up to the next part's start, or to
                    // numPoints for the last part, leaving out the closing point that repeats the
                    // first; with parts {0, 5} and 9 points, part 0 gets points 0 to 3 and part 1
                    // gets points 5 to 7.
                    int from = parts[i];
                    int to = numPoints;
                    if ((i + 1) < numParts)
                    {
                        to = parts[i + 1];
                    }
                    // The ". wal" kedja avslutats genom att kopiera värdet för sista punkten til den första. Det ska den inte vara!
                    polygonShape[i] = new PointListD(to - 1 - from);
                    for (int pointIndex = from; pointIndex < to - 1; pointIndex++)
                    {
                        polygonShape[i].Add(new PointD(points[pointIndex].X, points[pointIndex].Y));
                    }
                }

                // Determine part type
                polygonShape.EvaluateHoles();

                // Add polygon to the loaded polygons
                _polygons.Add(polygonShape);

            }
            // Cleared whatever the record type, so only the first call can seed the box.
            _firstPolygon = false;
        }


        /// <summary>
        /// Method for determining the selected area.
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="ctrlKey"></param>
        public void SetSelectedArea(CoordPoint startPoint, CoordPoint endPoint, bool ctrlKey)
        {
            /// Loops trough all the polygons and the extent are saved in the selectedTreatmentUnits matrix.

            float xLow, xHigh; //Lowest and highest X coordinate for the selected area.
            float yLow, yHigh; //Lowest and highest Y coordinate for the selected area.
            // The two corners are ordered so that xLow and yLow are the smaller values whichever
            // way the rectangle was dragged; the points must be in world units, the same units as
            // the polygon boxes.
            if (startPoint.X < endPoint.X)
            {
                xHigh = (float)endPoint.X;
                xLow = (float)startPoint.X;
            }
            else
            {
                xLow = (float)endPoint.X;
                xHigh = (float)startPoint.X;
            }

            if (startPoint.Y < endPoint.Y)
            {
                yHigh = (float)endPoint.Y;
                yLow = (float)startPoint.Y;
            }
            else
            {
                yLow = (float)endPoint.Y;
                yHigh = (float)startPoint.Y;
            }

            //If ctrlKey is not pressed remove "old" selections.
            if (_selectedTreatmentUnits == null || !ctrlKey)
            {
                _selectedTreatmentUnits = new List<Guid>();
            }

            for (int i = 0; i < _polygons.Count; i++)
            {
                PolygonShape polygon = _polygons[i];
                float xLowPolygon = polygon.BoundingBox.X; //Lowest X coordinate for the polygon
                float xHighPolygon = polygon.BoundingBox.X + polygon.BoundingBox.Width; //Highest X coordinate for the polygon
                float yLowPolygon = polygon.BoundingBox.Y; //Lowest Y coordinate for the polygon
                float yHighPolygon = polygon.BoundingBox.Y + polygon.BoundingBox.Height; //Highest Y coordinate for the polygon

                // Tests box overlap only, not the outline itself; the strict comparisons mean that
                // a box merely touching the rectangle, such as xHighPolygon equal to xLow, is not
                // selected.
                if (xHighPolygon > xLow && xLowPolygon < xHigh && yHighPolygon > yLow && yLowPolygon < yHigh
                    && !_selectedTreatmentUnits.Contains(polygon.Guid))
                {
                    _selectedTreatmentUnits.Add(polygon.Guid);
                }
            }
        }


        /// <summary>
        /// Method for search for treatmentunits and marking a specified one in map.
        /// </summary>
        /// <param name="charInDescription"></param>
        /// <returns></returns>
        public List<PolygonShape> SearchPolygon(string charInDescription)
        {
            // Returns every loaded polygon whose description contains the given text, in load
            // order; IndexOf here is case-sensitive, so abc does not match ABC, and a null search
            // text throws.
            List<PolygonShape> markedPolygon = new List<PolygonShape>(); //List for the selected polygons
                       
            for (int i = 0; i < _polygons.Count; i++)
            {
                if (_polygons[i].TreatmentUnitDescription.IndexOf(charInDescription) >= 0)
                {
                    markedPolygon.Add(_polygons[i]);
                }
            }
            return markedPolygon;
        }


        /// <summary>
        /// Marking the polygon (Treatmentunit Trakt) in the map.
        /// </summary>
        /// <param name="polygon">The polygon to be marked in the map</param>
        public void MarkPolygonInMap(PolygonShape polygon)
        {
            // Only records the guid; the purple outline of a marked unit comes from the
            // treatmentUnitMarkObject passed to GetPolygonImageMarkObject.
            _TreatmentGuidSearch = polygon.Guid;           
        }
       

        /// <summary>
        /// Returns the selected Polygons.
        /// </summary>
        public List<Guid> SelectedPolygons
        {
            // The getter hands out the live list, so changes made through it alter the selection,
            // while the setter stores a copy and throws on a null value.
            get { return _selectedTreatmentUnits; }
            set { _selectedTreatmentUnits = new List<Guid>(value); }
        }

        /// <summary>
        /// Function for setting selected polygon from a click on a polygon.
        /// </summary>
        /// <param name="selectedPoint"></param>
        /// <param name="ctrlKey"></param>
        public void SetSelectedPolygon(CoordPoint selectedPoint, bool ctrlKey)
        {
            // First keeps the polygons whose box holds the point, edges included, then runs the
            // exact point-in-polygon test on each part of those; each part that holds the point
            // toggles its unit in the selection and records it as the last selected.
            List<PolygonShape> markedPolygons = new List<PolygonShape>();

            // Without Ctrl the selection restarts, so a plain click selects only what it hits,
            // while a Ctrl-click on a selected unit removes it.
            if (_selectedTreatmentUnits == null || !ctrlKey) _selectedTreatmentUnits = new List<Guid>();

            for (int polygonIndex = 0; polygonIndex < _polygons.Count; polygonIndex++)
            {               
                PolygonShape polygon = _polygons[polygonIndex];
                float xLowPolygon = polygon.BoundingBox.X; //Lowest X coordinate for the polygon
                float xHighPolygon = polygon.BoundingBox.X + polygon.BoundingBox.Width; //Highest X coordinate for the polygon
                float yLowPolygon = polygon.BoundingBox.Y; //Lowest Y coordinate for the polygon
                float yHighPolygon = polygon.BoundingBox.Y + polygon.BoundingBox.Height; //Highest Y coordinate for the polygon

                if (xLowPolygon <= selectedPoint.X && selectedPoint.X <= xHighPolygon && 
                    yLowPolygon <= selectedPoint.Y && selectedPoint.Y <= yHighPolygon)
                {
                    markedPolygons.Add(polygon);
                }
            }
            if (markedPolygons.Count > 0)
            {                
                foreach (PolygonShape polygon in markedPolygons)
                {
                        for (int numPart = 0; numPart < polygon.NumParts; numPart++)
                        {
                            Point[] myPoint = new Point[polygon[numPart].Count];
                            for (int pointIndex = 0; pointIndex < polygon[numPart].Count; pointIndex++)
                            {
                                // Unlike the renderers, no screen transform is applied: world
                                // coordinates are only truncated to int, so the hit test runs in
                                // world units at one-unit precision.
                                myPoint[pointIndex].X = (int)(polygon[numPart][pointIndex].X);
                                myPoint[pointIndex].Y = (int)(polygon[numPart][pointIndex].Y);
                            }
                            if (_insidePlygon(selectedPoint, myPoint))
                            {
                                if (!_selectedTreatmentUnits.Contains(polygon.Guid))
                                {
                                    _selectedTreatmentUnits.Add(polygon.Guid);
                                }
                                else
                                {
                                    _selectedTreatmentUnits.Remove(polygon.Guid);
                                }
                                // The last clicked unit and its bounding box are kept for callers.
                                // The box's yMin is taken from the stored minimum Y, and yMax is
                                // that value plus the height.
                                _LastSelectedTratmentUnitGUID = polygon.Guid;
                                _LastSelectedBBox.xMin = polygon.BoundingBox.X;
                                _LastSelectedBBox.xMax = polygon.BoundingBox.X + polygon.BoundingBox.Width;
                                _LastSelectedBBox.yMax = polygon.BoundingBox.Y + polygon.BoundingBox.Height;
                                _LastSelectedBBox.yMin = polygon.BoundingBox.Y;
                            }
                        }
                }
            }
            // When nothing remains selected, callers see no last-selected unit, though the last
            // box is left as it was.
            if (_selectedTreatmentUnits.Count == 0)
            {
                _LastSelectedTratmentUnitGUID = null;
            }
        }


        /// <summary>
        /// Calculates if a point is inside a polygon or not.
        /// </summary>
        /// <param name="selectedPoint"></param>
        /// <param name="pointsInPolygon"> </param>
        /// <returns></returns>
        private bool _insidePlygon(CoordPoint selectedPoint, Point[] pointsInPolygon)
        {
            // Even-odd ray casting: a ray from the point toward +X flips the result at each edge
            // it crosses. j starts at the last vertex, so the first edge joins the last point to
            // the first and closes the ring that decodeShapeData stores open.
            int j = pointsInPolygon.Length - 1;
            bool selectedPolygon = false;
            for (int i = 0; i < pointsInPolygon.Length; i++)
            {
                if (i != 0) j = i - 1;
                // The half-open test, <= at one end and < at the other, counts a vertex lying at
                // the ray's height only once and skips horizontal edges, so the division below
                // never has a zero denominator.
                if ((pointsInPolygon[i].Y <= selectedPoint.Y && selectedPoint.Y < pointsInPolygon[j].Y) ||
                    (pointsInPolygon[j].Y <= selectedPoint.Y && selectedPoint.Y < pointsInPolygon[i].Y))
                {
                    // The crossing X comes from linear interpolation along the edge; for an edge
                    // from (0, 0) to (10, 10) and a point at Y 5 it is 5, so a point at X 3 flips
                    // the result and one at X 7 does not.
                    if (selectedPoint.X < (pointsInPolygon[j].X - pointsInPolygon[i].X) * (selectedPoint.Y - pointsInPolygon[i].Y) / (pointsInPolygon[j].Y - pointsInPolygon[i].Y) + pointsInPolygon[i].X)
                    {
                        selectedPolygon = !selectedPolygon;
                    }
                }
            }
            return selectedPolygon;
        }


        /// <summary>
        ///  Returns a Image based on the Polygons drawn, also an option of creating an Image for an Object mark.
        /// </summary>
        /// <param name="imageHeight"></param>
        /// <param name="imageWidth"></param>
        /// <param name="scaleFactor"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <param name="viewScale"></param>
        /// <param name="viewBackgroundMap"></param>
        /// <param name="map"></param>
        /// <param name="opacity"></param>
        /// <param name="transparency"></param>
        /// <param name="includedTreatmentUnits"></param>
        /// <returns></returns>
        public Bitmap GetPolygonImageMarkObject(DBInfo dbInfo, int imageHeight, int imageWidth, double scaleFactor,
                            double offsetX, double offsetY, bool viewScale, bool viewBackgroundMap, string map, int opacity, int transparency,
                            List<MapProperty> mapProperties, List<Guid> includedTreatmentUnits, ResultReader resultReader, 
                            int period, int periodRowNo,
                            Guid treatmentUnitMarkObject)
        {
            // Renders like GetPolygonImage, but in two passes drawn straight onto the bitmap: the
            // first fills included units and outlines every part in black, and the second outlines
            // the marked unit in 7-pixel purple or, otherwise, selected units in 5-pixel red.
            // There is no separate selection layer or no-match notice, and each part is filled on
            // its own from holePath.
            _Offset.X = offsetX;
            _Offset.Y = offsetY;

            Bitmap bitmap = new Bitmap(imageWidth, imageHeight); //Image resulting from the polygons drawn
            // Here polyPath only checks that GDI+ accepts each part, and it is reset after every
            // part.
            GraphicsPath polyPath = new GraphicsPath(FillMode.Alternate); // all the polygons are added to this path
            int red = 50;
            int green = 50;
            int blue = 50;

            //Match property and color for the Treatmentunits to be included in the result.
            //fill _includedTreatmentUnitsColor
            if (mapProperties != null && includedTreatmentUnits != null)
            {
                MatchTreatmentUnitAndColor(mapProperties, resultReader, period, periodRowNo);
            }

            //Image resulting from the background map
            if (viewBackgroundMap)
            {
                MapImage mapImage = new MapImage(dbInfo);
                bitmap = mapImage.GetImage(imageHeight, imageWidth,
                                           _bboxMinMax.xMin - _Offset.X, _bboxMinMax.yMax + _Offset.Y + imageHeight,
                                           scaleFactor, map, transparency);
            }

            //Creates the final product
            Graphics imageGraph = Graphics.FromImage(bitmap); //Image resulting from the map and the polygons

            if (!viewBackgroundMap)
            {
                imageGraph.FillRectangle(new SolidBrush(Color.White), 0, 0, imageWidth, imageHeight);
            }

            GraphicsPath holePath = new GraphicsPath(FillMode.Alternate);
            Rectangle currRectangle = new Rectangle();

            _UpperLeftCorner.X = 0;
            _UpperLeftCorner.Y = 0;
            for (int posPol = 0; posPol < _polygons.Count; posPol++)
            {
                PolygonShape polygon = _polygons[posPol];

                for (int numPart = 0; numPart < polygon.NumParts; numPart++)
                {
                    Point[] myPoint = new Point[polygon[numPart].Count];
                    for (int pointIndex = 0; pointIndex < polygon[numPart].Count; pointIndex++)
                    {
                        myPoint[pointIndex].X = (int)((polygon[numPart][pointIndex].X - _bboxMinMax.xMin + offsetX) / scaleFactor);
                        myPoint[pointIndex].Y = (int)((_bboxMinMax.yMax - polygon[numPart][pointIndex].Y + imageHeight + offsetY) / scaleFactor);
                    }
                    // As in GetPolygonImage, a part GDI+ cannot form a polygon from is skipped.
                    try
                    {
                        polyPath.AddPolygon(myPoint);
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }

                    if (includedTreatmentUnits.Contains(polygon.Guid))
                    {
                        holePath.Reset();
                        holePath.AddPolygon(myPoint);

                        // Included units that no condition matched are left unfilled but still
                        // outlined below.
                        if (mapProperties != null)  //add color
                        {
                            if (_includedTreatmentUnitsColor.ContainsKey(polygon.Guid))
                            {
                                Color polyColor = _includedTreatmentUnitsColor[polygon.Guid];
                                red = polyColor.R;
                                green = polyColor.G;
                                blue = polyColor.B;
                                imageGraph.FillPath(new SolidBrush(Color.FromArgb(opacity, red, green, blue)), holePath);
                            }
                        }
                        else // if (mapProperties != null)
                        {
                            red = 50;
                            green = 180;
                            blue = 50;
                            imageGraph.FillPath(new SolidBrush(Color.FromArgb(opacity, red, green, blue)), holePath);
                        }
                    }
                    // Every accepted part, included or not, gets a thin black outline in this
                    // first pass.
                    polyPath.Reset();
                    imageGraph.DrawPolygon(new Pen(Color.Black), myPoint);
                }
            }

            // The second pass runs after all fills, so the purple and red outlines cannot be
            // covered by a neighbour's fill.
            for (int posPol = 0; posPol < _polygons.Count; posPol++)
            {
                PolygonShape polygon = _polygons[posPol];

                for (int numPart = 0; numPart < polygon.NumParts; numPart++)
                {
                    Point[] myPoint = new Point[polygon[numPart].Count];
                    for (int pointIndex = 0; pointIndex < polygon[numPart].Count; pointIndex++)
                    {
                        myPoint[pointIndex].X = (int)((polygon[numPart][pointIndex].X - _bboxMinMax.xMin + offsetX) / scaleFactor);
                        myPoint[pointIndex].Y = (int)((_bboxMinMax.yMax - polygon[numPart][pointIndex].Y + imageHeight + offsetY) / scaleFactor);
                    }
                    try
                    {
                        polyPath.AddPolygon(myPoint);
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }

                    // The mark takes precedence, so a marked unit that is also selected gets only
                    // the purple outline.
                    if (polygon.Guid == treatmentUnitMarkObject)
                    {
                        imageGraph.DrawPolygon(new Pen(Color.Purple, 7), myPoint);
                        currRectangle.X = (int)((polygon.BoundingBox.X - _bboxMinMax.xMin + offsetX) / scaleFactor);
                        currRectangle.Width = (int)(polygon.BoundingBox.Width / scaleFactor);
                        currRectangle.Y = (int)((_bboxMinMax.yMax - polygon.BoundingBox.Y - polygon.BoundingBox.Height + imageHeight + offsetY) / scaleFactor);
                        currRectangle.Height = (int)(polygon.BoundingBox.Height / scaleFactor);
                    }
                    else if (_selectedTreatmentUnits != null && _selectedTreatmentUnits.Contains(polygon.Guid))
                    {
                        imageGraph.DrawPolygon(new Pen(Color.Red, 5), myPoint);
                        currRectangle.X = (int)((polygon.BoundingBox.X - _bboxMinMax.xMin + offsetX) / scaleFactor);
                        currRectangle.Width = (int)(polygon.BoundingBox.Width / scaleFactor);
                        currRectangle.Y = (int)((_bboxMinMax.yMax - polygon.BoundingBox.Y - polygon.BoundingBox.Height + imageHeight + offsetY) / scaleFactor);
                        currRectangle.Height = (int)((polygon.BoundingBox.Height) / scaleFactor);
                    }
                    polyPath.Reset();
                }
            }

            // As in GetPolygonImage, the scale goes only to _scaleBitmap and is fetched with
            // GetScaleImage.
            if (viewScale) drawScale(scaleFactor);
            // The graphics and paths are released here, while the returned bitmap is left to the
            // caller.
            imageGraph.Dispose();
            holePath.Dispose();
            polyPath.Dispose();

            return bitmap;
        }
    }
}
