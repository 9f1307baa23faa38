/*
 * Estimates a tree's total age on low productive land. The age is exp of a linear combination of
 * diameter, ln diameter, ln(1 + relative diameter) and ln mean stand age, with coefficients chosen
 * per species group. SetupForPredictionUnit must run before GetTreeAge. It stores the unit whose
 * current period selects the diameter, and it sets the base TreatmentUnit. Deciduous diameters are
 * raised to at least 4 before use.
 */
using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive
{
    // ReSharper disable once InconsistentNaming
    public class TreeAgeLowProdNystrom : LowProdNystromBase, ITreeAge, IPlugin
    {
        private PredictionUnit _pUnit;

        public string Name => "Low Production Nyström";

        public void SetupForPredictionUnit(PredictionUnit pUnit)
        {
            TreatmentUnit = pUnit.TreatmentUnit;
            _pUnit = pUnit;
        }

        public double GetTreeAge(ITree tree)
        {
            // Species other than pine, spruce or deciduous fall back to the pine row.
            var coefficients = NystromAgeCoefficients.GetCoefficients(tree.SpeciesGroup);

            var period = _pUnit.CurrentPeriod;

            var d = tree.DiameterArray[period];

            // Deciduous has shown problems
            if (SpeciesCodeConverter.Deciduous.Contains(tree.SpeciesGroup))
            {
                // With this floor Math.Log(d) stays finite even when a deciduous tree has diameter
                // 0.
                d = Math.Max(4, d);
            }

            var diameterTrans = d;
            // A tree at the unit's DGV gives rd = 1, so the C3 term becomes C3·ln 2.
            var rd = RelativeDiameter(tree, d);
            // Example: a pine with d = 10, rd = 1 and mean age 100 gives -0.58916 + 0.10463 -
            // 0.44023 + 0.98359 + 4.53897 ≈ 4.5978, so the age is e^4.5978 ≈ 99.
            var age = Math.Exp(
                coefficients.C0
                + coefficients.C1 * diameterTrans
                + coefficients.C2 * Math.Log((double)d)
                + coefficients.C3 * Math.Log(1 + rd)
                + coefficients.C4 * Math.Log(MeanAge(tree, period)));
            return age;
        }

        #region Nested types

        /// <summary>
        /// One row of coefficients: C0 is the intercept, C1 weighs the diameter, C2 weighs ln
        /// diameter, C3 weighs ln(1 + relative diameter) and C4 weighs ln mean age. Instances are
        /// created once and shared.
        /// </summary>
        private class NystromAgeCoefficients
        {
            public readonly double C0;
            public readonly double C1;
            public readonly double C2;
            public readonly double C3;
            public readonly double C4;

            /// <summary>
            /// Rows are in the order pine, spruce, deciduous, matching GetCoefficients.
            /// </summary>
            private static readonly double[][] coefficients =
            {
                new[] {-0.58916, 0.010463, -0.19119, 1.419041, 0.985625},
                new[] {-0.61524, 0.007087, -0.15315, 1.347478, 0.998992},
                new[] {0.264595, 0.016586, -0.30242, 1.158375, 0.856133 }
            };

            private NystromAgeCoefficients(double[] coefficients)
            {
                C0 = coefficients[0];
                C1 = coefficients[1];
                C2 = coefficients[2];
                C3 = coefficients[3];
                C4 = coefficients[4];
            }

            public static NystromAgeCoefficients GetCoefficients(SpeciesGroupCode species)
            {
                int i = 0;
                if (species == SpeciesGroupCode.Pine) i = 0;
                else if (species == SpeciesGroupCode.Spruce) i = 1;
                else if (SpeciesCodeConverter.Deciduous.Contains(species)) i = 2;

                return _coefficients[i];
            }

            private static NystromAgeCoefficients[] _coefficients;

            /// <summary>
            /// Creates the three shared instances from the table rows, index for index.
            /// </summary>
            static NystromAgeCoefficients()
            {
                _coefficients = new NystromAgeCoefficients[3];
                for (int i = 0; i < 3; i++)
                {
                    _coefficients[i] = new NystromAgeCoefficients(coefficients[i]);
                    _coefficients[i] = new NystromAgeCoefficients(coefficients[i]);
                    _coefficients[i] = new NystromAgeCoefficients(coefficients[i]);
                }
            }
        }

        #endregion
    }
}
