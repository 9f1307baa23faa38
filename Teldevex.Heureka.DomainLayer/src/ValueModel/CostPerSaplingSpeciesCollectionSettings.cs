/*
 * Holds one cost per sapling for each species group in a SpeciesCollection and exposes it through
 * two indexers and a named property per species group for property-grid editing. The named setters
 * reject negative costs and pass each change to ChangeProperty from UndoablePropertyChangedBase,
 * while the indexers write straight into the collection. Custom serialization stores each slot
 * under its integer index as the entry name, and the deserialization constructor parses those
 * names back into the same slots. Equality compares every species value, and Clone gives the copy
 * a collection of its own.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
	/// <summary>
	/// [Serializable] together with ISerializable means GetObjectData is used when writing and the
	/// protected constructor taking SerializationInfo when reading, so the two must agree on entry
	/// names and value types.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(DefaultValueObjectConverter))]
	public class CostPerSaplingSpeciesCollectionSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
	{
		/// <summary>
		/// The default is handed straight to the SpeciesCollection constructor; the negative check
		/// made by the named setters is not applied to it.
		/// </summary>
		public CostPerSaplingSpeciesCollectionSettings(double defaultValue)
		{
            _speciesCollection = new SpeciesCollection(defaultValue);
		}

		#region Serialization and deserialization

		/// <summary>
		/// Rebuilds the costs from the entries GetObjectData wrote; this constructor is used
		/// instead of the public one, so no default value reaches it.
		/// </summary>
		protected CostPerSaplingSpeciesCollectionSettings(SerializationInfo info, StreamingContext context)
		{
			// When info is null nothing is built and the collection field is left unassigned.
			if (info != null)
            {
                // Starts from a collection made with its parameterless constructor, so any slot
                // with no matching entry keeps whatever that constructor gives it.
                _speciesCollection = new SpeciesCollection();
				SerializationInfoEnumerator infoEnumerator = info.GetEnumerator();
				while (infoEnumerator.MoveNext())
				{
					SerializationEntry current = infoEnumerator.Current;
					int returnvalue;
					// Entries are handled in enumeration order, so a non-numeric entry met after
					// numeric ones replaces the values they already restored with 2.5.
					if(Int32.TryParse(current.Name, out returnvalue))
					{
						// Numeric names are the slot indices written by GetObjectData, so an entry
						// named "3" is read as a double back into slot 3.
						_speciesCollection[returnvalue] = info.GetDouble(current.Name);
					}
					else //For backward compatibility
					{
						// A name that does not parse gives no slot, so such an entry writes 2.5
						// into every species.
						foreach (SpeciesGroupCode spc in SpeciesCollection.Keys)
						{
							// This literal is applied directly; the default passed to the public
							// constructor plays no part during deserialization.
							_speciesCollection[spc] = 2.5; // Default value 2.5 SEK/sapling 
						}
					}
				}
			}
		}
        #endregion

        #region Private data members
        /// <summary>
        /// The single store for all costs: the indexers, named properties, ToString, Equals, Clone
        /// and GetObjectData all read or write through this instance.
        /// </summary>
        private SpeciesCollection _speciesCollection;
        #endregion Private data members

        #region Public property int indexer (so square brackets indexing can be used)
        /// <summary>
        /// Browsable(false) keeps the indexers out of the property grid, so only the named
        /// properties are shown for editing there.
        /// </summary>
        [Browsable(false)]
        public double this[SpeciesGroupCode sp]
        {
            get
            {
                // The enum value is cast to its integer and used as the slot index, so this
                // indexer and the int indexer reach the same slots.
                return _speciesCollection[(int)sp];
            }
            set
            {
                // Writes go straight into the collection, without the negative check or the
                // ChangeProperty call that the named setters make.
                _speciesCollection[(int)sp] = value;
            }
        }
        /// <summary>
        /// Takes the raw slot index, the same integer that GetObjectData uses as the entry name for
        /// that slot.
        /// </summary>
        [Browsable(false)]
        public double this[int i]
        {
            get
            {
                return _speciesCollection[i];
            }
            set
            {
                _speciesCollection[i] = value;
            }
        }
        #endregion

        #region Public properties for each tree species

        #region Aspen
        /// <summary>
        /// Each named property below follows this same pattern; only the species key and the
        /// property name passed on change.
        /// </summary>
        [Description("Aspen")]
        public double Aspen
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.Aspen];
            }
            set
            {
                // Assigning the value already stored does nothing, so for example setting 2.5 over
                // 2.5 raises no exception and makes no ChangeProperty call.
                if (value != _speciesCollection[SpeciesGroupCode.Aspen])
                {
                    // Zero is accepted; only values below 0.0 throw, and the collection is left
                    // unchanged when they do.
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    // The old value is read before the overwrite so ChangeProperty receives the
                    // previous cost together with the new one and the property's own name.
                    double oldValue = _speciesCollection[SpeciesGroupCode.Aspen];
                    _speciesCollection[SpeciesGroupCode.Aspen] = value;
                    ChangeProperty(ref oldValue, value, "Aspen");
                }
            }
        }
        #endregion

        #region Beech
        [Description("Beech")]
        public double Beech
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.Beech];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.Beech])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.Beech];
                    _speciesCollection[SpeciesGroupCode.Beech] = value;
                    ChangeProperty(ref oldValue, value, "Beech");
                }
            }
        }
        #endregion

        #region Birch
        [Description("Birch")]
        public double Birch
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.Birch];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.Birch])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.Birch];
                    _speciesCollection[SpeciesGroupCode.Birch] = value;
                    ChangeProperty(ref oldValue, value, "Birch");
                }
            }
        }
        #endregion

        #region Broadleaf
        /// <summary>
        /// Broadleaf is stored under SpeciesGroupCode.OtherBroadleaf, not under a key of the same
        /// name, so the displayed name and the stored key differ.
        /// </summary>
        [Description("Broadleaf")]
        public double Broadleaf
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.OtherBroadleaf];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.OtherBroadleaf])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.OtherBroadleaf];
                    _speciesCollection[SpeciesGroupCode.OtherBroadleaf] = value;
                    ChangeProperty(ref oldValue, value, "Broadleaf");
                }
            }
        }
        #endregion

        #region Contorta
        [Description("Contorta")]
        public double Contorta
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.Contorta];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.Contorta])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.Contorta];
                    _speciesCollection[SpeciesGroupCode.Contorta] = value;
                    ChangeProperty(ref oldValue, value, "Contorta");
                }
            }
        }
        #endregion

        #region Deciduous
        /// <summary>
        /// Deciduous is stored under SpeciesGroupCode.SouthernBroadleaf, so the displayed name and
        /// the stored key differ here too.
        /// </summary>
        [Description("Deciduous")]
        public double Deciduous
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.SouthernBroadleaf];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.SouthernBroadleaf])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.SouthernBroadleaf];
                    _speciesCollection[SpeciesGroupCode.SouthernBroadleaf] = value;
                    ChangeProperty(ref oldValue, value, "Deciduous");
                }
            }
        }
        #endregion

        #region Larch
        [Description("Larch")]
        public double Larch
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.Larch];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.Larch])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.Larch];
                    _speciesCollection[SpeciesGroupCode.Larch] = value;
                    ChangeProperty(ref oldValue, value, "Larch");
                }
            }
        }
        #endregion

        #region Oak
        [Description("Oak")]
        public double Oak
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.Oak];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.Oak])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.Oak];
                    _speciesCollection[SpeciesGroupCode.Oak] = value;
                    ChangeProperty(ref oldValue, value, "Oak");
                }
            }
        }
        #endregion

        #region Pine
        [Description("Pine")]
        public double Pine
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.Pine];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.Pine])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.Pine];
                    _speciesCollection[SpeciesGroupCode.Pine] = value;
                    ChangeProperty(ref oldValue, value, "Pine");
                }
            }
        }
        #endregion

        #region Spruce
        [Description("Spruce")]
        public double Spruce
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.Spruce];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.Spruce])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.Spruce];
                    _speciesCollection[SpeciesGroupCode.Spruce] = value;
                    ChangeProperty(ref oldValue, value, "Spruce");
                }
            }
        }
        #endregion

        #region Unknown
        [Description("Unknown")]
        public double Unknown
        {
            get
            {
                return _speciesCollection[SpeciesGroupCode.Unknown];
            }
            set
            {
                if (value != _speciesCollection[SpeciesGroupCode.Unknown])
                {
                    if (value < 0.0)
                    {
                        throw new ArgumentOutOfRangeException("Cost can not be negative");
                    }
                    double oldValue = _speciesCollection[SpeciesGroupCode.Unknown];
                    _speciesCollection[SpeciesGroupCode.Unknown] = value;
                    ChangeProperty(ref oldValue, value, "Unknown");
                }
            }
        }
        #endregion
        #endregion

        #region ToString
        /// <summary>
        /// Must be overriden for correct display in property grid.
        /// </summary>
        /// <returns>Returns the ToString in the standard way, but it will not show in the property grid.</returns>
        public override string ToString()
        {
            // Lists the eleven named costs separated by "; " in the same order as the properties,
            // with OtherBroadleaf in the Broadleaf place and SouthernBroadleaf in the Deciduous
            // place; numbers use the current culture, so 2.5 may appear as "2,5".
            return string.Format("{0}; {1}; {2}; {3}; {4}; {5}; {6}; {7}; {8}; {9}; {10}",
                _speciesCollection[SpeciesGroupCode.Aspen], _speciesCollection[SpeciesGroupCode.Beech],
                _speciesCollection[SpeciesGroupCode.Birch], _speciesCollection[SpeciesGroupCode.OtherBroadleaf],
                _speciesCollection[SpeciesGroupCode.Contorta], _speciesCollection[SpeciesGroupCode.SouthernBroadleaf],
                _speciesCollection[SpeciesGroupCode.Larch], _speciesCollection[SpeciesGroupCode.Oak],
                _speciesCollection[SpeciesGroupCode.Pine], _speciesCollection[SpeciesGroupCode.Spruce],
                _speciesCollection[SpeciesGroupCode.Unknown]);
        }
        #endregion

        #region Equals and GetHashCode (overridden due to value semantics equality check)
        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        /// <param name="obj"><see cref="T:System.Object"/> to be compared with the current <see cref="T:System.Object"/> using value semantics equality.</param>
        public override bool Equals(object obj)
        {
            // Null or any object that is not this type compares unequal; an instance of a derived
            // type passes this cast and is compared by its values.
            CostPerSaplingSpeciesCollectionSettings other = obj as CostPerSaplingSpeciesCollectionSettings;
            if (other == null)
                return false;

            // Equality covers every key the collection lists, not only the eleven exposed as named
            // properties.
            foreach (var key in SpeciesCollection.Keys)
            {
                // The comparison is exact double equality, so 2.5 and 2.5000001 make the two
                // objects unequal.
                if (_speciesCollection[key] != other[key])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// See <see cref="M:System.Object.GetHashCode"/>
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        /// <summary>
        /// Creates a shallow copy of the object
        /// </summary>
        /// <returns>A shallow copy of the object</returns>
        public CostPerSaplingSpeciesCollectionSettings Clone()
        {
            // MemberwiseClone copies the field reference, so until the lines below run the clone
            // shares the original's collection.
            var clone = (CostPerSaplingSpeciesCollectionSettings)MemberwiseClone(); // A shallow copy
            // Runs on the copy only, after MemberwiseClone has duplicated the base-class state,
            // and leaves the original untouched.
            clone.ClearEventHandlers();
            // Shallow copy above will picks up references to structures hence the need of the following
            // line where a new instance of the species collection is created for the clone
            clone._speciesCollection = new SpeciesCollection();
            foreach (SpeciesGroupCode spc in SpeciesCollection.Keys)
            {
                // Copying key by key gives the clone equal values in its own collection, so later
                // writes to either object do not reach the other.
                clone._speciesCollection[spc] = this._speciesCollection[spc];
            }
            return clone;
        }

        #region ICloneable Members
        /// <summary>
        /// The explicit ICloneable member delegates to the typed Clone, so both paths give the same
        /// independent copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        /// <summary>
        /// These attributes require the caller to hold the SerializationFormatter permission before
        /// GetObjectData can run.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		[SecurityPermission(SecurityAction.LinkDemand,
		Flags = SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
            {
				// One entry is written per key, named by its index as text ("0", "1" and so on),
				// which the deserialization constructor turns back into slots with Int32.TryParse.
				for (int i = 0; i < SpeciesCollection.Keys.Length; i++)
				{
					// Values are read by integer slot, so the entry named "2" holds exactly what
					// this class's indexer returns for index 2.
					info.AddValue(i.ToString(), _speciesCollection[i]);
				}
			}
		}
    }
}
