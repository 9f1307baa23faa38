/*
 * The control table of revenues and costs: which price list values which treatments (through
 * PricelistSettings), whether the user's net prices replace the price list, and per-volume
 * corrections added to the price-list value of each product. Its harvesting cost coefficients
 * (harvester and forwarder models, terrain, cost trends, forest fuel) are the cost calculators'
 * settings and come with them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [ControlTable(Category = ControlCategoryType.ControlCategory)]
    [Description("Costs and Revenues")]
    public class CostControlTable : ControlTable, ICloneable
    {
        /// <summary>
        /// The numeric prefixes order the categories in the property grid, which sorts category
        /// names alphabetically: "1. Pricelists" comes before "2. Net prices".
        /// </summary>
        private const string _PRICELIST_CATEGORY = "1. Pricelists";
        private const string _NETPRICES_CATEGORY = "2. Net prices";

        /// <summary>
        /// Holds the three price lists that the PricelistFinalFelling, PricelistOrdinaryYoungStand
        /// and PricelistOtherThinnings properties read and write, so assigning PricelistSettings
        /// changes all three.
        /// </summary>
        private PricelistSettings _pricelistSettings = new PricelistSettings();
        private bool _useNetPrices;
        private UserNetPricesSettingsManager _userNetPricesSettings = new UserNetPricesSettingsManager();
        /// <summary>
        /// Starts empty, so a product type without an entry has no correction stored here.
        /// </summary>
        private Dictionary<ProductType, double> _volumePriceCorrection = new Dictionary<ProductType, double>();

        public override int GetLatestVersion() => 1;

        [Browsable(false)]
        public PricelistSettings PricelistSettings
        {
            get { return _pricelistSettings; }
            // A null assignment is replaced by an empty PricelistSettings, so the field starts
            // non-null and this setter never stores null; the three pricelist properties below
            // dereference it without checks.
            set { _pricelistSettings = value ?? new PricelistSettings(); NotifyPropertyChanged(nameof(PricelistSettings)); }
        }

        [Category(_PRICELIST_CATEGORY)]
        [DisplayName("Pricelist Final Felling")]
        [Description("Pricelist used to value final fellings")]
        [Editor(typeof(PricelistGridComboBox), typeof(System.Drawing.Design.UITypeEditor))]
        public Pricelist PricelistFinalFelling
        {
            get { return _pricelistSettings.PricelistFinalFelling; }
            // Writes into the shared PricelistSettings object and raises the change only under
            // this property's own name.
            set { _pricelistSettings.PricelistFinalFelling = value; NotifyPropertyChanged(nameof(PricelistFinalFelling)); }
        }

        [Category(_PRICELIST_CATEGORY)]
        [DisplayName("Pricelist Young Stand")]
        [Description("Pricelist used to value cleanings and other young stand treatments")]
        [Editor(typeof(PricelistGridComboBox), typeof(System.Drawing.Design.UITypeEditor))]
        public Pricelist PricelistOrdinaryYoungStand
        {
            get { return _pricelistSettings.PricelistOrdinaryYoungStand; }
            set { _pricelistSettings.PricelistOrdinaryYoungStand = value; NotifyPropertyChanged(nameof(PricelistOrdinaryYoungStand)); }
        }

        [Category(_PRICELIST_CATEGORY)]
        [DisplayName("Pricelist Other Thinnings")]
        [Description("Pricelist used to value thinnings and other fellings")]
        [Editor(typeof(PricelistGridComboBox), typeof(System.Drawing.Design.UITypeEditor))]
        public Pricelist PricelistOtherThinnings
        {
            get { return _pricelistSettings.PricelistOtherThinnings; }
            set { _pricelistSettings.PricelistOtherThinnings = value; NotifyPropertyChanged(nameof(PricelistOtherThinnings)); }
        }

        [Category(_NETPRICES_CATEGORY)]
        [DisplayName("Use Net Prices")]
        [Description("Value harvested wood at the user's net prices instead of the pricelist")]
        public bool UseNetPrices
        {
            get { return _useNetPrices; }
            set { _useNetPrices = value; NotifyPropertyChanged(nameof(UseNetPrices)); }
        }

        [Category(_NETPRICES_CATEGORY)]
        [DisplayName("Net Prices")]
        [Description("Net prices per product and species group")]
        public UserNetPricesSettingsManager UserNetPricesSettings
        {
            get { return _userNetPricesSettings; }
            // As with PricelistSettings, null becomes a fresh empty manager, so the property
            // always returns an instance.
            set { _userNetPricesSettings = value ?? new UserNetPricesSettingsManager(); NotifyPropertyChanged(nameof(UserNetPricesSettings)); }
        }

        /// <summary>Amount per m3fub added to the price-list value of each product (negative lowers it).</summary>
        [Browsable(false)]
        public Dictionary<ProductType, double> VolumePriceCorrection
        {
            get { return _volumePriceCorrection; }
            // Null becomes an empty dictionary, so callers can look up or enumerate corrections
            // without a null check.
            set { _volumePriceCorrection = value ?? new Dictionary<ProductType, double>(); NotifyPropertyChanged(nameof(VolumePriceCorrection)); }
        }

        public CostControlTable Clone()
        {
            // MemberwiseClone copies UseNetPrices by value but copies the three reference fields
            // as references; the next three lines give the clone its own copies so edits to the
            // clone leave this table unchanged.
            var c = (CostControlTable)MemberwiseClone();
            c._pricelistSettings = _pricelistSettings.Clone();
            c._userNetPricesSettings = _userNetPricesSettings?.Clone();
            // Copies every key and value into a new dictionary; the values are doubles, so the
            // clone shares nothing with the original here.
            c._volumePriceCorrection = new Dictionary<ProductType, double>(_volumePriceCorrection);
            return c;
        }

        /// <summary>
        /// Lets ICloneable callers get the same separate copy as the typed Clone, returned as
        /// object.
        /// </summary>
        object ICloneable.Clone() => Clone();
    }
}
