/*
 * Holds a list of per-species high-stump retention restrictions built on TreeRetentionPriority,
 * with preset lists for final felling and for thinning. The preset constructor and
 * SetDefaultValues fill the list through Add. Cloning goes through the copy constructor, and the
 * private constructor rebuilds the list from a SerializationReader stream.
 */
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.NatureConservation.UI;
using System;
using System.Drawing.Design;

namespace Teldevex.Heureka.DomainLayer.NatureConservation
{
    /// <summary>
    /// Implementation of the <see cref="TreeRetentionPriority"/> for the high stump retention priority condition.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Editor(typeof(HighStumpRetentionPriorityEditor), typeof(UITypeEditor))]
    public class HighStumpRetentionPriority : TreeRetentionPriority, ICloneable
    {

        public HighStumpRetentionPriority()
            : base()
        {

        }

        public HighStumpRetentionPriority(bool useDefaultValues)
            : base(useDefaultValues)
        {

        }

        /// <summary>
        /// FinalFelling uses SetDefaultValues, which gives 30.0 for most listed species; Thinning
        /// adds 15.0 for every species; None leaves the list empty. This constructor calls the
        /// parameterless base constructor implicitly.
        /// </summary>
        public HighStumpRetentionPriority(DefaultHighStumpRetentionPriority typeOf)
        {
            if (typeOf == DefaultHighStumpRetentionPriority.FinalFelling)
            {
                SetDefaultValues();
            }
            else if (typeOf == DefaultHighStumpRetentionPriority.Thinning)
            {
                this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.PiceaAbies, 15.0));
                this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.Betula, 15.0));
                this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.PopulusTremula, 15.0));
                this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.PinusSylvestris, 15.0));
                this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.PiceaAbies, 15.0));
            }
        }

        public HighStumpRetentionPriority(HighStumpRetentionPriority old)
            : base(old)
        {

        }

        /// <summary>
        /// This only calls Add and clears nothing first, so on an instance that already has entries
        /// it calls Add again on top of them.
        /// </summary>
        public override void SetDefaultValues()
        {
            this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.PiceaAbies, 30.0));
            this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.Betula, 30.0));
            this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.PopulusTremula, 30.0));
            this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.PinusSylvestris, 30.0));
            this.Add(new TreeRetentionPriorityRestriction(SpeciesCode.PiceaAbies, 15.0));
        }

        #region Overrides of TreeRetentionPriority

        /// <summary>
        /// Clone of the class.
        /// </summary>
        /// <returns></returns>
        public override TreeRetentionPriority Clone()
        {
            // The copy is made by the copy constructor, which passes the source to base(old).
            return new HighStumpRetentionPriority(this);
        }


        #region Persisting Implementation

        /// <summary>
        /// Rebuilds the list from a stream read in a fixed order: a boolean that says whether
        /// entries follow, then a count, then that many objects. If the boolean is false the list
        /// stays empty, and an object of another type makes the cast throw InvalidCastException.
        /// </summary>
        private HighStumpRetentionPriority(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            using (SerializationReader sr = SerializationReader.GetReader(info))
            {
                if (sr.ReadBoolean())
                {
                    int count = sr.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        TreeRetentionPriorityRestriction item = (TreeRetentionPriorityRestriction)sr.ReadObject();
                        this.Add(item);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Check for equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Null or any other type gives false; otherwise the comparison is left to the base
            // class.
            if (!(obj is HighStumpRetentionPriority A))
            {
                return false;
            }

            return (base.Equals(A));
        }
        #endregion

        #region DefaultObjectTypes
        /// <summary>
        /// Selects a preset list in the typed constructor above; None adds nothing.
        /// </summary>
        public enum DefaultHighStumpRetentionPriority
        {
            None,
            FinalFelling,
            Thinning
        }

        #endregion
    }
}
