/*
 * Computes a mortality probability for each tree on low productive land with a logistic model,
 * picking the coefficients by species group: pine, spruce or deciduous.
 * CalculateMortalitySingleTree first copies the prediction unit's treatment unit into the shared
 * base-class property, because the per-tree calculation reads the current period from it. Each
 * result is 1/(1+e^-logit), so it lies strictly between 0 and 1.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel.Mortality;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive
{
    // ReSharper disable once InconsistentNaming
    public class LowProdMortalityNystrom : LowProdNystromBase, IMortalitySingleTreeModel, IPlugin
    {
        public string Name => "Low Production Nyström";

        public double[] CalculateMortalitySingleTree(PredictionUnit pUnit, IList<ITree> trees)
        {
            TreatmentUnit = pUnit.TreatmentUnit;
            double[] treeMorts = new double[trees.Count];
            for (int i = 0; i < trees.Count; i++)
            {
                // Index i of the output matches trees[i]; an empty list gives an empty array.
                treeMorts[i] = calculateMortality(pUnit, trees[i]);
            }
            return treeMorts;
        }

        private double calculateMortality(PredictionUnit pUnit, ITree tree)
        {
            var coefficients = NystromMortalityCoefficients.GetCoefficients(tree.SpeciesGroup);

            var period = TreatmentUnit.CurrentPeriod;
            // D1 and D2 are zero for all species, so only the mean age affects the result. The
            // diameter and basal area logs are skipped when their coefficient is zero, because 0
            // times infinity is NaN. For example, pine at age
            // 100 gives logit = -6.2917 + 0.4341·ln 100 ≈ -4.29, which is a probability of about
            // 0.014.
            var logit = coefficients.D0
                + (coefficients.D1 == 0 ? 0 : coefficients.D1 * Math.Log(tree.DiameterArray[period]))
                + (coefficients.D2 == 0 ? 0 : coefficients.D2 * Math.Log(GetBasalAreaPerHa(pUnit)))
                + coefficients.D3 * Math.Log(MeanAge(tree, period));

            return 1 / (1 + Math.Exp(-logit));
        }

        #region Nested types

        /// <summary>
        /// Holds one row of logistic coefficients. D0 is the intercept, D1 weighs ln diameter, D2
        /// weighs ln basal area per hectare and D3 weighs ln mean age. One instance per species row
        /// is built by the static constructor and shared afterwards.
        /// </summary>
        private class NystromMortalityCoefficients
        {
            public readonly double D0;
            public readonly double D1;
            public readonly double D2;
            public readonly double D3;

            /// <summary>
            /// Rows are in the order pine, spruce, deciduous, matching the indexes chosen in
            /// GetCoefficients.
            /// </summary>
            private static readonly double[][] coefficients = {
        new[] { -6.2917, 0, 0, 0.4341 },
        new[] { -8.2531, 0, 0, 0.9582 },
        new[] { -6.2983, 0, 0, 0.7197 }
    };

            private NystromMortalityCoefficients(double[] coefficients)
            {
                D0 = coefficients[0];
                D1 = coefficients[1];
                D2 = coefficients[2];
                D3 = coefficients[3];
            }

            /// <summary>
            /// Species groups that are neither pine, spruce nor deciduous keep index 0 and so
            /// receive the pine coefficients.
            /// </summary>
            public static NystromMortalityCoefficients GetCoefficients(SpeciesGroupCode species)
            {
                int i = 0;
                if (species == SpeciesGroupCode.Pine) i = 0;
                else if (species == SpeciesGroupCode.Spruce) i = 1;
                else if (SpeciesCodeConverter.Deciduous.Contains(species)) i = 2;

                return _coefficients[i];
            }

            private static NystromMortalityCoefficients[] _coefficients;

            /// <summary>
            /// Builds the three cached instances from the table rows in the same order, so
            /// GetCoefficients never has to allocate.
            /// </summary>
            static NystromMortalityCoefficients()
            {
                _coefficients = new NystromMortalityCoefficients[3];
                for (int i = 0; i < 3; i++)
                {
                    _coefficients[i] = new NystromMortalityCoefficients(coefficients[i]);
                    _coefficients[i] = new NystromMortalityCoefficients(coefficients[i]);
                    _coefficients[i] = new NystromMortalityCoefficients(coefficients[i]);
                }
            }
        }

        #endregion
    }
}
