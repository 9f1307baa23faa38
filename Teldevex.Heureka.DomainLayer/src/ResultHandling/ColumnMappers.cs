/*
 * Writes computed results into ADO.NET DataTables, ResultData rows or entity properties through
 * two mappers: one spreads a species collection over one Single column per mapped species, the
 * other fills a single typed column. CreateColumns records where each mapper's columns start, so
 * it has to run before the DataRow and ResultData overloads of SetParameter. Double values are
 * narrowed to Single before they are stored.
 */
using System;
using System.Data;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class SpeciesColumnMapper : ColumnMapper
    {
        private readonly String[] _map;
        private int _columnIndex;

        public SpeciesColumnMapper()
        {
            // One slot per species key, indexed by the integer value of SpeciesGroupCode; slots
            // left null get no column and are skipped when writing.
            _map = new String[SpeciesCollectionBase<double>.Keys.Length];
        }

        public String this[SpeciesGroupCode species]
        {
            set { _map[(int) species] = value; }
        }


        public override void SetParameter(DataRow r, object value)
        {
            AddFromCollection((i, x) => r[_columnIndex + i] = x, value);
        }

        public override void SetParameter(ResultData r, object speciesCollection)
        {
            AddFromCollection((i, x) => r[_columnIndex + i] = x, speciesCollection);
        }

        public override void SetParameter(object table, object value, string name = null)
        {
            // Each mapped species slot is written to the entity property of its column name.
            var s = value as SpeciesCollection;
            for (int i = 0; i < _map.Length; i++)
                if (_map[i] != null)
                    SetEntityProperty(table, _map[i], s == null ? null : ConvertDoubleToSingle(s[i]));
        }

        public override void CreateColumns(DataTable t)
        {
            _columnIndex = t.Columns.Count;
            // Columns are added in slot order, skipping nulls, so the k-th named slot lands at
            // _columnIndex + k. For example, slots {A, null, B} starting at column 3 put A at 3
            // and B at 4.
            foreach (String c in _map)
            {
                if (c != null)
                    t.Columns.Add(c, typeof(Single));
            }
        }


        private void AddFromCollection(Action<int, object> add, object collection)
        {
            var s = collection as SpeciesCollection;

            int index = 0;
            // This walks the slots in the same order as CreateColumns, and the running index keeps
            // each value aligned with its column even when slots are unmapped.
            for (int i = 0; i < _map.Length; i++)
                if (_map[i] != null)
                {
                    // If the value is not a SpeciesCollection, every mapped column gets DBNull.
                    object v = DBNull.Value;
                    if (s != null)
                    {
                        v = ConvertDoubleToSingleForDb(s[i]); // Hantering av doubles med negativa exponenter
                        // Any Single whose magnitude is below 1.18e-38 is stored as 0, so 5e-40
                        // becomes 0f.
                        if (v is Single && Math.Abs((Single) v) < 1.18e-38)
                            v = 0f;
                    }

                    add(index, v);
                    index++;
                }
        }
    }

    public class SimpleColumnMapper : ColumnMapper
    {
        private readonly string _columnName;
        private readonly Type _dataType;
        private int _columnIndex;

        public SimpleColumnMapper(string columnName, Type dataType)
        {
            _columnName = columnName;
            // Nullable<T> is unwrapped to T; any other generic type is rejected.
            if (dataType.IsGenericType)
            {
                if (dataType.GetGenericTypeDefinition() != typeof(Nullable<>))
                    throw new ArgumentException("Unsupported type " + dataType.FullName + " for column " + columnName);
                dataType = dataType.GetGenericArguments()[0];
            }

            // Enums get an Int32 column and Double a Single column; any other type is kept as
            // given.
            if (dataType.IsEnum)
                _dataType = typeof(Int32);
            else if (dataType == typeof(Double))
                _dataType = typeof(Single);
            else
                _dataType = dataType;
        }

        public override void SetParameter(DataRow r, object value)
        {
            AddFromValue(x => r[_columnIndex] = x, value);
        }

        public override void SetParameter(ResultData r, object value)
        {
            AddFromValue(x => r[_columnIndex] = x, value);
        }

        public override void SetParameter(object table, object value, string name = null)
        {
            // A non-null name overrides the column name as the target property.
            SetEntityProperty(table, name ?? _columnName, value is double d ? ConvertDoubleToSingle(d) : value);
        }

        public override void CreateColumns(DataTable t)
        {
            _columnIndex = t.Columns.Count;
            t.Columns.Add(_columnName, _dataType);
        }


        private void AddFromValue(Action<object> add, object value)
        {
            // A null non-double becomes DBNull; only doubles are narrowed, and all other values
            // pass through unchanged.
            add(!(value is double) ? value ?? DBNull.Value : ConvertDoubleToSingleForDb((Double) value) );
        }
    }
}
