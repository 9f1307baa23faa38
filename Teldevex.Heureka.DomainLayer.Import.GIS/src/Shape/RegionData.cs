/*
 * Gathers shape records and region dBase rows into two lists that stay null until the first add.
 * ShpField and DbfField return those same lists, not copies, so a read before any add yields null.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.GIS.DBase;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class RegionData
    {
        private List<ShapeField> _shapeField;
        private List<DBaseFieldRegion> _dbfField;


        public List<ShapeField> ShpField
        {
            get { return _shapeField; }
        }


        public List<DBaseFieldRegion> DbfField
        {
            get { return _dbfField; }
        }

        /// <summary>
        /// Appends to the existing list, so repeated calls add up; a null argument throws in the
        /// foreach.
        /// </summary>
        public void AddShpField(List<ShapeField> shpField)
        {
            if (_shapeField == null)
            {
                _shapeField = new List<ShapeField>();
            }

            foreach (ShapeField s in shpField)
            {
                _shapeField.Add(s);
            }

        }

        /// <summary>
        /// Same append rule as AddShpField, applied to the dBase rows.
        /// </summary>
        public void AddDbfField(List<DBaseFieldRegion> dbfField)
        {
            if (_dbfField == null)
            {
                _dbfField = new List<DBaseFieldRegion>();
            }

            foreach (DBaseFieldRegion d in dbfField)
            {
                _dbfField.Add(d);
            }
        }




    }
}
