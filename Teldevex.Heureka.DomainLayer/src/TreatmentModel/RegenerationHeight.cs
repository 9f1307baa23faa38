/*
 * Keeps one regeneration height for each RegenerationType value, with undo-aware change
 * notification and position-keyed serialization. A shared static Keys list fixes the order of the
 * types, and every new instance starts with all keys set to 2.0. The copy constructor and
 * GetObjectData both walk Keys, so each dictionary holds exactly those keys. Serialized entries
 * are named by a type's position in Keys. The deserializing constructor reads them back by that
 * position and keeps the defaults when the entry count differs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.Runtime.Serialization;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Design;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    [Serializable]
    [Editor(typeof(RegenerationHeightEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class RegenerationHeight : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        /// <summary>
        /// Built once from Enum.GetValues, which returns values sorted by their underlying number;
        /// serialized names depend on this order.
        /// </summary>
        public static ReadOnlyCollection<RegenerationType> Keys = initKeys();
        private static ReadOnlyCollection<RegenerationType> initKeys()
        {
            List<RegenerationType> list = new List<RegenerationType>();
            foreach (RegenerationType regType in Enum.GetValues(typeof(RegenerationType)))
            {
                list.Add(regType);
            }
            return list.AsReadOnly();
        }
       
        private Dictionary<RegenerationType, double> _schema;
        public RegenerationHeight()
        {
            _schema = new Dictionary<RegenerationType, double>();
            foreach (RegenerationType type in Keys)
            {
                _schema.Add(type, 2.0);
            }
        }

        private RegenerationHeight(RegenerationHeight original)
        {
            _schema = new Dictionary<RegenerationType, double>();
            foreach (RegenerationType type in Keys)
            {
                // Reads through the indexer into a fresh dictionary, so later changes to either
                // instance do not reach the other.
                _schema.Add(type, original[type]);
            }
        }

        public double this[RegenerationType regenerationType]
        {
            get { return _schema[regenerationType]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Zero and negative heights are rejected before anything is stored, so a failed
                // set leaves the old value in place.
                if (value <= 0.0)
                    throw new ArgumentOutOfRangeException("Height must be > 0");
                var oldValue = _schema[regenerationType];
                _schema[regenerationType] = value;
                // Notifies only on a real change: setting 2.0 over 2.0 stores the value silently.
                if (oldValue != value)
                    NotifyPropertyChanged(oldValue, value);
            }
        }

        private RegenerationHeight(SerializationInfo info, StreamingContext context)
            : this()
        {
            // Because this() runs first, a null info or a count mismatch leaves every height at
            // 2.0 rather than a partly filled dictionary.
            if (info == null || info.MemberCount != Keys.Count)
                return;
            foreach (SerializationEntry entry in info)
            {
                int i;
                // Entry names are positions in Keys, so "0" maps to Keys[0]; names that are not
                // numbers are skipped.
                if (Int32.TryParse(entry.Name, out i))
                    _schema[Keys[i]] = info.GetDouble(entry.Name);
            }
        }

        #region ICloneable Members

        public RegenerationHeight Clone()
        {
            return new RegenerationHeight(this);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ISerializable Members

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true), System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                return;
            for (int i = 0; i < Keys.Count; i++)
            {
                info.AddValue(i.ToString(), _schema[Keys[i]]);
            }
        }

        #endregion

        public override string ToString()
        {
            return "";
        }
    }
}
