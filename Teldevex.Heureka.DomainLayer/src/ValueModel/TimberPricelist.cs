/*
 * The timber part of a price list for one species group: a price per diameter class for each of
 * the three log parts (butt, middle and top log), and per log part the bucking limits (minimum top
 * diameter, minimum and maximum length) and the shares of a log's volume that go to pulpwood, cull
 * and fuelwood instead of timber. A log is priced by the largest diameter class that its top
 * diameter reaches; a log thinner than the smallest class is no timber.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable]
    public class TimberPricelist : ICloneable
    {
        /// <summary>The three timber log parts of a stem, from the stump upwards.</summary>
        [TypeConverter(typeof(LogPartsConverter))]
        public enum LogParts
        {
            Butt = 0,
            Middle = 1,
            Top = 2
        }

        private SortedDictionary<int, WeightedTimberPrice> _prices = new SortedDictionary<int, WeightedTimberPrice>();
        private TimberWeight[] _weights;

        public TimberPricelist(SpeciesGroupCode species)
        {
            Species = species;
            _weights = new[]
            {
                new TimberWeight(LogParts.Butt, 14, 34, 55),
                new TimberWeight(LogParts.Middle, 14, 34, 55),
                new TimberWeight(LogParts.Top, 12, 31, 55)
            };
        }

        public SpeciesGroupCode Species { get; private set; }

        /// <summary>
        /// The prices of one diameter class (cm, the lower limit of the class); a class not yet in
        /// the list is added with zero prices.
        /// </summary>
        public WeightedTimberPrice this[int diameterClass]
        {
            get
            {
                if (!_prices.TryGetValue(diameterClass, out WeightedTimberPrice price))
                {
                    price = new WeightedTimberPrice(diameterClass);
                    _prices.Add(diameterClass, price);
                }
                return price;
            }
        }

        /// <summary>The diameter classes in rising order.</summary>
        public IEnumerable<WeightedTimberPrice> Prices => _prices.Values;

        public bool ContainsDiameterClass(int diameterClass) => _prices.ContainsKey(diameterClass);

        public void RemoveDiameterClass(int diameterClass) => _prices.Remove(diameterClass);

        /// <summary>The smallest diameter class with a price, or 0 without any.</summary>
        public int MinDiameterClass => _prices.Count == 0 ? 0 : _prices.Keys.First();

        public TimberWeight GetTimberWeight(LogParts part) => _weights[(int)part];

        /// <summary>
        /// Price per m3fub of a log of the given part with the given top diameter under bark (cm):
        /// the price of the largest class at or below the diameter, 0 below the smallest class.
        /// </summary>
        public double GetPrice(LogParts part, double topDiameter)
        {
            WeightedTimberPrice found = null;
            foreach (var p in _prices.Values)
            {
                if (p.DiameterClass > topDiameter + 1e-9) break;
                found = p;
            }
            return found?.GetPrice(part) ?? 0.0;
        }

        /// <summary>
        /// Error texts for prices below zero, shares outside 0..100 % or adding up to more than
        /// 100 %, and lengths where the minimum exceeds the maximum; empty when valid.
        /// </summary>
        public IEnumerable<string> Validate()
        {
            foreach (var p in _prices.Values)
            {
                if (p.ButtLogPrice < 0 || p.MiddleLogPrice < 0 || p.TopLogPrice < 0)
                    yield return $"{Species}: negative timber price in diameter class {p.DiameterClass}";
            }
            foreach (var w in _weights)
            {
                foreach (var share in new[] { w.PulpwoodPercentage, w.LogCullPercentage, w.FuelWoodPercentage })
                    if (share < 0 || share > 100)
                        yield return $"{Species}: share of the {w.Part} log outside 0-100 %";
                if (w.PulpwoodPercentage + w.LogCullPercentage + w.FuelWoodPercentage > 100)
                    yield return $"{Species}: shares of the {w.Part} log add up to more than 100 %";
                if (w.MinLength <= 0 || w.MinLength > w.MaxLength)
                    yield return $"{Species}: log lengths of the {w.Part} log are not valid";
                if (w.MinTopDiameter <= 0)
                    yield return $"{Species}: minimum top diameter of the {w.Part} log must be above zero";
            }
        }

        public TimberPricelist Clone()
        {
            var c = (TimberPricelist)MemberwiseClone();
            c._prices = new SortedDictionary<int, WeightedTimberPrice>(_prices.ToDictionary(kv => kv.Key, kv => kv.Value.Clone()));
            c._weights = _weights.Select(w => w.Clone()).ToArray();
            return c;
        }

        object ICloneable.Clone() => Clone();

        /// <summary>A fingerprint of every price and limit, for telling whether a list changed.</summary>
        internal void AddToChecksum(ref double sum)
        {
            sum += (int)Species * 7.0;
            foreach (var p in _prices.Values)
                sum += p.DiameterClass * 0.37 + p.ButtLogPrice * 1.01 + p.MiddleLogPrice * 1.03 + p.TopLogPrice * 1.07;
            foreach (var w in _weights)
                sum += w.MinTopDiameter * 1.11 + w.MinLength * 1.13 + w.MaxLength * 1.17 + w.PulpwoodPercentage * 1.19
                       + w.LogCullPercentage * 1.23 + w.FuelWoodPercentage * 1.29;
        }

        public override string ToString() => Species.ToString();
    }

    /// <summary>Timber prices (SEK/m3fub) of one diameter class, one per log part.</summary>
    [Serializable]
    public class WeightedTimberPrice : ICloneable
    {
        public WeightedTimberPrice(int diameterClass)
        {
            DiameterClass = diameterClass;
        }

        /// <summary>Lower limit of the class, top diameter under bark in cm.</summary>
        public int DiameterClass { get; private set; }

        public double ButtLogPrice { get; set; }
        public double MiddleLogPrice { get; set; }
        public double TopLogPrice { get; set; }

        public double GetPrice(TimberPricelist.LogParts part)
        {
            switch (part)
            {
                case TimberPricelist.LogParts.Butt: return ButtLogPrice;
                case TimberPricelist.LogParts.Middle: return MiddleLogPrice;
                default: return TopLogPrice;
            }
        }

        public WeightedTimberPrice Clone() => (WeightedTimberPrice)MemberwiseClone();
        object ICloneable.Clone() => Clone();

        public override string ToString() => $"{DiameterClass}: {ButtLogPrice}/{MiddleLogPrice}/{TopLogPrice}";
    }

    /// <summary>
    /// Bucking limits of one log part (top diameter in cm, lengths in dm) and the percentages of
    /// its volume that count as pulpwood, cull and fuelwood rather than timber.
    /// </summary>
    [Serializable]
    public class TimberWeight : ICloneable
    {
        public TimberWeight(TimberPricelist.LogParts part, double minTopDiameter, double minLength, double maxLength)
        {
            Part = part;
            MinTopDiameter = minTopDiameter;
            MinLength = minLength;
            MaxLength = maxLength;
        }

        public TimberPricelist.LogParts Part { get; private set; }
        public double MinTopDiameter { get; set; }
        public double MinLength { get; set; }
        public double MaxLength { get; set; }
        public double PulpwoodPercentage { get; set; }
        public double LogCullPercentage { get; set; }
        public double FuelWoodPercentage { get; set; }

        public TimberWeight Clone() => (TimberWeight)MemberwiseClone();
        object ICloneable.Clone() => Clone();
    }

    /// <summary>The timber lists of a price list, one per species group and looked up by it.</summary>
    [Serializable]
    public class TimberPricelistCollection : KeyedCollection<SpeciesGroupCode, TimberPricelist>
    {
        protected override SpeciesGroupCode GetKeyForItem(TimberPricelist item) => item.Species;

        public bool ContainsKey(SpeciesGroupCode species) => Contains(species);
    }
}
