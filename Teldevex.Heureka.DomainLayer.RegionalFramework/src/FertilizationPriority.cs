/*
 * Holds three coefficients, Alfa, Beta and Gamma, that the property descriptions tie to annual
 * growth, relative age and basal-area mean diameter. They are used for ordering stands chosen for
 * fertilization. Values are set by the three-argument constructor, copied by the copy constructor
 * and Clone, and changed through setters that go through the base class's ChangeProperty with the
 * property name. Serialization writes and reads each coefficient under its field name. Equality
 * compares all three values exactly.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Used to determine the order between stands
    /// selected for fertilization (not ordered among themselves currently)
    /// </summary>
    [Serializable]
    [Editor(typeof(FertilizationPriorityEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    public class FertilizationPriority : UndoablePropertyChangedBase, ICloneable, ISerializable, INotifyPropertyChanged
    {

        #region FIELDS
        private double _alfa;
        private double _beta;
        private double _gamma;
        #endregion FIELDS

        #region CONSTRUCTORS
        /// <summary>
        /// No constructor applies the DefaultValue attributes on the properties, so callers have to
        /// pass the defaults themselves.
        /// </summary>
        public FertilizationPriority(double alfa, double beta, double gamma)
        {
            _alfa = alfa;
            _beta = beta;
            _gamma = gamma;
        }

        public FertilizationPriority(FertilizationPriority original)
        {
            _alfa = original.Alfa;
            _beta = original.Beta;
            _gamma = original.Gamma;
        }

        /// <summary>
        /// If info is null, all three coefficients stay at zero. The key names must match the ones
        /// written in GetObjectData, so renaming a key makes saved data unreadable.
        /// </summary>
        private FertilizationPriority(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                _alfa = (double)info.GetValue("_alfa", typeof(double));
                _beta = (double)info.GetValue("_beta", typeof(double));
                _gamma = (double)info.GetValue("_gamma", typeof(double));
            }
        }
        #endregion CONSTRUCTORS

        #region PROPERTIES
        [Description("Coefficient for annual growth")]
        [DefaultValue(1d)]
        public double Alfa
        {
            get { return _alfa; }
            // The name passed here must match the property name so that change notification refers
            // to the right property.
            set { ChangeProperty(ref _alfa, value, "Alfa"); }
        }
       
        [Description("Coefficient for relative age")]
        [DefaultValue(5.0e-2)]
        public double Beta
        {
            get { return _beta; }
            set { ChangeProperty(ref _beta, value, "Beta"); }
        }

        [Description("Coefficient for dg (grundytemedelstammens diameter)")]
        [DefaultValue(0d)]
        public double Gamma
        {
            get { return _gamma; }
            set { ChangeProperty(ref _gamma, value, "Gamma"); }
        }
        #endregion PROPERTIES

        #region METHODS
        public override string ToString()
        {
            // string.Format uses the current culture, so the decimal separator in the output, for
            // example in "1; 0.05; 0", depends on that culture.
            return string.Format("{0}; {1}; {2}", _alfa, _beta, _gamma);
        }

        public override bool Equals(object obj)
        {
            FertilizationPriority compareTo = obj as FertilizationPriority;

            if (compareTo == null)
            {
                return false;
            }
            else
            {
                // The doubles are compared with ==, so values that differ only through rounding,
                // such as 0.1 + 0.2 and 0.3, count as unequal.
                return (this._alfa == compareTo._alfa && this._beta == compareTo._beta && this._gamma == compareTo._gamma);
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public FertilizationPriority Clone()
        {
            return new FertilizationPriority(this);
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion METHODS

        #region ISERIALIZABLE
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                info.AddValue("_alfa", _alfa, typeof(double));
                info.AddValue("_beta", _beta, typeof(double));
                info.AddValue("_gamma", _gamma, typeof(double));
            }
        }
        #endregion ISERIALIZABLE
    }
}
