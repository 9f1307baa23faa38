/*
 * Plain holder pairing a treatment unit GUID with a colour and a numeric value, with no checks or
 * logic.
 */
using System;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    public class TreatmentUnitColor
    {
        private Guid _treatmentUnitGUID;
        private Color _color;
        /// <summary>
        /// Any double is accepted; nothing here ties it to the colour.
        /// </summary>
        private double _tratmentUnitValue;

        public Guid TreatmentUnitGUID
        {
            get { return _treatmentUnitGUID; }
            set { _treatmentUnitGUID = value; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public double TratmentUnitValue
        {
            get { return _tratmentUnitValue; }
            set { _tratmentUnitValue = value; }
        }
    }
}
