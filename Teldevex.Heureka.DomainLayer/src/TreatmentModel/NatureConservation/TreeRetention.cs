/*
 * Holds the tree retention parameters for final felling as an undoable, change-notifying object
 * with hand-written serialization. The deserialization constructor reads each key defensively and
 * falls back to fixed defaults for missing ones. RemovalTime has both a double key and an older
 * int key, and TypeOfFinalFelling is stored under the key "_typeOfShelterWood". GetObjectData
 * always writes the current key names, so a read after a write never takes the fallback paths.
 * Equals compares all six values. Clone makes a shallow copy stripped of event handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation
{
    /// <summary>
    /// Selected tree retention from the GUI
    /// </summary>
    [Serializable]
    [TypeConverter(typeof (Teldevex.Heureka.BaseLayer.ComponentModel.DefaultValueObjectConverter))]
    public class TreeRetention : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        /// <summary>
        /// This initializer runs before both constructors, so the value 0.25 survives only when
        /// deserialization receives a null info.
        /// </summary>
        private double _basalAreaToHgvRatio = 0.25;
        private double _minimumRetainedBasalArea;
        private SpeciesGroupCode _retainedSpecies;
        private double _removalTime;
        private bool _retainDominantSpecies;
        private TypeOfFinalFelling _typeOfFinalFelling;

        /// <summary>
        /// removalTime arrives as an int and is widened to double. It is assigned directly, so the
        /// setter's minimum of 5 years is not checked here.
        /// </summary>
        public TreeRetention(double basalAreaToHgvRatio, int removalTime, SpeciesGroupCode retainedSpecies,
            bool retainDominantSpecies, double minimumRetainedBasalArea, TypeOfFinalFelling typeOfFinalFelling)
        {
            _basalAreaToHgvRatio = basalAreaToHgvRatio;
            _retainedSpecies = retainedSpecies;
            _removalTime = removalTime;
            _retainDominantSpecies = retainDominantSpecies;
            _minimumRetainedBasalArea = minimumRetainedBasalArea;
            _typeOfFinalFelling = typeOfFinalFelling;
        }

        #region Serialisation

        protected TreeRetention(SerializationInfo info,
            StreamingContext context)
        {
            // With a null info all fields keep their defaults: the ratio stays 0.25 and the rest
            // are zero, false or the first enum value.
            if (info != null)
            {
                IList<string> propertyNames = SerializationHelper.GetSerializedNames(info);

                // The double key is preferred. Without it, the int value under "_removalTime" is
                // converted, and any failure, such as a missing key, sets the removal time to 10
                // years.
                if (info.ContainsKey("RemovalTimeDouble"))
                {
                    _removalTime = info.GetDouble("RemovalTimeDouble");
                }
                else
                {
                    try
                    {
                        _removalTime = Convert.ToDouble(info.GetValue("_removalTime", typeof (int)));
                    }
                    catch (Exception)
                    {
                        _removalTime = 10;
                    }
                }

                // This key has no fallback. If it is missing, SerializationInfo.GetValue throws
                // and deserialization fails.
                _retainedSpecies = (SpeciesGroupCode)info.GetValue("_retainedSpecies", typeof(int));
                if (propertyNames.Contains("_retainDominantSpecies"))
                {
                    _retainDominantSpecies = info.GetBoolean("_retainDominantSpecies");
                }
                else
                {
                    _retainDominantSpecies = false;
                }

                // Each optional key is tested against the list of serialized names first, so older
                // data without it receives the fixed default shown.
                if (propertyNames.Contains("_minimumRetainedBasalArea"))
                {
                    _minimumRetainedBasalArea = info.GetDouble("_minimumRetainedBasalArea");
                }
                else
                {
                    _minimumRetainedBasalArea = 2.0;
                }

                if (propertyNames.Contains("_basalAreaToHgvRatio"))
                {
                    _basalAreaToHgvRatio = info.GetDouble("_basalAreaToHgvRatio");
                }
                else
                {
                    _basalAreaToHgvRatio = 0.25;
                }

                // The stored key name differs from the property name and must stay in step with
                // GetObjectData. Data without the key deserializes as SeedTree.
                if (propertyNames.Contains("_typeOfShelterWood"))
                {
                    _typeOfFinalFelling = (TypeOfFinalFelling)info.GetValue("_typeOfShelterWood", typeof (int));
                }
                else
                {
                    _typeOfFinalFelling = TypeOfFinalFelling.SeedTree;
                }
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true),
         SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            // Enums are written as int to match the casts used when reading. RemovalTime is always
            // written under the double key, so the int fallback is only taken for data that lacks
            // it.
            if (info != null)
            {
                info.AddValue("_basalAreaToHgvRatio", _basalAreaToHgvRatio, typeof(double));
                info.AddValue("RemovalTimeDouble", _removalTime, typeof(double));
                info.AddValue("_retainedSpecies", _retainedSpecies, typeof (int));
                info.AddValue("_retainDominantSpecies", _retainDominantSpecies, typeof (bool));
                info.AddValue("_minimumRetainedBasalArea", _minimumRetainedBasalArea, typeof (double));
                info.AddValue("_typeOfShelterWood", _typeOfFinalFelling, typeof (int));
            }
        }

        #endregion

        #region Properties

        [Description("Retained basal area = This factor x Hgv")]
        public double BasalAreaToHgvRatio
        {
            get { return _basalAreaToHgvRatio; }
            set { ChangeProperty(ref _basalAreaToHgvRatio, value, "BasalAreaToHgvRatio"); }
        }

        [Description("After this number of years the retained trees will be removed")]
        [Unit("yrs")]
        public double RemovalTime
        {
            get { return _removalTime; }
            set
            {
                // For example, 4.9 throws and 5 is accepted. The constructor and deserialization
                // bypass this check.
                if (value < 5)
                    throw new ArgumentOutOfRangeException("Removal Time",
                        "Removal Time must be at least 5 years (Heureka cannot handle more than one harvest action in a period)");
                ChangeProperty(ref _removalTime, value, "RemovalTime");
            }
        }

        [Description("True if the dominant species on the stand should be retained, false if another species should be retained")]
        public bool RetainDominantSpecies
        {
            get { return _retainDominantSpecies; }
            set { ChangeProperty(ref _retainDominantSpecies, value, "RetainDominantSpecies"); }
        }

        [Description("Defines which tree species will be retained")]
        public SpeciesGroupCode RetainedSpecies
        {
            get { return _retainedSpecies; }
            set
            {
                // The old value is captured before assignment so that the notification carries
                // both the old and the new value. ChangeProperty is not used here.
                SpeciesGroupCode groupcode = _retainedSpecies;
                _retainedSpecies = value;
                NotifyPropertyChanged(groupcode, value, "RetainedSpecies");
            }
        }

        [Description("Minimum basal area to retain after final felling")]
        [Unit("m2/ha")]
        public double MinimumRetainedBasalArea
        {
            get { return _minimumRetainedBasalArea; }
            set { ChangeProperty(ref _minimumRetainedBasalArea, value, "MinimumRetainedBasalArea"); }
        }

        [Description("Type of shelterwood (seed tree or shelterwood)")]
        [Browsable(false)]
        public TypeOfFinalFelling TypeOfFinalFelling
        {
            get { return _typeOfFinalFelling; }
            set
            {
                TypeOfFinalFelling groupcode = _typeOfFinalFelling;
                _typeOfFinalFelling = value;
                NotifyPropertyChanged(groupcode, value, "TypeOfFinalFelling");
            }
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            // Only the ratio, the removal time and the species part are printed, so objects that
            // differ in minimum basal area or felling type can print alike. For example, 0.25, 10
            // and a dominant species give "0.25;10;Dominant Species", with numbers formatted for
            // the current culture.
            string retainSpeciesPart = (RetainDominantSpecies ? "Dominant Species" : RetainedSpecies.ToString());
            return string.Format("{0};{1};{2}", BasalAreaToHgvRatio, RemovalTime, retainSpeciesPart);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;

            // The as cast lets derived instances compare equal when the six values match.
            TreeRetention other = obj as TreeRetention;
            if (ReferenceEquals(null, other)) return false;

            return BasalAreaToHgvRatio.Equals(other.BasalAreaToHgvRatio) &&
                   RemovalTime.Equals(other.RemovalTime) &&
                   RetainedSpecies.Equals(other.RetainedSpecies) &&
                   _retainDominantSpecies.Equals(other._retainDominantSpecies) &&
                   _minimumRetainedBasalArea.Equals(other._minimumRetainedBasalArea) &&
                   _typeOfFinalFelling.Equals(other._typeOfFinalFelling);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// RetainedSpecies is hidden while the dominant species is retained. Otherwise the base
        /// class decides which properties to hide.
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            if (_retainDominantSpecies)
                return new[] {"RetainedSpecies"};

            return base.GetPropertyNamesToHide();
        }

        public TreeRetention Clone()
        {
            // MemberwiseClone copies every field, including those of the base class, so
            // ClearEventHandlers is then called on the copy. This class's own fields are numbers,
            // flags and enums, so the copy shares none of them with the original.
            TreeRetention result = (TreeRetention)MemberwiseClone();
            result.ClearEventHandlers();
            return result;
        }

        #region Implementation of ICloneable

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #endregion
    }
}
