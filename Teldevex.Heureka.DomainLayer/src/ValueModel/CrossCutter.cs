/*
 * Bucks one stem into logs along the Edgren-Nylinder taper curve and values them with a price
 * list. From the stump (1 % of the height) upwards the stem is cut into butt, middle and top logs
 * as long as the diameter stays above each part's minimum top diameter: each log is as long as
 * the part's maximum length allows, in whole 3 dm modules (one butt log, then as many middle and
 * top logs as fit), and a piece shorter than the part's minimum length is left to the next part. What remains up to the minimum top diameter of
 * pulpwood (minDiameter, 5 cm by default) is pulpwood in pieces of at most 5.5 m; the top above it
 * is not merchantable. A species group without timber prices, or no price list at all, gives
 * pulpwood only. Volumes are under bark (m3), logs priced per m3fub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public class CrossCutter
    {
        /// <summary>Length of the per-quality arrays: one slot per QualityType value.</summary>
        public static readonly int QualityTypeCount = Enum.GetValues(typeof(QualityType)).Length;

        /// <summary>The timber log part of each quality slot; slots that are no timber map to Top.</summary>
        public static readonly TimberPricelist.LogParts[] qualityLogPart =
        {
            TimberPricelist.LogParts.Top, TimberPricelist.LogParts.Butt, TimberPricelist.LogParts.Middle, TimberPricelist.LogParts.Top,
            TimberPricelist.LogParts.Top, TimberPricelist.LogParts.Top, TimberPricelist.LogParts.Top
        };

        /// <summary>Minimum top diameter (cm) of pulpwood when the caller gives none.</summary>
        public const double DefaultMinTopDiameter = 5.0;

        /// <summary>Longest pulpwood piece, dm.</summary>
        public const double MaxPulpwoodLength = 55;

        private const double Module = 3; // dm

        private readonly SpeciesGroupCode _species;
        private readonly TaperEdgrenNylinder.EdgrenNylinderRegion _region;
        private readonly Pricelist _pricelist;

        public CrossCutter(SpeciesGroupCode species, TaperEdgrenNylinder.EdgrenNylinderRegion region, Pricelist pricelist)
        {
            _species = species;
            _region = region;
            _pricelist = pricelist;
        }

        /// <summary>
        /// Bucks a stem of the given diameter at breast height under bark (cm) and height (m);
        /// minDiameter is the smallest top diameter (cm) that is still pulpwood (0 or less uses 5 cm).
        /// </summary>
        public BuckingResult CalculateTreeValue(double diameter, double height, double minDiameter)
        {
            if (minDiameter <= 0) minDiameter = DefaultMinTopDiameter;
            var sections = new List<CrossCutSection>();
            if (diameter <= 0 || height <= 1.3)
                return new BuckingResult(0, 0, 1, sections);

            var taper = new TaperEdgrenNylinder(_region, _species, height, diameter);
            double stump = 0.01 * height;
            double volSkUb = volume(taper, 0, height);
            double heightToTop = heightAtDiameter(taper, height, minDiameter);
            if (heightToTop <= stump + 0.1)
                return new BuckingResult(0, volSkUb, 1, sections);

            TimberPricelist timber = _pricelist != null && _pricelist.Timber.Contains(_species) ? _pricelist.Timber[_species] : null;
            double[] volumePerQuality = new double[QualityTypeCount];
            double[] priceSum = new double[QualityTypeCount];
            double value = 0;
            double h = stump;
            double lastLength = 0;

            if (timber != null && timber.MinDiameterClass > 0)
            {
                foreach (TimberPricelist.LogParts part in new[] { TimberPricelist.LogParts.Butt, TimberPricelist.LogParts.Middle, TimberPricelist.LogParts.Top })
                {
                    TimberWeight w = timber.GetTimberWeight(part);
                    double minTop = Math.Max(w.MinTopDiameter, Math.Max(minDiameter, timber.MinDiameterClass));
                    double limit = Math.Min(heightToTop, heightAtDiameter(taper, height, minTop));
                    // One butt log from the stump; middle and top logs as many as fit.
                    int maxLogs = part == TimberPricelist.LogParts.Butt ? 1 : 20;
                    for (int n = 0; n < maxLogs; n++)
                    {
                        double lengthDm = Math.Floor(Math.Min(w.MaxLength, (limit - h) * 10) / Module) * Module;
                        if (lengthDm < w.MinLength) break;
                        double top = taper.GetDiameter(h + lengthDm / 10);
                        double price = timber.GetPrice(part, top);
                        if (price <= 0) break;
                        var quality = (QualityType)((int)QualityType.ButtLog + (int)part);
                        double vol = volume(taper, h, h + lengthDm / 10);
                        volumePerQuality[(int)quality] += vol;
                        priceSum[(int)quality] += vol * price;
                        value += vol * price;
                        sections.Add(new CrossCutSection
                        {
                            SpeciesGroup = _species, Quality = quality, StartHeight = h, Length = lengthDm, TopDiameter = top, Volume = vol,
                            TimberProportion = 1 - (w.PulpwoodPercentage + w.LogCullPercentage + w.FuelWoodPercentage) * 0.01,
                            PulpProportion = w.PulpwoodPercentage * 0.01, CullProportion = w.LogCullPercentage * 0.01,
                            FuelWoodProportion = w.FuelWoodPercentage * 0.01, Value = vol * price
                        });
                        lastLength = lengthDm;
                        h += lengthDm / 10;
                    }
                }
            }

            double pulpPrice = _pricelist?.Pulp.GetPulpwoodPrice(_species) ?? 0;
            double waste = _pricelist?.GetPulpWoodWasteProportion(_species) ?? 0;
            double fuel = _pricelist?.GetPulpwoodFuelwoodProportion(_species) ?? 0;
            while (heightToTop - h > 0.05)
            {
                double lengthM = Math.Min(MaxPulpwoodLength / 10, heightToTop - h);
                double vol = volume(taper, h, h + lengthM);
                volumePerQuality[(int)QualityType.Pulp] += vol;
                value += vol * pulpPrice;
                sections.Add(new CrossCutSection
                {
                    SpeciesGroup = _species, Quality = QualityType.Pulp, StartHeight = h, Length = lengthM * 10,
                    TopDiameter = taper.GetDiameter(h + lengthM), Volume = vol,
                    PulpProportion = Math.Max(0, 1 - waste - fuel), CullProportion = waste, FuelWoodProportion = fuel, Value = vol * pulpPrice
                });
                lastLength = lengthM * 10;
                h += lengthM;
            }

            double volFub5cm = volumePerQuality.Sum();
            double[] timberPrice = new double[QualityTypeCount];
            for (int i = 0; i < QualityTypeCount; i++)
                timberPrice[i] = volumePerQuality[i] > 0 ? priceSum[i] / volumePerQuality[i] : 0;
            double pTop = volSkUb > 0 ? Math.Max(0, (volSkUb - volFub5cm) / volSkUb) : 1;
            double merchLength = (heightToTop - stump) * 10;
            double lastCut = merchLength > 0 ? lastLength / merchLength : 0;
            return new BuckingResult(value, pTop, 0, 0, 0, lastCut, volumePerQuality, timberPrice, volFub5cm, volSkUb, sections);
        }

        /// <summary>Volume under bark (m3) between two heights (m), in 0.1 m slices.</summary>
        private static double volume(TaperEdgrenNylinder taper, double from, double to)
        {
            double v = 0;
            int steps = Math.Max(1, (int)Math.Ceiling((to - from) / 0.1));
            double dh = (to - from) / steps;
            for (int i = 0; i < steps; i++)
            {
                double d = Math.Max(0, taper.GetDiameter(from + (i + 0.5) * dh)) / 100.0;
                v += Math.PI / 4 * d * d * dh;
            }
            return v;
        }

        /// <summary>The height (m) where the stem's diameter falls to the given one; 0 when it is thinner at the stump.</summary>
        private static double heightAtDiameter(TaperEdgrenNylinder taper, double height, double diameter)
        {
            if (taper.GetDiameter(0.01 * height) < diameter) return 0;
            double lo = 0.01 * height, hi = height;
            for (int i = 0; i < 40; i++)
            {
                double mid = 0.5 * (lo + hi);
                if (taper.GetDiameter(mid) >= diameter) lo = mid; else hi = mid;
            }
            return lo;
        }
    }
}
