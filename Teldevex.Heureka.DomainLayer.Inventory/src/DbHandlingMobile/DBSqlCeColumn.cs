/*
 * Holds the definition of one database column as plain get/set properties, with no logic or
 * validation. DBSqlCeCreate reads ColumnName, DataType, DataLength and AllowNull from lists of
 * these to write each column of a CREATE TABLE. The remaining properties are only stored by this
 * class.
 */
using Teldevex.Heureka.DomainLayer.Inventory;

namespace Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile
{
    public class DBSqlCeColumn
    {
        #region Fields (19) 

        /// <summary>
        /// True gives NULL and false gives NOT NULL in the generated column. A new instance
        /// defaults to false, so columns are NOT NULL unless this is set.
        /// </summary>
        private bool _allowNull;
        /// <summary>
        /// Inserted into the DDL text as given, without quoting. It must be a name the database
        /// accepts unquoted, and it must match the key column names used in DBSqlCeCreate, such as
        /// ReferenceUnitGUID.
        /// </summary>
        private string _columnName;
        /// <summary>
        /// Used only when DataType is nvarcharCE, where a value of 25 gives nvarchar(25); ignored
        /// for every other type.
        /// </summary>
        private int _dataLength;
        /// <summary>
        /// A value outside the types DBSqlCeCreate maps gives a column with no type keyword.
        /// </summary>
        private SqlCeDataType _dataType;
        private string _defaultValue;
        /// <summary>
        /// The ColumnDescription table created by DBSqlCeCreate has columns named like several of
        /// these properties, such as DescShort, DescShortSwe, ValidValues, ValidValuesDesc,
        /// Mandatory, IsEditable, Visible and DefaultValue.
        /// </summary>
        private string _description;
        private string _descriptionSwe;
        private string _descShort;
        private string _descShortSwe;
        private bool _isEditable;
        private bool _isRemovable;
        private bool _isSelected;
        private bool _mandatory;
        /// <summary>
        /// Not used for the generated column types, so float and real columns get no precision from
        /// it.
        /// </summary>
        private int _numberOfDecimals;
        private string _tableName;
        private string _validValues;
        private string _validValuesDesc;
        private string _validValuesDescSwe;
        private bool _visible;

        #endregion Fields 

        #region Properties (19) 

        public bool AllowNull
        {
            get { return _allowNull; }
            set { _allowNull = value; }
        }

        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        public int DataLength
        {
            get { return _dataLength; }
            set { _dataLength = value; }
        }

        public SqlCeDataType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        public string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string DescriptionSwe
        {
            get { return _descriptionSwe; }
            set { _descriptionSwe = value; }
        }

        public string DescShort
        {
            get { return _descShort; }
            set { _descShort = value; }
        }

        public string DescShortSwe
        {
            get { return _descShortSwe; }
            set { _descShortSwe = value; }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set { _isEditable = value; }
        }

        public bool IsRemovable
        {
            get { return _isRemovable; }
            set { _isRemovable = value; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public bool Mandatory
        {
            get { return _mandatory; }
            set { _mandatory = value; }
        }

        public int NumberOfDecimals
        {
            get { return _numberOfDecimals; }
            set { _numberOfDecimals = value; }
        }        

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public string ValidValues
        {
            get { return _validValues; }
            set { _validValues = value; }
        }
       
        public string ValidValuesDesc
        {
            get { return _validValuesDesc; }
            set { _validValuesDesc = value; }
        }

        public string ValidValuesDescSwe
        {
            get { return _validValuesDescSwe; }
            set { _validValuesDescSwe = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        #endregion Properties 
    }
}
