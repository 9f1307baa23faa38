/*
 * Holds per-plan settings objects for the treatment model: per-species thinning-guide
 * coefficients, the three coefficients of a selection-guide polynomial, forest fuel yield
 * proportions, and forest fuel extraction limits. Every value type follows the same pattern:
 * setters go through ChangeProperty from UndoablePropertyChangedBase, and Equals compares field by
 * field. Clone starts from MemberwiseClone, clears the clone's event handlers and deep-copies any
 * reference members. Each type has ISerializable support that pairs GetObjectData with a protected
 * deserialization constructor using the same entry names. ForestFuelRestriction falls back on the
 * private defaults helper when a stored soil-moisture collection cannot be read.
 */
#region usings
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Runtime.Serialization;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.DomainMain.Editors;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
#endregion usings

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public partial class TreatmentModelControlTable : ControlTable, ICloneable
    {
        public partial class SKSThinningGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<SKSThinningGuideSettings>
        {
            /// <summary>
            /// Reads and writes the Contorta entry of the species dictionary that GetConfiguration,
            /// Equals, Clone and GetObjectData also use, so a value set here is what all of them
            /// see. Reading it throws KeyNotFoundException when the dictionary has no Contorta
            /// entry.
            /// </summary>
            [Description("Coefficients for contorta in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual SKSThinningGuideSpeciesConfiguration Contorta
            {
                get
                {
                    return _dict[BasalAreaCalculatorSpecies.Contorta];
                }
                set
                {
                    // The dictionary indexer adds the entry if it is missing and replaces it
                    // otherwise, so this setter never fails on an absent key.
                    _dict[BasalAreaCalculatorSpecies.Contorta] = value;
                    // The notification is raised directly rather than through ChangeProperty, so
                    // it fires on every assignment, including one that sets the same configuration
                    // again.
                    NotifyPropertyChanged("SKSThinningGuideSettings");
                }
            }

            /// <summary>
            /// Looks up the coefficients for any species held in the dictionary, not only the six
            /// exposed as properties. A species with no entry raises the configuration error
            /// instead of a KeyNotFoundException, so callers get a message tied to the thinning
            /// guide.
            /// </summary>
            public SKSThinningGuideSpeciesConfiguration GetConfiguration(BasalAreaCalculatorSpecies sp)
            {
                if (!_dict.ContainsKey(sp))
                {
                    throw new HeurekaConfigurationErrorException("Invalid species for thinning guide");
                }

                return _dict[sp];
            }

            /// <summary>
            /// Reports how many coefficients one species configuration carries, taken from the Pine
            /// entry's CoefficientsBefore. An empty dictionary gives 0. A non-empty dictionary
            /// without a Pine entry makes the indexer throw KeyNotFoundException.
            /// </summary>
            public int GetNumberOfCoefficients()
            {
                if (_dict.Count == 0)
                {
                    return 0;
                }

                return _dict[BasalAreaCalculatorSpecies.Pine].CoefficientsBefore.NumberOfCoefficients;
            }

            #region IEquatable<SKSThinningGuideSettings>
            /// <summary>
            /// Two settings are equal only when all six species configurations match by their own
            /// Equals. The &amp;&amp; chain stops at the first mismatch, in the order Pine, Spruce,
            /// Deciduous, Beech, Oak, Contorta.
            /// </summary>
            public bool Equals(SKSThinningGuideSettings other)
            {
                return
                    this.Pine.Equals(other.Pine) &&
                    this.Spruce.Equals(other.Spruce) &&
                    this.Deciduous.Equals(other.Deciduous) &&
                    this.Beech.Equals(other.Beech) &&
                    this.Oak.Equals(other.Oak) &&
                    this.Contorta.Equals(other.Contorta);
            }
            #endregion

            /// <summary>
            /// The cast through object makes the null test compare references, so no overloaded ==
            /// operator is involved. Any other type, or null, gives false before the typed Equals
            /// runs.
            /// </summary>
            public override bool Equals(object obj)
            {
                SKSThinningGuideSettings other = obj as SKSThinningGuideSettings;
                return (object)other != null && Equals(other);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// MemberwiseClone copies the _dict reference, so on its own the clone would share
            /// species entries with this instance. The handlers are cleared on the clone, because
            /// MemberwiseClone also copies any delegate fields.
            /// </summary>
            public new SKSThinningGuideSettings Clone()
            {
                SKSThinningGuideSettings clone = (SKSThinningGuideSettings)this.MemberwiseClone();
                clone.ClearEventHandlers();
                // A fresh dictionary with a Clone of each configuration means that editing
                // coefficients on the copy leaves the original untouched. Keys are taken from this
                // instance, so the copy holds exactly the same species set.
                clone._dict = new Dictionary<BasalAreaCalculatorSpecies, SKSThinningGuideSpeciesConfiguration>();
                foreach (BasalAreaCalculatorSpecies key in _dict.Keys)
                {
                    clone._dict.Add(key, this._dict[key].Clone());
                }
                return clone;
            }

            /// <summary>
            /// The explicit interface member forwards to the strongly typed Clone, so callers that
            /// only see ICloneable still get the deep copy.
            /// </summary>
            object ICloneable.Clone()
            {
                return this.Clone();
            }

            /// <summary>
            /// One line per species, separated by CR LF, in the same order Equals uses. Each line
            /// is the species configuration's own ToString.
            /// </summary>
            public override string ToString()
            {
                return String.Join("\r\n", Pine, Spruce, Deciduous, Beech, Oak, Contorta);
            }

            /// <summary>
            /// Under code access security these attributes require callers, and link-time callers,
            /// to hold the SerializationFormatter permission before they can extract the object's
            /// state.
            /// </summary>
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // The six configurations go into the SerializationWriter's own stream rather than
                // into separate named entries. AddToInfo then stores that stream in the
                // SerializationInfo, and the writer is disposed when the using block ends.
                using (SerializationWriter writer = SerializationWriter.GetWriter())
                {
                    // The entries are written in a fixed order, Pine, Spruce, Deciduous, Oak,
                    // Beech, Contorta, with Oak ahead of Beech, unlike Equals and ToString.
                    // Whatever reads this data must consume them in exactly this order. Any of the
                    // six species missing from the dictionary throws KeyNotFoundException here.
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Pine]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Spruce]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Deciduous]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Oak]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Beech]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Contorta]);
                    writer.AddToInfo(info, null);
                }
            }
        }

        /// <summary>
        /// Holds the coefficients of a quadratic in pre-harvest mean height that gives target
        /// volume after harvest. For example, a0 = 10, a1 = 2, a2 = 0.1 and x = 20 give 10 + 40 +
        /// 40 = 90.
        /// </summary>
        [Serializable]
        [TypeConverter(typeof(DefaultValueObjectConverter))]
        public class SelectionGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<SelectionGuideSettings>
        {
            private double _a0;
            private double _a1;
            private double _a2;

            public SelectionGuideSettings(double a0, double a1, double a2)
            {
                _a0 = a0;
                _a1 = a1;
                _a2 = a2;
            }

            /// <summary>
            /// Restores the three coefficients from the named entries "_a0", "_a1" and "_a2" that
            /// GetObjectData writes, so the two sets of names must stay identical. A null info
            /// leaves every coefficient at 0.
            /// </summary>
            protected SelectionGuideSettings(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    _a0 = (double)info.GetValue("_a0", typeof(double));
                    _a1 = (double)info.GetValue("_a1", typeof(double));
                    _a2 = (double)info.GetValue("_a2", typeof(double));
                }
            }

            [Description("Coefficent a0 in function for target volume after harvest (a0 + a1*x + a2*x^2), where x = mean height (hgv) before harvest")]
            public virtual double A0
            {
                get
                {
                    return _a0;
                }
                set
                {
                    // ChangeProperty from the undoable base class both stores the value and
                    // reports it under the name "A0". A1 and A2 follow the same pattern under
                    // their own names.
                    ChangeProperty(ref _a0, value, "A0");
                }
            }

            [Description("Coefficent a1 in function for target volume after harvest (a0 + a1*x + a2*x^2), where x = mean height (hgv) before harvest")]
            public virtual double A1
            {
                get
                {
                    return _a1;
                }
                set
                {
                    ChangeProperty(ref _a1, value, "A1");
                }
            }

            [Description("Coefficent a2 in function for target volume after harvest (a0 + a1*x + a2*x^2), where x = mean height (hgv) before harvest")]
            public virtual double A2
            {
                get
                {
                    return _a2;
                }
                set
                {
                    ChangeProperty(ref _a2, value, "A2");
                }
            }

            /// <summary>
            /// The coefficients are joined with semicolons in the order a0, a1, a2, for example
            /// "10;2;0.1", using the current culture's number format.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0};{1};{2}", _a0, _a1, _a2);
            }

            #region Equals and GetHashCode implementation

            /// <summary>
            /// Any non-SelectionGuideSettings argument, or null, returns false. Otherwise the check
            /// falls through to the typed overload, which compares the three coefficients.
            /// </summary>
            public override bool Equals(object obj)
            {
                SelectionGuideSettings other = obj as SelectionGuideSettings;
                return (object)other != null && Equals(other);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            #endregion

            /// <summary>
            /// A shallow copy is enough here because the only state is three doubles. Clearing
            /// handlers on the clone keeps it from carrying the original's subscribers.
            /// </summary>
            public new SelectionGuideSettings Clone()
            {
                SelectionGuideSettings clone = (SelectionGuideSettings)this.MemberwiseClone();
                clone.ClearEventHandlers();
                return clone;
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }


            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // Each coefficient is stored under its field name with an explicit double type,
                // which matches the typed GetValue calls in the deserialization constructor.
                if (info != null)
                {
                    info.AddValue("_a0", _a0, typeof(double));
                    info.AddValue("_a1", _a1, typeof(double));
                    info.AddValue("_a2", _a2, typeof(double));
                }
            }

            #region IEquatable<SelectionGuideSettings>
            /// <summary>
            /// Compares this instance's fields with the other object's property getters. Because
            /// the comparison uses double.Equals, two NaN coefficients count as equal.
            /// </summary>
            public bool Equals(SelectionGuideSettings other)
            {
                return
                    _a0.Equals(other.A0) &&
                    _a1.Equals(other.A1) &&
                    _a2.Equals(other.A2);
            }
            #endregion
        }

        /// <summary>
        /// Holds the proportions of each harvest residue fraction that is taken out as forest fuel.
        /// The values are stored as fractions, so 0.75 means 75%, and PercentTypeConverter shows
        /// them as percentages in property grids.
        /// </summary>
        [Serializable]
        [TypeConverter(typeof(DefaultValueObjectConverter))]
        public class ForestFuelUtilization : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            private double _top;
            private double _needlesTop;
            private double _needlesNotTop;
            private double _branchesTop;
            private double _branchesNotTop;
            private double _stump;
            private double _deadBranchesTop;
            private double _deadBranchesNotTop;

            /// <summary>
            /// The parameter order is top, branches below and above the end cut, dead branches
            /// below and above, needles above and below, then stump. This differs from the field
            /// declaration order, so positional callers must follow the signature. ToString and
            /// GetObjectData use the same order as this signature.
            /// </summary>
            public ForestFuelUtilization(double top,double branchesNotTop,double branchesTop,double deadBranchesNotTop,double deadBranchesTop,double needlesTop, double needlesNotTop, double stump)
            {
                _top = top;
                _needlesTop = needlesTop;
                _needlesNotTop = needlesNotTop;
                _branchesNotTop = branchesNotTop;
                _branchesTop = branchesTop;
                _deadBranchesTop = deadBranchesTop;
                _deadBranchesNotTop = deadBranchesNotTop;
                _stump = stump;
            }

            protected ForestFuelUtilization(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    // The list of entry names in the stream lets optional fields be told apart
                    // from required ones before anything is read.
                    IList<string> serializedNames = SerializationHelper.GetSerializedNames(info);
                    _top = info.GetDouble("_top");
                    _branchesNotTop = info.GetDouble("_branchesNotTop");
                    _branchesTop = info.GetDouble("_branchesTop");
                    // The dead-branch entries are read only when present. A stream without them
                    // leaves both fields at 0.0, not at the 0.75 and 0.9 given as DefaultValue.
                    if (serializedNames.Contains("_deadBranchesTop"))
                    {
                        _deadBranchesTop = info.GetDouble("_deadBranchesTop");
                    }
                    if (serializedNames.Contains("_deadBranchesNotTop"))
                    {
                        _deadBranchesNotTop = info.GetDouble("_deadBranchesNotTop");
                    }
                    
                    // The needle and stump entries, like top and live branches, are read without a
                    // presence check. If the stream lacks any of them, GetDouble throws a
                    // SerializationException.
                    _needlesTop = info.GetDouble("_needlesTop");
                    _needlesNotTop = info.GetDouble("_needlesNotTop");
                    _stump = info.GetDouble("_stump");
                }
            }

            [Description("Proportion of top included in harvest residuals, %")]
            [DefaultValue(1.0)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double Top
            {
                get
                {
                    return _top;
                }
                set
                {
                    // Each setter stores its fraction through ChangeProperty under the property's
                    // own name, which the undo and notification support in the base class rely on.
                    ChangeProperty(ref _top, value, "Top");
                }
            }

            [Description("Yield of branches below end cut, %")]
            [DefaultValue(0.75)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double BranchesNotTop
            {
                get
                {
                    return _branchesNotTop;
                }
                set
                {
                    ChangeProperty(ref _branchesNotTop, value, "BranchesNotTop");
                }
            }

            [Description("Yield of branches above end cut, %")]
            [DefaultValue(0.9)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double BranchesTop
            {
                get
                {
                    return _branchesTop;
                }
                set
                {
                    ChangeProperty(ref _branchesTop, value, "BranchesTop");
                }
            }

            [Description("Yield of dead branches below end cut, %")]
            [DefaultValue(0.75)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double DeadBranchesNotTop
            {
                get
                {
                    return _deadBranchesNotTop;
                }
                set
                {
                    ChangeProperty(ref _deadBranchesNotTop, value, "DeadBranchesNotTop");
                }
            }

            [Description("Yield of dead branches above end cut, %")]
            [DefaultValue(0.9)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double DeadBranchesTop
            {
                get
                {
                    return _deadBranchesTop;
                }
                set
                {
                    ChangeProperty(ref _deadBranchesTop, value, "DeadBranchesTop");
                }
            }

            [Description("Yield of needles above end cut, %")]
            [DefaultValue(0.5)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double NeedlesTop
            {
                get
                {
                    return _needlesTop;
                }
                set
                {
                    ChangeProperty(ref _needlesTop, value, "NeedlesTop");
                }
            }

            [Description("Yield of needles below end cut, %")]
            [DefaultValue(0.25)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double NeedlesNotTop
            {
                get
                {
                    return _needlesNotTop;
                }
                set
                {
                    ChangeProperty(ref _needlesNotTop, value, "NeedlesNotTop");
                }
            }

            /// <summary>
            /// The default of 0 means no stump and root biomass is counted unless it is configured.
            /// </summary>
            [Description("Yield of stumps and roots ≥ 5 mm, %")]
            [DefaultValue(0)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double Stump
            {
                get
                {
                    return _stump;
                }
                set
                {
                    ChangeProperty(ref _stump, value, "Stump");
                }
            }

            /// <summary>
            /// Each fraction is multiplied by 100 and followed by "%". The DefaultValue settings
            /// give "100%;75%;90%;75%;90%;50%;25%;0%".
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}%;{1}%;{2}%;{3}%;{4}%;{5}%;{6}%;{7}%",
                    this._top * 100, this._branchesNotTop * 100, this._branchesTop * 100, this._deadBranchesNotTop * 100, this._deadBranchesTop * 100,
                    this._needlesTop * 100, this._needlesNotTop * 100, this._stump * 100);
            }

            /// <summary>
            /// A type check replaces the null test, since "is" is false for null. All eight
            /// fractions must match exactly by double.Equals, so 0.3 and a computed
            /// 0.30000000000000004 count as different.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is ForestFuelUtilization)) return false;
                ForestFuelUtilization otherForestFuelUtilization = (ForestFuelUtilization)obj;
                return
                    this._needlesTop.Equals(otherForestFuelUtilization.NeedlesTop) &&
                    this._needlesNotTop.Equals(otherForestFuelUtilization.NeedlesNotTop) &&
                    this._top.Equals(otherForestFuelUtilization.Top) &&
                    this._branchesNotTop.Equals(otherForestFuelUtilization.BranchesNotTop) &&
                    this._branchesTop.Equals(otherForestFuelUtilization.BranchesTop) &&
                    this._deadBranchesNotTop.Equals(otherForestFuelUtilization.DeadBranchesNotTop) &&
                    this._deadBranchesTop.Equals(otherForestFuelUtilization.DeadBranchesTop) &&
                    this._stump.Equals(otherForestFuelUtilization.Stump);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public new ForestFuelUtilization Clone()
            {
                // MemberwiseClone copies all eight doubles, so no member needs a deeper copy.
                ForestFuelUtilization clone = (ForestFuelUtilization)this.MemberwiseClone();
                clone.ClearEventHandlers();
                return clone;

            }
            object ICloneable.Clone()
            {
                return this.Clone();
            }

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // All eight fractions are written under their field names, including the
                // dead-branch ones that the constructor treats as optional, so data written here
                // always reads back in full.
                if (info != null)
                {
                    info.AddValue("_top", _top);
                    info.AddValue("_branchesNotTop", _branchesNotTop);
                    info.AddValue("_branchesTop", _branchesTop);
                    info.AddValue("_deadBranchesNotTop", _deadBranchesNotTop);
                    info.AddValue("_deadBranchesTop", _deadBranchesTop);
                    info.AddValue("_needlesTop", _needlesTop);
                    info.AddValue("_needlesNotTop", _needlesNotTop);
                    info.AddValue("_stump", _stump);
                }
            }
        }

        /// <summary>
        /// Holds the conditions for biofuel extraction: a minimum spruce share, a stump diameter
        /// range in centimetres, and the soil moisture classes where extraction is allowed.
        /// </summary>
        [Serializable]
        [TypeConverter(typeof(DefaultValueObjectConverter))]
        public class ForestFuelRestriction : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            private double _minSpruce;
            private int _minDiamStump;
            private int _maxDiamStump;
            /// <summary>
            /// This is the only reference-typed member, so Clone gives it its own copy and Equals
            /// compares it by the collection's own Equals.
            /// </summary>
            private SoilMoistBoolCollection _biofuelExtractionSoilMoistCodes;

            /// <summary>
            /// Note the order maxDiamStump, then minDiamStump. Swapping the arguments stores the
            /// limits the wrong way round without any error. keys and isAllowed are passed to the
            /// collection together, so element i of isAllowed belongs to element i of keys.
            /// </summary>
            public ForestFuelRestriction(double minSpruce, int maxDiamStump, int minDiamStump, SoilMoistureType[] keys, bool[] isAllowed)
            {
                _minSpruce = minSpruce;
                _maxDiamStump = maxDiamStump;
                _minDiamStump = minDiamStump;
                // This goes through the property setter, so the collection assignment also goes
                // through ChangeProperty, unlike the three plain field assignments above it.
                this.BiofuelExtractionSoilMoistCodes = new SoilMoistBoolCollection(keys, isAllowed);
            }

            protected ForestFuelRestriction(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    _minSpruce = info.GetDouble("_minSpruce");
                    _maxDiamStump = info.GetInt32("_maxDiamStump");
                    // The spruce share and both diameters are required entries, and a missing one
                    // throws from GetDouble or GetInt32.
                    _minDiamStump = info.GetInt32("_minDiamStump");

                    // Only the soil-moisture collection may be absent. When the entry cannot be
                    // read as a SoilMoistBoolCollection, the object still loads, with Dry and
                    // Mesic allowed and the other classes disallowed.
                    try
                    {
                        this.BiofuelExtractionSoilMoistCodes = (SoilMoistBoolCollection)info.GetValue("_biofuelExtractionSoilMoistCodes", typeof(SoilMoistBoolCollection));
                    }
                    catch (SerializationException) // Keep for backward compability
                    {
                        this.BiofuelExtractionSoilMoistCodes = ForestFuelRestrictionDefaultValues.GetDefaultSoilMoistCodes();
                    }
                }
            }

            /// <summary>
            /// Stored as a fraction, so the default 0.6 is a 60% spruce share. ToString multiplies
            /// it by 100.
            /// </summary>
            [Description("Minimum spruce proportion required to do biofuel extraction. %")]
            [DefaultValue(0.6)]
            [TypeConverter(typeof(UnitTypeConverter))]
            [Teldevex.Heureka.DomainLayer.Forest.Unit("%")]
            public double MinSpruce
            {
                get
                {
                    return _minSpruce;
                }
                set
                {
                    ChangeProperty(ref _minSpruce, value, "MinSpruce");
                }
            }

            /// <summary>
            /// Whole centimetres. Together with MinDiamStump it bounds the stumps eligible for
            /// extraction, with defaults of 15 to 75 cm.
            /// </summary>
            [Description("Max diameter on stumps for extraction, cm")]
            [DefaultValue(75)]
            [TypeConverter(typeof(UnitTypeConverter))]
            [Teldevex.Heureka.DomainLayer.Forest.Unit("cm")]
            public int MaxDiamStump
            {
                get
                {
                    return _maxDiamStump;
                }
                set
                {
                    ChangeProperty(ref _maxDiamStump, value, "MaxDiamStump");
                }
            }

            [Description("Min diameter on stumps for extraction,cm")]
            [DefaultValue(15)]
            [TypeConverter(typeof(UnitTypeConverter))]
            [Teldevex.Heureka.DomainLayer.Forest.Unit("cm")]
            public int MinDiamStump
            {
                get
                {
                    return _minDiamStump;
                }
                set
                {
                    ChangeProperty(ref _minDiamStump, value, "MinDiamStump");
                }
            }

            /// <summary>
            /// The SoilMoistBoolDefaultValue attributes and the ObjectDefaultValues arrays both
            /// state the same five defaults, and so does ForestFuelRestrictionDefaultValues.
            /// Changing a default in one place without the others makes them disagree.
            /// </summary>
            [Description("Soil moisture classes where biofuel can be extracted.")]
            [DisplayName("Soil Moisture Classes Biofuel")]
            [Editor(typeof(NonVisibleUITypeEditor), typeof(UITypeEditor))]
            [SoilMoistBoolCollection.SoilMoistBoolDefaultValue(SoilMoistureType.Dry, true)]
            [SoilMoistBoolCollection.SoilMoistBoolDefaultValue(SoilMoistureType.Mesic, true)]
            [SoilMoistBoolCollection.SoilMoistBoolDefaultValue(SoilMoistureType.MesicMoist, false)]
            [SoilMoistBoolCollection.SoilMoistBoolDefaultValue(SoilMoistureType.Moist, false)]
            [SoilMoistBoolCollection.SoilMoistBoolDefaultValue(SoilMoistureType.Wet, false)]
            [ObjectDefaultValues(typeof(SoilMoistBoolCollection), new object[] {
                new SoilMoistureType[] { SoilMoistureType.Dry, SoilMoistureType.Mesic, SoilMoistureType.MesicMoist, SoilMoistureType.Moist, SoilMoistureType.Wet },
                new bool[] { true, true, false, false, false } })]
            [TypeConverter(typeof(UnitTypeConverter))]
            public SoilMoistBoolCollection BiofuelExtractionSoilMoistCodes
            {
                get
                {
                    return _biofuelExtractionSoilMoistCodes;
                }
                set
                {
                    ChangeProperty(ref _biofuelExtractionSoilMoistCodes, value, "BiofuelExtractionSoilMoistCodes");
                }
            }


            public override string ToString()
            {
                // With the defaults the result begins "60%;75cm;15cm;Soils:", followed by the
                // collection's own ToString. The maximum diameter comes before the minimum.
                return string.Format("{0}%;{1}cm;{2}cm;Soils:{3}", 
                    this._minSpruce * 100, this._maxDiamStump, this._minDiamStump, this._biofuelExtractionSoilMoistCodes);
            }

            /// <summary>
            /// Casts obj once per field after the type check. The soil-moisture comparison uses the
            /// collection's Equals, with this instance's collection as the receiver.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is ForestFuelRestriction)) return false;

                return
                    this._minSpruce.Equals(((ForestFuelRestriction)obj).MinSpruce) &&
                    this._maxDiamStump.Equals(((ForestFuelRestriction)obj).MaxDiamStump) &&
                    this._minDiamStump.Equals(((ForestFuelRestriction)obj).MinDiamStump) &&
                    this._biofuelExtractionSoilMoistCodes.Equals(((ForestFuelRestriction)obj).BiofuelExtractionSoilMoistCodes);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public new ForestFuelRestriction Clone()
            {
                // MemberwiseClone leaves the clone sharing the soil-moisture collection with the
                // original, so it is replaced by a copy before the clone is returned.
                ForestFuelRestriction clone = (ForestFuelRestriction)this.MemberwiseClone();
                // Without this copy, changing an allowed flag on the clone would change it on the
                // original too.
                clone._biofuelExtractionSoilMoistCodes = this._biofuelExtractionSoilMoistCodes.Clone();
                clone.ClearEventHandlers();
                return clone;
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    info.AddValue("_minSpruce", _minSpruce);
                    info.AddValue("_maxDiamStump", _maxDiamStump);
                    info.AddValue("_minDiamStump", _minDiamStump);
                    // The collection is added as an object, so its own serialization runs. The
                    // deserialization constructor reads it back under the same key.
                    info.AddValue("_biofuelExtractionSoilMoistCodes", this._biofuelExtractionSoilMoistCodes);
                }
            }
        }

        /// <summary>
        /// Provides the default soil-moisture settings used when a stored ForestFuelRestriction has
        /// no readable collection.
        /// </summary>
        private static class ForestFuelRestrictionDefaultValues
        {
            /// <summary>
            /// Each call builds a new array, so a caller that changes the returned array cannot
            /// alter the defaults seen by later callers.
            /// </summary>
            public static SoilMoistureType[] DefaultKeys
            {
                get { return new SoilMoistureType[] { SoilMoistureType.Dry, SoilMoistureType.Mesic, SoilMoistureType.MesicMoist, SoilMoistureType.Moist, SoilMoistureType.Wet }; }
            }

            public static bool[] DefaultValues
            {
                get { return new bool[] { true, true, false, false, false }; }
            }

            /// <summary>
            /// Pairs the two arrays by position: Dry and Mesic true, and MesicMoist, Moist and Wet
            /// false.
            /// </summary>
            public static SoilMoistBoolCollection GetDefaultSoilMoistCodes()
            {
                return new SoilMoistBoolCollection(DefaultKeys, DefaultValues);
            }
        }
    }
}
