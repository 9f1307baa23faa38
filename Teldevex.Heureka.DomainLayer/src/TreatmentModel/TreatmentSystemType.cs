using System;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Converter som hanterar namnen för TreatmentSystemType. Hittas i properties
    /// </summary>
    class TreatmentSystemTypeConverter : ResourceEnumConverter
    {
        /// <summary>
        /// Passes the enum type and the domain layer's resource manager to the base converter, so
        /// each TreatmentSystemType member's display text is looked up in these resources rather
        /// than shown as the raw member name.
        /// </summary>
        public TreatmentSystemTypeConverter()
            : base(typeof(TreatmentSystemType), Resources.ResourceManager)
        {
        }
    }

    /// <summary>
    /// Enumereation av skötselsystem som finns i Heureka.
    /// </summary>
    [TypeConverterAttribute(typeof(TreatmentSystemTypeConverter))]
    public enum TreatmentSystemType
    {
        /// <summary>
        /// Ej angivet
        /// </summary>
        None,
        /// <summary>
        /// Hyggesfritt
        /// </summary>
        Unmanaged,

        /// <summary>
        /// Likåldrigt
        /// </summary>
        EvenAged,

        /// <summary>
        /// Kontinuitet
        /// </summary>
        Continuous
    }

}
