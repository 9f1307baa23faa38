/*
 * Keeps a ranking of the four prioritized treatments (cleaning, thinning, final felling and
 * fertilization) in an array whose index 0 is the highest priority. The constructor takes the top
 * three and fills the last slot. The Prio1 to Prio3 setters swap values so that a treatment moved
 * to one rank gives up the rank it held, and they report the change for undo. Serialization stores
 * each slot under its index name and reads back either a full or a shorter set, filling gaps in
 * _treatments order. GetPriority turns a TreatmentType into a 1-based rank, and the converter
 * limits which ranks are offered for editing.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Serialization goes through ISerializable, so the SerializationInfo constructor and
    /// GetObjectData below decide the stored form.
    /// </summary>
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    [Serializable()]
    public class TreatmentPrioritySettings : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        /// <summary>
        /// The numbers are distinct bits, which GetHashCode relies on. GetPriority casts a
        /// TreatmentType to this enum by its number, so a TreatmentType only maps when its number
        /// appears here.
        /// </summary>
        public enum TreatmentPriorityType
        {
            Clean = 2,
            Thin = 4,
            FinalFelling = 8,
            Fertilization = 32,
            // The names the treatment program generator and the regional simulation use:
            // no priority, planting, and the same cleaning and thinning.
            None = 0,
            Plantation = 1,
            Cleaning = Clean,
            Thinning = Thin
        }

        /// <summary>
        /// The treatments that are prioritized, in enum order; None and the other names are not
        /// counted.
        /// </summary>
        private static readonly TreatmentPriorityType[] _treatments =
            { TreatmentPriorityType.Clean, TreatmentPriorityType.Thin, TreatmentPriorityType.FinalFelling, TreatmentPriorityType.Fertilization };

        /// <summary>
        /// The array length follows the number of prioritized treatments.
        /// </summary>
        private static readonly int _noOfTreatments = _treatments.Length;

        /// <summary>
        /// One slot per prioritized treatment; slot i holds the treatment ranked i + 1.
        /// </summary>
        private TreatmentPriorityType[] _priority = new TreatmentPriorityType[_noOfTreatments];
        /// <summary>
        /// Plantation also passes the check, though it is not in _treatments. Example: Thin,
        /// FinalFelling and Clean fill slots 0 to 2, and the loop then puts Fertilization, the only
        /// treatment not among them, in slot 3.
        /// </summary>
        public TreatmentPrioritySettings(TreatmentPriorityType prio1, TreatmentPriorityType prio2, TreatmentPriorityType prio3)
        {
            if (!isValid(prio1) || !isValid(prio2) || !isValid(prio3))
            {
                throw new ApplicationException("Inparameters has invalid treatmenttype for prioritizing");
            }
            this._priority[0] = prio1;
            this._priority[1] = prio2;
            this._priority[2] = prio3;
            int j = 3;
            foreach (TreatmentPriorityType t in _treatments)
            {
                // Only the three given slots are searched, and j < _noOfTreatments ends the fill
                // once the last slot is taken.
                if (j < _noOfTreatments && Array.IndexOf(this._priority, t, 0, 3) < 0)
                {
                    this._priority[j++] = t;
                }
            }
        }
        public TreatmentPrioritySettings(SerializationInfo info, StreamingContext context)
        {
            // With a null info, the array keeps its initial value, with every slot None.
            if (info != null)
            {
                this._priority = new TreatmentPriorityType[_noOfTreatments];
                // GetObjectData writes one entry per slot, so data it saves is read by this
                // branch.
                if (info.MemberCount == _noOfTreatments)
                {
                    //uses old format with a value for each treatment
                    foreach (SerializationEntry se in info)
                    {
                        int pos;
                        // Entry names are slot indexes, and each value is the treatment's stored
                        // number.
                        if (int.TryParse(se.Name, out pos))
                        {
                            this._priority[pos] = (TreatmentPriorityType)info.GetInt32(se.Name);
                        }
                    }
                }
                else
                {
                    //uses new format where only the first three is saved
                    SortedDictionary<int, TreatmentPriorityType> values = new SortedDictionary<int, TreatmentPriorityType>();
                    // values, keyed by slot index, keeps the saved ranks in order even when there
                    // are gaps. remainingTreatments collects the treatments that were not saved.
                    // Example: Thin at 0, Clean at 1 and FinalFelling at 2 leave Fertilization for
                    // slot 3.
                    List<TreatmentPriorityType> remainingTreatments = new List<TreatmentPriorityType>();
                    foreach (TreatmentPriorityType t in _treatments)
                    {
                        remainingTreatments.Add(t);
                    }
                    foreach (SerializationEntry se in info)
                    {
                        int pos;
                        if (int.TryParse(se.Name, out pos))
                        {
                            int i = info.GetInt32(se.Name);
                            // Undefined numbers are skipped, so their rank is taken by a later
                            // saved rank or by a remaining treatment.
                            if (Enum.IsDefined(typeof(TreatmentPriorityType), i))
                            {
                                TreatmentPriorityType t = (TreatmentPriorityType)i;
                                values.Add(pos, t);
                                remainingTreatments.Remove(t);
                            }
                        }
                    }
                    // Saved ranks come first in slot order, followed by the unsaved treatments in
                    // _treatments order.
                    int j = 0;
                    foreach (TreatmentPriorityType t in values.Values)
                    {
                        this._priority[j++] = t;
                    }
                    foreach (TreatmentPriorityType t in remainingTreatments)
                    {
                        this._priority[j++] = t;
                    }
                }
            }
        }

        /// <summary>
        /// Reads or writes a slot by zero-based rank, with no duplicate check and no change
        /// notification, unlike the Prio properties.
        /// </summary>
        [Browsable(false)]
        public TreatmentPriorityType this[int i]
        {
            get
            {
                return this._priority[i];
            }
            set
            {
                this._priority[i] = value;
            }
        }


        [Description("Highest priority")]
        [TypeConverter(typeof(TreatmentPriorityTypeConverter))]
        public TreatmentPriorityType Prio1
        {
            get
            {
                return this._priority[0];
            }
            set
            {
                // Swaps rather than overwrites. With Thin, Clean, FinalFelling, Fertilization,
                // setting FinalFelling here gives FinalFelling, Clean, Thin, Fertilization. A
                // value held by no slot, such as None, replaces slot 0, and the old treatment is
                // then in no slot.
                if (value != this._priority[0])
                {
                    TreatmentPriorityType prio = value;
                    TreatmentPriorityType prioOld = this._priority[0];
                    // Slot 0 is skipped because it already differs from the new value.
                    for (int i = 1; i < this._priority.Length; i++)
                    {
                        if (this._priority[i] == prio)
                        {
                            this._priority[i] = prioOld;
                            break;
                        }
                    }
                    this._priority[0] = prio;
                    // Passes the old and new values to the undoable base under the name Prio1.
                    this.NotifyPropertyChanged(prioOld, prio, "Prio1");
                }
            }
        }

        [Description("Second priority")]
        [TypeConverter(typeof(TreatmentPriorityTypeConverter))]
        public TreatmentPriorityType Prio2
        {
            get
            {
                return this._priority[1];
            }
            set
            {
                // Same swap as Prio1. Scanning from slot 0 does no harm, since slot 1 cannot match
                // the new value here.
                if (value != this._priority[1])
                {
                    TreatmentPriorityType prio = value;
                    TreatmentPriorityType prioOld = this._priority[1];
                    for (int i = 0; i < this._priority.Length; i++)
                    {
                        if (this._priority[i] == prio)
                        {
                            this._priority[i] = prioOld;
                            break;
                        }
                    }
                    this._priority[1] = prio;
                    this.NotifyPropertyChanged(prioOld, prio, "Prio2");
                }
            }
        }

        [Description("Third priority")]
        [TypeConverter(typeof(TreatmentPriorityTypeConverter))]
        public TreatmentPriorityType Prio3
        {
            get
            {
                return this._priority[2];
            }
            set
            {
                // Same swap as Prio1, for slot 2.
                if (value != this._priority[2])
                {
                    TreatmentPriorityType prio = value;
                    TreatmentPriorityType prioOld = this._priority[2];
                    for (int i = 0; i < this._priority.Length; i++)
                    {
                        if (this._priority[i] == prio)
                        {
                            this._priority[i] = prioOld;
                            break;
                        }
                    }
                    this._priority[2] = prio;
                    this.NotifyPropertyChanged(prioOld, prio, "Prio3");
                }
            }
        }

        /// <summary>
        /// Shows only the top three ranks and leaves slot 3 out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}; {1}; {2}", this._priority[0], this._priority[1], this._priority[2]);
        }

        /// <summary>
        /// Two settings are equal when all four slots match in order; obj may also be a derived
        /// type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is TreatmentPrioritySettings))
            {
                return false;
            }
            for (int i = 0; i < _noOfTreatments; i++)
            {
                if (this._priority[i] != ((TreatmentPrioritySettings)obj)[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ORs the bit values, so every ordering of the same four treatments hashes to 2 | 4 | 8 |
        /// 32 = 46. Equal settings therefore always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            foreach (TreatmentPriorityType tp in this._priority)
            {
                hash = hash | (int)tp;
            }
            return hash;
        }

        /// <summary>
        /// Returns the 1-based rank, so the treatment in slot 0 gives 1. It returns -1 for a
        /// defined value that no slot holds, such as None, and throws for a number that
        /// TreatmentPriorityType does not define.
        /// </summary>
        public int GetPriority(TreatmentType treatmentType)
        {
            if (treatmentType == TreatmentType.Selection)
            {
                //Treat as thinning
                treatmentType = TreatmentType.Thinning;
            }
            if (!Enum.IsDefined(typeof(TreatmentPriorityType), (int)treatmentType))
            {
                throw new ApplicationException("TreatmentType is not valid for treatment priority");
            }
            TreatmentPriorityType tre = (TreatmentPriorityType)treatmentType;
            for (int i = 0; i < this._priority.Length; i++)
            {
                if (this._priority[i] == tre)
                {
                    return i+1;
                }
            }
            return -1;

        }

        /// <summary>
        /// Accepts Plantation as well as the four ranked treatments; None and any other number
        /// fail.
        /// </summary>
        private static bool isValid(TreatmentPriorityType treatment)
        {
            switch (treatment)
            {
                case TreatmentPriorityType.Clean:
                case TreatmentPriorityType.Plantation:
                case TreatmentPriorityType.Thin:
                case TreatmentPriorityType.FinalFelling:
                case TreatmentPriorityType.Fertilization:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// MemberwiseClone would share the array, so a fresh copy of it is made. Event handlers are
        /// cleared so that listeners of the original are not attached to the copy.
        /// </summary>
        public new TreatmentPrioritySettings Clone()
        {
            TreatmentPrioritySettings tps = (TreatmentPrioritySettings)this.MemberwiseClone();
            tps.ClearEventHandlers();
            tps._priority = new TreatmentPriorityType[_noOfTreatments];
            for (int i = 0; i < _noOfTreatments; i++)
            {
                tps._priority[i] = this._priority[i];
            }
            return tps;
        }

        /// <summary>
        /// The interface returns the same copy, with its own array, as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes every slot as an entry named "0" to "3" holding the treatment's number; a
            // null info writes nothing.
            if (info != null)
            {
                for (int i = 0; i < _noOfTreatments; i++)
                {
                    info.AddValue(i.ToString(), (int)this._priority[i]);
                }
            }
        }
    }

    /// <summary>
    /// Limits the values offered for a priority to three: thinning, final felling and fertilization
    /// in the regional application, and cleaning, thinning and final felling otherwise.
    /// </summary>
    public class TreatmentPriorityTypeConverter : EnumConverter
    {
        public TreatmentPriorityTypeConverter(Type type) : base(type)
        {
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            if (ProgramBase.IsRegionalApplication())
            {
                return new System.ComponentModel.TypeConverter.StandardValuesCollection(
                    new Enum[] { TreatmentPrioritySettings.TreatmentPriorityType.Thin,
                                 TreatmentPrioritySettings.TreatmentPriorityType.FinalFelling,
                                 TreatmentPrioritySettings.TreatmentPriorityType.Fertilization });
            }
            return new System.ComponentModel.TypeConverter.StandardValuesCollection(
                    new Enum[] { TreatmentPrioritySettings.TreatmentPriorityType.Clean,
                                 TreatmentPrioritySettings.TreatmentPriorityType.Thin,
                                 TreatmentPrioritySettings.TreatmentPriorityType.FinalFelling});
        }
    }
}
