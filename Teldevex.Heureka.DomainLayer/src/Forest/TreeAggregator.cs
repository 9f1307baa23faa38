using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Merges trees of a plot into class representatives by diameter class, species group and tree
    /// type from period 0.
    /// </summary>
    public class TreeAggregator
    {
        #region Class Variables

        private readonly int _diameterClassWidth;

        #endregion Class Variables

        #region Constructors

        public TreeAggregator(int width = 2)
        {
            // A width of zero would divide by zero in getClassString.
            if (width <= 0)
                throw new ArgumentOutOfRangeException("width", width, "Width must be 1 or greater");

            _diameterClassWidth = width;
        }

        #endregion Constructors

        #region Aggregation

        /// <summary>
        /// Aggregate a list of trees
        /// </summary>
        /// <param name="trees"></param>
        /// <returns></returns>
        public IList<TreeAlias> AggregateTrees(IList<Tree> trees, out List<Tree> treesNotAggregated)
        {
            Dictionary<string, IList<Tree>> classes = new Dictionary<string, IList<Tree>>();

            // Retained trees go to the not-aggregated list and are kept out of baseList, so they
            // are not also aggregated.
            treesNotAggregated = new List<Tree>(trees.Where(t => (t.TreeTypeArray[0] & TreeType.Retained) > 0));

            // We can't aggregate saplings
            float minDiameter, maxDiameter;
            // Saplings are left out entirely: neither aggregated nor returned as not aggregated.
            List<Tree> baseList = trees.Where(t => (t.TreeTypeArray[0] & TreeType.Sapling) == 0 && (t.TreeTypeArray[0] & TreeType.Retained) == 0).ToList();
            Tree maxTree = findThinnestThickestTrees(baseList, out minDiameter, out maxDiameter);

            // The thickest tree is kept alone so the aggregate keeps the true maximum diameter.
            if (maxTree != null)
                classes["thickest"] = new List<Tree>() { maxTree };
            
            foreach (var tree in baseList)
            {
                // If the tree is the same ignore it
                if (tree == maxTree) continue;

                string key = getClassString(tree, minDiameter);

                if (!classes.ContainsKey(key))
                    classes.Add(key, new List<Tree>());

                classes[key].Add(tree);
              

            }

            // Classes smaller than the settings minimum are returned as individual trees instead
            // of aliases.
            treesNotAggregated.AddRange(removeTreesToNotAggregate(classes));
            return classes.Values
                .Select(aggregateTreeValues).ToList();
        }

        /// <summary>
        ///  Deletes trees from dictionary that doesn't have enough trees to aggregate
        /// </summary>
        /// <param name="classes"></param>
        private List<Tree> removeTreesToNotAggregate(Dictionary<string, IList<Tree>> classes)
        {
            int minTrees = Teldevex.Heureka.BaseLayer.AppSettings.AppSettingsManager.Settings<Teldevex.Heureka.DomainLayer.AppSettings.PerformanceSettings>().MinTreesToAggregate;
            var col = new List<Tree>();
            List<string> keyList = new List<string>();
            foreach (var c in classes.Where(kvp=> kvp.Value.Count < minTrees))
            {
                // The thickest-tree class always has one tree, so it is exempt from the minimum.
                if (c.Key == "thickest")
                {
                    continue;                    
                }
                col.AddRange(c.Value);
                keyList.Add(c.Key);
            }
            // Keys are removed after the loop because the dictionary cannot change while
            // enumerated.
            foreach (var key in keyList)
            {
                classes.Remove(key); // remove trees that has to be removed and add dirctely to trees not aggregated.
            }
            return col;
        }

        /// <summary>
        /// Static method to return a list of aggregated trees where
        /// the width of the diameter classes is given in the width parameter.
        /// </summary>
        /// <param name="trees">The trees to aggregate</param>
        /// <param name="width">The width of the diameter classes in cm</param>
        /// <returns></returns>
        public static IList<TreeAlias> AggregateTrees(IList<Tree> trees, int width, out List<Tree> treesNotAggregated)
        {
            TreeAggregator agg = new TreeAggregator(width);
            return agg.AggregateTrees(trees, out treesNotAggregated);
        }

        private Tree findThinnestThickestTrees(IEnumerable<Tree> trees, out float minDiameter, out float maxDiameter)
        {
            minDiameter = float.MaxValue;
            maxDiameter = float.MinValue;
            Tree returnTree = null;

            foreach (Tree t in trees)
            {
                minDiameter = Math.Min(minDiameter, t.DiameterArray[0]);
                maxDiameter = Math.Max(maxDiameter, t.DiameterArray[0]);
                if (returnTree == null || t.DiameterArray[0] > returnTree.DiameterArray[0])
                {
                    returnTree = t;
                }
            }

            return returnTree;
        }

        private string getClassString(Tree tree, float minDiameter)
        {
            // Class index counts from the thinnest tree; with min 10.4 and width 2, a 15.1 cm tree
            // gives 10 + (int)4.7 / 2 = 12.
            int n = (int)minDiameter + (int)(tree.DiameterArray[0] - minDiameter) / this._diameterClassWidth;
            // Species and type are part of the key, so each class holds only one of each.
            return String.Format("{0}-{1}-{2}", n, tree.SpeciesGroup.ToString(), tree.TreeTypeArray[0].ToString());
        }

        private TreeAlias aggregateTreeValues(IList<Tree> trees)
        {
            // Guards an empty class from a zero stems divisor.
            if (trees == null || !trees.Any())
                return null;

            TreeType t = trees[0].TreeTypeArray[0];
            TreeCategoryType c = trees[0].TreeCategoryArray[0];
            SpeciesGroupCode spg = trees[0].SpeciesGroup;
            double stems = 0;
            double ba = 0;
            double weightSum = 0;

            foreach (Tree tree in trees)
            {
                stems += tree.StemsArray[0];
                ba += tree.DiameterArray[0] * tree.DiameterArray[0] * tree.StemsArray[0];
                weightSum += tree.DiameterArray[0] * tree.DiameterArray[0] * tree.StemsArray[0] * tree.HeightArray[0];
            }
            // Quadratic mean diameter: sqrt(Σd²n / Σn). For example, 10 cm and 20 cm with one stem
            // each give about 15.8 cm.
            float diameter = (float)Math.Sqrt(ba / stems);
            // Height is basal-area weighted; zero stems or diameters give NaN.
            float height = (float)(weightSum / ba);

            return new TreeAlias(spg, c, t, diameter, (float)stems) { Height = height };

        }


        #endregion Aggregation

    }
}
