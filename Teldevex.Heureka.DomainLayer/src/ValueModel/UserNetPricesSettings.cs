/*
 * Net prices that the user gives instead of the price list (SEK/m3fub after harvesting costs): one
 * row per product (timber, pulpwood, fuelwood, cull) and one column per species group, with a
 * Default column (SpeciesGroupCode.Unknown) for groups without a column of their own. The editor
 * grid works on UserNetPricesSettingsHelper rows; LoadFromBindingList writes them back. New settings hold
 * no prices (0); the user enters them.
 * UserNetPricesSettingsManager is the cost control table's property that holds the settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ValueModel.Design;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable]
    public class UserNetPricesSettings : ISerializable, ICloneable
    {
        /// <summary>Net prices a new setting starts from, per product.</summary>
        private Dictionary<ProductType, Dictionary<SpeciesGroupCode, double>> _prices = new Dictionary<ProductType, Dictionary<SpeciesGroupCode, double>>();
        private List<SpeciesGroupCode> _speciesGroupCodes = new List<SpeciesGroupCode> { SpeciesGroupCode.Unknown };

        /// <summary>Raised when a reader wants the values an open editor holds written back first.</summary>
        [field: NonSerialized]
        public event EventHandler RequestDataUpdateEvent;

        public UserNetPricesSettings()
        {
            foreach (ProductType p in Enum.GetValues(typeof(ProductType)))
                _prices[p] = new Dictionary<SpeciesGroupCode, double> { { SpeciesGroupCode.Unknown, 0 } };
        }

        protected UserNetPricesSettings(SerializationInfo info, StreamingContext context) : this()
        {
            using (var reader = SerializationReader.GetReader(info))
            {
                _speciesGroupCodes = reader.ReadList<int>().Select(i => (SpeciesGroupCode)i).ToList();
                int products = reader.ReadInt32();
                for (int i = 0; i < products; i++)
                {
                    var product = (ProductType)reader.ReadInt32();
                    _prices[product] = reader.ReadDictionary<int, double>().ToDictionary(kv => (SpeciesGroupCode)kv.Key, kv => kv.Value);
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.Write<int>(_speciesGroupCodes.Select(s => (int)s).ToList());
                writer.Write(_prices.Count);
                foreach (var kv in _prices)
                {
                    writer.Write((int)kv.Key);
                    writer.Write<int, double>(kv.Value.ToDictionary(p => (int)p.Key, p => p.Value));
                }
                writer.AddToInfo(info);
            }
        }

        /// <summary>The species groups with a column, Unknown standing for Default.</summary>
        public IList<SpeciesGroupCode> SpeciesGroupCodesList => _speciesGroupCodes.AsReadOnly();

        /// <summary>The net price a new column of the product starts with.</summary>
        public double GetDefaultValue(ProductType productType)
        {
            if (_prices.TryGetValue(productType, out var row) && row.TryGetValue(SpeciesGroupCode.Unknown, out double v)) return v;
            return 0.0;
        }

        /// <summary>The species group's net price of the product, else the Default column's.</summary>
        public double GetValueOrDefault(ProductType productType, SpeciesGroupCode species)
        {
            RequestDataUpdateEvent?.Invoke(this, EventArgs.Empty);
            if (_prices.TryGetValue(productType, out var row))
            {
                if (_speciesGroupCodes.Contains(species) && row.TryGetValue(species, out double v)) return v;
                if (row.TryGetValue(SpeciesGroupCode.Unknown, out double d)) return d;
            }
            return 0.0;
        }

        public void SetValue(ProductType productType, SpeciesGroupCode species, double value)
        {
            if (!_speciesGroupCodes.Contains(species)) { _speciesGroupCodes.Add(species); _speciesGroupCodes.Sort(); }
            _prices[productType][species] = value;
        }

        /// <summary>One row per product, in ProductType order, for the editor grid.</summary>
        public BindingList<UserNetPricesSettingsHelper> AsBindingList()
        {
            var list = new BindingList<UserNetPricesSettingsHelper>();
            foreach (ProductType p in Enum.GetValues(typeof(ProductType)))
            {
                var helper = new UserNetPricesSettingsHelper { ProductType = p };
                foreach (var species in Enum.GetValues(typeof(SpeciesGroupCode)).Cast<SpeciesGroupCode>())
                {
                    double v = _prices[p].TryGetValue(species, out double value) ? value : GetDefaultValue(p);
                    helper.SetValue(species, v);
                }
                list.Add(helper);
            }
            return list;
        }

        /// <summary>Takes the grid's rows and columns as the settings' prices and species groups.</summary>
        public void LoadFromBindingList(IEnumerable<UserNetPricesSettingsHelper> rows, IEnumerable<SpeciesGroupCode> speciesGroupCodes)
        {
            var species = speciesGroupCodes.Distinct().ToList();
            if (!species.Contains(SpeciesGroupCode.Unknown)) species.Insert(0, SpeciesGroupCode.Unknown);
            species.Sort();
            _speciesGroupCodes = species;
            foreach (var row in rows)
            {
                var prices = new Dictionary<SpeciesGroupCode, double>();
                foreach (var s in species) prices[s] = row.GetValue(s);
                _prices[row.ProductType] = prices;
            }
        }

        public UserNetPricesSettings Clone()
        {
            var c = (UserNetPricesSettings)MemberwiseClone();
            c._speciesGroupCodes = new List<SpeciesGroupCode>(_speciesGroupCodes);
            c._prices = _prices.ToDictionary(kv => kv.Key, kv => new Dictionary<SpeciesGroupCode, double>(kv.Value));
            c.RequestDataUpdateEvent = null;
            return c;
        }

        object ICloneable.Clone() => Clone();

        public override string ToString() => string.Join(", ", _speciesGroupCodes.Select(s => s == SpeciesGroupCode.Unknown ? "Default" : s.ToString()));
    }

    /// <summary>
    /// One row of the net price grid: a product and a price per species group, in properties named
    /// after the groups (Default for Unknown) so grid columns can bind to them by name.
    /// </summary>
    public class UserNetPricesSettingsHelper
    {
        private readonly Dictionary<SpeciesGroupCode, double> _values = new Dictionary<SpeciesGroupCode, double>();

        public ProductType ProductType { get; set; }

        public double GetValue(SpeciesGroupCode species) => _values.TryGetValue(species, out double v) ? v : 0.0;

        public void SetValue(SpeciesGroupCode species, double value) => _values[species] = value;

        public double Default { get => GetValue(SpeciesGroupCode.Unknown); set => SetValue(SpeciesGroupCode.Unknown, value); }
        public double Pine { get => GetValue(SpeciesGroupCode.Pine); set => SetValue(SpeciesGroupCode.Pine, value); }
        public double Spruce { get => GetValue(SpeciesGroupCode.Spruce); set => SetValue(SpeciesGroupCode.Spruce, value); }
        public double Birch { get => GetValue(SpeciesGroupCode.Birch); set => SetValue(SpeciesGroupCode.Birch, value); }
        public double Aspen { get => GetValue(SpeciesGroupCode.Aspen); set => SetValue(SpeciesGroupCode.Aspen, value); }
        public double Oak { get => GetValue(SpeciesGroupCode.Oak); set => SetValue(SpeciesGroupCode.Oak, value); }
        public double Beech { get => GetValue(SpeciesGroupCode.Beech); set => SetValue(SpeciesGroupCode.Beech, value); }
        public double SouthernBroadleaf { get => GetValue(SpeciesGroupCode.SouthernBroadleaf); set => SetValue(SpeciesGroupCode.SouthernBroadleaf, value); }
        public double Contorta { get => GetValue(SpeciesGroupCode.Contorta); set => SetValue(SpeciesGroupCode.Contorta, value); }
        public double OtherBroadleaf { get => GetValue(SpeciesGroupCode.OtherBroadleaf); set => SetValue(SpeciesGroupCode.OtherBroadleaf, value); }
        public double Larch { get => GetValue(SpeciesGroupCode.Larch); set => SetValue(SpeciesGroupCode.Larch, value); }
    }

    /// <summary>The cost control table's net price setting, edited in its dialog from the property grid.</summary>
    [Serializable]
    [Editor(typeof(UserNetPricesSettingsManagerEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class UserNetPricesSettingsManager : ISerializable, ICloneable
    {
        public UserNetPricesSettingsManager()
        {
            UserNetPricesSettings = new UserNetPricesSettings();
        }

        protected UserNetPricesSettingsManager(SerializationInfo info, StreamingContext context)
        {
            using (var reader = SerializationReader.GetReader(info))
                UserNetPricesSettings = (UserNetPricesSettings)reader.ReadObject() ?? new UserNetPricesSettings();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.WriteObject(UserNetPricesSettings);
                writer.AddToInfo(info);
            }
        }

        public UserNetPricesSettings UserNetPricesSettings { get; set; }

        public UserNetPricesSettingsManager Clone() => new UserNetPricesSettingsManager { UserNetPricesSettings = UserNetPricesSettings?.Clone() };

        object ICloneable.Clone() => Clone();

        public override string ToString() => UserNetPricesSettings?.ToString() ?? string.Empty;
    }
}
