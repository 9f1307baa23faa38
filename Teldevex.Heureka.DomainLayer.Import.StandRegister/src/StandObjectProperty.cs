/*
 * Plain holder for one field of a stand object: its name, length, one-character type code, value
 * as a string and a zero-padding flag. Each property only stores and returns its backing field,
 * with no validation or formatting.
 */
namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    public class StandObjectProperty
    {
        private string _fieldName;
        private int _fieldLength;
        /// <summary>
        /// A single character code; this class does not check or interpret it.
        /// </summary>
        private char _fieldType;
        private string _fieldValue;
        /// <summary>
        /// Only the flag is stored here; this class performs no padding itself.
        /// </summary>
        private bool _padWithZero;

        public string FieldName
        {
            get
            {
                return this._fieldName;
            }
            set
            {
                this._fieldName = value;
            }
        }

        public int FieldLength
        {
            get
            {
                return this._fieldLength;
            }
            set
            {
                this._fieldLength = value;
            }
        }

        public char FieldType
        {
            get
            {
                return this._fieldType;
            }
            set
            {
                this._fieldType = value;
            }
        }

        public string FieldValue
        {
            get
            {
                return this._fieldValue;
            }
            set
            {
                this._fieldValue = value;
            }
        }

        public bool PadWithZero
        {
            get
            {
                return this._padWithZero;
            }
            set
            {
                this._padWithZero = value;
            }
        }
    }

}
