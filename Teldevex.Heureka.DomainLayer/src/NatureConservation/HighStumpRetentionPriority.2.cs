/*
 * Holds the tree retention priorities used when leaving high stumps, kept as a list of species
 * restrictions that are appended through the inherited Add. Each constructor decides the starting
 * content: the parameterless and bool forms defer to the base, the enum form fills either the
 * final felling list or the thinning list, and the copy form is what Clone uses. The serialization
 * constructor rebuilds the list from a stream in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;

using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.NatureConservation.UI;


namespace Teldevex.Heureka.DomainLayer.NatureConservation
{
    /// <summary>
    /// Retention priorities for leaving high stumps
    /// </summary>
	[Serializable, Editor(typeof(HighStumpRetentionPriorityEditor), typeof(UITypeEditor)) ]
    public class HighStumpRetentionPriority : TreeRetentionPriority, ICloneable
    {
        public enum DefaultHighStumpRetentionPriority
        {
            /// <summary>
            /// None matches neither branch in the enum constructor, so that instance starts with no
            /// restrictions.
            /// </summary>
            None, FinalFelling, Thinning
        }

        #region Constructors

        public HighStumpRetentionPriority()
            : base() { }


        public HighStumpRetentionPriority(bool useDefaultValues)
            : base(useDefaultValues) { }


        /// <summary>
        /// Only the implicit parameterless base constructor runs here, so the chosen branch alone
        /// decides what is added.
        /// </summary>
        public HighStumpRetentionPriority(DefaultHighStumpRetentionPriority typeOf)
        {
            if (typeOf == DefaultHighStumpRetentionPriority.FinalFelling)
                SetDefaultValues();
            else if (typeOf == DefaultHighStumpRetentionPriority.Thinning)
            {
                // Thinning adds the same species sequence as SetDefaultValues but passes 15 in
                // every entry, where final felling passes 30 for the first four.
                Add(new TreeRetentionPriorityRestriction(SpeciesCode.PiceaAbies, 15));
                Add(new TreeRetentionPriorityRestriction(SpeciesCode.Betula, 15));
                Add(new TreeRetentionPriorityRestriction(SpeciesCode.PopulusTremula, 15));
                Add(new TreeRetentionPriorityRestriction(SpeciesCode.PinusSylvestris, 15));
                Add(new TreeRetentionPriorityRestriction(SpeciesCode.PiceaAbies, 15));
            }
        }


        public HighStumpRetentionPriority(HighStumpRetentionPriority old)
            : base(old) { }

        #endregion


        /// <summary>
        /// Set old default values
        /// </summary>
        public override void SetDefaultValues()
        {
            Add(new TreeRetentionPriorityRestriction(SpeciesCode.PiceaAbies, 30));
            Add(new TreeRetentionPriorityRestriction(SpeciesCode.Betula, 30));
            Add(new TreeRetentionPriorityRestriction(SpeciesCode.PopulusTremula, 30));
            Add(new TreeRetentionPriorityRestriction(SpeciesCode.PinusSylvestris, 30));
            Add(new TreeRetentionPriorityRestriction(SpeciesCode.PiceaAbies, 15));
        }


        /// <summary>
        /// Building through the copy constructor keeps the clone's runtime type as
        /// HighStumpRetentionPriority rather than the base type.
        /// </summary>
        public override TreeRetentionPriority Clone()
        {
            return new HighStumpRetentionPriority(this);
        }


        /// <summary>
        /// The reads must follow this order: a flag, then a count only when the flag is true, then
        /// that many objects. A false flag reads nothing more and leaves the list empty. An object
        /// that is not a TreeRetentionPriorityRestriction fails at the cast.
        /// </summary>
        private HighStumpRetentionPriority(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                bool hasSetAsides = reader.ReadBoolean();
                if (hasSetAsides)
                {
                    int nSetAsides = reader.ReadInt32();
                    for (int i = 0; i < nSetAsides; i++)
                    {
                        var sa = (TreeRetentionPriorityRestriction)reader.ReadObject();
                        Add(sa);
                    }
                }
            }
        }


        /// <summary>
        /// Null, or any other TreeRetentionPriority subtype, returns false before the base
        /// comparison is reached.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as HighStumpRetentionPriority;
            if (other == null)
                return false;
            return Equals((TreeRetentionPriority)other);
        }
    }
}
