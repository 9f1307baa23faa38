/*
 * Builds the ground mesh under a forest stand. The constructor writes a flat rectangle of the
 * stand's size, made of two triangles. LoadHeightData reads a GeoTIFF raster and samples it once
 * per tile over the stand boundary's envelope. It turns pixel colors into heights and builds a
 * vertex grid centred on the origin. It then sets _stateOk so that GenerateVertexData writes a new
 * buffer with a tiled mesh, height-based colors and smoothed normals. GetHeightAt interpolates
 * heights over the same grid.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using SlimDX;
using SlimDX.Direct3D9;
using Teldevex.Heureka.DomainLayer.StandVis.Visual3D;
using Teldevex.Heureka.DomainLayer.StandVis;
using BitMiracle.LibTiff.Classic;
using System.IO;
using DotSpatial.Data;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;


namespace View3D.Visual3D
{
    public class GroundGeometry : View3D.Visual3D.Geometry
    {
        #region private(const member etc)

        // GeoTIFF tags
        private const int ModelPixelScaleTag = 33550;
        /// <summary>
        /// Pixel scale carries three values, one pixel's size in X, Y and Z. The tiepoint carries
        /// six: a raster point I, J, K and the model point X, Y, Z it maps to.
        /// </summary>
        private const int ModelTiepointTag = 33922;

        /// <summary>
        /// Only the envelope of this boundary is used, to size the tile grid and to find the stand
        /// in the raster. It is null when the constructor got no forest.
        /// </summary>
        private IFeature _poly;
        private bool _stateOk;
        /// <summary>
        /// Height per tile, indexed [row, col]. Row 0 comes from the topmost sampled raster row.
        /// </summary>
        private float[,] _heightMap;
        private int _numTilesX;
        private int _numTilesY;
        /// <summary>
        /// Tile corners, (_numTilesY + 1) by (_numTilesX + 1), indexed [row, col]. X grows with col
        /// and Z grows with row.
        /// </summary>
        private Vector3[,] _grid;
        /// <summary>
        /// Zero until LoadHeightData runs, which sets it to (1, 1, 1) or to the pixel-scale tag. X
        /// and Y are also the tile size in the mesh.
        /// </summary>
        private Vector3 _scale;
        private Vector3 _rasterOrigin;
        /// <summary>
        /// After loading, Y has been lowered by the raster's height in model units. That puts it on
        /// the south edge when the tiepoint is the top-left pixel.
        /// </summary>
        private Vector3 _modelOrigin;
        private Device _device;
        private SizeF _size;
        private VisualForestManager _vfManager;
        private bool _scaleToFit;

        private int _NumVertices = 6; // 2 triangles per ground unit, 3 vertices per triangle

        private float _minHeight = float.MaxValue;
        private float _maxHeight = float.MinValue;
        #endregion

        #region Constructor
        public GroundGeometry(SlimDX.Direct3D9.Device dev, VisualForestManager vfmanager, IProject project) : base(dev)
        {
            this._device = dev;
            
            // Without a forest the object stays empty: no boundary, no size and no vertex buffer,
            // so Render draws nothing. A null device keeps the boundary and size but also creates
            // no buffer.
            if (vfmanager != null && vfmanager.VisualForest != null)
            {
                _poly = new Feature(vfmanager.VisualForest.PolygonBoundary.Geometry);
                _size = vfmanager.VisualForest.Size;
                #region data transfer
                if (dev != null)
                {
                    
                    _vfManager = vfmanager;

                    VertexFormat = CustomVertex.PositionNormalColored.Format;

                    // _stateOk is still false here, so GenerateVertexData writes the flat
                    // two-triangle ground into this six-vertex buffer.
                    int numVertices = _NumVertices;
                    VertexBuffer vb = new VertexBuffer(dev, numVertices * CustomVertex.PositionNormalColored.SizeInBytes,
                            Usage.WriteOnly, VertexFormat,
                            Pool.Managed);

                    SetVertexBuffer(vb, CustomVertex.PositionNormalColored.SizeInBytes);
                    GenerateVertexData(VertexBuffer);
                }
                #endregion
            }
        }

        #endregion

        #region Properties

        public bool IsHeightDataAvailable
        {
            get { return _stateOk; }
        }

        /// <summary>
        /// Tiles times pixel size, for example 49 tiles of 2 units gives 98. Both factors are zero
        /// before LoadHeightData, so the result is 0.
        /// </summary>
        public float SizeX
        {
            get { return _numTilesX * _scale.X; }
        }

        public float SizeY
        {
            get { return _numTilesY * _scale.Y; }
        }
        #endregion

        #region Overrides

        public override void GenerateVertexData(VertexBuffer vb)
        {
            if (!this.IsHeightDataAvailable)
            {
                GenerateSimpleGround(vb);
                return;
            }

            GenerateHeightDataGround(vb);
        }
        #endregion

        #region Ground mesh generation

        /// <summary>
        /// Generates a simple ground geometry (two triangles)
        /// </summary>
        /// <param name="vb">A reference to the vertex buffer to be filled</param>
        private void GenerateSimpleGround(VertexBuffer vb)
        {

            int groundColor = AppSettingsManager.Settings<AppSettingsVisual>().GroundColor.ToArgb();
            
            PrimitiveCount = 2;
            PrimitiveType = PrimitiveType.TriangleList;
            DataStream ds = vb.Lock(0, 0, LockFlags.None);
            CustomVertex.PositionNormalColored[] verts = new CustomVertex.PositionNormalColored[6];

            // Stand width spans X and stand height spans Z, centred on the origin; a 100 by 60
            // stand gives corners at x ±50 and z ±30. The two triangles share the corners (+w/2,
            // -h/2) and (-w/2, +h/2), and every normal points along +Y.
            verts[0].Position = new Vector3(-.5f * _size.Width, 0f, .5f * _size.Height);
            verts[0].Color = groundColor;
            verts[0].Normal = new Vector3(0.0f, 1.0f, 0.0f);

            verts[1].Position = new Vector3(-0.5f * _size.Width, 0.0f, -0.5f * _size.Height);
            verts[1].Color = groundColor;
            verts[1].Normal = new Vector3(0.0f, 1.0f, 0.0f);

            verts[2].Position = new Vector3(0.5f * _size.Width, 0.0f, -0.5f * _size.Height);
            verts[2].Color = groundColor;
            verts[2].Normal = new Vector3(0.0f, 1.0f, 0.0f);
            #region other triangle
            verts[3].Position = new Vector3(0.5f * _size.Width, 0.0f, -0.5f * _size.Height);
            verts[3].Color = groundColor;
            verts[3].Normal = new Vector3(0.0f, 1.0f, 0.0f);

            verts[4].Position = new Vector3(0.5f * _size.Width, 0.0f, .5f * _size.Height);
            verts[4].Color = groundColor;
            verts[4].Normal = new Vector3(0.0f, 1.0f, 0.0f);

            verts[5].Position = new Vector3(-.5f * _size.Width, 0f, .5f * _size.Height);
            verts[5].Color = groundColor;
            verts[5].Normal = new Vector3(0.0f, 1.0f, 0.0f);
            #endregion
            ds.WriteRange<CustomVertex.PositionNormalColored>(verts);
            vb.Unlock();
        }


        /// <summary>
        /// Returns the first installed encoder whose CodecName contains the given text, comparing
        /// case-sensitively, or null when none does.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();

            for (int j = 0; j < encoders.Length; j++)
            {
                if (encoders[j].CodecName.IndexOf(mimeType) != -1)
                {
                    return encoders[j];
                }
            }
            return null;
        }

        #endregion

        #region Ground Data

        /// <summary>
        /// Loads a georeferenced TIFF height map and builds the ground grid from it
        /// </summary>
        /// <param name="filename">Path of the TIFF file</param>
        public void LoadHeightData(string filename)
        {
            using (Tiff tiff = Tiff.Open(filename, "r"))
            {
                if (tiff == null)
                    return;
                // These are the values used when a tag is missing. They are set before the image
                // is read, so a later early return still leaves them reset.
                _scale = new Vector3(1f, 1f, 1f);
                _rasterOrigin = new Vector3(0f, 0f, 0f);
                _modelOrigin = new Vector3();

                tiff.ReadDirectory();

                FieldValue[] pixelScale = tiff.GetField((TiffTag)ModelPixelScaleTag);
                // The scale is taken only when index 1 holds exactly three values; otherwise it
                // stays (1, 1, 1).
                if (pixelScale != null && pixelScale.Length > 1 && pixelScale[1].ToDoubleArray().Length == 3)
                {
                    double[] scale = pixelScale[1].ToDoubleArray();
                    _scale.X = Convert.ToSingle(scale[0]);
                    _scale.Y = Convert.ToSingle(scale[1]);
                    _scale.Z = Convert.ToSingle(scale[2]);
                }

                FieldValue[] tiePoint = tiff.GetField((TiffTag)ModelTiepointTag);
                if (tiePoint != null && tiePoint.Length > 1 && tiePoint[1].ToDoubleArray().Length == 6)
                {
                    double[] points = tiePoint[1].ToDoubleArray();
                    _rasterOrigin.X = Convert.ToSingle(points[0]);
                    _rasterOrigin.Y = Convert.ToSingle(points[1]);
                    _rasterOrigin.Z = Convert.ToSingle(points[2]);
                    _modelOrigin.X = Convert.ToSingle(points[3]);
                    _modelOrigin.Y = Convert.ToSingle(points[4]);
                    _modelOrigin.Z = Convert.ToSingle(points[5]);
                }

                int width = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();

                // Example: tiepoint Y 1000, 200 rows and pixel size 2 give origin Y 600, so the
                // bounds run from 600 up to 1000.
                _modelOrigin.Y = _modelOrigin.Y - height * _scale.Y;
                RectangleF rasterBounds = new RectangleF(_modelOrigin.X, _modelOrigin.Y, width * _scale.X, height * _scale.Y);

                int[] raster = new int[height * width];
                if (!tiff.ReadRGBAImage(width, height, raster))
                    return;

                // This test compares sizes only, not where the stand lies. The envelope must be no
                // wider and no taller than the raster unless _scaleToFit is set; otherwise nothing
                // is built.
                if ((_poly.Geometry.EnvelopeInternal.Width <= rasterBounds.Width && _poly.Geometry.EnvelopeInternal.Height <= rasterBounds.Height) || _scaleToFit)
                {
                    // One tile per pixel across the envelope, plus one. A 95-unit-wide envelope
                    // with 2-unit pixels gives ceil(47.5) + 1 = 49 tiles.
                    _numTilesX = (int)Math.Ceiling(_poly.Geometry.EnvelopeInternal.Width / _scale.X) + 1;
                    _numTilesY = (int)Math.Ceiling(_poly.Geometry.EnvelopeInternal.Height / _scale.Y) + 1;
                    _heightMap = new float[_numTilesY, _numTilesX];

                    // Normally a tile advances one pixel. With _scaleToFit the whole raster is
                    // spread over the tiles, for example 400 pixels over 49 tiles is about 8.16
                    // per tile, truncated when indexing.
                    double stepX = _scaleToFit ? (double)width / (double)_numTilesX : 1d;
                    double stepY = _scaleToFit ? (double)height / (double)_numTilesY : 1d;
                    // A raster that holds the stand's envelope is read from the stand's place in
                    // it, columns from its west edge and rows from its north edge; any other from
                    // its corner.
                    var envelope = _poly.Geometry.EnvelopeInternal;
                    bool located = !_scaleToFit && rasterBounds.Contains(new RectangleF((float)envelope.MinX, (float)envelope.MinY, (float)envelope.Width, (float)envelope.Height));
                    // Example: raster west edge at 1000, envelope MinX 1050 and pixel size 2 give
                    // offsetX 25. The casts truncate toward zero.
                    int offsetX = located ? (int)((envelope.MinX - _modelOrigin.X) / _scale.X) : 0;
                    int offsetY = located ? (int)((rasterBounds.Bottom - envelope.MaxY) / _scale.Y) : 0;
                    // A Z scale below double.Epsilon, which includes zero and negative values, is
                    // replaced by 1.
                    float heightScale = _scale.Z < double.Epsilon ? 1f : _scale.Z;
                    _minHeight = float.MaxValue;
                    _maxHeight = float.MinValue;

                    for (int row = 0; row < _numTilesY; row++)
                    {
                        for (int col = 0; col < _numTilesX; col++)
                        {
                            int pixelX = Math.Min(width - 1, offsetX + (int)(col * stepX));
                            // ReadRGBAImage gives the rows bottom up, so counting from the end
                            // makes row 0 the image's top (north) row; it reads the last row.
                            int pixelY = Math.Max(0, Math.Min(height - 1, height - 1 - (offsetY + (int)(row * stepY))));
                            Color pixel = Color.FromArgb(raster[pixelX + pixelY * width]);
                            // The RGB sum is divided as an integer before scaling. For example
                            // (120, 121, 125) gives 366 / 3 = 122, and with Z scale 1 times 0.1
                            // the height is 12.2.
                            float value = (pixel.R + pixel.G + pixel.B) / 3 * heightScale * 0.1f;
                            _heightMap[row, col] = value;

                            // Pixels with red 0 are stored but kept out of the minimum and
                            // maximum.
                            if (value < _minHeight && pixel.R != 0)
                                _minHeight = value;
                            if (value > _maxHeight && pixel.R != 0)
                                _maxHeight = value;
                        }
                    }

                    // shift heights so that the lowest point lies at zero
                    for (int row = 0; row < _numTilesY; row++)
                    {
                        for (int col = 0; col < _numTilesX; col++)
                        {
                            float value = _heightMap[row, col];
                            // Values at or below 1e-06 are left as they are. Nothing moves when no
                            // pixel had non-zero red, because _minHeight then still holds
                            // float.MaxValue.
                            if (value > 1e-06 && _minHeight != float.MaxValue)
                                value -= _minHeight;
                            _heightMap[row, col] = value;
                        }
                    }

                    // There is one more vertex than tiles in each direction, centred on the
                    // origin. With 49 tiles of 2 units, X runs from -49 to 49.
                    _grid = new Vector3[_numTilesY + 1, _numTilesX + 1];
                    float halfSizeX = _numTilesX * _scale.X / 2f;
                    float halfSizeY = _numTilesY * _scale.Y / 2f;

                    for (int row = 0; row < _numTilesY + 1; row++)
                    {
                        for (int col = 0; col < _numTilesX + 1; col++)
                        {
                            float vertexHeight = GetHeightAtVertex(col, row) * 1.5f;
                            _grid[row, col] = new Vector3(-halfSizeX + col * _scale.X, vertexHeight, -halfSizeY + row * _scale.Y);
                        }
                    }

                    // The vertex count and _stateOk have to be set before GenerateVertexData runs,
                    // because they make it write the tiled mesh at six vertices per tile instead
                    // of the flat ground.
                    _NumVertices = _numTilesX * _numTilesY * 6;
                    _stateOk = true;

                    VertexFormat = CustomVertex.PositionNormalColored.Format;
                    // With no device, the heights and _stateOk are still set but no buffer is
                    // made, so only GetHeightAt sees the loaded ground.
                    if (_device != null)
                    {
                        VertexBuffer vb = new VertexBuffer(_device, _NumVertices * CustomVertex.PositionNormalColored.SizeInBytes,
                                Usage.WriteOnly, VertexFormat,
                                Pool.Managed);

                        SetVertexBuffer(vb, CustomVertex.PositionNormalColored.SizeInBytes);
                        GenerateVertexData(VertexBuffer);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the mean height of the tiles sharing the given grid vertex
        /// </summary>
        public float GetHeightAtVertex(int gx, int gy)
        {
            int count = 0;
            float sum = 0f;

            if (gx < _numTilesX && gy < _numTilesY)
            {
                sum += _heightMap[gy, gx];
                count++;
            }
            if (gx - 1 >= 0 && gy < _numTilesY)
            {
                sum += _heightMap[gy, gx - 1];
                count++;
            }
            if (gx - 1 >= 0 && gy - 1 >= 0)
            {
                sum += _heightMap[gy - 1, gx - 1];
                count++;
            }
            if (gx < _numTilesX && gy - 1 >= 0)
            {
                sum += _heightMap[gy - 1, gx];
                count++;
            }

            float height = 0f;
            if (count > 0)
                height = sum / count;
            return height;
        }

        /// <summary>
        /// Interpolates the ground height at a position within the ground area
        /// </summary>
        public float GetHeightAt(float x, float y)
        {
            // x runs along columns and y along rows, both measured from the grid's first corner. A
            // mesh point (X, Z) therefore maps to x = X + SizeX/2 and y = Z + SizeY/2, and points
            // outside 0..SizeX or 0..SizeY return 0.
            float height = 0f;
            float sizeX = SizeX;
            float sizeY = SizeY;

            if (x > sizeX || x < 0f)
                return height;
            if (y > sizeY || y < 0f)
                return height;

            int tilesX = _numTilesX;
            int tilesY = _numTilesY;
            // These are fractional tile coordinates: x = 5 with 2-unit tiles gives 2.5, which is
            // tile column 2.
            float gridX = tilesX * (x / sizeX);
            float gridY = tilesY * (y / sizeY);
            int col = (int)gridX;
            int row = (int)gridY;

            // A point exactly on the far edge would index one past the last tile, so it is moved
            // back into the last tile with fraction 1.
            if (col == tilesX)
                col--;
            if (row == tilesY)
                row--;

            float fracX = gridX - col;
            // fracX runs from the col side toward col + 1. fracY is flipped so that it runs from
            // the row + 1 side toward row, starting at the corner grid[row + 1, col] that both
            // triangles share.
            float fracY = 1f - (gridY - row);

            // Chooses which of the tile's two triangles holds the point, by comparing against the
            // diagonal in normalized tile coordinates.
            if (fracY >= fracX)
            {
                // This is triangle grid[row + 1, col], grid[row, col], grid[row, col + 1], the
                // tile's first mesh triangle. Moving from edge toward diagonal by fracX * tileSpan
                // / span, which on a regular grid equals fracX / fracY, lands on x. span is 0 only
                // when fracY is 0; then fracX is 0 as well and the corner itself is the answer.
                Vector3 edge = _grid[row + 1, col] + (_grid[row, col] - _grid[row + 1, col]) * fracY;
                Vector3 diagonal = _grid[row + 1, col] + (_grid[row, col + 1] - _grid[row + 1, col]) * fracY;
                float span = diagonal.X - edge.X;
                float tileSpan = _grid[row, col + 1].X - _grid[row + 1, col].X;
                Vector3 point = edge;
                if (span != 0f)
                    point += (diagonal - edge) * (fracX * tileSpan / span);
                height = point.Y;
            }
            else
            {
                // This is triangle grid[row + 1, col], grid[row + 1, col + 1], grid[row, col + 1],
                // the tile's second mesh triangle. The same scheme works along Z, where the factor
                // equals fracY / fracX.
                Vector3 edge = _grid[row + 1, col] + (_grid[row + 1, col + 1] - _grid[row + 1, col]) * fracX;
                Vector3 diagonal = _grid[row + 1, col] + (_grid[row, col + 1] - _grid[row + 1, col]) * fracX;
                float span = diagonal.Z - edge.Z;
                float tileSpan = _grid[row, col + 1].Z - _grid[row + 1, col + 1].Z;
                Vector3 point = edge;
                if (span != 0f)
                    point += (diagonal - edge) * (fracY * tileSpan / span);
                height = point.Y;
            }

            return height;
        }

        #endregion

        #region Geometry Generation

        /// <summary>
        /// Generates a ground mesh from the loaded height grid
        /// </summary>
        /// <param name="vb">A reference to the vertex buffer to be filled</param>
        private void GenerateHeightDataGround(VertexBuffer vb)
        {
            if (_poly == null)
            {
                GenerateSimpleGround(vb);
                return;
            }

            // Two triangles and six vertices per tile, which is exactly the size of the buffer
            // made in LoadHeightData.
            PrimitiveCount = _numTilesX * _numTilesY * 2;
            PrimitiveType = PrimitiveType.TriangleList;
            DataStream ds = vb.Lock(0, 0, LockFlags.None);
            CustomVertex.PositionNormalColored[] verts = new CustomVertex.PositionNormalColored[PrimitiveCount * 3];
            Color groundColor = AppSettingsManager.Settings<AppSettingsVisual>().GroundColor;
            // The two entries past the last face stay zero. neighbourTri points at them for tiles
            // outside the grid, so adding them changes no sum.
            Vector3[] faceNormals = new Vector3[PrimitiveCount + 2];

            // The color reference is the mean Y of the grid vertices, leaving out the last row and
            // last column of vertices.
            float avgHeight = 0f;
            for (int row = 0; row < _numTilesY; row++)
            {
                for (int col = 0; col < _numTilesX; col++)
                {
                    avgHeight += _grid[row, col].Y;
                }
            }
            avgHeight /= _numTilesX * _numTilesY;

            for (int row = 0; row < _numTilesY; row++)
            {
                for (int col = 0; col < _numTilesX; col++)
                {
                    Vector3 edge1, edge2;
                    // Tiles are laid out row by row. With 49 tiles per row, tile (3, 2) has tri 2
                    // * 101 = 202 and first vertex v = 606.
                    int tri = (col + _numTilesX * row) * 2;
                    int v = tri * 3;

                    verts[v].Position = _grid[row + 1, col];
                    verts[v].Color = getGradientColor(_grid[row + 1, col].Y, avgHeight, groundColor);
                    verts[v + 1].Position = _grid[row, col];
                    verts[v + 1].Color = getGradientColor(_grid[row, col].Y, avgHeight, groundColor);
                    verts[v + 2].Position = _grid[row, col + 1];
                    verts[v + 2].Color = getGradientColor(_grid[row, col + 1].Y, avgHeight, groundColor);

                    // The face normal is the cross product of the two unit edges leaving the
                    // middle vertex, which is (0, 1, 0) on flat ground. It is left unnormalized,
                    // and the summed vertex normals are normalized later.
                    edge1 = verts[v].Position - verts[v + 1].Position;
                    edge1.Normalize();
                    edge2 = verts[v + 2].Position - verts[v + 1].Position;
                    edge2.Normalize();
                    faceNormals[tri] = Vector3.Cross(edge1, edge2);

                    verts[v + 3].Position = _grid[row, col + 1];
                    verts[v + 3].Color = getGradientColor(_grid[row, col + 1].Y, avgHeight, groundColor);
                    verts[v + 4].Position = _grid[row + 1, col + 1];
                    verts[v + 4].Color = getGradientColor(_grid[row + 1, col + 1].Y, avgHeight, groundColor);
                    verts[v + 5].Position = _grid[row + 1, col];
                    verts[v + 5].Color = getGradientColor(_grid[row + 1, col].Y, avgHeight, groundColor);

                    edge1 = verts[v + 3].Position - verts[v + 4].Position;
                    edge1.Normalize();
                    edge2 = verts[v + 5].Position - verts[v + 4].Position;
                    edge2.Normalize();
                    faceNormals[tri + 1] = Vector3.Cross(edge1, edge2);
                }
            }

            // vertex normals from the surrounding face normals
            for (int row = 0; row < _numTilesY; row++)
            {
                for (int col = 0; col < _numTilesX; col++)
                {
                    int v = (col + _numTilesX * row) * 6;
                    int tri = (col + _numTilesX * row) * 2;
                    // Neighbours outside the grid map to two zero normals past the last face,
                    // so normals on the border take in only existing faces.
                    int prevCol = col - 1;
                    int nextCol = col + 1;
                    int prevRow = row - 1;
                    int nextRow = row + 1;

                    int leftTri = neighbourTri(prevCol, row);
                    int rightTri = neighbourTri(nextCol, row);
                    int prevRowTri = neighbourTri(col, prevRow);
                    int nextRowTri = neighbourTri(col, nextRow);
                    int prevRowLeftTri = neighbourTri(prevCol, prevRow);
                    int nextRowLeftTri = neighbourTri(prevCol, nextRow);
                    int prevRowRightTri = neighbourTri(nextCol, prevRow);
                    int nextRowRightTri = neighbourTri(nextCol, nextRow);

                    // Each vertex normal adds up the six faces that meet at its grid corner in
                    // this triangulation and is then normalized. v + 3 repeats the position of v +
                    // 2 and v + 5 repeats that of v, so they copy those normals.
                    verts[v].Normal = faceNormals[tri] + faceNormals[tri + 1] + faceNormals[leftTri + 1] + faceNormals[nextRowTri] + faceNormals[nextRowLeftTri] + faceNormals[nextRowLeftTri + 1];
                    verts[v].Normal.Normalize();
                    verts[v + 1].Normal = faceNormals[tri] + faceNormals[leftTri] + faceNormals[leftTri + 1] + faceNormals[prevRowLeftTri + 1] + faceNormals[prevRowTri] + faceNormals[prevRowTri + 1];
                    verts[v + 1].Normal.Normalize();
                    verts[v + 2].Normal = faceNormals[tri] + faceNormals[tri + 1] + faceNormals[prevRowTri + 1] + faceNormals[rightTri] + faceNormals[prevRowRightTri] + faceNormals[prevRowRightTri + 1];
                    verts[v + 2].Normal.Normalize();
                    verts[v + 3].Normal = verts[v + 2].Normal;
                    verts[v + 4].Normal = faceNormals[tri + 1] + faceNormals[rightTri] + faceNormals[rightTri + 1] + faceNormals[nextRowRightTri] + faceNormals[nextRowTri] + faceNormals[nextRowTri + 1];
                    verts[v + 4].Normal.Normalize();
                    verts[v + 5].Normal = verts[v].Normal;
                }
            }

            ds.WriteRange<CustomVertex.PositionNormalColored>(verts);
            vb.Unlock();
        }

        #endregion
        
        #region Support Methods for Clean Code

        /// <summary>
        /// Returns the first face index of tile (c, r). For a tile outside the grid it returns
        /// PrimitiveCount, which selects the zero entries at the end of faceNormals, so
        /// PrimitiveCount must already hold the face count.
        /// </summary>
        private int neighbourTri(int c, int r)
        {
            if (c < 0 || c >= _numTilesX || r < 0 || r >= _numTilesY)
                return PrimitiveCount;
            return 2 * (c + r * _numTilesX);
        }

        /// <summary>
        /// Below the mean the color moves from the ground color toward brown (80, 60, 0), reached
        /// fully 10 units down. Above the mean it moves toward the ground color brightened by 10
        /// percent and capped at 255, reached fully 50 units up. For example, mean 20 and y 15 give
        /// f 0.5, halfway to brown.
        /// </summary>
        private int getGradientColor(float y, float avgPoint, Color groundColor)
        {
            if (y < avgPoint)
                return getGradientColor((avgPoint - y) / 10f, groundColor, Color.FromArgb(80, 60, 0));

            Color lighter = Color.FromArgb(
                (int)Math.Min(255d, groundColor.R * 1.1),
                (int)Math.Min(255d, groundColor.G * 1.1),
                (int)Math.Min(255d, groundColor.B * 1.1));
            return getGradientColor((y - avgPoint) / 50f, groundColor, lighter);
        }

        /// <summary>
        /// f first passes through HMath.MinMax with bounds 0 and 1. Each channel is then blended
        /// linearly and truncated toward zero, for example red 100 toward 80 at f 0.5 gives 90. The
        /// result is opaque.
        /// </summary>
        private int getGradientColor(float f, Color c1, Color c2)
        {
            f = HMath.MinMax(0f, f, 1f);
            int r = c1.R + (int)(f * (c2.R - c1.R));
            int g = c1.G + (int)(f * (c2.G - c1.G));
            int b = c1.B + (int)(f * (c2.B - c1.B));
            return Color.FromArgb(r, g, b).ToArgb();
        }

        #endregion
    }
}
