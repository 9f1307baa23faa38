/*
 * Stores the fraction of regeneration given to each regeneration method on each of three soil
 * moisture classes, as twelve values keyed by (soil, method) pairs. Keys fixes their order, with
 * soil outermost and method innermost, and that order also names the serialized entries "0" to
 * "11". Reordering RegenerationMethods or SoilTypes therefore changes how stored data is read
 * back. Public lookups go through the two-key indexer, which maps any soil moisture value onto one
 * of the three stored classes via Soil. It then reaches the internal indexer, which checks the 0–1
 * range and raises PropertyChanged on change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    [Serializable]
    [Editor(typeof(RegenerationSchemaEditor), typeof(UITypeEditor))]
    public class RegenerationSchema : ICloneable, ISerializable, INotifyPropertyChanged, IEquatable<RegenerationSchema>
    {
        internal static readonly RegenerationMethodCode[] RegenerationMethods = {
            RegenerationMethodCode.SeedTrees, 
            RegenerationMethodCode.Sowing, 
            RegenerationMethodCode.Planting, 
            RegenerationMethodCode.Extensive  
        };

        internal static readonly SoilMoistureType[] SoilTypes = {
            SoilMoistureType.Dry, 
            SoilMoistureType.Mesic,  
            SoilMoistureType.Moist  
        };

        /// <summary>
        /// Static initializers run in declaration order, so this must stay below the two arrays or
        /// initKeys would read null. It yields 3 × 4 = 12 keys ordered Dry/SeedTrees, Dry/Sowing,
        /// Dry/Planting, Dry/Extensive, Mesic/SeedTrees and so on up to Moist/Extensive at position
        /// 11.
        /// </summary>
        internal static readonly IReadOnlyCollection<Index> Keys = initKeys();

        private static IReadOnlyCollection<Index> initKeys()
        {
            List<Index> keys = new List<Index>();

            foreach (var soilType in SoilTypes)
            {
                foreach (var regenerationMethodCode in RegenerationMethods)
                {
                    keys.Add(new Index(soilType, regenerationMethodCode));
                }
            }

            return keys.AsReadOnly();
        }

        /// <summary>
        /// Dictionary key pairing a soil class with a regeneration method; two indexes are equal
        /// when both parts match.
        /// </summary>
        [Serializable]
        internal struct Index : IEquatable<Index>
        {
            private RegenerationMethodCode _method;
            private SoilMoistureType _soil;

            internal Index(SoilMoistureType soil, RegenerationMethodCode method)
            {
                _soil = soil;
                _method = method;
            }

            public SoilMoistureType Soil => _soil;

            public RegenerationMethodCode Method => _method;

            public bool Equals(Index other)
            {
                return
                    _method == other.Method &&
                    _soil == other.Soil;
            }

            public override string ToString()
            {
                return string.Join("; ", Soil, Method);
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Index))
                {
                    return false;
                }
                return Equals((Index)obj);
            }
        }

        /// <summary>
        /// Once any constructor finishes, this holds exactly the twelve entries of Keys, so a
        /// lookup with a key taken from Keys never misses.
        /// </summary>
        private Dictionary<Index, double> _schema;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fills every key with a default fraction. For each soil class the four method defaults
        /// add up to 1; for example, Dry gives 0.2 + 0.02 + 0.67 + 0.11 = 1.0 and Moist gives 0.63
        /// + 0 + 0.28 + 0.09 = 1.0.
        /// </summary>
        public RegenerationSchema()
        {
            _schema = new Dictionary<Index, double>();
            foreach (Index index in Keys)
            {
                double v = 0;
                if (index.Method == RegenerationMethodCode.SeedTrees)
                {
                    switch (index.Soil)
                    {
                        case SoilMoistureType.Dry:
                            v = 0.2;
                            break;
                        case SoilMoistureType.Mesic:
                        case SoilMoistureType.MesicMoist:
                            v = 0.57;
                            break;
                        case SoilMoistureType.Moist:
                        case SoilMoistureType.Wet:
                            v = 0.63;
                            break;
                        default:
                            v = 0;
                            break;
                    }
                }
                else if (index.Method == RegenerationMethodCode.Planting)
                {
                    switch (index.Soil)
                    {
                        case SoilMoistureType.Dry:
                            v = 0.67;
                            break;
                        case SoilMoistureType.Mesic:
                        case SoilMoistureType.MesicMoist:
                            v = 0.34;
                            break;
                        case SoilMoistureType.Moist:
                        case SoilMoistureType.Wet:
                            v = 0.28;
                            break;
                        default:
                            v = 0;
                            break;
                    }
                }
                else if (index.Method == RegenerationMethodCode.Sowing)
                {
                    switch (index.Soil)
                    {
                        case SoilMoistureType.Dry:
                            v = 0.02;
                            break;
                        case SoilMoistureType.Mesic:
                        case SoilMoistureType.MesicMoist:
                            v = 0.01;
                            break;
                        case SoilMoistureType.Moist:
                        case SoilMoistureType.Wet:
                            v = 0;
                            break;
                        default:
                            v = 0;
                            break;
                    }
                }
                else if (index.Method == RegenerationMethodCode.Extensive)
                {
                    switch (index.Soil)
                    {
                        case SoilMoistureType.Dry:
                            v = 0.11;
                            break;
                        case SoilMoistureType.Mesic:
                        case SoilMoistureType.MesicMoist:
                            v = 0.08;
                            break;
                        // Moist, the only other soil class in Keys, takes this branch and gets
                        // 0.09.
                        default:
                            v = 0.09;
                            break;
                    }
                }
                else
                {
                    v = 0;
                }
                _schema.Add(index, v);
            }
        }

        /// <summary>
        /// Copies each value through the indexer and copies the event's invocation list. The clone
        /// therefore starts with the same subscribers as the original, but later subscriptions on
        /// either object do not affect the other.
        /// </summary>
        private RegenerationSchema(RegenerationSchema original)
        {
            _schema = new Dictionary<Index, double>();
            foreach (var index in Keys)
            {
                _schema.Add(index, original[index]);
            }

            if (original.PropertyChanged != null)
            {
                PropertyChanged = (PropertyChangedEventHandler)original.PropertyChanged.Clone();
            }
        }

        /// <summary>
        /// Starts from the defaults via this(), so any entry that is missing or skipped below keeps
        /// its default fraction.
        /// </summary>
        private RegenerationSchema(SerializationInfo info, StreamingContext context) : this()
        {
            // Data without a Version entry is treated as version 0.
            var version = 0;
            if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
            {
                version = info.GetInt32("Version");
            }

            if (info != null)
            {
                if (version == 0)
                {
                    // Version 0 reads at most the first twelve entries other than Version. Each
                    // name that parses as an integer selects the key at that position in Keys, so
                    // such names must lie between 0 and 11; names that do not parse are skipped.
                    int counter = 0;
                    foreach (var e in info)
                    {
                        if (e.Name == "Version")
                        {
                            continue;
                        }

                        counter++;
                        if (counter > 12)
                        {
                            break;
                        }
                        if (int.TryParse(e.Name, out var i))
                        {
                            _schema[Keys.ElementAt(i)] = info.GetDouble(e.Name);
                        }
                    }
                }
                else // version = 1
                {
                    // Any version other than 0 is read only when there are exactly the twelve
                    // values plus Version, 13 members; any other count leaves all twelve defaults
                    // in place.
                    if (info.MemberCount == Keys.Count + 1) // Adding +1 to 12 because of Version member in the serialization info)
                    {
                        foreach (var e in info)
                        {
                            if (e.Name == "Version")
                            {
                                continue;
                            }

                            if (int.TryParse(e.Name, out var i))
                            {
                                _schema[Keys.ElementAt(i)] = info.GetDouble(e.Name);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two schemas are equal when they hold the same number of entries and every key maps to an
        /// equal value in the other; PropertyChanged subscribers are not compared.
        /// </summary>
        public bool Equals(RegenerationSchema other)
        {
            if (other == null || _schema.Count != other._schema.Count)
            {
                return false;
            }
            return _schema.All(kv => other._schema.ContainsKey(kv.Key) && other[kv.Key].Equals(kv.Value));
        }

        public override bool Equals(object obj)
        {
            return obj is RegenerationSchema && Equals((RegenerationSchema)obj);
        }

        /// <summary>
        /// Lists each entry as "soil; method: value", for example "Dry; SeedTrees: 0.2", with the
        /// entries joined by "; ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append(string.Join("; ", _schema.Select(kv => string.Format("{0}: {1}", kv.Key, kv.Value))));
            return s.ToString();
        }

        /// <summary>
        /// Maps any soil moisture value onto a stored class: the enum's zero value becomes Mesic,
        /// values below MesicMoist pass through unchanged, and MesicMoist and everything above it
        /// become Moist. The result must be Dry, Mesic or Moist for the dictionary lookup to
        /// succeed.
        /// </summary>
        internal static SoilMoistureType Soil(SoilMoistureType soil)
        {
            if (soil == default(SoilMoistureType))
            {
                return SoilMoistureType.Mesic;
            }

            if (soil < SoilMoistureType.MesicMoist)
            {
                return soil;
            }

            return SoilMoistureType.Moist;
        }

        /// <summary>
        /// Getting or setting an index that is not in the dictionary throws KeyNotFoundException.
        /// </summary>
        internal double this[Index index]
        {
            get { return _schema[index]; }
            set
            {
                // Values outside 0 to 1 throw before anything is stored; the fractions of one soil
                // class are not checked to add up to 1.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Fraction must be between 0 and 1");
                }

                double old = _schema[index];
                _schema[index] = value;
                // The value is written even when unchanged, but PropertyChanged fires only on an
                // actual change and always uses the name "RegenerationSchema".
                if (old != value)
                {
                    NotifyPropertyChanged("RegenerationSchema");
                }
            }
        }

        /// <summary>
        /// Example: reading this[MesicMoist, Planting] looks up Moist/Planting, which is 0.28 by
        /// default.
        /// </summary>
        public double this[SoilMoistureType soilMoisture, RegenerationMethodCode regenerationMethod]
        {
            get
            {
                return this[new Index(Soil(soilMoisture), regenerationMethod)];
            }
            set
            {
                this[new Index(Soil(soilMoisture), regenerationMethod)] = value;
            }
        }

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public RegenerationSchema Clone()
        {
            return new RegenerationSchema(this);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #region Serialization

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes Version 1, then one double per key named by its position in Keys, so "2"
            // holds Dry/Planting; the reading constructor relies on this naming and count.
            info.AddValue("Version", 1);
            for (int i = 0; i < Keys.Count; i++)
            {
                info.AddValue(i.ToString(), _schema[Keys.ElementAt(i)]);
            }
        }

        #endregion
    }
}
