/*
 * Specializes the generic species collection base for double values and ties it to the double
 * species type converter. Every constructor and the serialization method only forward to the base.
 */
using System;
using System.Runtime.Serialization;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    [Serializable()]
    [System.ComponentModel.TypeConverter(typeof(SpeciesCollectionConverter<Double>))]
    public class SpeciesDoubleCollection : SpeciesCollectionBase<Double>
    {
        /// <summary>
        /// Creates an empty species collection with all values 0
        /// </summary>
        public SpeciesDoubleCollection()
            : base(0.0)
        {

        }

        /// <summary>
        /// The integer default is widened to double, so 3 stores 3.0 for every species.
        /// </summary>
        public SpeciesDoubleCollection(Int32 defaultValue)
            : base((double)defaultValue)
        {
        }

        public SpeciesDoubleCollection(SpeciesGroupCode[] species, Double[] values)
            : base(species, values)
        {
        }

        /// <summary>
        /// Deserialization constructor; it reads state through the base, matching what
        /// GetObjectData writes.
        /// </summary>
        public SpeciesDoubleCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Declared with new, so it hides the base method instead of overriding it, and a call
        /// through a base-typed reference runs the base version directly.
        /// </summary>
        public new void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
