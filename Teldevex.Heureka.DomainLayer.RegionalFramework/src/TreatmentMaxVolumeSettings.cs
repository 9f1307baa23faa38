/*
 * Keeps one annual volume value per period in a BindingList that a property grid can edit, with
 * undo through change notification. It also supports cloning, equality and custom binary
 * serialization. GetObjectData writes the list as a double array under one key, and the
 * serialization constructor reads that array back into a new list, so both must use the same key.
 * Clone gives the copy its own list, so edits on one side never reach the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// The annual harvest volume target of a treatment for each period, in 1000 m3sk/yr, as the
    /// scenario settings hold it for final felling, thinning and selection felling (zero or
    /// negative: calculated automatically, as their descriptions say). Older versions also held a max proportion here (ControlTablePropertyMapper
    /// moves it to SimulationControlTable.ThinningProportion).
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    public class TreatmentMaxVolumeSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        private BindingList<double> _maxAnnualVolume;

        public TreatmentMaxVolumeSettings()
        {
            _maxAnnualVolume = new BindingList<double>();
        }

        protected TreatmentMaxVolumeSettings(SerializationInfo info, StreamingContext context)
        {
            _maxAnnualVolume = new BindingList<double>();
            // The key must match the one written in GetObjectData. A stored null leaves the list
            // empty instead of failing.
            if (info != null && info.GetValue("_maxVolume", typeof(double[])) is double[] array)
            {
                foreach (double v in array)
                {
                    _maxAnnualVolume.Add(v);
                }
            }
        }

        [
        Description("Harvest volume target per year for each period, 1000 m3sk/yr"),
        Editor(typeof(NumericListEditor), typeof(UITypeEditor)),
        DisplayName("Max Annual Volume")
        ]
        public BindingList<double> MaxAnnualVolume
        {
            get { return _maxAnnualVolume; }
            set
            {
                // Reference check only: assigning the same list raises no notification, and
                // editing items inside the list never passes through this setter.
                if (value != _maxAnnualVolume)
                {
                    BindingList<double> oldValue = _maxAnnualVolume;
                    _maxAnnualVolume = value;
                    NotifyPropertyChanged(oldValue, value, "MaxAnnualVolume");
                }
            }
        }

        public override string ToString()
        {
            return Properties.Resources.ControlTableNestedPropertyText_Expand_node_to_edit;
        }

        public override bool Equals(object obj)
        {
            var other = obj as TreatmentMaxVolumeSettings;
            // Lists of different length are unequal, so [1, 2] and [1, 2, 0] differ even though
            // their shared entries match.
            if (other == null || other._maxAnnualVolume.Count != _maxAnnualVolume.Count) return false;
            for (int i = 0; i < _maxAnnualVolume.Count; i++)
            {
                if (_maxAnnualVolume[i] != other._maxAnnualVolume[i]) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public TreatmentMaxVolumeSettings Clone()
        {
            var newSettings = (TreatmentMaxVolumeSettings)MemberwiseClone();
            // MemberwiseClone copies the event subscriptions along with the fields, so clearing
            // them leaves the clone with none of the original's listeners.
            newSettings.ClearEventHandlers();
            // A new list with the same values, so later edits on the clone leave this object's
            // list unchanged.
            newSettings._maxAnnualVolume = new BindingList<double>(new List<double>(_maxAnnualVolume));
            return newSettings;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                // The list is stored as a plain array, the type the serialization constructor
                // expects.
                double[] array = new double[_maxAnnualVolume.Count];
                _maxAnnualVolume.CopyTo(array, 0);
                info.AddValue("_maxVolume", array);
            }
        }
    }
}
