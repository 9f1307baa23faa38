/*
 * Holds fractions of pine, spruce, southern broadleaf and mixed conifer to plant in young forest,
 * keyed by soil moisture, site index class and species. SiteClasses splits only mesic soil into
 * three site index classes. initKeys crosses that with the species to build the fixed Keys list,
 * which the constructors, Equals, the indexers and serialization all share. The public indexer
 * turns a soil moisture and a pine site index into a key through RegenerationSchema.Soil and
 * getSiteIndexClass. Writes pass a 0..1 range check and raise PropertyChanged only when a value
 * actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    [Serializable]
    [EditorAttribute(typeof(SpeciesToPlantYoungForestEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class SpeciesToPlantYoungForest : ICloneable, ISerializable, INotifyPropertyChanged, IEquatable<SpeciesToPlantYoungForest>
    {
        #region Internal static fields

        internal static readonly SpeciesGroupCode[] PlantSpecies =
        {
            SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce, SpeciesGroupCode.SouthernBroadleaf, SpeciesGroupCode.MixedConifer
        };

        /// <summary>
        /// Static initializers run in textual order, so PlantSpecies and SiteClasses must stay
        /// above Keys, which reads both of them.
        /// </summary>
        internal static readonly Dictionary<SoilMoistureType, SiteIndexClass[]> SiteClasses = buildSiteClassDictionary();

        /// <summary>
        /// List of all possible combinations of (soil, siteIndexClass, species) triplets
        /// </summary>
        internal static ReadOnlyCollection<Index> Keys = initKeys();

        #endregion


        #region Private members

        /// <summary>
        /// Collection of proportions for the species to plant per soil moisture and site index class.
        /// </summary>
        private Dictionary<Index, double> _schema;
        #endregion

        #region Private static methods

        private static Dictionary<SoilMoistureType, SiteIndexClass[]> buildSiteClassDictionary()
        {
            Dictionary<SoilMoistureType, SiteIndexClass[]> dict = new Dictionary<SoilMoistureType, SiteIndexClass[]>();
            SoilMoistureType[] moistures = { SoilMoistureType.Dry, SoilMoistureType.Mesic, SoilMoistureType.Wet, };
            SiteIndexClass[] siteClasses = { SiteIndexClass.BelowT22, SiteIndexClass.T22T26, SiteIndexClass.AboveT26 };
            // Dry and wet soil share this one-element array, whose only entry is the enum's
            // default value, so each gets a single site class. Mesic soil gets the three named
            // classes, giving 4 + 12 + 4 = 20 keys in all.
            SiteIndexClass[] allSiteIndexClasses = new SiteIndexClass[1];
            foreach (SoilMoistureType soil in moistures)
            {
                SiteIndexClass[] siteClassesForThisSoil = (soil == SoilMoistureType.Mesic ? siteClasses : allSiteIndexClasses);
                dict.Add(soil, siteClassesForThisSoil);
            }
            return dict;
        }

        private static ReadOnlyCollection<Index> initKeys()
        {
            List<Index> l = new List<Index>();
            // Key order follows the enumeration of SiteClasses, then each soil's site classes,
            // then PlantSpecies. Serialized entries are named by position in this list, so
            // changing any of these orders remaps saved data.
            foreach (SoilMoistureType soil in SiteClasses.Keys)
            {
                SiteIndexClass[] siteClassesForThisSoil = SiteClasses[soil];
                foreach (SiteIndexClass sClass in siteClassesForThisSoil)
                {
                    foreach (SpeciesGroupCode species in PlantSpecies)
                    {
                        l.Add(new Index(soil, sClass, species));
                    }
                }
            }
            return l.AsReadOnly();
        }

        #endregion


        #region Constructors

        public SpeciesToPlantYoungForest() : base()
        {
            this._schema = new Dictionary<Index, double>();
            // Each default comes from a pine/spruce pair chosen by the key's soil and, on mesic
            // soil, its site class. Every pair used here sums to 1.0, so southern broadleaf and
            // mixed conifer start at 0.
            foreach (Index key in Keys)
            {
                double newVal = 0.0;
                switch (key.Soil)
                {
                    case SoilMoistureType.Dry:
                        newVal = allocateRegenerationSpeciesPercentage(key.Species, 0.8, 0.2);
                        break;
                    case SoilMoistureType.Mesic:
                        switch (key.SiteIndexClass)
                        {
                            case SiteIndexClass.BelowT22:
                                newVal = allocateRegenerationSpeciesPercentage(key.Species, 0.77, 0.23);
                                break;
                            case SiteIndexClass.T22T26:
                                newVal = allocateRegenerationSpeciesPercentage(key.Species, 0.62, 0.38);
                                break;
                            default:
                                newVal = allocateRegenerationSpeciesPercentage(key.Species, 0.5, 0.5);
                                break;
                        }
                        break;
                    case SoilMoistureType.Wet:
                        newVal = allocateRegenerationSpeciesPercentage(key.Species, 0.49, 0.51);
                        break;
                    default:
                        newVal = allocateRegenerationSpeciesPercentage(key.Species, 0.5, 0.5);
                        break;
                }
                this._schema.Add(key, newVal);
            }
        }
        private double allocateRegenerationSpeciesPercentage(SpeciesGroupCode s, double pineProp, double spruceProp)
        {
            double value;
            switch (s)
            {
                case SpeciesGroupCode.Pine:
                    value = pineProp;
                    break;
                case SpeciesGroupCode.Spruce:
                    value = spruceProp;
                    break;
                default:
                    // Any species other than pine or spruce gets the remainder, rounded to three
                    // decimals so that floating-point residue, such as from 1.0 - 0.62 - 0.38,
                    // becomes 0. Southern broadleaf and mixed conifer both receive the full
                    // remainder, so a row sums to 1 only when that remainder is 0.
                    value = Math.Round(1.0 - pineProp - spruceProp, 3);
                    break;
            }
            return value;
        }
        private SpeciesToPlantYoungForest(SpeciesToPlantYoungForest original) : base()
        {
            this._schema = new Dictionary<Index, double>();
            foreach (Index key in Keys)
            {
                this._schema.Add(key, original[key]);
            }
            // The copy starts with the same PropertyChanged subscribers the original had at copy
            // time.
            if (original.PropertyChanged != null)
                this.PropertyChanged = (PropertyChangedEventHandler)original.PropertyChanged.Clone();
        }

        /// <summary>
        /// The chained constructor fills in the defaults first. A null info, or a member count
        /// other than Keys.Count, keeps them, and entries whose name does not parse as an integer
        /// are skipped.
        /// </summary>
        private SpeciesToPlantYoungForest(SerializationInfo info, StreamingContext context) : this()
        {
            if (info == null)
                return;
            if (info.MemberCount != Keys.Count)
                return;
            SerializationInfoEnumerator ie = info.GetEnumerator();
            while (ie.MoveNext())
            {
                SerializationEntry entry = ie.Current;
                int i;
                if (int.TryParse(entry.Name, out i))
                {
                    this._schema[Keys[i]] = info.GetDouble(entry.Name);
                }
            }
        }
        #endregion

        #region Public methods
        public bool Equals(SpeciesToPlantYoungForest other)
        {
            // Two tables are equal when they have the same number of entries and every key of this
            // one exists in the other with an equal value. double.Equals treats two NaN values as
            // equal.
            if (this._schema.Count != other._schema.Count)
                return false;
            return this._schema.All(kv => (other._schema.ContainsKey(kv.Key) && other[kv.Key].Equals(kv.Value)));
        }

        public override bool Equals(object obj)
        {
            SpeciesToPlantYoungForest other = obj as SpeciesToPlantYoungForest;
            return other != null && this.Equals(other);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Produces "key: value" pairs joined by "; ", with each key printed by Index.ToString
            // as species, soil and site class.
            sb.Append(string.Join("; " , this._schema.Select(kv => string.Format("{0}: {1}", kv.Key, kv.Value))));
            return sb.ToString();
        }

        #endregion

        #region Internal methods

        internal double this[Index index]
        {
            get { return this._schema[index]; }
            set
            {
                // Values outside 0..1 throw before the dictionary is touched. The old value is
                // read first so that only a real change raises PropertyChanged.
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException("Fraction must be between 0 and 1");
                double d = (double)this._schema[index];
                this._schema[index] = value;
                if (d != value)
                    NotifyPropertyChanged("SpeciesToPlantYoungForest");
            }
        }

        #endregion


        #region Public properties

        public double this[SoilMoistureType soilMoisture, double siteIndexPine, SpeciesGroupCode species]
        {
            // The soil is mapped through RegenerationSchema.Soil both here and inside
            // getSiteIndexClass. A key is found only when the mapped soil and class are among
            // those built into Keys; otherwise the dictionary throws KeyNotFoundException.
            get { return this[new Index(RegenerationSchema.Soil(soilMoisture), getSiteIndexClass(soilMoisture, siteIndexPine), species)]; }
            set
            {
                this[new Index(RegenerationSchema.Soil(soilMoisture), getSiteIndexClass(soilMoisture, siteIndexPine), species)] = value;
            }
        }

        #endregion


        #region Event handling

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        private static SiteIndexClass getSiteIndexClass(SoilMoistureType soil, double siteIndexPine)
        {
            // Non-mesic soil returns SiteIndexClass.Any, which matches the dry and wet keys only
            // if it equals the default value those keys were built with. On mesic soil, 21.9 gives
            // BelowT22, both 22 and 26 give T22T26, and 26.1 gives AboveT26.
            if (RegenerationSchema.Soil(soil) != SoilMoistureType.Mesic)
                return SiteIndexClass.Any;
            if (siteIndexPine < 22)
                return SiteIndexClass.BelowT22;
            if (siteIndexPine > 26)
                return SiteIndexClass.AboveT26;
            return SiteIndexClass.T22T26;
        }

        #region Private help classes

        /// <summary>
        /// Implementing IEquatable lets the dictionary compare keys field by field on soil, site
        /// class and species without boxing.
        /// </summary>
        [Serializable]
        internal struct Index:IEquatable<Index>
        {

            private SoilMoistureType _soil;

            public SoilMoistureType Soil
            {
                get { return _soil; }
            }

            private SiteIndexClass _siteIndexClass;

            public SiteIndexClass SiteIndexClass
            {
                get { return _siteIndexClass; }
            }

            private SpeciesGroupCode _species;

            public SpeciesGroupCode Species
            {
                get { return _species; }
            }

            internal Index(SoilMoistureType soil, SiteIndexClass siteIndexClass, SpeciesGroupCode species)
            {
                this._soil = soil;
                this._siteIndexClass = siteIndexClass;
                this._species = species;
            }

            public bool Equals(Index other)
            {
                return this._soil == other.Soil && this._siteIndexClass == other.SiteIndexClass && this._species == other.Species;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Index)) return false;
                return this.Equals((Index)obj);
            }

            public override string ToString()
            {
                return string.Join("; ", new object[] { Species, Soil, SiteIndexClass });
            }
        }
        #endregion


        #region ICloneable Members

        /// <summary>
        /// Returns a copy with its own value table, built by the private copy constructor. The
        /// Index keys are value types and are copied as they are.
        /// </summary>
        public SpeciesToPlantYoungForest Clone()
        {
            return new SpeciesToPlantYoungForest(this);
        }

        #endregion
        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
        #region ISerializable Members

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true), System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) return;
            for (int i = 0; i < Keys.Count; i++)
            {
                // Writes one double per key, named by its index in Keys from "0" to "19", which
                // the serialization constructor reads back by the same positions.
                info.AddValue(i.ToString(), this._schema[Keys[i]]);
            }
        }
        #endregion
    }
}
