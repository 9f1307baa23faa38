using System;

namespace Teldevex.Heureka.DomainLayer.GIS.DBase
{
    /// <summary>
    /// Klassen innehåller information om ett attribut/fält i DBase tabellen
    /// </summary>
    public class DBaseProperty
    {
        private string _fieldName;
        private char _fieldType;
        /// <summary>
        /// Taken from the 4 bytes after the type byte in the field descriptor, or from the
        /// DotSpatial field DataAddress.
        /// </summary>
        private int _fieldAddress;
        private byte _fieldLength;
        private byte _fieldDecimal;
        private int _fieldPosition;
        private string _fieldValue;
        /// <summary>
        /// Used only when building the description, where the value is padded on the left to
        /// FieldLength with '0', for example "42" with length 5 gives "00042".
        /// </summary>
        private bool _padWithZero;

        /// <summary>
        /// Namn på DBase fältet
        /// </summary>
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        /// <summary>
        /// Typ av DBase fältet
        /// </summary>
        /// <remarks>
        /// 'F' för flyttal, 'C' för Char
        /// </remarks>
        public char FieldType
        {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        public int FieldAddress
        {
            get
            {
                return _fieldAddress;
            }
            set
            {
                _fieldAddress = value;
            }
        }


        /// <summary>
        /// Totalt antal enheter i fältets värde
        /// </summary>
        /// <example>
        /// Om fältet innehåller heltal kan det max innehåll 100 000 = 6
        /// </example>
        public byte FieldLength
        {
            get { return _fieldLength; }
            set { _fieldLength = value; }
        }


        /// <summary>
        /// Antalet decimaler som flyttal värdet innehåller
        /// </summary>
        /// <remarks>
        /// Fältet är aktuellt endast för flayttal värden
        /// </remarks>
        public byte FieldDecimal
        {
            get { return _fieldDecimal; }
            set { _fieldDecimal = value; }
        }
        /// <summary>
        /// Position i listan 'FieldNamesListToPrint'        
        /// </summary>        
        public int FieldPosition
        {
            get { return _fieldPosition; }
            set { _fieldPosition = value; }
        }


        /// <summary>
        /// Value in the field
        /// </summary>
        public string FieldValue
        {
            get { return _fieldValue; }
            set { _fieldValue = value; }
        }

        /// <summary>
        /// Pad the fieldValue with 0 character if string representation is shorter than FieldLength property
        /// </summary>
        public bool PadWithZero
        {
            get { return _padWithZero; }
            set { _padWithZero = value; }
        }

    }
}
