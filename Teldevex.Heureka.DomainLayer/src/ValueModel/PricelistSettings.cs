/*
 * Which price list the cost control table uses for which treatments: final fellings, young stand
 * treatments (cleaning, planting, soil preparation and the like) and all other fellings
 * (thinnings). The lists themselves are project items; a table read from a file holds only their
 * Guids and names until ResolvePricelistReferences finds the project's instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable]
    public class PricelistSettings : ISerializable, ICloneable
    {
        private Pricelist _finalFelling, _ordinaryYoungStand, _otherThinnings;
        private (Guid, string)[] _pending;

        public PricelistSettings()
        {
        }

        protected PricelistSettings(SerializationInfo info, StreamingContext context)
        {
            using (var reader = SerializationReader.GetReader(info))
            {
                _pending = new (Guid, string)[3];
                for (int i = 0; i < 3; i++)
                {
                    string guid = (string)reader.ReadObject();
                    string name = (string)reader.ReadObject();
                    _pending[i] = (guid == null ? Guid.Empty : new Guid(guid), name);
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                for (int i = 0; i < 3; i++)
                {
                    Pricelist p = slot(i);
                    (Guid, string)? pending = p == null && _pending != null ? _pending[i] : ((Guid, string)?)null;
                    writer.WriteObject(p != null ? p.Guid.ToString() : pending.HasValue && pending.Value.Item1 != Guid.Empty ? pending.Value.Item1.ToString() : null);
                    writer.WriteObject(p != null ? p.Name : pending?.Item2);
                }
                writer.AddToInfo(info);
            }
        }

        private Pricelist slot(int i) => i == 0 ? _finalFelling : i == 1 ? _ordinaryYoungStand : _otherThinnings;

        public Pricelist PricelistFinalFelling { get => _finalFelling; set { _finalFelling = value; clearPending(0); } }
        public Pricelist PricelistOrdinaryYoungStand { get => _ordinaryYoungStand; set { _ordinaryYoungStand = value; clearPending(1); } }
        public Pricelist PricelistOtherThinnings { get => _otherThinnings; set { _otherThinnings = value; clearPending(2); } }

        private void clearPending(int i)
        {
            if (_pending != null) _pending[i] = (Guid.Empty, null);
        }

        /// <summary>True when each of the three slots holds a price list.</summary>
        public bool HasPricelist() => _finalFelling != null && _ordinaryYoungStand != null && _otherThinnings != null;

        /// <summary>
        /// Puts the project's instances in the slots a read table names, by Guid or else by name;
        /// a slot whose list is not in the project stays empty.
        /// </summary>
        public void ResolvePricelistReferences(IEnumerable<Pricelist> pricelists)
        {
            var all = pricelists?.ToList() ?? new List<Pricelist>();
            Pricelist find(Pricelist current, (Guid, string) stored)
            {
                if (current != null)
                    return all.FirstOrDefault(p => p.Guid == current.Guid) ?? all.FirstOrDefault(p => p.Name == current.Name) ?? current;
                if (stored.Item1 == Guid.Empty && stored.Item2 == null) return null;
                return all.FirstOrDefault(p => p.Guid == stored.Item1) ?? all.FirstOrDefault(p => p.Name == stored.Item2);
            }
            var pending = _pending ?? new (Guid, string)[3];
            _finalFelling = find(_finalFelling, pending[0]);
            _ordinaryYoungStand = find(_ordinaryYoungStand, pending[1]);
            _otherThinnings = find(_otherThinnings, pending[2]);
            _pending = null;
        }

        /// <summary>The slot for a treatment: final fellings, young stand treatments, or the rest.</summary>
        public Pricelist GetPricelist(TreatmentType treatment)
        {
            if (TreatmentCollection.IsFinalFelling(treatment)) return _finalFelling;
            const TreatmentType youngStand = TreatmentType.Cleaning | TreatmentType.Planting | TreatmentType.SoilPreparation |
                                             TreatmentType.Sowing | TreatmentType.NaturalRegeneration | TreatmentType.Fencing |
                                             TreatmentType.Pruning | TreatmentType.ExtensiveRegeneration;
            if ((treatment & youngStand) != 0 && (treatment & (TreatmentType.Thinning | TreatmentType.OtherFelling | TreatmentType.Selection)) == 0)
                return _ordinaryYoungStand;
            return _otherThinnings;
        }

        public PricelistSettings Clone()
        {
            var c = (PricelistSettings)MemberwiseClone();
            c._pending = _pending?.ToArray();
            return c;
        }

        object ICloneable.Clone() => Clone();
    }

    public static class PricelistControlCategoryExtensions
    {
        /// <summary>
        /// The price list the category's cost control table uses for the treatment. With
        /// useDefaultValuesIfMissing a category without a cost table takes the default category's,
        /// and an empty slot falls back to another slot; otherwise an empty slot gives null.
        /// </summary>
        public static Pricelist GetPricelist(this IControlCategory controlCategory, TreatmentType treatment, bool useDefaultValuesIfMissing = true)
        {
            if (controlCategory == null) return null;
            var table = controlCategory.GetControlTable(typeof(CostControlTable), useDefaultValuesIfMissing) as CostControlTable;
            if (table == null) return null;
            Pricelist p = table.PricelistSettings.GetPricelist(treatment);
            if (p != null || !useDefaultValuesIfMissing) return p;
            return table.PricelistFinalFelling ?? table.PricelistOtherThinnings ?? table.PricelistOrdinaryYoungStand;
        }
    }
}
