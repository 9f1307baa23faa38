/*
 * Holds the settings that the treatment model's control table edits. These are the yield fractions
 * for forest fuel, the conditions under which fuel may be extracted, the stem-density target for
 * cleaning, the relative diameters for thinnings and the per-species coefficients for the thinning
 * guide. Each nested settings class keeps its values in private fields. Edits pass through
 * ChangeProperty or NotifyPropertyChanged. For ISerializable, each class writes named values and
 * reads them back in a protected constructor, falling back to defaults where a key may be absent.
 * Clone gives a copy whose event handlers are cleared, and Equals compares every stored value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.Drawing.Design;
using System.Runtime.Serialization;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// TreatmentModel control table.
    /// </summary>
    public partial class TreatmentModelControlTable : ControlTable, ICloneable
    {
        /// <summary>
        /// A class for representing the yield of wood fuel.
        /// </summary>
        public partial class ForestFuelUtilization : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            /// <summary>
            /// Yield of branches at or above end cut
            /// </summary>
            [Description("Yield of branches above end cut, %")]
            [DefaultValue(.9)]
            [TypeConverter(typeof (PercentTypeConverter))]
            public double BranchesTop
            {
                // Values are stored as fractions of 1, as the multiplication by 100 in ToString
                // shows: the default 0.9 prints as 90%.
                get { return _branchesTop; }
                // Every setter in this class passes its field by reference and its own property
                // name as a string to ChangeProperty. Renaming a property therefore means editing
                // that string too.
                set { ChangeProperty(ref _branchesTop, value, "BranchesTop");}
            }
            /// <summary>
            /// Yield of dead branches below end cut, %.
            /// </summary>
            [Description("Yield of dead branches below end cut, %")]
            [DefaultValue(0.75)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double DeadBranchesNotTop
            {
                get { return _deadBranchesNotTop; }
                set { ChangeProperty(ref _deadBranchesNotTop, value,"DeadBranchesNotTop");}
            }
            /// <summary>
            /// Yield of dead branches above end cut, %
            /// </summary>
            [Description("Yield of dead branches above end cut, %")]
            [DefaultValue(.9)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double DeadBranchesTop
            {
                get { return _deadBranchesTop; }
                set { ChangeProperty(ref _deadBranchesTop, value,"DeadBranchesTop");}
            }
            /// <summary>
            /// Yield of needles at or above end cut, %.
            /// </summary>
            [Description("Yield of needles above end cut, %")]
            [DefaultValue(0.5)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double NeedlesTop
            {
                get { return _needlesTop; }
                set { ChangeProperty(ref _needlesTop, value,"NeedlesTop"); }
            }
            /// <summary>
            /// Yield of needles below end cut, %
            /// </summary>
            [Description("Yield of needles below end cut, %")]
            [DefaultValue(0.25)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double NeedlesNotTop
            {
                get { return _needlesNotTop; }
                set { ChangeProperty(ref _needlesNotTop, value,"NeedlesNotTop"); }
            }
            /// <summary>
            /// Yield of stumps and roots that are 5 mm or thicker (Ds).
            /// </summary>
            [Description("Yield of stumps and roots ≥ 5 mm, %")]
            [DefaultValue(0)]
            [TypeConverter(typeof(PercentTypeConverter))]
            public double Stump
            {
                get { return _stump; }
                set { ChangeProperty(ref _stump, value, "Stump");}
            }

            public override string ToString()
            {
                // Writes all eight fractions as percentages separated by semicolons, in this
                // order: Top, branches below then above end cut, dead branches below then above,
                // needles above then below, and stump. For example, BranchesTop 0.9 and NeedlesTop
                // 0.5 show as 90% in the third slot and 50% in the sixth.
                return string.Format("{0}%;{1}%;{2}%;{3}%;{4}%;{5}%;{6}%;{7}%",_top*100, _branchesNotTop*100,
                                     _branchesTop * 100,_deadBranchesNotTop*100,_deadBranchesTop*100,
                                     _needlesTop*100, _needlesNotTop*100, _stump*100);
            }

            public override bool Equals(object obj)
            {
                // Null or any object of another type fails the is test, so the result is false.
                if (!(obj is ForestFuelUtilization )) return false;
                var x = (ForestFuelUtilization) obj;
                // Compares the fields with the other object's properties using exact double
                // equality, so 0.9 and a computed 0.8999999 count as different.
                return _needlesTop.Equals(x.NeedlesTop) && _needlesNotTop.Equals(x.NeedlesNotTop) && _top.Equals(x.Top)
                       && _branchesNotTop.Equals(x.BranchesNotTop) && _branchesTop.Equals(x.BranchesTop) &&
                       _deadBranchesNotTop.Equals(x.DeadBranchesNotTop) && _deadBranchesTop.Equals(x.DeadBranchesTop) &&
                       _stump.Equals(x.Stump);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Make a deep copy.
            /// </summary>
            /// <returns></returns>
            public ForestFuelUtilization Clone()
            {
                // MemberwiseClone also copies the event delegate fields. ClearEventHandlers is
                // then called on the copy only, so the original keeps its subscribers.
                var ffu = (ForestFuelUtilization)MemberwiseClone();
                ffu.ClearEventHandlers();
                return ffu;
            }

            object ICloneable.Clone()
            {
                // Goes through the typed Clone, so both ways of cloning return the same kind of
                // copy.
                return Clone();
            }

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true),
             System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // With no SerializationInfo, nothing is written and no exception is raised.
                if (info == null) return;
                // Each value is stored under its field's name, so a reader must ask for exactly
                // these keys.
                info.AddValue("_top", _top);
                info.AddValue("_branchesNotTop", _branchesNotTop );
                info.AddValue("_branchesTop", _branchesTop );
                info.AddValue("_deadBranchesNotTop", _deadBranchesNotTop);
                info.AddValue("_deadBranchesTop", _deadBranchesTop);
                info.AddValue("_needlesTop", _needlesTop );
                info.AddValue("_needlesNotTop", _needlesNotTop);
                info.AddValue("_stump", _stump);
            }
        }

        /// <summary>
        /// A class for representing the restrictions of forest fuel extraction.
        /// </summary>
        [TypeConverter(typeof(DefaultValueObjectConverter)), Serializable]
        public class ForestFuelRestriction : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            /// <summary>
            /// _minSpruce is a fraction (0.6 prints as 60%), and the stump diameters are whole
            /// centimetres.
            /// </summary>
            double _minSpruce;
            int _minDiamStump, _maxDiamStump;
            SoilMoistBoolCollection _biofuelExtractionSoilMoistCodes;

            /// <summary>
            /// Constructor
            /// </summary>
            public ForestFuelRestriction(double minSpruce, int maxDiamStump, int minDiamStump,
                                         SoilMoistureType[] keys, bool[] isAllowed)
            {
                // The constructor takes the maximum stump diameter before the minimum. Both are
                // int, so swapped arguments at a call site still compile.
                _minSpruce = minSpruce;
                _maxDiamStump = maxDiamStump;
                _minDiamStump = minDiamStump;
                // Assigned through the property, so ChangeProperty also runs during construction.
                BiofuelExtractionSoilMoistCodes = new SoilMoistBoolCollection(keys, isAllowed);
            }

            /// <summary>
            /// Deserialization constructor.
            /// </summary>
            protected ForestFuelRestriction(SerializationInfo info, StreamingContext context)
            {
                // Without info, the numbers stay 0 and the soil-moisture collection stays unset.
                if (info == null) return;
                _minSpruce = info.GetDouble("_minSpruce");
                _maxDiamStump = info.GetInt32("_maxDiamStump");
                _minDiamStump = info.GetInt32("_minDiamStump");

                // Only the soil-moisture collection has a fallback. If its key is absent, GetValue
                // throws SerializationException and the hard-coded defaults are used: Dry and
                // Mesic allowed, the rest not. A missing numeric key lets its
                // SerializationException escape from this constructor.
                try
                {
                    BiofuelExtractionSoilMoistCodes = (SoilMoistBoolCollection)info.GetValue(
                                                          "_biofuelExtractionSoilMoistCodes", typeof(SoilMoistBoolCollection));
                }
                catch (SerializationException)
                {
                    BiofuelExtractionSoilMoistCodes = ForestFuelRestrictionDefaultValues.GetDefaultSoilMoistCodes();
                }
            }

            /// <summary>
            /// Min spruce fraction below which extraction is not allowed.
            /// </summary>
            [Description("Minimum spruce proportion required to do biofuel extraction. %")]
            [DefaultValue(0.6)]
            [TypeConverter(typeof (UnitTypeConverter))]
            [Forest.Unit("%")]
            public double MinSpruce
            {
                // Fraction of spruce; the default 0.6 stands for 60%.
                get { return _minSpruce; }
                set { ChangeProperty(ref _minSpruce, value,"MinSpruce"); }
            }

            /// <summary>
            /// Max allowed stump diameter in cm for extraction to be able to be carried out.
            /// </summary>
            [Description("Max diameter on stumps for extraction, cm")]
            [DefaultValue(75)]
            [TypeConverter(typeof(UnitTypeConverter))]
            [Unit("cm")]
            public int MaxDiamStump
            {
                // Neither diameter setter checks its value, or checks it against the other
                // diameter.
                get { return _maxDiamStump; }
                set { ChangeProperty(ref _maxDiamStump, value, "MaxDiamStump"); }
            }

            /// <summary>
            /// Min allowed stump diameter in cm for extraction to be able to be carried out.
            /// </summary>
            [Description("Min diameter on stumps for extraction,cm")]
            [DefaultValue(15)]
            [TypeConverter(typeof(UnitTypeConverter))]
            [Unit("cm")]
            public int MinDiamStump
            {
                get { return _minDiamStump; }
                set { ChangeProperty(ref _minDiamStump, value,"MinDiamStump"); }
            }

            /// <summary>
            /// List of allowed soil codes for biofuel extraction.
            /// </summary>
            [Description("Soil moisture classes where biofuel can be extracted.")]
            [DisplayName("Soil Moisture Classes Biofuel")]
            [ObjectDefaultValues(typeof(SoilMoistBoolCollection),
            new object[] { new SoilMoistureType[] {SoilMoistureType.Dry, SoilMoistureType.Mesic,
                SoilMoistureType.MesicMoist, SoilMoistureType.Moist, SoilMoistureType.Wet},
                new bool[]{true, true, false, false,false}}),
            SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.Dry,true),
            SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.Mesic,true),
            SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.MesicMoist,false),
            SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.Moist,false),
            SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.Wet,false),
            Editor(typeof(NonVisibleUITypeEditor),typeof(UITypeEditor)),
            TypeConverter(typeof(UnitTypeConverter))       
            ]
            public SoilMoistBoolCollection BiofuelExtractionSoilMoistCodes
            {
                // The attribute defaults above repeat ForestFuelRestrictionDefaultValues (Dry and
                // Mesic true, MesicMoist, Moist and Wet false). If one set changes without the
                // other, the designer defaults and the deserialization fallback disagree.
                get { return _biofuelExtractionSoilMoistCodes; }
                set { ChangeProperty(ref _biofuelExtractionSoilMoistCodes, value, "BiofuelExtractionSoilMoistCodes"); }
            }

            public override string ToString()
            {
                // With the attribute defaults of 0.6, 75 and 15 this prints 60%;75cm;15cm;Soils:
                // followed by the collection's own text. Note that the maximum diameter comes
                // before the minimum.
                return string.Format("{0}%;{1}cm;{2}cm;Soils:{3}", _minSpruce*100, _maxDiamStump, _minDiamStump, _biofuelExtractionSoilMoistCodes);
            }

            public override bool Equals(object obj)
            {
                if (!(obj is ForestFuelRestriction)) return false;
                // The numbers must match exactly, and the soil flags are compared through the
                // collection's own Equals.
                return _minSpruce.Equals(((ForestFuelRestriction)obj).MinSpruce) && _maxDiamStump.Equals(((ForestFuelRestriction)obj).MaxDiamStump)
                    && _minDiamStump.Equals(((ForestFuelRestriction)obj).MinDiamStump)
                    && _biofuelExtractionSoilMoistCodes.Equals(((ForestFuelRestriction)obj).BiofuelExtractionSoilMoistCodes);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Make a deep copy.
            /// </summary>
            /// <returns></returns>
            public ForestFuelRestriction Clone()
            {
                var cleaningSettings = (ForestFuelRestriction)MemberwiseClone();
                // The collection is a reference, so without its own clone the copy and the
                // original would share it, and toggling a soil flag on one would change the other.
                cleaningSettings._biofuelExtractionSoilMoistCodes = _biofuelExtractionSoilMoistCodes.Clone();
                cleaningSettings.ClearEventHandlers();
                return cleaningSettings;
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true),
             System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info == null) return;
                // These keys must match the ones read in the deserialization constructor above.
                info.AddValue("_minSpruce", _minSpruce);
                info.AddValue("_maxDiamStump", _maxDiamStump);
                info.AddValue("_minDiamStump", _minDiamStump);
                info.AddValue("_biofuelExtractionSoilMoistCodes",_biofuelExtractionSoilMoistCodes);
            }
        }

        /// <summary>
        /// Supplies the soil-moisture flags used when deserialized data lack them. Keys and flags
        /// are paired by index.
        /// </summary>
        static class ForestFuelRestrictionDefaultValues
        {
            public static SoilMoistureType[] DefaultKeys
            {
                get
                {
                    // A new array is built on every call, so a caller that changes the returned
                    // array affects no other caller.
                    return new[]
                               {
                                   SoilMoistureType.Dry, SoilMoistureType.Mesic, SoilMoistureType.MesicMoist,
                                   SoilMoistureType.Moist, SoilMoistureType.Wet
                               };
                }
            }

            public static bool[] DefaultValues
            {
                // Must keep the same length and order as DefaultKeys: Dry and Mesic are true,
                // MesicMoist, Moist and Wet false.
                get { return new[] {true, true, false, false, false}; }
            }

            public static SoilMoistBoolCollection GetDefaultSoilMoistCodes()
            {
                // Builds a new collection on every call, so each restriction that falls back gets
                // its own instance.
                return new SoilMoistBoolCollection(DefaultKeys, DefaultValues);
            }
        }


        /// <summary>
        /// A class for representing cleaning settings.
        /// </summary>
        [TypeConverter(typeof(DefaultValueObjectConverter)), Serializable]
        public class CleaningSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            /// <summary>
            /// _alfa and _beta are the coefficients of the stem-density target, and _min and _max
            /// bound that target in stems per ha.
            /// </summary>
            double _alfa, _beta;
            int _min, _max;

            /// <summary>
            /// Constructor
            /// </summary>
            public CleaningSettings(double alfa, double beta)
            {
                // The two-argument constructor fixes the range at 2200 to 2800 stems per ha, the
                // same values the deserialization constructor falls back to.
                _alfa = alfa;
                _beta = beta;
                _min = 2200;
                _max = 2800;
            }
            /// <summary>
            /// Constructor
            /// </summary>
            public CleaningSettings(double alfa, double beta, int min, int max)
            {
                // Assigns min and max directly, so the setters' rule that Min must not exceed Max
                // is not applied here.
                _alfa = alfa;
                _beta = beta;
                _min = min;
                _max = max;
            }

            /// <summary>
            /// Deserialization constructor.
            /// </summary>
            protected CleaningSettings(SerializationInfo info, StreamingContext context)
            {
                // Without info, all four values stay 0.
                if (info == null) return;
                _alfa=(double)info.GetValue("_alfa", typeof(double));
                _beta = (double)info.GetValue("_beta", typeof(double));
                // The bare catch takes any failure when reading either value, and both are then
                // reset. So a stream holding _min but not _max also loses its stored _min and ends
                // at 2200 and 2800.
                try
                {
                    _min  = (int)info.GetValue("_min",typeof(int));
                    _max = (int) info.GetValue("_max",typeof(int));
                }
                catch
                {
                    _min = 2200;
                    _max = 2800;
                }
            }
            /// <summary>
            /// Alpha (constant) in the estimation of number of stems.
            /// </summary>
            [Description("Coefficient alfa in stem density target function (nbStems = alfa + beta * siteindex)")]
            public virtual double Alfa
            {
                // By the formula in the description, alfa 1000 and beta 50 with site index 28 give
                // 1000 + 50 × 28 = 2400 stems per ha. Neither coefficient is checked when set.
                get { return _alfa;}
                set { ChangeProperty(ref _alfa, value,"Alfa");}
            }
            /// <summary>
            /// Beta ( site index) in the estimation of number of stems
            /// </summary>
            [Description("Coefficient beta in stem density target function (nbStems = alfa + beta * siteindex)")]
            public virtual double Beta
            {
                get { return _beta; }
                set { ChangeProperty(ref _beta, value, "Beta");}
            }
            /// <summary>
            /// Minumum number of stems
            /// </summary>
            [Description("Minimum number of stems (per ha)")]
            [Unit("stems/ha")]
            public virtual int Min
            {
                get { return _min; }
                // Accepts 0 up to the current Max inclusive. Each setter checks against the
                // other's current value, so to move the range up, set Max first. Going from
                // 2200–2800 to 3000–3500, setting Min to 3000 throws because 3000 > 2800, while
                // setting Max to 3500 and then Min to 3000 succeeds.
                set { if (value<0) throw new ArgumentOutOfRangeException("value","Min number of stems must be > 0");
                      if(value>_max)throw new ArgumentOutOfRangeException("value", "Min number of stems must be <= max number"); 
                      ChangeProperty(ref _min, value, "Min"); }
            }
            /// <summary>
            /// Maximum number of stems
            /// </summary>
            [Description("Maximum number of stems (per ha)")]
            [Unit("stems/ha")]
            public virtual int Max
            {
                get { return _max; }
                // To move the range down, set Min first. Going from 2200–2800 to 1000–1500,
                // setting Max to 1500 throws because 1500 < 2200.
                set { if (value < 0) throw new ArgumentOutOfRangeException("value", "Max number of stems must be > 0");
                    if (value < _min) throw new ArgumentOutOfRangeException("value", "Max number of stems must be >= min number");  
                    ChangeProperty(ref _max, value, "Max"); }
            }

            public override string ToString()
            {
                // Alfa 1000, beta 50 and the default range print 1000;50;2200;2800.
                return string.Format("{0};{1};{2};{3}", _alfa, _beta,_min,_max);
            }

            public override bool Equals(object obj)
            {
                if (!(obj is CleaningSettings)) return false;
                // All four values must match exactly; the doubles use exact equality.
                return _alfa.Equals(((CleaningSettings)obj).Alfa) && _beta.Equals(((CleaningSettings)obj).Beta)
                    && _min.Equals(((CleaningSettings)obj).Min) && _max.Equals(((CleaningSettings)obj).Max);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Make a deep copy.
            /// </summary>
            /// <returns></returns>
            public CleaningSettings Clone()
            {
                // All four fields are value types, so the memberwise copy shares nothing with the
                // original.
                var cleaningSettings = (CleaningSettings)MemberwiseClone();
                cleaningSettings.ClearEventHandlers();
                return cleaningSettings;
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true),
             System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info == null) return;
                // Stored with explicit types that match the GetValue casts in the deserialization
                // constructor.
                info.AddValue("_alfa",_alfa, typeof(double) );
                info.AddValue("_beta", _beta, typeof(double));
                info.AddValue("_min",_min, typeof(int));
                info.AddValue("_max",_max,typeof (int));
            }
        }

        /// <summary>
        /// Keeps two relative diameters as fractions: First for the first thinning in a program,
        /// Second for the second and later ones.
        /// </summary>
        [TypeConverter(typeof(DefaultValueObjectConverter)), Serializable]
        public class RelativeDiameterSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            double _first, _second;

            /// <summary>
            /// Assigns directly, so the 0.7 to 1.3 range enforced by the setters does not apply to
            /// values given here.
            /// </summary>
            public RelativeDiameterSettings(double first, double second)
            {
                _first = first;
                _second = second;
            }

            /// <summary>
            /// Deserialization constructor.
            /// </summary>
            protected RelativeDiameterSettings(SerializationInfo info, StreamingContext context)
            {
                // Without info, both values stay 0. With info, the values read are also assigned
                // without the range check.
                if (info == null) return;
                _first = (double)info.GetValue("_first", typeof(double));
                _second = (double)info.GetValue("_second", typeof(double));
            }
            /// <summary>
            /// For the first thinning in thinning program
            /// </summary>
            [Description("Relative diameter for the first thinning, %")]
            [TypeConverter(typeof (PercentTypeConverter))]
            public virtual double First
            {
                get { return _first; }
                set
                {
                    // The bounds are inclusive: 0.7 and 1.3 pass, while 0.69 or 1.31 throw before
                    // any change is made.
                    if (value < 0.7 || value > 1.3) throw new ArgumentOutOfRangeException("value", "Relative diameter must be between 70% and 130%");
                    ChangeProperty(ref _first, value, "First");
                }
            }
            /// <summary>
            /// For the second and subsequent thinnings
            /// </summary>
            [Description("Relative diameter for the second and subsequent thinning, %")]
            [TypeConverter(typeof(PercentTypeConverter))]
            public virtual double Second
            {
                get { return _second; }
                set
                {
                    if (value < 0.7 || value > 1.3) throw new ArgumentOutOfRangeException("value", "Relative diameter must be between 70% and 130%");
                    ChangeProperty(ref _second, value, "Second");
                }
            }

            public override string ToString()
            {
                // Both fractions are turned into percent text by PercentTypeConverter and joined
                // with a semicolon.
                return string.Format("{0};{1}", PercentTypeConverter.ConvertFractionToPercentString(_first),
                        PercentTypeConverter.ConvertFractionToPercentString(_second));

            }

            public override bool Equals(object obj)
            {
                if (!(obj is RelativeDiameterSettings)) return false;
                // Exact double equality on both values.
                return _first.Equals(((RelativeDiameterSettings)obj).First) && _second.Equals(((RelativeDiameterSettings)obj).Second);
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Make a deep copy.
            /// </summary>
            /// <returns></returns>
            public RelativeDiameterSettings Clone()
            {
                // Both fields are doubles, so the memberwise copy is complete.
                var relDiameterSettings = (RelativeDiameterSettings)MemberwiseClone();
                relDiameterSettings.ClearEventHandlers();
                return relDiameterSettings;
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true),
             System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info == null) return;
                // Keys and types match the reads in the deserialization constructor.
                info.AddValue("_first", _first, typeof(double));
                info.AddValue("_second", _second, typeof(double));
            }
        }

        /// <summary>
        /// A class for representing the basal area calculator settings.
        /// </summary>
        [Serializable]
        public partial class HuginThinningGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<HuginThinningGuideSettings>
        {
            /// <summary>
            /// Fixed fit coeficient belonging to the control table
            /// </summary>    
            private HuginThinningGuideSpeciesConfiguration _pine, _spruce, _deciduous, _contorta, _oak, _beech;

            /// <summary>
            /// Constructor
            /// </summary>
            public HuginThinningGuideSettings()
            {
                // Each species gets its own new configuration, built from its
                // BasalAreaCalculatorSpecies value, so no two species share an instance.
                _pine = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine);
                _spruce = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce);
                _deciduous = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous);
                _oak = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak);
                _beech = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech);
                _contorta = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta);
            }

            /// <summary>
            /// BasalAreaCalculatorSettings constructor.
            /// </summary>
            /// <param name="pine"></param>
            /// <param name="spruce"></param>
            /// <param name="deciduous"></param>
            /// <param name="oak"></param>
            /// <param name="beech"></param>
            /// <param name="contorta"></param>
            public HuginThinningGuideSettings(HuginThinningGuideSpeciesConfiguration pine, HuginThinningGuideSpeciesConfiguration spruce,
                HuginThinningGuideSpeciesConfiguration deciduous, HuginThinningGuideSpeciesConfiguration oak, HuginThinningGuideSpeciesConfiguration beech, HuginThinningGuideSpeciesConfiguration contorta)
            {
                // Stores the given references without copying, so the caller and this instance
                // share the configuration objects. The parameters come in the order pine, spruce,
                // deciduous, oak, beech, contorta.
                _pine = pine;
                _spruce = spruce;
                _deciduous = deciduous;
                _oak = oak;
                _beech = beech;
                _contorta = contorta;
            }

            /// <summary>
            /// Deserialization constructor.
            /// </summary>
            protected HuginThinningGuideSettings(SerializationInfo info, StreamingContext context)
            {
                // The six configurations are read by position, not by key, in the order pine,
                // spruce, deciduous, oak, beech, contorta. The data must hold them in that order,
                // or species values land on the wrong fields. The reader is disposed when the
                // block ends.
                using (var reader = SerializationReader.GetReader(info, null))
                {
                    // One binder serves all six reads.
                    var typeSerializationBinder = new CustomSerializationBinder();
                    _pine = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(typeSerializationBinder);
                    _spruce = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(typeSerializationBinder);
                    _deciduous = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(typeSerializationBinder);
                    _oak = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(typeSerializationBinder);
                    _beech = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(typeSerializationBinder);
                    _contorta = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(typeSerializationBinder);
                }
            }

            /// <summary>
            /// Fixed fit coeficient belonging to the control table
            /// </summary>
            [Description("Coefficients for Pine in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Pine
            {
                get { return _pine; }
                set
                {
                    // Assigns directly rather than through ChangeProperty. Every species setter
                    // raises the same name, BasalAreaCalculatorSettings, instead of its own
                    // property name, so a listener must watch that name to see a change to any
                    // species.
                    _pine = value;
                    NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Fixed fit coeficient belonging to the control table
            /// </summary>
            [Description("Coefficients for Spruce in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Spruce
            {
                get { return _spruce; }
                set
                {
                    // Same pattern as Pine: direct assignment and the shared notification name.
                    _spruce = value;
                    NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Fixed fit coeficient belonging to the control table
            /// </summary>
            [Description("Coefficients for Deciduous in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Deciduous
            {
                get { return _deciduous; }
                set
                {
                    _deciduous = value;
                    NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Fixed fit coeficient belonging to the control table
            /// </summary>
            [Description("Coefficients for oak in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Oak
            {
                get { return _oak; }
                set
                {
                    // Null is stored as given; no setter here checks its value.
                    _oak = value;
                    NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Fixed fit coeficient belonging to the control table
            /// </summary>
            [Description("Coefficients for beech in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Beech
            {
                get { return _beech; }
                set
                {
                    // As with the other species, the change is announced under the shared name
                    // BasalAreaCalculatorSettings.
                    _beech = value;
                    NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }
        }
    }
}
