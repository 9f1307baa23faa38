/*
 * Holds the three coefficients that CleaningPlanner.GetPriority applies to site index (Alfa), mean
 * height (Beta) and deciduous proportion (Gamma). Values enter through the constructors, through
 * property setters routed to the base ChangeProperty, or through deserialization. GetObjectData
 * writes them under the same keys that the private constructor reads. Equals compares all three,
 * and Clone builds a new object through the copy constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Represents the coefficients of the cleaning priority function
    /// </summary>
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    [Serializable]
    [Editor(typeof(CleaningPriorityEditor), typeof(UITypeEditor))]
    public class CleaningPriority : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        /// <summary>
        /// Backing fields, whose names are also used as the serialization keys.
        /// </summary>
        private double _alfa;
        private double _beta;
        private double _gamma;

        /// <summary>
        /// Create a CleaningPriority object
        /// </summary>
        /// <param name="alfa"></param>
        /// <param name="beta"></param>
        /// <param name="gamma"></param>
        public CleaningPriority(double alfa, double beta, double gamma)
        {
            _alfa = alfa;
            _beta = beta;
            _gamma = gamma;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="original">CleaningPriority to copy</param>
        public CleaningPriority(CleaningPriority original)
        {
            // Copies only the three coefficients.
            _alfa = original.Alfa;
            _beta = original.Beta;
            _gamma = original.Gamma;
        }

        private CleaningPriority(SerializationInfo info, StreamingContext context)
        {
            // With null info the coefficients stay 0.
            if (info != null)
            {
                _alfa = (double)info.GetValue("_alfa", typeof(double));
                _beta = (double)info.GetValue("_beta", typeof(double));
                _gamma = (double)info.GetValue("_gamma", typeof(double));
            }
        }

        /// <summary>
        /// Gets or sets the siteindex coefficient
        /// </summary>
        [Description("Coefficient for siteindex"),
           DefaultValue(0.015)]
        public double Alfa
        {
            // DefaultValue only tells designers and serializers which value counts as the default;
            // it does not initialize the field, so the value always comes from a constructor or
            // deserialization.
            get { return _alfa; }
            // Changes pass the property name to ChangeProperty, so every coefficient follows the
            // same base-class change handling.
            set { ChangeProperty(ref _alfa, value, "Alfa"); }
        }

        /// <summary>
        /// Gets or sets the meanheight coefficient
        /// </summary>
        [Description("Coefficient for meanheight"),
            DefaultValue(- 0.05)]
        public double Beta
        {
            get { return _beta; }
            set { ChangeProperty(ref _beta,value, "Beta"); }
        }

        /// <summary>
        /// Gets or sets the deciduousProportion coefficient
        /// </summary>
        [Description("Coefficient proportion dediduous"),
            DefaultValue(0.15)]
        public double Gamma
        {
            get { return _gamma; }
            set { ChangeProperty(ref _gamma,value, "Gamma"); }
        }

        /// <summary>
        /// Gets the values of CleaningPriority as a semicolon separated string
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            // Formats each value with the current culture, so the decimal separator varies: the
            // defaults give "0.015; -0.05; 0.15" under a culture that uses a point.
            return $"{_alfa}; {_beta}; {_gamma}";
        }

        public override bool Equals(object obj)
        {
            // Exact double comparison, so values that differ only by rounding, such as 0.1 + 0.2
            // and 0.3, are unequal; an object of another type, or null, gives false.
            return obj is CleaningPriority && _alfa == ((CleaningPriority) obj)._alfa &&
                   _beta == ((CleaningPriority) obj)._beta && _gamma == ((CleaningPriority) obj)._gamma;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Create a copy of the object
        /// </summary>
        /// <returns>a copy of the original CleaningPriority object</returns>
        public CleaningPriority Clone()
        {
            // Typed copy made through the copy constructor; the ICloneable version below returns
            // the same.
            return new CleaningPriority(this);
        }
        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion ICloneable Members

        #region ISerializable Members
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand,
        Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info,
             StreamingContext context)
        {
            if (info != null)
            {
                // The keys and types here must match those read by the private deserialization
                // constructor, or stored objects will not load back.
                info.AddValue("_alfa", _alfa, typeof(double));
                info.AddValue("_beta", _beta, typeof(double));
                info.AddValue("_gamma", _gamma, typeof(double));
            }
        }
        #endregion ISerializable Members
    }
}
