using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices
{
    /// <summary>
    /// Defintion of occurrence class boundaries for dead wood.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(Teldevex.Heureka.BaseLayer.ComponentModel.DefaultValueObjectConverter))]
    public class DeadWoodCategoryLimits : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        /// <summary>
        /// The three limits are stored as given; nothing here checks that None &lt;= Low &lt;=
        /// High, so callers must keep that order for the classes to be meaningful.
        /// </summary>
        private double _none;
        private double _low;
        private double _high;

        #region Constructor
        /// <summary>
        /// Create a new instance of this class with initial values.
        /// </summary>
        /// <param name="none">Upper limit for Dead Trees None (in m3sk), values below this are None.</param>
        /// <param name="low">Upper limit for Dead Trees Low (in m3sk), values between none nad Low are Low.</param>
        /// <param name="high">Upper limit for Dead Trees High (in m3sk), values between Low nad High are High.</param>
        public DeadWoodCategoryLimits(double none, double low, double high)
        {
            _none = none;
            _low = low;
            _high = high;
        }

        /// <summary>
        /// Desrialization constructor.
        /// </summary>
        protected DeadWoodCategoryLimits(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                // Keys must match the names written in GetObjectData; renaming a field without
                // keeping its key breaks reading saved data.
                _none = (double)info.GetValue("_none", typeof(double));
                _low = (double)info.GetValue("_low", typeof(double));
                _high = (double)info.GetValue("_high", typeof(double));
            }
        }
        #endregion

        /// <summary>
        /// Upper limit for Dead Trees None (in m3sk), values between zero nad None are None.
        /// </summary>
        [Description("Upper volume limit for classifying plot as having no dead wood in current position, m3sk")]
        public virtual double None
        {
            get { return _none; }
            set { ChangeProperty(ref _none, value, "None"); }
        }

        /// <summary>
        /// Upper limit for Dead Trees Low (in m3sk), values between none nad Low are Low.
        /// </summary>
        [Description("Upper volume limit for classifying plot as having low amount of dead wood in current position, m3sk")]
        public virtual double Low
        {
            get { return _low; }
            set { ChangeProperty(ref _low, value, "Low"); }
        }

        /// <summary>
        /// Upper limit for Dead Trees High (in m3sk), values between Low nad High are High.
        /// </summary>
        [Description("Upper volume limit for classifying plot as having high amount of dead wood in current position, m3sk")]
        public virtual double High
        {
            get { return _high; }
            set { ChangeProperty(ref _high, value, "High"); }
        }

        /// <summary>
        /// To string method
        /// </summary>
        /// <returns>A string listing the None, Low and High limits</returns>
        public override string ToString()
        {
            return string.Format("{0};{1};{2}", _none, _low, _high);
        }

        /// <summary>
        /// Checks for sameness
        /// </summary>
        /// <param name="obj">the object to be evaluated for sameness</param>
        /// <returns>True if same</returns>
        public override bool Equals(object obj)
        {
            // A null or any other type returns false, so Equals never throws on foreign input.
            if (!(obj is DeadWoodCategoryLimits))
            {
                return false;
            }

            // Compares doubles exactly, so limits that differ only by rounding, such as 5.0 and
            // 5.0000001, are not equal.
            return _none.Equals(((DeadWoodCategoryLimits)obj).None)
                 && _low.Equals(((DeadWoodCategoryLimits)obj).Low)
                 && _high.Equals(((DeadWoodCategoryLimits)obj).High);
        }

        /// <summary>
        /// Auto generated
        /// </summary>
        /// <returns>int</returns>
        public override int GetHashCode()
        {
            // The hash comes from the base class rather than from the three limits, so two
            // instances that Equals reports as equal may hash differently in a dictionary or set.
            return base.GetHashCode();  // auto generated, adding default
        }

        #region ICloneable Implementation

        /// <summary>
        /// Standard Cloning Using MemberwiseClone
        /// Note that event handlers are not cloned.
        /// </summary>
        /// <returns>A clone.</returns>
        public DeadWoodCategoryLimits Clone()
        {
            // MemberwiseClone copies the three doubles by value, so the clone is fully independent
            // without further copying.
            DeadWoodCategoryLimits clone = (DeadWoodCategoryLimits)MemberwiseClone();
            //Clear event handlers
            clone.ClearEventHandlers();
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Serializes the limits.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,
            Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand,
            Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //serialize members
            if (info != null)
            {
                // These key names are the persisted format read back by the deserialization
                // constructor; keep both sides in step.
                info.AddValue("_none", _none, typeof(double));
                info.AddValue("_low", _low, typeof(double));
                info.AddValue("_high", _high, typeof(double));
            }
        }
        #endregion
    }
    //End Class
}
//End Namespace
