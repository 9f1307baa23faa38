/*
 * Specializes the generic species collection base for Int32 values and ties it to the Int32
 * species type converter. Each constructor and the serialization method only forward to the base.
 */
using System;
using System.Runtime.Serialization;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    [Serializable()]
    [System.ComponentModel.TypeConverter(typeof(SpeciesCollectionConverter<Int32>))]
    public class SpeciesIntCollection : SpeciesCollectionBase<Int32>
    {
        /// <summary>
        /// Creates an empty species collection with all values 0
        /// </summary>
        public SpeciesIntCollection()
            : base(0)
        {
            
        }

        public SpeciesIntCollection(Int32 defaultValue)
            : base(defaultValue)
        {
        }

        /// <summary>
        /// The species and values arrays are passed unchanged to the base, which pairs them.
        /// </summary>
        public SpeciesIntCollection(SpeciesGroupCode[] species, Int32[] values)
            :base(species,values)
        {
        }

        /// <summary>
        /// Deserialization constructor; it restores state through the base, matching what
        /// GetObjectData writes.
        /// </summary>
        public SpeciesIntCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Declared with new, so it hides rather than overrides the base method; a call through a
        /// base-typed reference bypasses this one.
        /// </summary>
        public new void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

    }
}
