/*
 * Holds a 3×3 table of fractions, one for each pair of species present before and species to
 * plant, drawn from pine, spruce and southern broadleaf. The table can be edited through a
 * designer editor, cloned and serialized. The static Keys list fixes both the table's keys and the
 * numeric names used when saving, so the constructors and the serialization pair all walk it.
 * Writes go through a range-checked indexer that raises PropertyChanged only when a value actually
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    [Serializable]
    [EditorAttribute(typeof(SpeciesToPlantPetterssonEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class SpeciesToPlantPettersson : ICloneable, ISerializable, INotifyPropertyChanged
    {
        #region Public members

        public static readonly SpeciesGroupCode[] PlantSpecies =
        { 
            SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce, SpeciesGroupCode.SouthernBroadleaf 
        };

        #endregion


        #region Internal static fields

        /// <summary>
        /// Static initializers run in textual order, so PlantSpecies must stay declared above this
        /// line. Keys ends up with nine entries, the species before as the outer loop: Pine→Pine,
        /// Pine→Spruce, Pine→SouthernBroadleaf, Spruce→Pine and so on.
        /// </summary>
        internal static ReadOnlyCollection<Index> Keys = initKeys();

        #endregion


        #region Private members

        private Dictionary<Index, double> _schema;

        #endregion

        #region Private static methods

        private static ReadOnlyCollection<Index> initKeys()
        {
            List<Index> l = new List<Index>();
            foreach (SpeciesGroupCode speciesBefore in PlantSpecies)
            {
                foreach (SpeciesGroupCode speciesAfter in PlantSpecies)
                {
                    l.Add(new Index(speciesBefore, speciesAfter));
                }

            }
            return l.AsReadOnly();
        }

        #endregion


        #region Constructors

        public SpeciesToPlantPettersson() : base()
        {
            this._schema = new Dictionary<Index, double>();
            foreach (Index key in Keys)
            {
                // By default, keeping pine or spruce gets 0.95 and southern broadleaf is added at
                // 0.05, while southern broadleaf keeps 1.0. Every before-species row therefore
                // sums to 1.0; the Pine row, for example, is 0.95 + 0.0 + 0.05.
                if (key.SpeciesBefore == key.SpeciesToPlant)
                {
                    this._schema.Add(key, (key.SpeciesBefore == SpeciesGroupCode.SouthernBroadleaf ? 1.0 : 0.95));
                }
                else
                {
                    this._schema.Add(key, (key.SpeciesToPlant == SpeciesGroupCode.SouthernBroadleaf ? 0.05 : 0.0));
                }

            }
        }

        private SpeciesToPlantPettersson(SpeciesToPlantPettersson original) : base()
        {
            this._schema = new Dictionary<Index, double>();
            foreach (Index key in Keys)
            {
                this._schema.Add(key, original[key]);
            }
            // The copy starts with the same PropertyChanged subscribers the original had at copy
            // time.
            if (original.PropertyChanged != null)
                this.PropertyChanged = (PropertyChangedEventHandler)original.PropertyChanged.Clone();
        }

        /// <summary>
        /// Chaining to the default constructor fills every key with the defaults first. A null
        /// info, or a member count other than nine, leaves those defaults in place, and any entry
        /// whose name is not an integer is skipped.
        /// </summary>
        private SpeciesToPlantPettersson(SerializationInfo info, StreamingContext context) : this()
        {
            if (info == null)
                return;
            if (info.MemberCount != Keys.Count)
                return;
            SerializationInfoEnumerator ie = info.GetEnumerator();
            while (ie.MoveNext())
            {
                SerializationEntry entry = ie.Current;
                int i;
                if (int.TryParse(entry.Name, out i))
                {
                    // Entry names are positions in Keys as written by GetObjectData. Reordering
                    // PlantSpecies or the loops in initKeys would therefore map saved values onto
                    // different species pairs.
                    this._schema[Keys[i]] = info.GetDouble(entry.Name);
                }
            }
        }

        #endregion

        #region Public methods

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Internal methods

        internal double this[Index index]
        {
            get { return this._schema[index]; }
            set
            {
                // Values outside 0..1 throw before anything is stored. A pair outside PlantSpecies
                // has no entry, so both get and set throw KeyNotFoundException from the
                // dictionary.
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException("Fraction must be between 0 and 1");
                double d = (double)this._schema[index];
                this._schema[index] = value;
                if (d != value)
                    NotifyPropertyChanged("SpeciesToPlantPettersson");
            }
        }

        #endregion


        #region Public properties

        public double this[SpeciesGroupCode speciesBefore, SpeciesGroupCode speciesToPlant]
        {
            get { return this[new Index(speciesBefore, speciesToPlant)]; }
            set { this[new Index(speciesBefore, speciesToPlant)] = value; }
        }

        #endregion


        #region Event handling

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Private help classes

        /// <summary>
        /// The dictionary key of the table. It overrides no equality members, so lookups rely on
        /// the default value-type comparison of its two species fields.
        /// </summary>
        [Serializable]
        internal struct Index
        {
            private SpeciesGroupCode _speciesBefore;

            public SpeciesGroupCode SpeciesBefore
            {
                get { return _speciesBefore; }
            }

            private SpeciesGroupCode _speciesToPlant;

            public SpeciesGroupCode SpeciesToPlant
            {
                get { return _speciesToPlant; }
            }

            internal Index(SpeciesGroupCode speciesBefore, SpeciesGroupCode speciesToPlant)
            {
                this._speciesBefore = speciesBefore;
                this._speciesToPlant = speciesToPlant;
            }
        }
        #endregion


        #region ICloneable Members

        public SpeciesToPlantPettersson Clone()
        {
            return new SpeciesToPlantPettersson(this);
        }

        #endregion
        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
        #region ISerializable Members

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true), System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) return;
            // Writes one double per key, named by its position in Keys: "0" for Pine→Pine through
            // "8" for SouthernBroadleaf→SouthernBroadleaf.
            for (int i = 0; i < Keys.Count; i++)
            {
                info.AddValue(i.ToString(), this._schema[Keys[i]]);
            }
        }
        #endregion
    }
}
