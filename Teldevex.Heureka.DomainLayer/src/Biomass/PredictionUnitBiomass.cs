using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Biomass
{
    /// <summary>
    /// Biomass portion of a <see cref="PredictionUnit"/>.
    /// </summary>
    public class PredictionUnitBiomass : ICloneable
    {
        /// <summary>
        /// There is one collection per BiomassType, and the enum value is the index into this
        /// array.
        /// </summary>
        private SpeciesCollection[] _values;
        /// <summary>
        /// The total is kept separately from the per-type collections and is not derived from them.
        /// </summary>
        double _total;

        
        /// <summary>
        /// Accessor to biomass values by species.
        /// </summary>
        public SpeciesCollection[] Values
        {
            get { return _values; }
        }
        

        /// <summary>
        /// Accessor for bark biomass.
        /// </summary>
        public SpeciesCollection Bark
        {
            get { return _values[(int)BiomassType.Bark]; }
        }
        
        /// <summary>
        /// Accessor for branch biomass.
        /// </summary>
        public SpeciesCollection Branch
        {
            get { return _values[(int)BiomassType.Branch]; }
        }
        
        /// <summary>
        /// Accessor for dead branch biomass.
        /// </summary>
        public SpeciesCollection DeadBranch
        {
            get { return _values[(int)BiomassType.DeadBranch]; }
        }
        
        /// <summary>
        /// Accessor for needle biomass.
        /// </summary>
        public SpeciesCollection Needle
        {
            get { return _values[(int)BiomassType.Needle]; }
        }
        
        /// <summary>
        /// Accessor for stem biomass.
        /// </summary>
        public SpeciesCollection Stem
        {
            get { return _values[(int)BiomassType.Stem]; }
        }
        
        /// <summary>
        /// Accessor for large root biomass.
        /// </summary>
        public SpeciesCollection RootLarge
        {
            get { return _values[(int)BiomassType.StumpAndRoot5mm]; }
        }
        /// <summary>
        /// Accessor for medium root biomass.
        /// </summary>
        public SpeciesCollection RootMedium
        {
            get { return _values[(int)BiomassType.Root2to5mm]; }
        }

        public SpeciesCollection SpeciesTotal
        {
            // This reads the BiomassTotal slot, which Add fills like any other type.
            get { return _values[(int)BiomassType.Total]; }
        }

        /// <summary>
        /// Accessor for the total biomass.
        /// </summary>
        public double Total
        {
            get { return _total; }
            internal set { _total = value; } 
        }

        /// <summary>
        /// Create the object.
        /// </summary>
        public PredictionUnitBiomass()
        {
            // Each slot starts as an empty collection, so Add can accumulate without null checks.
            _values = new SpeciesCollection[BiomassData.BiomassTypeLength];
            for (int i = 0; i < _values.Length; i++)
            {
                _values[i] = new SpeciesCollection();
            }
            _total = 0;
        }
        /// <summary>
        /// Create a copy of an object.
        /// </summary>
        /// <param name="original">original object</param>
        private PredictionUnitBiomass(PredictionUnitBiomass original)
        {
            _values = new SpeciesCollection[BiomassData.BiomassTypeLength];
            for (int i = 0; i < _values.Length; i++)
            {
                // Clones each collection so the copy and the original can be changed
                // independently.
                _values[i] = original._values[i].Clone();
            }
            _total = original._total;
        }

        /// <summary>
        /// Add values from <see cref="TreeBiomass"/>.
        /// </summary>
        /// <param name="tbm">Source object.</param>
        /// <param name="w">Tree weight (important for correct elements).</param>
        /// <param name="s">Species to add.</param>
        public void Add(TreeBiomass tbm, double w, SpeciesGroupCode s)
        {
            // Assumes tbm.Values uses the same BiomassType order and length as this array.
            for (int i = 0; i < _values.Length; i++)
            {
                // Scales the tree value by its weight. For example, w = 2 and a value of 3 add 6
                // to species s.
                _values[i][s] += w * tbm.Values[i];
            }
            // The total uses the same weight, so it stays in step with the per-type sums.
            _total += w * tbm.Total;
        }
        
        #region ICloneable Members

        /// <summary>
        /// Creates a copy of the object.
        /// </summary>
        /// <returns>Copy of object.</returns>
        public PredictionUnitBiomass Clone()
        {
            return new PredictionUnitBiomass(this);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
