/*
 * A price list, a project item: timber prices per species group (TimberPricelist), pulpwood prices
 * (PulpPricelist), flat prices for cull and fuelwood, and per species group the shares of pulpwood
 * that count as waste and as fuelwood. A new list holds empty timber lists for pine and spruce.
 *
 * Before a simulation values trees, the list is "calculated": Calculate bucks a stem of every
 * species group with timber prices for each whole diameter (cm) and height (m) class in both taper
 * regions and keeps the results, so GetBuckingResult is a lookup. IsPricelistCalculated tells
 * whether that table exists and was made from the prices the list holds now.
 *
 * Save and Load write and read the list as a file of its own (the default list and the API's
 * embedded list); in a project it is saved with the project's other items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable]
    [Description("Pricelist")]
    public class Pricelist : IProjectItem, ISerializable, ICloneable
    {
        /// <summary>Diameter (cm) and height (m) classes of the calculated table.</summary>
        public const int MinCalculatedDiameter = 1, MaxCalculatedDiameter = 80, MinCalculatedHeight = 2, MaxCalculatedHeight = 45;

        private string _name;
        private Guid _guid;
        private bool _changed;
        private TimberPricelistCollection _timber = new TimberPricelistCollection();
        private PulpPricelist _pulp = new PulpPricelist();
        private Dictionary<SpeciesGroupCode, double> _pulpwoodWastePercentage = new Dictionary<SpeciesGroupCode, double>();
        private Dictionary<SpeciesGroupCode, double> _pulpwoodFuelwoodPercentage = new Dictionary<SpeciesGroupCode, double>();

        [NonSerialized] private Dictionary<(SpeciesGroupCode, TaperEdgrenNylinder.EdgrenNylinderRegion), BuckingResult[,]> _calculated;
        [NonSerialized] private double _calculatedChecksum = double.NaN;

        /// <summary>A list named "Untitled pricelist" with empty timber lists for pine and spruce
        /// (PricelistImporter clears them before it adds its own); the user enters the prices.</summary>
        public Pricelist()
        {
            _guid = Guid.NewGuid();
            _name = Properties.Resources.Pricelist_Untitled_pricelist ?? "Untitled pricelist";
            _timber.Add(new TimberPricelist(SpeciesGroupCode.Pine));
            _timber.Add(new TimberPricelist(SpeciesGroupCode.Spruce));
            _changed = true;
        }

        public Pricelist(string name) : this()
        {
            _name = name;
        }

        protected Pricelist(SerializationInfo info, StreamingContext context)
        {
            using (var reader = SerializationReader.GetReader(info))
            {
                _name = reader.ReadString();
                _guid = reader.ReadGuid();
                SerializationPath = (string)reader.ReadObject();
                LogCullPrice = reader.ReadDouble();
                FuelWoodPrice = reader.ReadDouble();
                _pulp = (PulpPricelist)reader.ReadObject();
                _timber = new TimberPricelistCollection();
                foreach (var t in reader.ReadList<TimberPricelist>()) _timber.Add(t);
                _pulpwoodWastePercentage = new Dictionary<SpeciesGroupCode, double>(reader.ReadDictionary<SpeciesGroupCode, double>());
                _pulpwoodFuelwoodPercentage = new Dictionary<SpeciesGroupCode, double>(reader.ReadDictionary<SpeciesGroupCode, double>());
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.Write(_name);
                writer.Write(_guid);
                writer.WriteObject(SerializationPath);
                writer.Write(LogCullPrice);
                writer.Write(FuelWoodPrice);
                writer.WriteObject(_pulp);
                writer.Write<TimberPricelist>(_timber.ToList());
                writer.Write<SpeciesGroupCode, double>(_pulpwoodWastePercentage);
                writer.Write<SpeciesGroupCode, double>(_pulpwoodFuelwoodPercentage);
                writer.AddToInfo(info);
            }
        }

        #region Prices

        /// <summary>Timber prices, one list per species group.</summary>
        [Browsable(false)]
        public TimberPricelistCollection Timber => _timber;

        /// <summary>Pulpwood prices, entered in the price list's properties.</summary>
        public PulpPricelist Pulp => _pulp;

        /// <summary>Price of cull (SEK/m3fub).</summary>
        public double LogCullPrice { get; set; }

        /// <summary>Price of fuelwood (SEK/m3fub).</summary>
        public double FuelWoodPrice { get; set; }

        /// <summary>Percentage of a species group's pulpwood that is waste (cull).</summary>
        public double GetPulpWoodWastePercentage(SpeciesGroupCode species) => _pulpwoodWastePercentage.TryGetValue(species, out double v) ? v : 0.0;

        public void SetPulpWoodWastePercentage(SpeciesGroupCode species, double percentage) { _pulpwoodWastePercentage[species] = percentage; SetChanged(); }

        /// <summary>Percentage of a species group's pulpwood that is sold as fuelwood.</summary>
        public double GetPulpwoodFuelwoodPercentage(SpeciesGroupCode species) => _pulpwoodFuelwoodPercentage.TryGetValue(species, out double v) ? v : 0.0;

        public void SetPulpwoodFuelwoodPercentage(SpeciesGroupCode species, double percentage) { _pulpwoodFuelwoodPercentage[species] = percentage; SetChanged(); }

        /// <summary>Share (0-1) of a species group's pulpwood that is waste.</summary>
        public double GetPulpWoodWasteProportion(SpeciesGroupCode species) => GetPulpWoodWastePercentage(species) * 0.01;

        /// <summary>Share (0-1) of a species group's pulpwood that is fuelwood.</summary>
        public double GetPulpwoodFuelwoodProportion(SpeciesGroupCode species) => GetPulpwoodFuelwoodPercentage(species) * 0.01;

        #endregion

        #region Validation

        /// <summary>
        /// What is wrong with the list: no timber list, negative prices, shares outside 0..100 %
        /// or bucking limits that cannot hold; empty when the list can be used.
        /// </summary>
        [Browsable(false)]
        public IList<string> ValidationErrors
        {
            get
            {
                var errors = new List<string>();
                if (_timber.Count == 0) errors.Add("The pricelist has no timber prices");
                foreach (var t in _timber) errors.AddRange(t.Validate());
                if (new[] { _pulp.Pine, _pulp.Spruce, _pulp.Birch, _pulp.Aspen, _pulp.OtherBroadleaves }.Any(p => p < 0))
                    errors.Add("Negative pulpwood price");
                if (LogCullPrice < 0 || FuelWoodPrice < 0) errors.Add("Negative price of cull or fuelwood");
                foreach (var kv in _pulpwoodWastePercentage.Concat(_pulpwoodFuelwoodPercentage))
                    if (kv.Value < 0 || kv.Value > 100) errors.Add($"{kv.Key}: pulpwood share outside 0-100 %");
                return errors;
            }
        }

        [Browsable(false)]
        public bool IsValid => ValidationErrors.Count == 0;

        #endregion

        #region Calculation

        /// <summary>
        /// True when the bucking table exists and was made from the prices the list holds now;
        /// any change of a price or limit after Calculate makes it false again.
        /// </summary>
        public bool IsPricelistCalculated() => _calculated != null && _calculatedChecksum == checksum();

        /// <summary>
        /// Bucks a stem for every species group with timber prices, both taper regions and every
        /// diameter and height class, and keeps the results. progress gets the share done (0-100).
        /// </summary>
        public void Calculate(Action<int> progress = null)
        {
            var table = new Dictionary<(SpeciesGroupCode, TaperEdgrenNylinder.EdgrenNylinderRegion), BuckingResult[,]>();
            var regions = (TaperEdgrenNylinder.EdgrenNylinderRegion[])Enum.GetValues(typeof(TaperEdgrenNylinder.EdgrenNylinderRegion));
            int total = Math.Max(1, _timber.Count * regions.Length), done = 0;
            foreach (var timber in _timber)
            {
                foreach (var region in regions)
                {
                    var cutter = new CrossCutter(timber.Species, region, this);
                    var results = new BuckingResult[MaxCalculatedDiameter - MinCalculatedDiameter + 1, MaxCalculatedHeight - MinCalculatedHeight + 1];
                    for (int d = MinCalculatedDiameter; d <= MaxCalculatedDiameter; d++)
                        for (int h = MinCalculatedHeight; h <= MaxCalculatedHeight; h++)
                            results[d - MinCalculatedDiameter, h - MinCalculatedHeight] = cutter.CalculateTreeValue(d, h, CrossCutter.DefaultMinTopDiameter);
                    table[(timber.Species, region)] = results;
                    progress?.Invoke(100 * ++done / total);
                }
            }
            _calculated = table;
            _calculatedChecksum = checksum();
        }

        /// <summary>
        /// The bucking of a stem from the calculated table (nearest diameter and height class), or
        /// bucked now when the list is not calculated or the species group has no timber prices
        /// in the table.
        /// </summary>
        public BuckingResult GetBuckingResult(SpeciesGroupCode species, TaperEdgrenNylinder.EdgrenNylinderRegion region, double diameter, double height)
        {
            if (IsPricelistCalculated() && _calculated.TryGetValue((species, region), out BuckingResult[,] results))
            {
                int d = (int)Math.Round(Math.Max(MinCalculatedDiameter, Math.Min(MaxCalculatedDiameter, diameter)));
                int h = (int)Math.Round(Math.Max(MinCalculatedHeight, Math.Min(MaxCalculatedHeight, height)));
                if (Math.Abs(d - diameter) < 0.5 + 1e-9 && Math.Abs(h - height) < 0.5 + 1e-9)
                    return results[d - MinCalculatedDiameter, h - MinCalculatedHeight];
            }
            return new CrossCutter(species, region, this).CalculateTreeValue(diameter, height, CrossCutter.DefaultMinTopDiameter);
        }

        private double checksum()
        {
            double sum = LogCullPrice * 1.31 + FuelWoodPrice * 1.37 + _pulp.Pine * 1.41 + _pulp.Spruce * 1.43 + _pulp.Birch * 1.47
                         + _pulp.Aspen * 1.53 + _pulp.OtherBroadleaves * 1.59;
            foreach (var t in _timber) t.AddToChecksum(ref sum);
            foreach (var kv in _pulpwoodWastePercentage) sum += ((int)kv.Key + 1) * kv.Value * 1.61;
            foreach (var kv in _pulpwoodFuelwoodPercentage) sum += ((int)kv.Key + 1) * kv.Value * 1.67;
            return sum;
        }

        #endregion

        #region Files and project

        /// <summary>The file the list was last saved to or loaded from, null for a list never saved alone.</summary>
        [Browsable(false)]
        public string SerializationPath { get; set; }

        /// <summary>Writes the list to a file of its own.</summary>
        public void Save(string fileName)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            using (var stream = File.Create(fileName))
                new BinaryFormatter().Serialize(stream, this);
            SerializationPath = fileName;
        }

        /// <summary>Reads a list that Save wrote.</summary>
        public static Pricelist Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                var pricelist = (Pricelist)new BinaryFormatter { Binder = new AllowedTypesBinder() }.Deserialize(stream);
                pricelist.SerializationPath = fileName;
                return pricelist;
            }
        }

        /// <summary>The price lists of the active project; empty without one.</summary>
        public static List<Pricelist> GetProjectPricelists()
        {
            if (!ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>())
                return new List<Pricelist>();
            IProject project = Service<IProjectService>.Get()?.ActiveProject;
            if (project == null) return new List<Pricelist>();
            return project.GetItems(typeof(Pricelist)).OfType<Pricelist>().ToList();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; SetChanged(); }
        }

        [Browsable(false)]
        public Guid Guid => _guid;

        public event EventHandler ItemChanged;

        public bool IsChanged() => _changed;

        public void SetSaved() => _changed = false;

        /// <summary>Marks the list changed, e.g. after an editor changed prices.</summary>
        public void SetChanged()
        {
            _changed = true;
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ProjectLoaded(IProject project)
        {
        }

        #endregion

        /// <summary>A deep copy with its own prices, the same Guid and no calculated table.</summary>
        public Pricelist Clone()
        {
            var c = (Pricelist)MemberwiseClone();
            c._timber = new TimberPricelistCollection();
            foreach (var t in _timber) c._timber.Add(t.Clone());
            c._pulp = _pulp.Clone();
            c._pulpwoodWastePercentage = new Dictionary<SpeciesGroupCode, double>(_pulpwoodWastePercentage);
            c._pulpwoodFuelwoodPercentage = new Dictionary<SpeciesGroupCode, double>(_pulpwoodFuelwoodPercentage);
            c._calculated = null;
            c._calculatedChecksum = double.NaN;
            c.ItemChanged = null;
            return c;
        }

        object ICloneable.Clone() => Clone();

        public override string ToString() => _name;
    }
}
