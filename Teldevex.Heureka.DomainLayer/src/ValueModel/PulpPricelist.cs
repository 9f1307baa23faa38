using System;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    /// <summary>
    /// Pulpwood prices (SEK/m3fub) by the assortments pulp mills buy: pine, spruce, birch, aspen and
    /// other broadleaves. Contorta and larch sell as pine; oak, beech and the other broadleaf
    /// groups as other broadleaves. A new list holds no prices: the user enters them.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PulpPricelist : ICloneable
    {
        public double Pine { get; set; }
        public double Spruce { get; set; }
        public double Birch { get; set; }
        public double Aspen { get; set; }
        public double OtherBroadleaves { get; set; }

        public double GetPulpwoodPrice(SpeciesGroupCode species)
        {
            switch (species)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    return Pine;
                case SpeciesGroupCode.Spruce:
                    return Spruce;
                case SpeciesGroupCode.Birch:
                    return Birch;
                case SpeciesGroupCode.Aspen:
                    return Aspen;
                default:
                    return OtherBroadleaves;
            }
        }

        public PulpPricelist Clone() => (PulpPricelist)MemberwiseClone();

        public override string ToString() => $"{Pine}/{Spruce}/{Birch}/{Aspen}/{OtherBroadleaves}";
        object ICloneable.Clone() => Clone();
    }
}
