using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.GIS.DBase
{
    /// <summary>
    /// Information i DBase filen 
    /// </summary>
    public class DBaseInfo
    {
        /// <summary>
        /// Static backing fields, so every DBaseInfo instance shares one header length, record
        /// length and attribute list, and a new instance sees whatever the last reader stored.
        /// </summary>
        static ushort _lengthOfHeaderStructure;
        static ushort _lengthOfEachRecord;
        static List<DBaseProperty> _listAttribute;
        /// <summary>
        /// Bestämmer första positionen där datan förekommer i DBase filen
        /// </summary>                
        public ushort LengthOfHeaderStructure
        {
            get { return _lengthOfHeaderStructure; }
            set { _lengthOfHeaderStructure = value; }
        }

        /// <summary>
        /// Antal bytes varje DBase Record innehåller
        /// </summary>
        public ushort LengthOfEachRecord
        {
            get { return _lengthOfEachRecord; }
            set { _lengthOfEachRecord = value; }
        }

        public List<DBaseProperty> AttributeList
        {
            get { return _listAttribute; }
            // Copies the list on every assignment, so the shared static list holds the
            // attributes of the file read last; a null value throws.
            set
            {                
                _listAttribute = new List<DBaseProperty>();
                foreach (DBaseProperty objAttribute in value)
                {
                    _listAttribute.Add(objAttribute);
                }
            }
        }
    }
}
