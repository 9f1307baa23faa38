/*
 * Builds the ground mesh for a 3D stand view as a Direct3D 9 triangle list, with a position,
 * normal, colour and texture coordinates for each vertex. The constructor takes the stand's
 * boundary and size and fills a six-vertex buffer with a flat rectangle. LoadHeightData then reads
 * a GeoTIFF raster and takes one height per tile across the stand's envelope. It averages those
 * heights into corner vertices in _grid and rebuilds the buffer, and GenerateVertexData picks the
 * flat or the height-map path from _stateOk. GetHeightAt reads _grid, which only a successful
 * LoadHeightData fills.
 */
using System;
using SlimDX;
using SlimDX.Direct3D9;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;
using DotSpatial.Data;
using BitMiracle.LibTiff.Classic;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Projects;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    public class GroundGeometry:Geometry
    {
        /// <summary>
        /// The texture mapping.
        /// </summary>
        static private readonly float _uvScale = 0.2f;
        /// <summary>
        /// Stand boundary built from the forest's polygon; its envelope sets how many tiles
        /// LoadHeightData samples, and it stays null when the constructor returns early.
        /// </summary>
        IFeature _poly = null;

        /// <summary>
        /// Vertex count the buffer is sized for: six for the flat two-triangle rectangle, then six
        /// per tile once heights are loaded.
        /// </summary>
        int _NumVertices = 6;
        /// <summary>
        /// Set only at the end of a successful LoadHeightData; GenerateVertexData uses it to choose
        /// between the flat mesh and the height-map mesh.
        /// </summary>
        bool _stateOk = false;
        /// <summary>
        /// One height per tile, indexed [row, column], shifted so the lowest counted sample becomes
        /// zero.
        /// </summary>
        float[,] _heightMap;
        int _numTilesX;
        int _numTilesY;
        /// <summary>
        /// Corner vertices of the tiles, one more than the tiles in each direction, centred on the
        /// origin in X and Z.
        /// </summary>
        Vector3[,] _grid;

        //transform from height map file
        Vector3 _scale;
        /// <summary>
        /// Raster coordinates of the GeoTIFF tie point.
        /// </summary>
        Vector3 _rasterOrigin;//raster origin
        /// <summary>
        /// Model coordinates of the tie point, moved by LoadHeightData from the raster's north edge
        /// to its south edge.
        /// </summary>
        Vector3 _modelOrigin;//model origin

        /// <summary>
        /// These start at the opposite extremes so the first counted sample sets both.
        /// </summary>
        float _minHeight = Single.MaxValue;
        float _maxHeight = Single.MinValue;

        Device _device;
        /// <summary>
        /// Width and height of the flat rectangle, taken from the visual forest.
        /// </summary>
        SizeF _size;
        VisualForestManager _vfManager;
        bool _scaleToFit = false;
        /// <summary>
        /// Without a forest the object keeps no boundary and no buffer; with a device it starts out
        /// as a flat six-vertex ground, which LoadHeightData can later replace.
        /// </summary>
        public GroundGeometry(Device dev, VisualForestManager vfmanager, Teldevex.Heureka.BaseLayer.Projects.IProject project)
            : base(dev)
        {
            _device = dev;
            if (vfmanager == null) return;
            if (vfmanager.VisualForest == null) return;
            _poly = new Feature(vfmanager.VisualForest.PolygonBoundary.Geometry);
            _size = vfmanager.VisualForest.Size;
            if (dev != null)
            {
                _vfManager = vfmanager;
                VertexDeclaration = CustomVertex.PositionNormalColoredTextured.VertexDeclaration(dev);

                    int v = _NumVertices;
                    int numbytes = v * CustomVertex.PositionNormalColoredTextured.SizeInBytes;

                    SetVertexBuffer(new VertexBuffer(dev, numbytes, Usage.WriteOnly, VertexFormat.None, Pool.Managed),
                                    CustomVertex.PositionNormalColoredTextured.SizeInBytes);
                    // _stateOk is still false here, so this writes the flat rectangle.
                    GenerateVertexData(VertexBuffer);
                
            }
        }

        public bool IsHeightDataAvailable
        {
            get { return _stateOk; }
        }
        /// <summary>
        /// Width of the tiled grid in model units, zero until heights are loaded; GetHeightAt takes
        /// x in 0..SizeX. Example: 49 tiles of 2 units give 98.
        /// </summary>
        public float SizeX
        {
            get
            {
                return _numTilesX * _scale.X;
            }
        }
        public float SizeY
        {
            get
            {
                return _numTilesY * _scale.Y;
            }
        }
        public override void GenerateVertexData(VertexBuffer vb)
        {
            if (!_stateOk)
            {
                GenerateSimpleGround(vb);
                return;
            }
            GenerateHeightDataGround(vb);
        }
        /// <summary>
        /// Triangles (0, 1, 2) and (3, 4, 5) cover a rectangle of _size centred on the origin at
        /// height zero, all with an up normal; vertex 3 repeats 2 and vertex 5 repeats 0. Texture
        /// coordinates are X and Z times _uvScale, so a width of 100 runs Tu from -10 to 10.
        /// </summary>
        private void GenerateSimpleGround(VertexBuffer vb)
        {
           // Color setting : Read from settings
            int lightGround = AppSettingsManager.Settings<AppSettingsVisual>().GroundColor.ToArgb();

            PrimitiveCount = 2;
            PrimitiveType = PrimitiveType.TriangleList;

            // An offset and size of 0 lock the whole buffer.
            DataStream data = vb.Lock(0, 0, LockFlags.None);
            CustomVertex.PositionNormalColoredTextured[] v = new CustomVertex.PositionNormalColoredTextured[6];

            v[0].Position = new Vector3(-0.5f*_size.Width, 0.0f, 0.5f * _size.Height);
            v[0].Normal = new Vector3(0, 1.0f, 0);
            v[0].Color = lightGround;
            v[0].Tu = v[0].Position.X * _uvScale;
            v[0].Tv = v[0].Position.Z * _uvScale;

            v[1].Position = new Vector3(-0.5f * _size.Width, 0.0f, -0.5f * _size.Height);
            v[1].Normal = new Vector3(0, 1.0f, 0);
            v[1].Color = lightGround;
            v[1].Tu = v[1].Position.X * _uvScale;
            v[1].Tv = v[1].Position.Z * _uvScale;

            v[2].Position = new Vector3(0.5f * _size.Width, 0.0f, -0.5f * _size.Height);
            v[2].Normal = new Vector3(0, 1.0f, 0);
            v[2].Color = lightGround;
            v[2].Tu = v[2].Position.X * _uvScale;
            v[2].Tv = v[2].Position.Z * _uvScale;

            v[3].Position = new Vector3(0.5f * _size.Width, 0.0f, -0.5f * _size.Height);
            v[3].Normal = new Vector3(0, 1.0f, 0);
            v[3].Color = lightGround;
            v[3].Tu = v[3].Position.X * _uvScale;
            v[3].Tv = v[3].Position.Z * _uvScale;

            v[4].Position = new Vector3(0.5f * _size.Width, 0.0f, 0.5f * _size.Height);
            v[4].Normal = new Vector3(0, 1.0f, 0);
            v[4].Color = lightGround;
            v[4].Tu = v[4].Position.X * _uvScale;
            v[4].Tv = v[4].Position.Z * _uvScale;

            v[5].Position = new Vector3(-0.5f * _size.Width, 0.0f, 0.5f * _size.Height);
            v[5].Normal = new Vector3(0, 1.0f, 0);
            v[5].Color = lightGround;
            v[5].Tu = v[5].Position.X * _uvScale;
            v[5].Tv = v[5].Position.Z * _uvScale;

            data.WriteRange<CustomVertex.PositionNormalColoredTextured>(v);
            
            vb.Unlock();
            
        }

        /// <summary>
        /// Returns the first installed GDI+ encoder whose CodecName contains the given text, or
        /// null when none does.
        /// </summary>
        System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            ImageCodecInfo[] codecs;
            codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < codecs.Length; j++)
            {
                if (codecs[j].CodecName.IndexOf(mimeType) != -1)
                {
                    return codecs[j];
                }
            }
            return null;
        }



        /// <summary>
        /// Load height data from a tiff map
        /// </summary>
        /// <param name="filename"></param>
        public void LoadHeightData(string filename)
        {

            // Tiff.Open gives null when the file can't be opened, and then nothing in the object
            // changes.
            using (Tiff tiff = Tiff.Open(filename, "r"))
            {
            if (tiff == null)
                return;
            // Defaults used when the file has no GeoTIFF transform: one model unit per pixel and
            // an origin at zero.
            _scale = new Vector3(1, 1, 1);
            _rasterOrigin = new Vector3(0, 0, 0);
            _modelOrigin = new Vector3();

            tiff.ReadDirectory();

            //if available try to find the (optional) transformation
            FieldValue[] valScale = tiff.GetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG);
            // GetField returns the tag's value count first and the values second, so the doubles
            // are in element 1; the pixel scale needs exactly the X, Y and Z values.
            if (valScale != null && valScale.Length > 1 && valScale[1].ToDoubleArray().Length == 3)
            {
                double[] da = valScale[1].ToDoubleArray();
                _scale.X = Convert.ToSingle(da[0]);
                _scale.Y = Convert.ToSingle(da[1]);
                _scale.Z = Convert.ToSingle(da[2]);
            }

            FieldValue[] valInfo = tiff.GetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG);

            // A tie point is six doubles: raster I, J, K, then model X, Y, Z; a field holding more
            // than one tie point is not used.
            if (valInfo != null && valInfo.Length > 1 && valInfo[1].ToDoubleArray().Length == 6)
            {
                double[] da = valInfo[1].ToDoubleArray();
                _rasterOrigin.X = Convert.ToSingle(da[0]);
                _rasterOrigin.Y = Convert.ToSingle(da[1]);
                _rasterOrigin.Z = Convert.ToSingle(da[2]);
                _modelOrigin.X = Convert.ToSingle(da[3]);
                _modelOrigin.Y = Convert.ToSingle(da[4]);
                _modelOrigin.Z = Convert.ToSingle(da[5]);
            }

            int width = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
            int height = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
            //flip along x axis
            _modelOrigin.Y = _modelOrigin.Y - height * _scale.Y;
            RectangleF info = new RectangleF(_modelOrigin.X, _modelOrigin.Y, (width) * _scale.X, (height) * _scale.Y);

            // If the read fails, _stateOk stays false and the flat ground stays in place.
            int[] pixels = new int[width * height];
            if (!tiff.ReadRGBAImage(width, height, pixels))
            {
                return;
            }
            // A stand wider or taller than the raster is not loaded unless _scaleToFit is set.
            if( _poly.Geometry.EnvelopeInternal.Width > info.Width || _poly.Geometry.EnvelopeInternal.Height >info.Height)
            {
                if (_scaleToFit == false)
                    return;
            }
            //figure our the amount of allowed triangles
            _numTilesX = (int)Math.Ceiling(_poly.Geometry.EnvelopeInternal.Width / _scale.X) + 1;
            _numTilesY = (int)Math.Ceiling(_poly.Geometry.EnvelopeInternal.Height / _scale.Y) + 1;

            _heightMap = new float[_numTilesY, _numTilesX];

          
                // With _scaleToFit the raster is stretched over the tiles, stepping width /
                // _numTilesX pixels per tile; otherwise each tile takes the next pixel.
                double xs = (_scaleToFit== true)? 
                    (double)width / _numTilesX : 1.0;
                double ys = (_scaleToFit == true) ?
                    (double)height / _numTilesY : 1.0;

                // A raster that holds the stand's envelope is read from the stand's place in it,
                // columns from its west edge and rows from its north edge; any other from its corner.
                var env = _poly.Geometry.EnvelopeInternal;
                bool located = !_scaleToFit && info.Contains(new RectangleF((float)env.MinX, (float)env.MinY, (float)env.Width, (float)env.Height));
                // Example: raster origin X 1000, envelope MinX 1050 and scale 2 give startX 25.
                // info.Bottom is the raster's north edge in model Y, so startY counts rows down
                // from there.
                int startX = located ? (int)((env.MinX - _modelOrigin.X) / _scale.X) : 0;
                int startY = located ? (int)((info.Bottom - env.MaxY) / _scale.Y) : 0;
                // A zero or negative Z scale falls back to 1, so heights are not multiplied by
                // zero or by a negative factor.
                float heightScale = (_scale.Z < Single.Epsilon) ? 1.0f : _scale.Z;
                // Reset so that a second load doesn't keep the extremes from the first.
                _minHeight = Single.MaxValue;
                _maxHeight = Single.MinValue;

                //cache heights
                for (int y = 0; y < _numTilesY; y++)
                {
                    for (int x = 0; x < _numTilesX; x++)
                    {
                        // The column is clamped to the raster's last pixel, so sampling past the
                        // right edge repeats that pixel.
                        int x2 = Math.Min(width - 1, startX + (int)(x * xs));
                        // ReadRGBAImage gives the rows bottom up, so counting from the end makes
                        // tile row 0 the image's top (north) row. At y = 0 this gives the last row.
                        int y2 = Math.Max(0, Math.Min(height - 1, height - 1 - (startY + (int)(y  * ys))));
                        System.Drawing.Color c = System.Drawing.Color.FromArgb(pixels[x2 + y2 * width]);

                        // Integer mean of the channels, times the Z scale and 0.1; averaging R, G
                        // and B gives the same value whichever order the packed int uses for red
                        // and blue. Example: grey 120 at Z scale 1 gives 12, and (100, 100, 101)
                        // truncates to 100 and gives 10.
                        float h = ((c.R + c.G + c.B)/3) * heightScale * 0.1f;

                        // Pixels with a zero red channel still store their height but are left out
                        // of the minimum and maximum.
                        _heightMap[y, x] = h;

                        //store max and min
                        if (h < _minHeight && c.R != 0)
                            _minHeight = h;
                        if (h > _maxHeight && c.R != 0)
                            _maxHeight = h;

                    }
                }

                //scale all so they are always positive
                for (int y = 0; y < _numTilesY; y++)
                {
                    for (int x = 0; x < _numTilesX; x++)
                    {
                        float h = _heightMap[y, x];
                        // Only heights above about zero are shifted, and only when some pixel set
                        // the minimum; heights of zero stay zero. Example: a minimum of 12 turns
                        // 15 into 3.
                        if (h > 1e-6 && _minHeight != Single.MaxValue)
                            h -= _minHeight;
                        _heightMap[y, x] = h;        
                    }
                }


                //build the ABC grid

                _grid = new Vector3[_numTilesY + 1, _numTilesX + 1];

                // Half the grid extent, so vertex X runs from -sizex to +sizex. Example: 49 tiles
                // at scale 2 give X from -49 to 49.
                float sizex = _numTilesX * _scale.X / 2;
                float sizey = _numTilesY * _scale.Y / 2;

                for (int j = 0; j < _numTilesY + 1; j++)
                {
                    for (int i = 0; i < _numTilesX + 1; i++)
                    {

                        // Each corner takes the mean of the tiles around it and is drawn at 1.5
                        // times that height.
                        float h = GetHeightAtVertex(i, j);   
                        _grid[j,i] = new Vector3(-sizex +  i * _scale.X, h*1.5f, -sizey + j * _scale.Y);
                    }
                }

                // Six vertices per tile, two triangles each.
                _NumVertices = (int)(_numTilesX * _numTilesY * 6);
                _stateOk = true;

                // With no device the grid data is ready but no buffer is made.
                if (_device != null)
                {
                    VertexDeclaration = CustomVertex.PositionNormalColoredTextured.VertexDeclaration(_device);

                    int v = _NumVertices;
                    int numbytes = v * CustomVertex.PositionNormalColoredTextured.SizeInBytes;

                    // A buffer sized for every tile is set; since _stateOk is now true,
                    // GenerateVertexData fills it with the height mesh.
                    SetVertexBuffer(new VertexBuffer(_device, numbytes, Usage.WriteOnly, VertexFormat.None, Pool.Managed),
                                    CustomVertex.PositionNormalColoredTextured.SizeInBytes);
                    GenerateVertexData(VertexBuffer);
                }
            }
        }

        /// <summary>
        /// Interpolate the height at the roffin vertex
        /// </summary>
        /// <param name="gx"> Ground index along x</param>
        /// <param name="gy"> Ground index along y</param>
        public float GetHeightAtVertex(int gx, int gy)
        {
            // Corner (gx, gy) touches tiles (gx, gy), (gx-1, gy), (gx-1, gy-1) and (gx, gy-1), and
            // the ones inside the map are averaged. A grid corner has one such tile, an edge point
            // two and an inner point four; an index with none gives 0.
            int c = 0;
            float h = 0;
            if (gx < _numTilesX && gy < _numTilesY)
            {
                h += _heightMap[gy, gx];
                c++;
            }
            if (gx - 1 >= 0 && gy < _numTilesY)
            {
                 h += _heightMap[gy, gx - 1];
                c++;
            }
            if (gx - 1 >= 0 && gy - 1 >= 0)
            {
                 h += _heightMap[gy - 1, gx - 1];
                    c++;
            }
            if (gx < _numTilesX && gy - 1 >= 0)
            {
                 h += _heightMap[gy - 1, gx];
                    c++;
            }

            float height = 0;
           if(c>0)
               height =    h / c;

           return height;

        }

        /// <summary>
        /// Method to return the erxact ground height on position x and y
        /// The grid has a special structure to make
        /// this a simple task.
        /// </summary>
        /// <returns>The height at position</returns>
        /// <param name="x">position in x for height request</param>
        /// <param name="y">position in y for height request</param>
        public float GetHeightAt(float x, float y)
        {
            // Positions are measured from the grid's minimum corner, so grid X is x - SizeX/2 and
            // grid Z is y - SizeY/2; a position outside 0..SizeX or 0..SizeY gives 0.
            float h = 0.0f;

            float xsize = this.SizeX;
            float ysize = this.SizeY;
            if (x > xsize || x < 0.0f) 
                return h;
            if (y > ysize || y < 0.0f)
                return h;

            int maxRowCol = _numTilesX;
            int maxRows = _numTilesY;

            //convert to index space
            float xIndex =  maxRowCol*(x / xsize);
            float yIndex = maxRows * (y / ysize);

            // A point on the far edge gets an index equal to the tile count; the checks below move
            // it into the last tile with a fraction of 1.
            int column = (int)xIndex;
            int row = (int)yIndex;

            //to make sure column and rows are not out of bounds
            if (column == maxRowCol)
                column--;
            if (row == maxRows)
                row--;

            float px = xIndex - column;
            // py is flipped so it is measured down from the tile's upper row. The diagonal test
            // below uses it, in normalized tile coordinates, to pick which of the two triangles
            // holds the point.
            float py = 1.0f - (yIndex - row);

            // py >= px means px + (1 - py) <= 1, which is the triangle with corner _grid[row,
            // column]; the other triangle has _grid[row + 1, column + 1]. Both share the diagonal
            // from _grid[row, column + 1] to _grid[row + 1, column], as in
            // GenerateHeightDataGround.
            if (py >= px)
            {
                //Line1
                Vector3 v11 = _grid[row + 1, column] + (_grid[row, column] - _grid[row + 1, column]) * py;
                // v11 lies on the tile's column edge and v12 on the diagonal, both at the query's
                // row fraction. dx is py times the tile width, so px * dx2 / dx equals px / py and
                // v2 lands on the query column. Example: px 0.25 and py 0.5 put v2 halfway from
                // v11 to v12. When py is 0, px is 0 too and v11 is the answer.
                Vector3 v12 = _grid[row + 1, column] + (_grid[row, column + 1] - _grid[row + 1, column]) * py;

                float dx = v12.X - v11.X;
                float dx2 = (_grid[row, column + 1].X - _grid[row + 1, column].X);

                Vector3 v2 = v11;
                if (dx != 0)
                {
                    v2 = v2 + (v12 - v11) * (px * dx2 / dx);
                }

                h = v2.Y;
            }
            else
            {
                //Line 2
                Vector3 v11 = _grid[row + 1, column] + (_grid[row + 1, column + 1] - _grid[row + 1, column]) * px;
                // v11 lies on the row + 1 edge and v12 on the diagonal, both at column fraction
                // px. dz is -px times the tile depth, so the factor is py / px and v2 moves from
                // the edge to the query's row. Example: px 0.8 and py 0.4 give 0.5.
                Vector3 v12 = _grid[row + 1, column] + (_grid[row, column + 1] - _grid[row + 1, column]) * px;

                float dz = v12.Z - v11.Z;
                float dz2 = (_grid[row, column + 1].Z - _grid[row + 1, column + 1].Z);

                Vector3 v2 = v11;
                if (dz != 0)
                {
                    v2 = v2 + (v12 - v11) * (py * dz2 / dz);
                }

                h = v2.Y;


            }
            return h;

        }
      

        /// <summary>
        /// Generate a simple and fast gound using shorthand methods
        /// and arrays
        /// </summary>
        /// <param name="vb"></param>
        private void GenerateHeightDataGround(VertexBuffer vb)
        {

            // Without a boundary, the flat rectangle is drawn instead.
            if (_poly == null)
            {
                GenerateSimpleGround(vb);
                return;
            }
           // Two triangles per tile; the vertex array below holds three vertices per triangle.
           PrimitiveCount = _numTilesX * _numTilesY * 2;
           PrimitiveType = PrimitiveType.TriangleList;
            
            // Color setting : Read from settings
            int lightGround = AppSettingsManager.Settings<AppSettingsVisual>().GroundColor.ToArgb();


            DataStream data = vb.Lock(0, 0, LockFlags.None);
            CustomVertex.PositionNormalColoredTextured[] v = new CustomVertex.PositionNormalColoredTextured[PrimitiveCount*3];
          
            // Face normals, two per tile in triangle order, plus two slots that the face loop
            // never writes.
            Vector3[] norm = new Vector3[PrimitiveCount + 2];

            //compute average height
            float avgHeight = 0.0f;
            for (int y = 0; y < _numTilesY; y++)
            {
                for (int x = 0; x < _numTilesX; x++)
                {
                    avgHeight += _grid[y, x].Y;
                }
            }
            avgHeight /= (_numTilesX * _numTilesY);


        
            int count = 0;
            for (int y = 0; y < _numTilesY; y++)
            {
                for (int x = 0; x < _numTilesX; x++)
                {
                    // i is the tile's first face and ii its first vertex. Example: with 49 tiles
                    // per row, tile (3, 2) gives face 202 and vertex 606.
                    int i = (x + _numTilesX * y) * 2;
                    int ii = i*3;

                    // First triangle: _grid[y + 1, x], _grid[y, x], _grid[y, x + 1]; the second
                    // triangle, from ii + 3, fills the other half across the same diagonal.
                    v[ii].Position = _grid[y + 1, x];
                    v[ii].Color = lightGround;
                    v[ii].Tu = v[ii].Position.X * _uvScale;
                    v[ii].Tv = v[ii].Position.Z * _uvScale;

                    v[ii + 1].Position = _grid[y, x];
                    v[ii+1].Color = lightGround;
                    v[ii+1].Tu = v[ii+1].Position.X * _uvScale;
                    v[ii+1].Tv = v[ii+1].Position.Z * _uvScale;


                    v[ii + 2].Position = _grid[y, x + 1];
                    v[ii+2].Color = lightGround;
                    v[ii+2].Tu = v[ii+2].Position.X * _uvScale;
                    v[ii+2].Tv = v[ii+2].Position.Z * _uvScale;

                    // The normal is the cross product of the unit edges leaving the middle vertex;
                    // on a flat tile the +Z and +X edges give (0, 1, 0). Its length is the sine of
                    // the angle between the edges, and it is summed unnormalized below.
                    Vector3 e1 = v[ii].Position - v[ii + 1].Position;
                    e1.Normalize();
                    Vector3 e2 = (v[ii + 2].Position - v[ii + 1].Position);
                    e2.Normalize();
                    norm[i] = Vector3.Cross(e1, e2);


                    v[ii + 3].Position = _grid[y, x + 1];
                    v[ii+3].Color = lightGround;
                    v[ii+3].Tu = v[ii+3].Position.X * _uvScale;
                    v[ii+3].Tv = v[ii+3].Position.Z * _uvScale;

                    v[ii + 4].Position = _grid[y + 1, x + 1];
                    v[ii+4].Color = lightGround;
                    v[ii+4].Tu = v[ii+4].Position.X * _uvScale;
                    v[ii+4].Tv = v[ii+4].Position.Z * _uvScale;

                    v[ii + 5].Position = _grid[y + 1, x];
                    v[ii+5].Color = lightGround;
                    v[ii+5].Tu = v[ii+5].Position.X * _uvScale;
                    v[ii+5].Tv = v[ii+5].Position.Z * _uvScale;

                    // Edges from _grid[y + 1, x + 1] point towards -Z and -X, so a flat tile again
                    // gives (0, 1, 0).
                    e1 = v[ii + 3].Position - v[ii + 4].Position;
                    e1.Normalize();
                    e2 = (v[ii + 5].Position - v[ii + 4].Position);
                    e2.Normalize();
                    norm[i + 1] = Vector3.Cross(e1, e2);
                    
                }
            }


            for (int y = 0; y < _numTilesY; y++)
            {
                for (int x = 0; x < _numTilesX; x++)
                {
                    int ii = (x + _numTilesX * y) * 6;
                    int i = (x + _numTilesX * y) * 2;

                    // Neighbour tiles outside the grid map to two zero normals past the last
                    // face, so tiles on the border take in only existing faces.
                    int i_m1 = neighbourTri(x - 1, y);
                    int i_p1 = neighbourTri(x + 1, y);
                    int j_m1 = neighbourTri(x, y - 1);
                    int j_p1 = neighbourTri(x, y + 1);
                    int ij_m1_m1 = neighbourTri(x - 1, y - 1);
                    int ij_m1_p1 = neighbourTri(x - 1, y + 1);
                    int ij_p1_m1 = neighbourTri(x + 1, y - 1);
                    int ij_p1_p1 = neighbourTri(x + 1, y + 1);


                    // Each of the four distinct corners sums the six faces that meet at its grid
                    // point in this diagonal layout. Every tile therefore gives a shared point the
                    // same normal, and the shading is smooth. Example: flat ground sums to (0, 6,
                    // 0), which normalizes to (0, 1, 0).
                    v[ii].Normal = norm[i] + norm[i + 1] + norm[i_m1 + 1] + norm[j_p1] + norm[ij_m1_p1] + norm[ij_m1_p1 + 1];
                    v[ii].Normal.Normalize();

                    v[ii + 1].Normal = norm[i] + norm[i_m1]
                        + norm[i_m1 + 1] + norm[ij_m1_m1 + 1]
                        + norm[j_m1] + norm[j_m1 + 1];

                    v[ii + 1].Normal.Normalize();

                    v[ii + 2].Normal = norm[i] + norm[i + 1] + norm[j_m1 + 1] +
                        norm[i_p1] + norm[ij_p1_m1] + norm[ij_p1_m1 + 1];
                    v[ii + 2].Normal.Normalize();

                    // Vertices 3 and 5 sit on the same grid points as 2 and 0, so their normals
                    // are copied.
                    v[ii + 3].Normal = v[ii + 2].Normal;
                    v[ii + 4].Normal = norm[i + 1] + norm[i_p1] + norm[i_p1 + 1] + norm[ij_p1_p1] + norm[j_p1] + norm[j_p1 + 1];
                    v[ii + 4].Normal.Normalize();
                    v[ii + 5].Normal = v[ii].Normal;



                }
            }


            data.WriteRange<CustomVertex.PositionNormalColoredTextured>(v);

            vb.Unlock();
        }

        /// <summary>
        /// Returns the first face index of tile (x, y), or PrimitiveCount for a tile outside the
        /// grid. With the +1 that callers add, that index reaches the two spare zero normals.
        /// Example: tile (3, 2) in a grid 49 tiles wide gives 202.
        /// </summary>
        private int neighbourTri(int x, int y)
        {
            if (x < 0 || x >= _numTilesX || y < 0 || y >= _numTilesY)
                return PrimitiveCount;
            return 2 * (x + y * _numTilesX);
        }


        /// <summary>
        /// Below avgPoint the colour moves towards (80, 60, 0), with a factor that reaches 1 at 10
        /// units under. Above it, the colour moves towards groundColor brightened by a tenth and
        /// capped at 255, with a factor that reaches 1 at 50 units over. Example: a red channel of
        /// 240 brightens to 255.
        /// </summary>
        private int getGradientColor(float y, float avgPoint, System.Drawing.Color groundColor)
        {
            if (y < avgPoint)
            {
                return getGradientColor(-(y - avgPoint) / 10, groundColor,
                  System.Drawing.Color.FromArgb(80, 60, 0));
            }
            else
            {
                return getGradientColor((y - avgPoint) / 50, groundColor,
                    System.Drawing.Color.FromArgb((int)Math.Min(255, groundColor.R*1.1),
                        (int)Math.Min(255, groundColor.G * 1.1), (int)Math.Min(255, groundColor.B * 1.1)));
            }
        }
        /// <summary>
        /// Blends each channel linearly, truncated towards zero, after f passes through
        /// HMath.MinMax with bounds 0 and 1; the result has full alpha. Example: red going from 100
        /// to 80 at f 0.5 gives 90.
        /// </summary>
        private int getGradientColor(float f, System.Drawing.Color c1, System.Drawing.Color c2)
        {
            System.Drawing.Color a = c1;
            System.Drawing.Color b = c2;
            f = HMath.MinMax(0, f, 1);
            int rf = a.R + (int)(f * (b.R - a.R));
            int gf = a.G + (int)(f * (b.G - a.G));
            int bf = a.B + (int)(f * (b.B - a.B));
            return System.Drawing.Color.FromArgb(rf, gf, bf).ToArgb();
        }

    

    }

  
}
