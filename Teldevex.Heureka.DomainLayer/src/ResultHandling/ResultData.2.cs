/*
 * Buffers rows in memory as object arrays and serves them back through the IDataReader interface.
 * Column names and types are taken from a DataTable's columns, but none of its rows are copied.
 * Rows are written by calling AddRow and then setting fields through the indexers, which act on
 * the current row. Rows are read by calling Read, which moves the same current-row reference
 * forward. Clear empties the buffer and restarts reading from the first row, and column names are
 * matched without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ResultHandling {
    public class ResultData : IDataReader {
        private bool _closed;
        private int _currentRowToReadNo;
        private int _fieldCount;
        private string _tableName;
        private string[] _columnNames;
        /// <summary>
        /// Keys are upper-cased column names, so two columns whose names differ only in case make
        /// the constructor throw on Dictionary.Add.
        /// </summary>
        private Dictionary<string, int> _nameToNumber;
        private Type[] _fieldTypes;
        private IList<object[]> _data;
        private object[] _currentRow;

        public ResultData(DataTable table) {
            _fieldCount = table.Columns.Count;
            _columnNames = new string[_fieldCount];
            _fieldTypes = new Type[_fieldCount];
            _nameToNumber = new Dictionary<string, int>();
            for (int i = 0; i < _fieldCount; i++) {
                _columnNames[i] = table.Columns[i].ColumnName;
                _fieldTypes[i] = table.Columns[i].DataType;
                _nameToNumber.Add(_columnNames[i].ToUpper(), i);
            }
            _tableName = table.TableName;
            Clear();
        }

        /// <summary>
        /// The number of rows in the result
        /// </summary>
        public int Count {
            get { return _data.Count; }
        }

        /// <summary>
        /// Removes all added results rows
        /// </summary>
        public void Clear() {
            _data = new List<object[]>();
            // Starts at -1 so that the first Read moves to row 0.
            _currentRowToReadNo = -1;
            _currentRow = null;
            _closed = false;
        }

        /// <summary>
        /// Sets the Current row to a new row that can be added to the collection, and adds it 
        /// </summary>
        public void AddRow() {
            // The new row is stored in the list by reference, so values set afterwards through the
            // indexers land in the buffered row. Every field starts as null, which IsDBNull
            // reports as a database null.
            _currentRow = new object[_fieldCount];
            _data.Add(_currentRow);
        }

        #region IDataReader Members

        public string[] GetColumnNames() {
            // Returns the internal array itself, so a caller that changes it alters this reader's
            // column names.
            return _columnNames;
        }

        public string TableName {
            get { return _tableName; }
        }

        public void Close() {
            _closed = true;
        }

        public int Depth {
            get { return 0; }
        }

        public DataTable GetSchemaTable() {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsClosed {
            get { return _closed; }
        }

        public bool NextResult() {
            return Read();
        }

        /// <summary>
        /// Example with two rows: successive calls return true, true, then false. The index keeps
        /// advancing on every call, and after a false result the current row stays on the last row
        /// read.
        /// </summary>
        public bool Read() {
            _currentRowToReadNo++;
            if (_currentRowToReadNo >= _data.Count) {
                return false;
            }
            _currentRow = _data[_currentRowToReadNo];
            return true;
        }

        public int RecordsAffected {
            get { return _currentRowToReadNo; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// After this, Count, Read and AddRow cannot use the buffer until Clear creates a new list.
        /// </summary>
        public void Dispose() {
            _data = null;
        }

        #endregion

        #region IDataRecord Members

        public int FieldCount {
            get { return _fieldCount; }
        }

        /// <summary>
        /// The typed getters unbox the stored object directly, so it must be of exactly that type.
        /// For example, GetInt32 on a boxed long throws InvalidCastException.
        /// </summary>
        public bool GetBoolean(int i) {
            return (bool)_currentRow[i];
        }

        public byte GetByte(int i) {
            return (byte)_currentRow[i];
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) {
            throw new Exception("The method or operation is not implemented.");
        }

        public char GetChar(int i) {
            return (char)_currentRow[i];
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) {
            throw new Exception("The method or operation is not implemented.");
        }

        public IDataReader GetData(int i) {
            throw new Exception("The method or operation is not implemented.");
        }

        public string GetDataTypeName(int i) {
            throw new Exception("The method or operation is not implemented.");
        }

        public DateTime GetDateTime(int i) {
            return (DateTime)_currentRow[i];
        }

        public decimal GetDecimal(int i) {
            return (decimal)_currentRow[i];
        }

        public double GetDouble(int i) {
            return (double)_currentRow[i];
        }

        public Type GetFieldType(int i) {
            return _fieldTypes[i];
        }

        public float GetFloat(int i) {
            return (float)_currentRow[i];
        }

        public Guid GetGuid(int i) {
            return (Guid)_currentRow[i];
        }

        public short GetInt16(int i) {
            return (short)_currentRow[i];
        }

        public int GetInt32(int i) {
            return (int)_currentRow[i];
        }

        public long GetInt64(int i) {
            return (long)_currentRow[i];
        }

        public string GetName(int i) {
            return _columnNames[i];
        }

        /// <summary>
        /// Looks the name up upper-cased. An unknown name throws IndexOutOfRangeException, which
        /// the string indexer passes on to its caller.
        /// </summary>
        public int GetOrdinal(string name) {
            string nameUpper = name.ToUpper();
            if (_nameToNumber.ContainsKey(nameUpper)) {
                return _nameToNumber[nameUpper];
            }
            throw new IndexOutOfRangeException("Column " + name + " is not part of the data");
        }

        public string GetString(int i) {
            return (string)_currentRow[i];
        }

        public object GetValue(int i) {
            return _currentRow[i];
        }

        public int GetValues(object[] values) {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Counts both DBNull and a plain null as a database null, since rows from AddRow start
        /// filled with nulls.
        /// </summary>
        public bool IsDBNull(int i) {
            return _currentRow[i] == DBNull.Value || _currentRow[i] == null;
        }

        public object this[string name] {
            get {
                return this[GetOrdinal(name)];
            }
            set {
                this[GetOrdinal(name)] = value;
            }
        }

        public object this[int i] {
            get {
                return _currentRow[i];
            }
            set {
                _currentRow[i] = value;
            }
        }

        #endregion
    }
}
