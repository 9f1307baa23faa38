/*
 * Holds a tree's biomass components in one array indexed by BiomassType, with their total worked
 * out once, in the full constructor. Clone and the multiplication operator both build a new
 * instance through that constructor, so the copy's Total is summed again from its components.
 */
using Teldevex.Heureka.DomainLayer.Biomass;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Biomass table values for a tree
    /// </summary>
    public class TreeBiomass
    {
        #region Instance variables
        private readonly double[] _values = new double[BiomassData.BiomassTypeLength];
        #endregion Instance variables

        #region Construction
        public TreeBiomass(double bark, double branch, double deadBranch, double needle, double stem, double stumpAndRoot5mm = 0d, double root2to5mm = 0d)
        {
            // Array is indexed by BiomassType and compatibly with the older basic database
            _values[(int)BiomassType.Bark] = bark;
            _values[(int)BiomassType.Needle] = needle;
            _values[(int)BiomassType.Branch] = branch;
            _values[(int)BiomassType.DeadBranch] = deadBranch;
            _values[(int)BiomassType.Stem] = stem;

            _values[(int) BiomassType.StumpAndRoot5mm] = stumpAndRoot5mm;
            _values[(int) BiomassType.Root2to5mm] = root2to5mm;
            
            // The loop sums every slot except the last, so Total is expected to be the final
            // BiomassType index. With bark 2, stem 8 and the rest 0, Total is 10.
            var tot = 0d;
            for (int i = 0; i < _values.Length-1; i++)
            {
                tot += _values[i];
            }
            _values[(int)BiomassType.Total] = tot;
        }

        /// For serialization
        public TreeBiomass()
        {
            
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the backing array itself, so writes through it change this instance and do not
        /// update Total.
        /// </summary>
        public double[] Values => _values;

        public double Bark => _values[(int) BiomassType.Bark];

        public double Branch => _values[(int) BiomassType.Branch];

        public double DeadBranch => _values[(int)BiomassType.DeadBranch];

        public double Needle => _values[(int) BiomassType.Needle];

        public double Stem => _values[(int) BiomassType.Stem];

        public double StumpAndRoot5mm => _values[(int)BiomassType.StumpAndRoot5mm];

        public double Root2to5mm => _values[(int)BiomassType.Root2to5mm];
        
        public double Total => _values[(int) BiomassType.Total];
        #endregion

        #region Functionallity
        public TreeBiomass Clone()
        {
            return new TreeBiomass(Bark, Branch, DeadBranch, Needle, Stem, StumpAndRoot5mm, Root2to5mm);
        }

        /// <summary>
        /// Each component is scaled and Total is summed again. Bark 2 and stem 8 times 0.5 give
        /// bark 1, stem 4 and Total 5.
        /// </summary>
        public static TreeBiomass operator *(TreeBiomass bm, double c)
        {
            return new TreeBiomass(
                bm.Bark * c,
                bm.Branch * c,
                bm.DeadBranch * c,
                bm.Needle * c,
                bm.Stem * c,
                bm.StumpAndRoot5mm * c,
                bm.Root2to5mm * c);
        }
        #endregion
    }
}
