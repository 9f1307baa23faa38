/*
 * Provides the per-species thinning rows of one configuration as a bindable list, which also
 * serves as an IThinningConfiguration by exposing itself as its species configurations. Custom
 * serialization writes a version, then the row count, then each row, and the deserialization
 * constructor reads them back in that order. Clone copies each row through its own Clone, and
 * equality compares rows position by position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    [Serializable]
    public class ThinningPerSpeciesList : BindingList<ThinningPerSpecies>, ISerializable, ICloneable,
                                          IThinningConfiguration, IEquatable<ThinningPerSpeciesList>
    {
        public ThinningPerSpeciesList()
        {
        }

        /// <summary>
        /// The version is read but not checked. The count must come before the rows, matching
        /// GetObjectData.
        /// </summary>
        public ThinningPerSpeciesList(SerializationInfo info, StreamingContext context)
        {
            info.GetInt32("Version");

            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                int n = reader.ReadInt32();

                for (int i = 0; i < n; i++)
                {
                    ThinningPerSpecies value = (ThinningPerSpecies) reader.ReadObject();
                    Add(value);
                }
            }
        }

        public bool IsEmpty
        {
            get { return !this.Any(); }
        }

        /// <summary>
        /// Adds a row only when the list is empty. TreatmentType.Thinning gets the thinning
        /// default, and any other type gets the selection default. The lock on this list makes the
        /// emptiness check and the Add a single step for callers that lock on the same object.
        /// </summary>
        public void AddDefaultSettingToEmptyConfiguration(TreatmentType type)
        {
            lock (this)
            {
                if (IsEmpty)
                {
                    Add(type == TreatmentType.Thinning
                            ? ThinningPerSpecies.GetDefaultForThinning()
                            : ThinningPerSpecies.GetDefaultForSelection());
                }
            }
        }

        /// <summary>
        /// Layout: Version 1, then Count, then each row in list order, all written through a
        /// SerializationWriter that is added to info at the end.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", 1);

            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write(Count);

                foreach (ThinningPerSpecies value in this)
                {
                    writer.WriteObject(value);
                }

                writer.AddToInfo(info);
            }
        }

        public ThinningPerSpeciesList Clone()
        {
            ThinningPerSpeciesList clone = new ThinningPerSpeciesList();

            foreach (ThinningPerSpecies species in this)
            {
                clone.Add(species.Clone());
            }
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Returns the list itself, not a copy, so later changes to the list show up through this
        /// property.
        /// </summary>
        public IEnumerable<IThinningConfigurationSpecies> SpeciesConfigurations
        {
            get { return this; }
        }

        public void AddSpecies(IEnumerable<ThinningPerSpecies> list)
        {
            foreach (ThinningPerSpecies spSet in list)
            {
                Add(spSet);
            }
        }

        public override bool Equals(object obj)
        {
            ThinningPerSpeciesList list = obj as ThinningPerSpeciesList;

            return list != null && Equals(list);
        }

        public override string ToString()
        {
            return string.Join("\r\n", this);
        }

        /// <summary>
        /// Order matters: the same rows in a different order are not equal.
        /// </summary>
        public bool Equals(ThinningPerSpeciesList other)
        {
            if (Count != other.Count)
            {
                return false;
            }

            for (int i = 0; i < Count; i++)
            {
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
