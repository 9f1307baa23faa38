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
            // Copies only on the first assignment in the process. Later assignments are ignored
            // because the static list is already set, and a null value throws on that first
            // assignment.
            set
            {                
                if (_listAttribute == null)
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
}
