/*
 * Holds the features and dBase field definitions read from a shapefile, together with the paths of
 * its shp and dbf files and an SRId value. AddShpField and AddDbfField append items to lists that
 * are created on the first call. ShpField and DbfField therefore stay null until something is
 * added, and they accumulate across calls instead of being replaced.
 */
using System.Collections.Generic;

using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    /// <summary>
    /// Stores a Shapefile, containing a shp & Dbf file.  
    /// </summary>
    public class ShapeData
    {
        //Fields
        private List<IFeature> _shapeField = null;
        /// <summary>
        /// Null until AddDbfField is first called, which callers of DbfField must allow for.
        /// </summary>
        private List<DBaseField> _dbfField = null;
        private string _dbfPathFileName = string.Empty;
        private string _shpPathFileName = string.Empty;

        public int SRId { get; set; }
        public ShapeData()
        { 
        }

        public List<IFeature> ShpField
        {
            get { return _shapeField; }
        }

        public List<DBaseField> DbfField
        {
            get { return _dbfField; }
        }

        public string DbfPathFileName
        {
            get { return _dbfPathFileName; }
            set { _dbfPathFileName = value; }
        }

        public string ShpPathFileName
        {
            get { return _shpPathFileName; }
            set { _shpPathFileName = value; }
        }

        /// <summary>
        /// Items are copied into this object's own list, so later changes to the passed list do not
        /// show here; a null argument throws when enumerated.
        /// </summary>
        public void AddShpField(List<IFeature> shpField)
        {
            if (_shapeField == null)
            {
                _shapeField = new List<IFeature>();
            }
            foreach (IFeature s in shpField)
            {
                _shapeField.Add(s);
            }
        }

        /// <summary>
        /// Accepts any sequence and enumerates it once; as with features, repeated calls keep
        /// adding rather than replacing.
        /// </summary>
        public void AddDbfField(IEnumerable<DBaseField> dbfField)
        {
            if (_dbfField == null)
            {
                _dbfField = new List<DBaseField>();
            }
            foreach (DBaseField d in dbfField)
            {
                _dbfField.Add(d);
            }
        }
    }
}
