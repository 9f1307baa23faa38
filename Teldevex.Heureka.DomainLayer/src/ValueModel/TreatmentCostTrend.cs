/*
 * Records a price trend factor for one treatment type at a given year and compares or hashes
 * instances by those three properties. Both serialization directions are delegated to
 * PropertySerializer, so the constructor and GetObjectData must keep using the same helper.
 */
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable]
    public class TreatmentCostTrend : ISerializable, IEquatable<TreatmentCostTrend>
    {
        public TreatmentCostTrend(TreatmentCostTrendType type, double year, double factor)
        {
            this.Treatment = type;
            this.Year = year;
            this.PriceTrendFactor = factor;
        }

        public TreatmentCostTrend(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Deserialize(this, info);
        }

        public TreatmentCostTrendType Treatment { get; set; }
        public double Year { get; set; }
        public double PriceTrendFactor { get; set; }

        public bool Equals(TreatmentCostTrend other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            return this.Treatment == other.Treatment && this.Year.Equals(other.Year) && this.PriceTrendFactor.Equals(other.PriceTrendFactor);
        }

        public override bool Equals(object obj)
        {
            // The as cast turns null or any other type into null, which the typed overload then
            // rejects.
            return this.Equals(obj as TreatmentCostTrend);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 before each XOR mixes the three hashes, and unchecked lets the
            // product wrap on overflow instead of throwing. The hash uses the same members as
            // Equals, so changing a property while the object is a dictionary key loses it.
            unchecked
            {
                int hash = this.Treatment.GetHashCode();
                hash = (hash * 397) ^ this.Year.GetHashCode();
                hash = (hash * 397) ^ this.PriceTrendFactor.GetHashCode();
                return hash;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Serialize(this, info);
        }

        public override string ToString()
        {
            return Treatment.ToString() + " " + Year.ToString() + " " + PriceTrendFactor.ToString();
        }
    }
}
