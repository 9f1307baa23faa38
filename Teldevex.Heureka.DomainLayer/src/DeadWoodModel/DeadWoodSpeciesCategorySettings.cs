/*
 * Holds one area fraction per dead-wood species group in a double array sized from the
 * DeadWoodSpeciesGroup enum, and exposes it both through raw indexers and through one validated
 * property per group for the property grid. The named setters skip unchanged values, reject values
 * outside [0,1] and report each change with its old value to the undoable base class, while the
 * indexers and the exposed array write straight into storage with no check. Serialization stores
 * each slot under its index as a string, and Equals, GetHashCode and Clone walk the same array
 * slot by slot.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.DeadWoodModel {
    /// <summary>
    /// Fraction of areas relevant for each individual species group
    /// </summary>
    /// <remarks>
    /// Each individual parameter on this settings class is actually the same (<see cref="Double "/>) type, but defined
    /// as different properties, to display more distinctly in the property grid.
    /// </remarks>
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    [Serializable()]
    public class DeadWoodSpeciesCategorySettings : UndoablePropertyChangedBase, ICloneable, ISerializable {
        /// <summary>
        /// One fraction per species group, indexed by the integer value of DeadWoodSpeciesGroup;
        /// whenever it is created its length is the enum's member count.
        /// </summary>
        private Double[] _speciesCategory;

        /// <summary>
        /// Instantiate a <see cref="DeadWoodSpeciesCategorySettings"/> object.
        /// </summary>
        /// <param name="defaultValues">The default distribution for species group areas.</param>
        public DeadWoodSpeciesCategorySettings(Double[] defaultValues) {
            // The values are copied into a fresh array, so later changes to the caller's array do
            // not reach this object; defaultValues needs at least as many entries as the enum has
            // members or the loop throws IndexOutOfRangeException, extra entries are ignored, and
            // no [0,1] check is applied.
            this._speciesCategory = new double[_noOfSpecies];
            for (int i =0; i < _noOfSpecies; i++) {
                this._speciesCategory[i] = defaultValues[i];
            }
        }

        /// <summary>
        /// Instantiate a <see cref="DeadWoodSpeciesCategorySettings"/> object from a <see cref="SerializationInfo"/> object.
        /// </summary>
        /// <param name="info">A populated <see cref="SerializationInfo"/> object.</param>
        /// <param name="context">Serialization context information.</param>
        protected DeadWoodSpeciesCategorySettings(SerializationInfo info, StreamingContext context) {
            if (info != null) {
                // Slots with no matching entry keep the default 0.0.
                this._speciesCategory = new double[_noOfSpecies];
                int index = 0;
                SerializationInfoEnumerator se = info.GetEnumerator();
                while (se.MoveNext()) {
                    SerializationEntry entry = se.Current;
                    // Only entries whose names parse as integers are read as slot indexes, so the
                    // "Version" entry from GetObjectData is not stored; an entry named "2" fills
                    // slot 2, and a number outside the array throws IndexOutOfRangeException.
                    if (Int32.TryParse(entry.Name, out index))
                        this._speciesCategory[index] = info.GetDouble(entry.Name);
                }

                //fill the rest of the list
                if (_noOfSpecies > index + 1) 
                    _speciesCategory[3] = _speciesCategory[2];
            }
        }

        /// <summary>
        /// Gets an array with all deadwoodspecieskategories
        /// </summary>
        [Browsable(false)]
        public Double[] SpeciesCollection {
            // Returns the live backing array, not a copy, so writes through it change this object
            // without range checking or change notification.
            get { return this._speciesCategory; }
        }

        #region Easy array/collection access | DeadWoodSpecies enum

        /// <summary>
        /// Gets/sets the area fraction (a value in the range \[0,1\]) of the specific species category.
        /// </summary>
        /// <param name="sp">The <see cref="DeadWoodSpeciesGroup"/> in question.</param>
        [Browsable(false)]
        public Double this[DeadWoodSpeciesGroup sp] {
            // Casts the group to its integer value and reads or writes that slot directly; unlike
            // the named properties, the setter neither validates nor reports the change.
            get { return this._speciesCategory[(int)sp]; }
            set { this._speciesCategory[(int)sp] = value; }
        }

        /// <summary>
        /// Returns the area fraction value (a value in the range \[0,1\]) of the specific species category index.
        /// </summary>
        ///<param name="i">The index of the category in question.</param>
        [Browsable(false)]
        public Double this[int i] {
            // Same raw access by position; an index outside 0 to the member count minus one throws
            // IndexOutOfRangeException.
            get { return this._speciesCategory[i]; }
            set { this._speciesCategory[i] = value; }
        }
        #endregion

        #region public settings properties
        /// <summary>
        /// Shown as Broadleaf but backed by the Deciduous slot. An unchanged value returns at once,
        /// so nothing is recorded; otherwise the range is checked before storage is touched, the
        /// old value is saved, the new value stored, and both go to ChangeProperty with the
        /// property name.
        /// </summary>
        [Description("Deciduous other than birch")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        public Double Broadleaf {
            get { return this._speciesCategory[(int)DeadWoodSpeciesGroup.Deciduous]; }
            set {
                if (value != this._speciesCategory[(int)DeadWoodSpeciesGroup.Deciduous]) {
                    // Values are fractions, so 0.45 means 45%; 1.2 throws here and leaves the
                    // stored value as it was.
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCategory[(int)DeadWoodSpeciesGroup.Deciduous];
                    _speciesCategory[(int)DeadWoodSpeciesGroup.Deciduous] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Broadleaf");
                }
            }
        }
        /// <summary>
        /// Same steps as Broadleaf, on the Pine slot.
        /// </summary>
        [Description("Pine")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        public Double Pine {
            get { return this._speciesCategory[(int)DeadWoodSpeciesGroup.Pine]; }
            set {
                if (value != this._speciesCategory[(int)DeadWoodSpeciesGroup.Pine]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCategory[(int)DeadWoodSpeciesGroup.Pine];
                    _speciesCategory[(int)DeadWoodSpeciesGroup.Pine] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Pine");
                }
            }
        }
        /// <summary>
        /// Same steps as Broadleaf, on the Spruce slot.
        /// </summary>
        [Description("Spruce")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        public Double Spruce {
            get { return this._speciesCategory[(int)DeadWoodSpeciesGroup.Spruce]; }
            set {
                if (value != this._speciesCategory[(int)DeadWoodSpeciesGroup.Spruce]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCategory[(int)DeadWoodSpeciesGroup.Spruce];
                    _speciesCategory[(int)DeadWoodSpeciesGroup.Spruce] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Spruce");
                }
            }
        }
        /// <summary>
        /// Same steps as Broadleaf, on the Birch slot.
        /// </summary>
        [Description("Birch")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        public Double Birch {
            get { return this._speciesCategory[(int)DeadWoodSpeciesGroup.Birch]; }
            set {
                if (value != this._speciesCategory[(int)DeadWoodSpeciesGroup.Birch]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCategory[(int)DeadWoodSpeciesGroup.Birch];
                    _speciesCategory[(int)DeadWoodSpeciesGroup.Birch] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Birch");
                }
            }
        }
        #endregion

        /// <summary>
        /// Lists the four fractions as percent strings in the order Deciduous, Pine, Spruce, Birch,
        /// each followed by a semicolon, so the text ends with one.
        /// </summary>
        public override string ToString() {
            return string.Format("{0}; {1}; {2}; {3};",
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCategory[(int)DeadWoodSpeciesGroup.Deciduous]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCategory[(int)DeadWoodSpeciesGroup.Pine]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCategory[(int)DeadWoodSpeciesGroup.Spruce]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCategory[(int)DeadWoodSpeciesGroup.Birch]));
        }

        /// <summary>
        /// Null or any other type is unequal; otherwise slots are compared pairwise through the
        /// other object's integer indexer, and the first exact mismatch returns false.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is DeadWoodSpeciesCategorySettings))
                return false;
            else {
                for (int i = 0; i < _noOfSpecies; i++) {
                    if (this._speciesCategory[i] != ((DeadWoodSpeciesCategorySettings)obj)[i])
                        return false;
                }
            }
            return true;
        }

        public override int GetHashCode() {
            unchecked {
                // Folds the slots in order as hash*31 plus the slot's hash from a seed of 17,
                // wrapping on overflow. Zero maps to 0 so 0.0 and -0.0, which Equals treats as
                // equal, hash alike; four all-zero slots give 17·31^4 = 15699857.
                int hash = 17;
                for (int i = 0; i < _noOfSpecies; i++) {
                    double v = this._speciesCategory[i];
                    hash = hash * 31 + (v == 0 ? 0 : v.GetHashCode());
                }
                return hash;
            }
        }

        #region ICloneable Members
        public DeadWoodSpeciesCategorySettings Clone() {
            // MemberwiseClone copies the array reference too, so a new array is filled below to
            // keep edits to the clone out of this object's storage.
            DeadWoodSpeciesCategorySettings clone = (DeadWoodSpeciesCategorySettings)base.MemberwiseClone();
            clone.ClearEventHandlers();

            clone._speciesCategory = new double[_noOfSpecies];
            for (int i = 0; i < _noOfSpecies; i++) {
                clone._speciesCategory[i] = this._speciesCategory[i];
            }
            return clone;
        }
        object ICloneable.Clone() {
            return this.Clone();
        }
        #endregion

        #region ISerializable Members
        /// <summary>
        /// Populates a <see cref="SerializationInfo"/> object to serialize this object.
        /// </summary>
        /// <param name="info">Output <see cref="SerializationInfo"/> to populate with data.</param>
        /// <param name="context">Serialization context information.</param>
        [SecurityPermission(SecurityAction.Demand,
            Flags = SecurityPermissionFlag.SerializationFormatter)]
        [SecurityPermission(SecurityAction.LinkDemand,
            Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            if (info == null) return;

            // The slots follow under the names "0", "1" and so on, which the deserializing
            // constructor parses back into indexes.
            info.AddValue("Version", 1);
            for (int i = 0; i < _noOfSpecies; i++) {
                info.AddValue(i.ToString(), _speciesCategory[i]);
            }
        }
        #endregion

        /// <summary>
        /// Read once when the type is initialized; the array length, every loop bound and the
        /// number of serialized slots all follow it, so a group added to the enum grows them
        /// together.
        /// </summary>
        private readonly static int _noOfSpecies = Enum.GetValues(typeof(DeadWoodSpeciesGroup)).Length;
    }
}
