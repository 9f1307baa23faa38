/*
 * Holds a treatment-unit GUID together with a display color and the numeric value that color
 * stands for. All three properties can be read and written freely, with no checks.
 */
using System;
using System.Drawing;


namespace Teldevex.Heureka.DomainLayer.GIS
{
    public class TreatmentUnitColor
    {
        private Guid _treatmentUnitGUID;
        public Guid TreatmentUnitGUID
        {
            get { return _treatmentUnitGUID; }
            set { _treatmentUnitGUID = value; }
        }
        private Color _color;
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }
        private double _tratmentUnitValue;
        public double TratmentUnitValue
        {
            get { return _tratmentUnitValue; }
            set { _tratmentUnitValue = value; }
        }
       
        public TreatmentUnitColor()
        {
        }
    }
}
