/*
 * Holds the rows of one result table in memory and exposes them through IDataReader, so code that
 * consumes a data reader can read them. The constructor copies only the DataTable's column names,
 * types and table name, never its rows. Rows are built by calling AddRow and then setting values
 * through the indexers, which write into the current row. Read later walks the rows from the first
 * onward, making each one current in turn. Clear discards all rows and resets the cursor so the
 * same schema can be filled again.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class ResultData : IDataReader
    {
        bool _closed;
        int _currentRowToReadNo;
        int _fieldCount;
        string _tableName;
        string[] _columnNames;
        Dictionary<string, int> _nameToNumber;
        Type[] _fieldTypes;
        IList<object[]> _data;
        object[] _currentRow;

        public ResultData(DataTable table)
        {
            _fieldCount = table.Columns.Count;
            _columnNames = new string[_fieldCount];
            _fieldTypes = new Type[_fieldCount];
            _nameToNumber = new Dictionary<string, int>();
            for (int i = 0; i < _fieldCount; i++)
            {
                _columnNames[i] = table.Columns[i].ColumnName;
                _fieldTypes[i] = table.Columns[i].DataType;
                // Ordinals are keyed by upper-cased names so GetOrdinal and the name indexer
                // ignore case; two columns whose names differ only by case make Add throw here.
                _nameToNumber.Add(_columnNames[i].ToUpper(), i);
            }
            _tableName = table.TableName;
            Clear();
        }

        public int Count
        {
            get 
            { 
                return _data.Count; 
            }
        }

        public void Clear()
        {
            _data = new List<object[]>();
            // Starts before the first row, so the first Read moves to index 0.
            _currentRowToReadNo = -1;
            _currentRow = null;
            _closed = false;
        }

        public void AddRow()
        {
            // The new row becomes the current row, so indexer writes after AddRow fill it; all its
            // slots start as null.
            _currentRow = new object[_fieldCount];
            _data.Add(_currentRow);
        }

        public string[] GetColumnNames()
        {
            return _columnNames;
        }

        public string TableName 
        {
            get { return _tableName; }
        }

        #region IDataReader Members

        /// <summary>
        /// Only sets IsClosed; Read and the getters keep working after Close.
        /// </summary>
        public void Close()
        {
            _closed = true;
        }

        public int Depth
        {
            get { return 0; }
        }

        public DataTable GetSchemaTable()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsClosed
        {
            get { return _closed; }
        }

        public bool NextResult()
        {
            return Read();
        }

        public bool Read()
        {
            // The cursor moves before the bounds check. Example with two rows: Read returns true
            // at index 0, true at 1, then false at 2, leaving the last row current.
            _currentRowToReadNo++;
            if (_currentRowToReadNo >= _data.Count)
                return false;
            _currentRow = _data[_currentRowToReadNo];
            return true;
        }

        public int RecordsAffected
        {
            get { return _currentRowToReadNo; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // After Dispose the row list is gone, so Count, AddRow and Read can no longer be used.
            _data = null;
        }

        #endregion

        #region IDataRecord Members

        public int FieldCount
        {
            get { return _fieldCount; }
        }

        /// <summary>
        /// The getters unbox the stored object directly, so it must be exactly the requested type:
        /// an int stored in a column and read with GetInt64 throws InvalidCastException.
        /// </summary>
        public bool GetBoolean(int i)
        {
            return (bool)_currentRow[i];
        }

        public byte GetByte(int i)
        {
            return (byte)_currentRow[i];
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public char GetChar(int i)
        {
            return (char) _currentRow[i];
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IDataReader GetData(int i)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public string GetDataTypeName(int i)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DateTime GetDateTime(int i)
        {
            return (DateTime)_currentRow[i];
        }

        public decimal GetDecimal(int i)
        {
            return (decimal)_currentRow[i];
        }

        public double GetDouble(int i)
        {
            return (double)_currentRow[i];
        }

        public Type GetFieldType(int i)
        {
            // Returns the DataTable column type; values written through the indexers are not
            // checked against it.
            return _fieldTypes[i];
        }

        public float GetFloat(int i)
        {
            return (float)_currentRow[i];
        }

        public Guid GetGuid(int i)
        {
            return (Guid)_currentRow[i];
        }

        public short GetInt16(int i)
        {
            return (short) _currentRow[i];
        }

        public int GetInt32(int i)
        {
            return (int)_currentRow[i];
        }

        public long GetInt64(int i)
        {
            return (long)_currentRow[i];
        }

        public string GetName(int i)
        {
            return _columnNames[i];
        }

        /// <summary>
        /// Note that it is not case sensitive for the coluumnnames
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetOrdinal(string name)
        {
            // Example: "volume" and "Volume" both become "VOLUME" and find the same ordinal, while
            // an unknown name throws IndexOutOfRangeException.
            var nm = name.ToUpper();
            if (_nameToNumber.ContainsKey(nm))
                return _nameToNumber[nm];
            else
                throw new IndexOutOfRangeException("Column " + name + " is not part of the data");
        }

        public string GetString(int i)
        {
            return (string)_currentRow[i];
        }

        public object GetValue(int i)
        {
            return _currentRow[i];
        }

        public int GetValues(object[] values)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsDBNull(int i)
        {
            // Slots never written after AddRow hold null, so null counts as a database null here
            // as well as DBNull.Value.
            if (_currentRow[i] == DBNull.Value)
                return true;
            if (_currentRow[i] == null)
                return true;
            return false;
        }

        public object this[string name]
        {
            get
            {
                // Goes through GetOrdinal, so the lookup ignores case and an unknown name throws.
                return this[this.GetOrdinal(name)];
            }
            set
            {
                this[this.GetOrdinal(name)] = value;
            }
        }

        public object this[int i]
        {
            get
            {
                // Works on the current row, which is null until AddRow or a successful Read.
                return _currentRow[i];
            }
            set
            {
                _currentRow[i] = value;
            }
        }
        #endregion
    }
}
