/*
 * Simulates diameter-class tree lists for established stands from per-species basal area and mean
 * diameter (dg) by fitting a Weibull diameter distribution per species. Each public CreateTreeList
 * overload maps the layer to a TreeType and derives a distribution coefficient, Weibull scale and
 * shape and a plot tree count, then hands these to the private createTreeList, which turns the
 * Weibull into TreeAlias entries. CreateTreeCollection runs the same chain but adds real Tree
 * objects to a PredictionUnit. Static helpers sum basal area over alias lists and compute and
 * apply factors that rescale diameters toward target basal areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Selects which of three coefficient polynomials getDistributionCoefficient uses, separately
    /// for pine and other species groups.
    /// </summary>
    public enum Distribution
    {
        High,
        Middle,
        Low
    }

    /// <summary>
    /// Helper class to simulate established stands.
    /// </summary>
    public class EstablishedStandTreeSimulator
    {
        /// <summary>
        /// Only the stochastic branch of createTreeList draws from this; it is created without a
        /// seed, so stochastic lists differ from run to run.
        /// </summary>
        private Random _random;
        /// <summary>
        /// True selects one alias per diameter class carrying a stem count; false selects one alias
        /// per simulated tree with one stem each. As initialised, the class-based branch runs.
        /// </summary>
        private Boolean _deterministic = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public EstablishedStandTreeSimulator()
        {
            _random = new Random();
        }

        /// <summary>
        /// Creates a simple tree-collection with Overtore, Retained and Tree trees. Basal area and stems are given per SpeciesCode and converted to speciesGroupCode.
        /// </summary>
        public List<TreeAlias> CreateTreeList(SpeciesDict basalAreaPerSpecies, double totalAge,
            double area, int maxNbTypeTrees, Distribution distribution, SpeciesDict stemsPerSpecies, IDictionary<SpeciesCode, TreeOrigin> origins = null)
        {
            //calculate dgPerSpecies
            SpeciesDict dgPerSpecies = new SpeciesDict();
            // stemsPerSpecies is read with the keys of basalAreaPerSpecies, so it must hold an
            // entry for each of them.
            foreach (var code in basalAreaPerSpecies.Keys)
            {
                dgPerSpecies[code] = MeanDiameterConverter.CalculateMeanDiameterDg(basalAreaPerSpecies[code], stemsPerSpecies[code]);
            }

            // Forwards to the dg-based overload with the main layer, so every resulting alias has
            // TreeType.Tree.
            return CreateTreeList(basalAreaPerSpecies, dgPerSpecies, totalAge, area, maxNbTypeTrees, distribution, 
                TreeLayerTypeCode.MainLayerOrOneLayer, origins);
        }

        /// <summary>
        /// Creates a simple tree-collection with Overtore, Retained and Tree trees.
        /// </summary>
        public List<TreeAlias> CreateTreeList(SpeciesDict basalAreaPerSpecies, SpeciesDict dgPerSpecies, double totalAge, 
            double area, int maxNbTypeTrees, Distribution distribution, TreeLayerTypeCode layer, IDictionary<SpeciesCode, TreeOrigin> origins = null)
        {
            List<TreeAlias> aliasTrees = new List<TreeAlias>();

            TreeType treeType;
            // Only the overstorey and nature-conservation layers get their own tree type; every
            // other layer, including the main layer, yields TreeType.Tree.
            switch (layer)
            {
                case TreeLayerTypeCode.OverstoreyLayer:
                    treeType = TreeType.Overstorey;
                    break;
                case TreeLayerTypeCode.NatureConservation:
                    treeType = TreeType.Retained;
                    break;
                default:
                    treeType = TreeType.Tree;
                    break;
            }

            double distributionCoefficient;
            double scale; double shape; double nrOfTrees;
            SpeciesGroupCode sgc;
            // Every key is processed, including species whose basal area is zero; the other
            // overloads skip those.
            foreach(SpeciesCode speciesCode in basalAreaPerSpecies.Keys)
            {
                double dg = dgPerSpecies[speciesCode];

                sgc = SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode);
                distributionCoefficient = getDistributionCoefficient(dg, sgc, distribution);
                scale = getScaleParameter(sgc, dg);
                shape = getShapeParameter(sgc, distributionCoefficient, totalAge);
                // Stems are recomputed from basal area and dg rather than taken as input, and are
                // then scaled to the plot by getNumberOfTrees.
                double stems = MeanDiameterConverter.CalculateStemsFromDg(basalAreaPerSpecies[speciesCode], dg);
                nrOfTrees = getNumberOfTrees(area, stems);
                
                // The species code is passed through so the aliases carry it and so a matching
                // entry in origins can be found.
                aliasTrees.AddRange(createTreeList(treeType, sgc, scale, shape, nrOfTrees, maxNbTypeTrees, speciesCode, origins));
            }

            return aliasTrees;
        }

        /// <summary>
        /// Creates a simple tree-collection with Overtore, Retained and Tree trees.
        /// </summary>
        public List<TreeAlias> CreateTreeList(SpeciesCollection basalAreaPerSpecies, SpeciesCollection dgPerSpecies,
            double totalAge, double area, int maxNbTypeTrees, Distribution distribution, TreeLayerTypeCode layer,
            IDictionary<SpeciesCode, TreeOrigin> origins = null)
        {
            List<TreeAlias> aliasTrees = new List<TreeAlias>();
            // The loop treats SpeciesGroupCode values as positions 0 to n-1, which relies on the
            // enum values being contiguous from zero.
            int numberOfSpecies = Enum.GetValues(typeof(SpeciesGroupCode)).Length;

            TreeType treeType;
            switch (layer)
            {
                case TreeLayerTypeCode.OverstoreyLayer:
                    treeType = TreeType.Overstorey;
                    break;
                case TreeLayerTypeCode.NatureConservation:
                    treeType = TreeType.Retained;
                    break;
                default:
                    treeType = TreeType.Tree;
                    break;
            }

            for (int speciesNbr = 0; speciesNbr < numberOfSpecies; speciesNbr++)
            {
                // Species with effectively no basal area are skipped, so no Weibull is built for
                // them.
                if (basalAreaPerSpecies[speciesNbr] < double.Epsilon)
                    continue;

                SpeciesGroupCode species = (SpeciesGroupCode)speciesNbr;
                double dg = dgPerSpecies[speciesNbr];

                double distributionCoefficient = getDistributionCoefficient(dg, species, distribution);
                double scale = getScaleParameter(species, dg);
                double shape = getShapeParameter(species, distributionCoefficient, totalAge);
                double stems = MeanDiameterConverter.CalculateStemsFromDg(basalAreaPerSpecies[speciesNbr], dg);
                double nrOfTrees = getNumberOfTrees(area, stems);

                // No species code is passed, so aliases from this overload get no SpeciesCode and
                // always a null origin, even when origins is given.
                aliasTrees.AddRange(createTreeList(treeType, species, scale, shape, nrOfTrees, maxNbTypeTrees, null, origins));
            }

            return aliasTrees;
        }

        /// <summary>
        /// Creates a simple tree-collection with Overstory, Retained and Tree trees.
        /// </summary>
        public List<TreeAlias> CreateTreeList(SpeciesCode speciesCode, double basalAreaUserSpecies, double dgUserSpecies, 
            double totalAge, double area, int maxNbTypeTrees, Distribution distribution, TreeLayerTypeCode layer,
            IDictionary<SpeciesCode, TreeOrigin> origins = null)
        {
            List<TreeAlias> aliasTrees = new List<TreeAlias>();

            // A basal area at or below double.Epsilon returns an empty list before any Weibull
            // parameters are computed.
            if (basalAreaUserSpecies <= double.Epsilon)
                return aliasTrees;

            SpeciesGroupCode sgc = SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode);

            TreeType treeType;
            switch (layer)
            {
                case TreeLayerTypeCode.OverstoreyLayer:
                    treeType = TreeType.Overstorey;
                    break;
                case TreeLayerTypeCode.NatureConservation:
                    treeType = TreeType.Retained;
                    break;
                default:
                    treeType = TreeType.Tree;
                    break;
            }

            double distributionCoefficient = getDistributionCoefficient(dgUserSpecies, sgc, distribution);
            double scale = getScaleParameter(sgc, dgUserSpecies);
            double shape = getShapeParameter(sgc, distributionCoefficient, totalAge);
            double stems = MeanDiameterConverter.CalculateStemsFromDg(basalAreaUserSpecies, dgUserSpecies);
            double nrOfTrees = getNumberOfTrees(area, stems);

            aliasTrees.AddRange(createTreeList(treeType, sgc, scale, shape, nrOfTrees, maxNbTypeTrees, speciesCode, origins));

            return aliasTrees;
        }

        /// <summary>
        /// Creates a TreeCollection with overstory and storey trees, not natural conservation trees.
        /// </summary>
        public void CreateTreeCollection(PredictionUnit pUnit, SpeciesCollection basalAreaPerSpecies, SpeciesCollection stemPerSpecies,
            double totalAge, double area, int maxNbTypeTrees, Distribution distribution,
            IDictionary<SpeciesCode, TreeOrigin> origins = null)
        {
            // Same position-based walk over SpeciesGroupCode as in the collection-based
            // CreateTreeList.
            int numberOfSpecies = Enum.GetValues(typeof(SpeciesGroupCode)).Length;

            for (int speciesNbr = 0; speciesNbr < numberOfSpecies; speciesNbr++)
            {
                SpeciesGroupCode species = (SpeciesGroupCode)speciesNbr;

                // Only an exact zero is skipped; the lookup uses the enum value while the lines
                // below use the int index, and both refer to the same species.
                if (basalAreaPerSpecies[species] != 0)
                {
                    double dg = MeanDiameterConverter.CalculateMeanDiameterDg(basalAreaPerSpecies[speciesNbr], stemPerSpecies[speciesNbr]);
                    double distributionCoefficient = getDistributionCoefficient(dg, species, distribution);
                    double scale = getScaleParameter(species, dg);
                    double shape = getShapeParameter(species, distributionCoefficient, totalAge);
                    // Unlike the CreateTreeList overloads, the given stems per hectare are used
                    // directly instead of being recomputed from dg.
                    double nrOfTrees = getNumberOfTrees(area, stemPerSpecies[speciesNbr]);

                    // The tree type is always TreeType.Tree here, so this path never produces
                    // overstorey or retained trees.
                    List<TreeAlias> aliasTrees = createTreeList(TreeType.Tree, species, scale, shape, nrOfTrees, maxNbTypeTrees, null, origins);

                    foreach (TreeAlias tree in aliasTrees)
                    {
                        // Each alias becomes a Tree flagged as not from the database; the alias's
                        // species code and origin are not passed to CreateTree.
                        pUnit.Trees.Add(Tree.CreateTree(pUnit, tree.SpeciesGroupCode, tree.Diameter, tree.Stems, tree.TreeType, tree.TreeCategoryType, databaseOrigin: false));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the aliases for one species from a Weibull with the given shape and scale (both
        /// in mm terms) and the plot tree count, using maxNbTypeTrees as the class count.
        /// </summary>
        private List<TreeAlias> createTreeList(TreeType treeType, SpeciesGroupCode species, double scale, double shape, double nrOfTrees, int maxNbTypeTrees,
            SpeciesCode? code = null, IDictionary<SpeciesCode, TreeOrigin> origins = null)
        {
            List<TreeAlias> aliasTrees = new List<TreeAlias>();

            Weibull weibull = new Weibull(nrOfTrees, maxNbTypeTrees, new Weibull.WeibullParameters(shape, scale), Weibull.SimulatonType.EqualXintervals);

            // An origin is attached only when origins and code are both present and code is a key;
            // otherwise every alias gets a null origin.
            TreeOrigin? origin = origins != null && code != null && origins.ContainsKey((SpeciesCode)code) ? origins[(SpeciesCode)code] : (TreeOrigin?)null;

            if (_deterministic == true)
            {
                // Class midpoints come back in mm, matching the mm-based scale parameter;
                // observations hold the tree count per class.
                double[] speciesTree = weibull.GetXFromClassMiddle();
                double[] observations = weibull.GetNumberOfObservations();

                for (int classNumber = 0; classNumber < weibull.NumberOfIntervals; classNumber++)
                {
                    // The conversion overwrites the array in place, so speciesTree holds cm from
                    // here on.
                    speciesTree[classNumber] = speciesTree[classNumber] * 0.1; //Convert diameters from mm to cm
                    // Each class yields one alias whose Stems is the class's observation count,
                    // which may be fractional.
                    aliasTrees.Add(new TreeAlias(species, TreeCategoryType.Tree, treeType, (float)speciesTree[classNumber], (float)observations[classNumber], code, origin));
                }
            }
            else
            {
                // A fractional tree count rounds up: with nrOfTrees 25.12, i runs from 0 to 25,
                // giving 26 single-stem aliases.
                for (int i=0; i < nrOfTrees; i++)
                {
                    // Each draw is a random Weibull percentile in mm, converted to cm.
                    float diameter = (float)(weibull.GetStochasticPercentile(_random) * 0.1);
                    aliasTrees.Add(new TreeAlias(species, TreeCategoryType.Tree, treeType, diameter, 1, code, origin));
                }
            }

            return aliasTrees;
        }

        /// <summary>
        /// Returns a factor used to correct basal area ratio for species in a prediction unit.
        /// </summary>
        public static double CorrectBasalAreaRatio(double speciesBasalAreaTarget, double speciesBasalAreaFromSimulatedTreeList, 
            double? totalBasalAreaTarget, double sumSpeciesBasalAreaRegister, double plotArea)
        {
            // Returns the neutral factor 1.0 whenever a denominator below would be zero: no
            // simulated basal area, or a total target with no register sum.
            if (speciesBasalAreaFromSimulatedTreeList < double.Epsilon || (totalBasalAreaTarget != null && sumSpeciesBasalAreaRegister < double.Epsilon))
                return 1.0;

            if (totalBasalAreaTarget != null)
            {
                // Scales the species target by the ratio of the total target to the register sum,
                // keeping species proportions while matching the total. Example: target 6, total
                // 20, plot area 0.05, simulated 0.1, register sum 24 gives (6·20·0.05)/(0.1·24) =
                // 2.5.
                double factor = (speciesBasalAreaTarget * (double)totalBasalAreaTarget * plotArea) /
                    (speciesBasalAreaFromSimulatedTreeList * sumSpeciesBasalAreaRegister);
                return factor;
            }
            
            // Without a total target the factor is just the plot-scaled species target over the
            // simulated value, e.g. 6·0.05/0.1 = 3.
            return (speciesBasalAreaTarget * plotArea) / speciesBasalAreaFromSimulatedTreeList;
        }

        /// <summary>
        /// Corrects tree diameter with factor (changes diameter given the change in basal area).
        /// </summary>
        public static void CorrectTreeBasalArea(TreeAlias tree, double factor)
        {
            // Works through basal area so the factor applies to basal area, not diameter; the
            // tree's Diameter is changed in place and Stems stays the same.
            double basalarea = BasalAreaConverter.DiameterToBasalArea(tree.Diameter);
            basalarea *= factor;
            tree.Diameter = (float)BasalAreaConverter.BasalAreaToDiameter(basalarea);
        }

        /// <summary>
        /// Calculates total basal area from a list of tree lists.
        /// </summary>
        public static SpeciesCollection GetTotalBasalArea(List<List<TreeAlias>> treeLists)
        {
            // Adds the per-list totals with SpeciesCollection's + operator, one list at a time.
            SpeciesCollection total = new SpeciesCollection();
            foreach (List<TreeAlias> treeList in treeLists)
            {
                total += GetTotalBasalArea(treeList);
            }
            return total;
        }

        /// <summary>
        /// Calculates total basal area for a tree list.
        /// </summary>
        public static SpeciesCollection GetTotalBasalArea(List<TreeAlias> treeList)
        {
            SpeciesCollection total = new SpeciesCollection();
            foreach (TreeAlias tree in treeList)
            {
                // Each tree contributes its single-stem basal area times its stem count, grouped
                // by species group.
                total[tree.SpeciesGroupCode] = total[tree.SpeciesGroupCode] + BasalAreaConverter.DiameterToBasalArea(tree.Diameter) * tree.Stems;
            }
            return total;
        }

        /// <summary>
        /// Calculates total basal area from a list of tree lists.
        /// </summary>
        public static SpeciesDict GetTotalBasalAreaPerSpeciesCode(List<List<TreeAlias>> treeLists)
        {
            SpeciesDict total = new SpeciesDict();
            SpeciesDict totalForList;
            foreach (List<TreeAlias> treeList in treeLists)
            {
                totalForList = GetTotalBasalAreaPerSpeciesCode(treeList);
                foreach (var code in totalForList.Keys)
                {
                    // A code is set to zero before its first addition, so the result holds the
                    // union of codes across all lists.
                    if (!total.ContainsKey(code))
                        total[code] = 0;

                    total[code] = total[code] + totalForList[code];
                }
            }
            return total;
        }

        /// <summary>
        /// Calculates total basal area for a tree list.
        /// </summary>
        public static SpeciesDict GetTotalBasalAreaPerSpeciesCode(List<TreeAlias> treeList)
        {
            SpeciesDict total = new SpeciesDict();
            foreach (TreeAlias tree in treeList)
            {
                // Same zero-first accumulation as above, but grouped by SpeciesCode rather than
                // species group.
                if (!total.ContainsKey(tree.SpeciesCode))
                    total[tree.SpeciesCode] = 0;

                total[tree.SpeciesCode] = total[tree.SpeciesCode] + BasalAreaConverter.DiameterToBasalArea(tree.Diameter) * tree.Stems;
            }
            return total;
        }

        #region weibull calculation methods

        /// <summary>
        /// Quadratic in dg in mm, with separate coefficients for pine and other species. Example:
        /// Middle, non-pine, dg 20 cm gives 200 mm and 59.6 − 0.2714·200 + 0.0004207·40000 ≈ 22.15.
        /// The mm conversion only changes the local copy of dg.
        /// </summary>
        private double getDistributionCoefficient(double dg, SpeciesGroupCode species, Distribution distribution)
        {
            dg *= 10; //convert to mm
            double dg2 = Math.Pow(dg, 2);

            switch (distribution)
            {
                case Distribution.High:
                    if (species == SpeciesGroupCode.Pine)
                        return 65.31 - 0.2877 * dg + 0.0004123 * dg2;
                    return 70.48 - 0.2993 * dg + 0.0004338 * dg2;
                case Distribution.Middle:
                    if (species == SpeciesGroupCode.Pine)
                        return 53.26 - 0.2358 * dg + 0.00034300 * dg2;
                    return 59.6 - 0.2714 * dg + 0.0004207 * dg2;
                case Distribution.Low:
                    if (species == SpeciesGroupCode.Pine)
                        return 41.21 - 0.1839 * dg + 0.0002736 * dg2;
                    return 50.65 - 0.2606 * dg + 0.0004348 * dg2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Linear in dg in mm; for non-pine with dg 20 cm this gives 0.65 + 1.053·200 = 211.25 mm.
        /// </summary>
        private static double getScaleParameter(SpeciesGroupCode species, double dg)
        {
            dg *= 10; //convert to mm

            if (species == SpeciesGroupCode.Pine)
                return 1.71 + 1.047 * dg;
            return 0.65 + 1.053 * dg;
        }

        /// <summary>
        /// Shape is exp(a − b·ln(coefficient) − c·ln(age)), so both the coefficient and the age
        /// must be positive. The pine age term has a zero coefficient, so stand age does not affect
        /// pine shape. Example: non-pine, coefficient 22.15, age 60 gives exp(4.73 − 3.094 − 0.089)
        /// ≈ 4.70.
        /// </summary>
        private static double getShapeParameter(SpeciesGroupCode species, double distributionCoeff, double standAge)
        {
            double exp = 0.0;
            if (species == SpeciesGroupCode.Pine)
            {
                exp = 4.69 - (0.9985 * Math.Log(distributionCoeff)) + (0.0000 * Math.Log(standAge));
            }
            else
            {
                exp = 4.73 - (0.9987 * Math.Log(distributionCoeff)) - (0.0217 * Math.Log(standAge));
            }
            return Math.Exp(exp);
        }

        /// <summary>
        /// Converts stems per hectare to a count on a plot of area square metres: 800 stems on 314
        /// m² gives 800/(10000/314) ≈ 25.12 trees.
        /// </summary>
        private static double getNumberOfTrees(double area, double stems)
        {
            double trees = stems / (10000 / area);
            return trees;
        }
        #endregion
    }
}
