/*
 * Holds an area fraction for each species code in a SpeciesCollection and presents eleven of them
 * as validated percent properties for the property grid. The named setters skip unchanged values,
 * reject values outside [0,1] and report each change with its old value to the undoable base
 * class, while the indexers and the exposed collection write with no check. Serialization writes
 * one entry per key position under its index as a string, and the deserializing constructor reads
 * back every entry whose name parses as an integer. Equals, GetHashCode and Clone each walk
 * SpeciesCollection.Keys.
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
    /// Fraction of areas relevant for each individual species
    /// </summary>
    /// <remarks>
    /// Each individual parameter on this settings class is actually the same (double) type, but defined
    /// as different properties, to display more distinctly in the property grid. Most of the logic of
    /// getting and setting values is relegated to a <see cref="SpeciesCollection"/> object.
    /// </remarks>
    [TypeConverter(typeof(DeadWoodSpeciesCollectionTypeConverter))]
    [Serializable()]
    public class DeadWoodSpeciesCollectionSettings : UndoablePropertyChangedBase, ICloneable, ISerializable {
        /// <summary>
        /// All fractions live in this one collection, so Clone gives the copy a new collection and
        /// fills it key by key.
        /// </summary>
        private SpeciesCollection _speciesCollection;

        /// <summary>
        /// Instantiate a <see cref="DeadWoodSpeciesCollectionSettings"/> object.
        /// </summary>
        /// <param name="defaultValue">The default value for species areas.</param>
        public DeadWoodSpeciesCollectionSettings(double defaultValue) {
            // The default value goes to the SpeciesCollection constructor without the [0,1] check
            // that the named setters apply.
            this._speciesCollection = new SpeciesCollection(defaultValue);
        }

        /// <summary>
        /// Instantiate a <see cref="DeadWoodSpeciesCollectionSettings"/> object from a <see cref="SerializationInfo"/> object.
        /// </summary>
        /// <param name="info">A populated <see cref="SerializationInfo"/> object.</param>
        /// <param name="context">Serialization context information.</param>
        protected DeadWoodSpeciesCollectionSettings(SerializationInfo info, StreamingContext context) {
            if (info != null) {
                // Starts from a collection built with no default, so a species with no
                // integer-named entry keeps whatever that collection holds initially.
                this._speciesCollection = new SpeciesCollection();

                SerializationInfoEnumerator se = info.GetEnumerator();
                while (se.MoveNext()) {
                    SerializationEntry entry = se.Current;
                    int code;
                    // Each entry whose name parses as an integer is written by that number through
                    // the collection's integer indexer, the same indexer GetObjectData reads, so
                    // an entry named "3" restores position 3; other names are skipped.
                    if (Int32.TryParse(entry.Name, out code))
                        this._speciesCollection[code] = info.GetDouble(entry.Name);
                }
            }
        }

        /// <summary>
        /// Gets the internal <see cref="SpeciesCollection"/>.
        /// </summary>
        [Browsable(false)]
        public SpeciesCollection SpeciesCollection {
            // Returns the live collection, so writes through it bypass the range check and change
            // notification of the named setters.
            get { return this._speciesCollection; }
        }

        #region Easy array/collection access | Species enum

        /// <summary>
        /// Returns the area fraction (a value in the range [0,1]) of the specific species.
        /// </summary>
        /// <param name="sp">The species in question.</param>
        [Browsable(false)]
        public Double this[SpeciesGroupCode sp] {
            // Casts the code to its integer value and goes through the collection's integer
            // indexer; neither this indexer nor the integer one below validates or notifies.
            get { return this._speciesCollection[(int)sp]; }
            set { this._speciesCollection[(int)sp] = value; }
        }

        /// <summary>
        /// Returns the area fraction value (a value in the range [0,1]) of the specific species index.
        /// </summary>
        /// <param name="i">The index of the species in question.</param>
        [Browsable(false)]
        public Double this[int i] {
            // Raw access by position, with whatever bounds the collection's integer indexer
            // enforces.
            get { return this._speciesCollection[i]; }
            set { this._speciesCollection[i] = value; }
        }
        #endregion

        #region public settings properties
        /// <summary>
        /// Each named property reads and writes one code in the collection. An unchanged value does
        /// nothing; a new value outside [0,1], such as 1.5 for 150%, throws before storage is
        /// touched; otherwise the old value is saved, the new one stored, and both passed to
        /// ChangeProperty under the property's own name.
        /// </summary>
        [Description("Aspen")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Aspen {
            get { return this._speciesCollection[SpeciesGroupCode.Aspen]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.Aspen]) {
                    if (value <0 || value>1) 
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.Aspen];
                    _speciesCollection[SpeciesGroupCode.Aspen] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Aspen");
                }
            }
        }
        /// <summary>
        /// Same validate, store and notify steps as Aspen, on the Beech code.
        /// </summary>
        [Description("Beech")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Beech {
            get { return this._speciesCollection[SpeciesGroupCode.Beech]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.Beech]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.Beech];
                    _speciesCollection[SpeciesGroupCode.Beech] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Beech");
                }
            }
        }
        /// <summary>
        /// Same steps as Aspen, on the Birch code.
        /// </summary>
        [Description("Birch")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Birch {
            get { return this._speciesCollection[SpeciesGroupCode.Birch]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.Birch]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.Birch];
                    _speciesCollection[SpeciesGroupCode.Birch] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Birch");
                }
            }
        }
        /// <summary>
        /// Shown as Broadleaf but stored under SpeciesGroupCode.OtherBroadleaf, and the change is
        /// reported under the name "Broadleaf".
        /// </summary>
        [Description("Broadleaf")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Broadleaf {
            get { return this._speciesCollection[SpeciesGroupCode.OtherBroadleaf]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.OtherBroadleaf]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.OtherBroadleaf];
                    _speciesCollection[SpeciesGroupCode.OtherBroadleaf] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Broadleaf");
                }
            }
        }
        /// <summary>
        /// Same steps as Aspen, on the Larch code.
        /// </summary>
        [Description("Larch")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Larch {
            get { return this._speciesCollection[SpeciesGroupCode.Larch]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.Larch]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.Larch];
                    _speciesCollection[SpeciesGroupCode.Larch] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Larch");
                }
            }
        }
        /// <summary>
        /// Same steps as Aspen, on the Contorta code.
        /// </summary>
        [Description("Contorta")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Contorta {
            get { return this._speciesCollection[SpeciesGroupCode.Contorta]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.Contorta]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.Contorta];
                    _speciesCollection[SpeciesGroupCode.Contorta] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Contorta");
                }
            }
        }
        /// <summary>
        /// Shown as Deciduous but stored under SpeciesGroupCode.SouthernBroadleaf, and the change
        /// is reported under the name "Deciduous".
        /// </summary>
        [Description("Deciduous")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Deciduous {
            get { return this._speciesCollection[SpeciesGroupCode.SouthernBroadleaf]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.SouthernBroadleaf]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.SouthernBroadleaf];
                    _speciesCollection[SpeciesGroupCode.SouthernBroadleaf] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Deciduous");
                }
            }
        }
        /// <summary>
        /// Same steps as Aspen, on the Oak code.
        /// </summary>
        [Description("Oak")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Oak {
            get { return this._speciesCollection[SpeciesGroupCode.Oak]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.Oak]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.Oak];
                    _speciesCollection[SpeciesGroupCode.Oak] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Oak");
                }
            }
        }
        /// <summary>
        /// Same steps as Aspen, on the Pine code.
        /// </summary>
        [Description("Pine")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Pine {
            get { return this._speciesCollection[SpeciesGroupCode.Pine]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.Pine]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.Pine];
                    _speciesCollection[SpeciesGroupCode.Pine] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Pine");
                }
            }
        }
        /// <summary>
        /// Same steps as Aspen, on the Spruce code.
        /// </summary>
        [Description("Spruce")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Spruce {
            get { return this._speciesCollection[SpeciesGroupCode.Spruce]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.Spruce]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.Spruce];
                    _speciesCollection[SpeciesGroupCode.Spruce] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Spruce");
                }
            }
        }
        /// <summary>
        /// Same steps as Aspen, on the Unknown code.
        /// </summary>
        [Description("Unknown")]
        [TypeConverter(typeof(PercentTypeConverter))]
        public Double Unknown {
            get { return this._speciesCollection[SpeciesGroupCode.Unknown]; }
            set {
                if (value != this._speciesCollection[SpeciesGroupCode.Unknown]) {
                    if (value < 0 || value > 1)
                        throw new ArgumentOutOfRangeException("Value must be between 0% and 100%");
                    Double oldValue = this._speciesCollection[SpeciesGroupCode.Unknown];
                    _speciesCollection[SpeciesGroupCode.Unknown] = value;
                    base.ChangeProperty<Double>(ref oldValue, value, "Unknown");
                }
            }
        }
        #endregion


        /// <summary>
        /// Lists the eleven fractions as percent strings in the same order as the properties above,
        /// separated by semicolons with none after the last; OtherBroadleaf sits fourth and
        /// SouthernBroadleaf seventh.
        /// </summary>
        public override string ToString() {
            return string.Format("{0}; {1}; {2}; {3}; {4}; {5}; {6}; {7}; {8}; {9}; {10}",
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.Aspen]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.Beech]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.Birch]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.OtherBroadleaf]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.Larch]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.Contorta]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.SouthernBroadleaf]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.Oak]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.Pine]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.Spruce]),
                PercentTypeConverter.ConvertFractionToPercentString(this._speciesCollection[SpeciesGroupCode.Unknown]));
        }

        /// <summary>
        /// Null or any other type is unequal. For each code in SpeciesCollection.Keys, this side is
        /// read through the collection's code indexer and the other side through its own
        /// SpeciesGroupCode indexer, which casts to int; the first exact mismatch returns false.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is DeadWoodSpeciesCollectionSettings))
                return false;
            else {
                foreach (SpeciesGroupCode code in SpeciesCollection.Keys) {
                    if (this._speciesCollection[code] != ((DeadWoodSpeciesCollectionSettings)obj)[code])
                        return false;
                }
            }
            return true;
        }

        public override int GetHashCode() {
            // Folds each key's value in key order as hash*31 plus the value's hash from a seed of
            // 17; unchecked lets the product wrap on overflow instead of throwing.
            int hash = 17;
            foreach (SpeciesGroupCode code in SpeciesCollection.Keys)
                hash = unchecked(hash * 31 + this._speciesCollection[code].GetHashCode());
            return hash;
        }

        #region ICloneable Members
        public DeadWoodSpeciesCollectionSettings Clone() {
            // MemberwiseClone would leave the clone sharing this collection, so after the clone's
            // event handlers are cleared a new SpeciesCollection is built and filled key by key,
            // and edits to the clone leave this object's values alone.
            DeadWoodSpeciesCollectionSettings clone = (DeadWoodSpeciesCollectionSettings)base.MemberwiseClone();
            clone.ClearEventHandlers();

            clone._speciesCollection = new SpeciesCollection();
            foreach (SpeciesGroupCode code in SpeciesCollection.Keys) {
                clone._speciesCollection[code] = this._speciesCollection[code];
            }
            return clone;
        }
        /// <summary>
        /// Explicit interface form returning the strongly typed clone as object.
        /// </summary>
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
            // A null info writes nothing. Positions 0 to Keys.Length minus one are written under
            // their index as a string, read through the integer indexer to match how the
            // deserializing constructor restores them; no version entry is written.
            if (info != null) {
                for (int i = 0; i < SpeciesCollection.Keys.Length; i++) 
                    info.AddValue(i.ToString(), _speciesCollection[i]);
            }
        }
        #endregion
    }
}
