/*
 * Holds the shapes and DBaseField records read for one layer, with the source file names and a
 * spatial reference id. Both lists stay null until the first AddShpField or AddDbfField call, so
 * ShpField and DbfField return null before then. Each add appends to the existing list in the
 * order of the input sequence.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.GIS.DBase;
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.GIS.Data
{
    public class ShapeData
    {
        List<IFeature> _shapeField;
        List<DBaseField> _dbfField;
        string _dbfPathFileName = string.Empty;
        string _shpPathFileName = string.Empty;

        public int SRId { get; set; }

        public List<IFeature> ShpField
        {
            get
            {
                
                return _shapeField;
            }
        }

        public List<DBaseField> DbfField
        {
            get
            {
                return _dbfField;
            }
        }

        /// <summary>
        /// Filnamnet (med sökväg) som DBase data har tagits emot ifrån
        /// </summary>
        public string DbfPathFileName
        {
            get { return _dbfPathFileName; }
            set { _dbfPathFileName = value; }
        }

        /// <summary>
        /// Filnamnet (med sökväg) som Shape-Filen har tagits emot ifrån
        /// </summary>
        public string ShpPathFileName
        {
            get { return _shpPathFileName; }
            set { _shpPathFileName = value; }
        }


        /// <summary>
        /// The list is created before the loop, so a null sequence throws but still leaves an empty
        /// list behind.
        /// </summary>
        public void AddShpField(IEnumerable<IFeature> shpField)
        {
            if (_shapeField == null)
            {
                _shapeField = new List<IFeature>();
            }
            foreach (IFeature shp in shpField)
            {
                _shapeField.Add(shp);
            }
        
        }

        public void AddDbfField(IEnumerable<DBaseField> dbfField)
        {
            if (_dbfField == null)
            {
                _dbfField = new List<DBaseField>();
            }

            foreach (DBaseField dbf in dbfField)
            {
                _dbfField.Add(dbf);
            }
        }
    }
}
