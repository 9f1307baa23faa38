// Replacement for DotSpatial.Data's feature sets, written from the program's calls: a list of
// features kept row for row in step with an attribute DataTable, read from and saved to ESRI
// shapefiles through NetTopologySuite.IO.Esri.Shapefile, with selection by extent and by a
// DataTable filter expression, and reprojection through ProjNET.
using System.Collections;
using System.Data;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;

namespace DotSpatial.Data
{
    public interface IDataSet : IDisposable
    {
        string Name { get; set; }
        string Filename { get; set; }
        ProjectionInfo Projection { get; set; }
        Extent Extent { get; }
        bool CanReproject { get; }
        void Reproject(ProjectionInfo targetProjection);
        void Close();
    }

    public interface IFeatureSet : IDataSet
    {
        FeatureType FeatureType { get; set; }
        IFeatureList Features { get; }
        DataTable DataTable { get; set; }
        List<ShapeRange> ShapeIndices { get; set; }
        bool IndexMode { get; set; }
        IFeature GetFeature(int index);
        IFeature AddFeature(Geometry geometry);
        IFeature AddFeature(IFeature feature);
        void RemoveShapesAt(IEnumerable<int> indices);
        List<IFeature> Select(Extent extent);
        List<IFeature> SelectByAttribute(string filterExpression);
        DataColumn[] GetColumns();
        void CopyTableSchema(IFeatureSet source);
        void CopyTableSchema(DataTable sourceTable);
        void UpdateExtent();
        void InvalidateExtent();
        void Save();
        void SaveAs(string fileName, bool overwrite);
    }

    public interface IFeatureList : IList<IFeature>
    {
        IFeature Add(Geometry geometry);
    }

    /// <summary>The extent of one shape of a feature set.</summary>
    public class ShapeRange
    {
        /// <summary>
        /// In this stub a shape range carries only an extent. DotSpatial's ShapeRange also holds
        /// the shape's vertex start index, point count and parts.
        /// </summary>
        public ShapeRange(Extent extent)
        {
            Extent = extent;
        }

        public Extent Extent { get; set; }
    }

    public class FeatureSet : IFeatureSet
    {
        private readonly FeatureList _features;
        private DataTable _dataTable = new DataTable();
        private Extent _extent;
        private List<ShapeRange> _shapeIndices;

        public FeatureSet() : this(FeatureType.Unspecified)
        {
        }

        public FeatureSet(FeatureType featureType)
        {
            FeatureType = featureType;
            _features = new FeatureList(this);
            Projection = KnownCoordinateSystems.Geographic.World.WGS1984;
        }

        public FeatureSet(IEnumerable<IFeature> features) : this(FeatureType.Unspecified)
        {
            foreach (var f in features) _features.Add(f);
            if (_features.Count > 0) FeatureType = Feature.FeatureTypeOf(_features[0].Geometry);
        }

        public string Name { get; set; }
        public string Filename { get; set; }
        public ProjectionInfo Projection { get; set; }
        public FeatureType FeatureType { get; set; }
        public IFeatureList Features => _features;
        /// <summary>
        /// In this stub this is a plain flag that changes nothing about how features are stored. In
        /// DotSpatial, setting it makes the set keep its shapes as vertex arrays with ShapeIndices
        /// and build features only on demand.
        /// </summary>
        public bool IndexMode { get; set; }
        public bool CanReproject => Projection != null;

        /// <summary>The attribute table; setting it gives every feature a row of the new table.</summary>
        public DataTable DataTable
        {
            get => _dataTable;
            set
            {
                _dataTable = value ?? new DataTable();
                foreach (var f in _features) AttachRow(f);
            }
        }

        public Extent Extent
        {
            get
            {
                if (_extent == null) UpdateExtent();
                return _extent;
            }
        }

        public List<ShapeRange> ShapeIndices
        {
            get => _shapeIndices ??= _features.Select(f => new ShapeRange(f.Geometry?.EnvelopeInternal.ToExtent() ?? new Extent())).ToList();
            set => _shapeIndices = value;
        }

        public static IFeatureSet OpenFile(string fileName) => ShapefileIO.Read(fileName);

        public IFeature GetFeature(int index) => _features[index];

        public IFeature AddFeature(Geometry geometry) => _features.Add(geometry);

        public IFeature AddFeature(IFeature feature)
        {
            _features.Add(feature);
            return feature;
        }

        public void RemoveShapesAt(IEnumerable<int> indices)
        {
            foreach (var i in indices.Distinct().OrderByDescending(i => i)) _features.RemoveAt(i);
        }

        public List<IFeature> Select(Extent extent)
        {
            var env = extent.ToEnvelope();
            return _features.Where(f => f.Geometry != null && f.Geometry.EnvelopeInternal.Intersects(env)).ToList();
        }

        /// <summary>The features whose rows match a DataTable filter expression, in feature order.</summary>
        public List<IFeature> SelectByAttribute(string filterExpression)
        {
            var rows = new HashSet<DataRow>(_dataTable.Select(filterExpression));
            return _features.Where(f => f.DataRow != null && rows.Contains(f.DataRow)).ToList();
        }

        public DataColumn[] GetColumns() => _dataTable.Columns.Cast<DataColumn>().ToArray();

        public void CopyTableSchema(IFeatureSet source) => CopyTableSchema(source.DataTable);

        public void CopyTableSchema(DataTable sourceTable)
        {
            foreach (DataColumn c in sourceTable.Columns)
            {
                if (!_dataTable.Columns.Contains(c.ColumnName)) _dataTable.Columns.Add(c.ColumnName, c.DataType);
            }
        }

        public void UpdateExtent()
        {
            var ext = new Extent();
            foreach (var f in _features)
            {
                if (f.Geometry != null && !f.Geometry.IsEmpty) ext.ExpandToInclude(f.Geometry.EnvelopeInternal.ToExtent());
            }
            _extent = ext;
        }

        public void InvalidateExtent()
        {
            _extent = null;
            _shapeIndices = null;
        }

        /// <summary>Reprojects every coordinate of every feature in place; without both projections, nothing.</summary>
        public void Reproject(ProjectionInfo targetProjection)
        {
            if (Projection == null || targetProjection == null) return;
            foreach (var f in _features)
            {
                if (f.Geometry == null) continue;
                var g = f.Geometry.Copy();
                g.Apply(new ReprojectFilter(Projection, targetProjection));
                f.Geometry = g;
            }
            Projection = targetProjection;
            InvalidateExtent();
        }

        public void Save() => SaveAs(Filename, true);

        public void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName)) throw new IOException(fileName + " exists");
            ShapefileIO.Write(this, fileName);
            Filename = fileName;
            Name ??= Path.GetFileNameWithoutExtension(fileName);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>Gives the feature a row of this table, keeping the values of same-named columns.</summary>
        internal void AttachRow(IFeature f)
        {
            var old = f.DataRow;
            if (old != null && old.Table == _dataTable && old.RowState != DataRowState.Detached) return;
            // A feature added to a set without columns (one made for it alone) keeps its attributes.
            if (old != null && old.RowState != DataRowState.Deleted && _dataTable.Columns.Count == 0)
                CopyTableSchema(old.Table);
            var row = _dataTable.NewRow();
            if (old != null && old.RowState != DataRowState.Deleted)
            {
                foreach (DataColumn c in old.Table.Columns)
                {
                    if (_dataTable.Columns.Contains(c.ColumnName)) row[c.ColumnName] = old[c];
                }
            }
            _dataTable.Rows.Add(row);
            f.DataRow = row;
        }

        private class ReprojectFilter : ICoordinateSequenceFilter
        {
            private readonly ProjectionInfo _source, _target;

            public ReprojectFilter(ProjectionInfo source, ProjectionInfo target)
            {
                _source = source;
                _target = target;
            }

            public bool Done => false;
            public bool GeometryChanged => true;

            public void Filter(CoordinateSequence seq, int i)
            {
                var xy = new[] { seq.GetX(i), seq.GetY(i) };
                Projections.Reproject.ReprojectPoints(xy, null, _source, _target, 0, 1);
                seq.SetX(i, xy[0]);
                seq.SetY(i, xy[1]);
            }
        }

        /// <summary>The features of a set: adding gives a feature a row of the set's table, removing drops it.</summary>
        private class FeatureList : IFeatureList
        {
            private readonly List<IFeature> _list = new List<IFeature>();
            private readonly FeatureSet _owner;

            public FeatureList(FeatureSet owner)
            {
                _owner = owner;
            }

            public IFeature this[int index]
            {
                get => _list[index];
                set
                {
                    RemoveAt(index);
                    Insert(index, value);
                }
            }

            public int Count => _list.Count;
            public bool IsReadOnly => false;

            public IFeature Add(Geometry geometry)
            {
                var f = new Feature(geometry);
                Add(f);
                return f;
            }

            public void Add(IFeature item) => Insert(_list.Count, item);

            public void Insert(int index, IFeature item)
            {
                _list.Insert(index, item);
                item.ParentFeatureSet = _owner;
                _owner.AttachRow(item);
                if (index < _list.Count - 1) _owner.MoveRow(item, index);
                _owner.InvalidateExtent();
            }

            public void RemoveAt(int index)
            {
                var f = _list[index];
                _list.RemoveAt(index);
                if (f.DataRow != null && f.DataRow.Table == _owner._dataTable && f.DataRow.RowState != DataRowState.Detached)
                {
                    var copy = _owner._dataTable.Clone().NewRow();
                    copy.ItemArray = f.DataRow.ItemArray;
                    _owner._dataTable.Rows.Remove(f.DataRow);
                    f.DataRow = copy;
                }
                f.ParentFeatureSet = null;
                _owner.InvalidateExtent();
            }

            public bool Remove(IFeature item)
            {
                var i = _list.IndexOf(item);
                if (i < 0) return false;
                RemoveAt(i);
                return true;
            }

            public void Clear()
            {
                for (var i = _list.Count - 1; i >= 0; i--) RemoveAt(i);
            }

            public int IndexOf(IFeature item) => _list.IndexOf(item);
            public bool Contains(IFeature item) => _list.Contains(item);
            public void CopyTo(IFeature[] array, int arrayIndex) => _list.CopyTo(array, arrayIndex);
            public IEnumerator<IFeature> GetEnumerator() => _list.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
        }

        /// <summary>Moves the feature's row to the given place, so rows stay in feature order.</summary>
        private void MoveRow(IFeature f, int index)
        {
            var values = f.DataRow.ItemArray;
            _dataTable.Rows.Remove(f.DataRow);
            var row = _dataTable.NewRow();
            row.ItemArray = values;
            _dataTable.Rows.InsertAt(row, index);
            f.DataRow = row;
        }
    }
}
