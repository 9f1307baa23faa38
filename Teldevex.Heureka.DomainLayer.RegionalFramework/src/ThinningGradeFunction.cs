/*
 * Derives thinning grades from control-table coefficients. GetEnforcedThinningGrade scales a base
 * grade by gf/gm. GetThinningGrade converts recommended basal areas into a grade, caps it, and
 * returns 0 when the removed basal area falls below a minimum that rises with dominant height.
 */
using System;
using System.Linq;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class ThinningGradeFunction
    {
        #region Public static methods
        public static double GetEnforcedThinningGrade(SimulationControlTable controltable, double gf, double gm)
        {
            double d4, d5, gf_gm, PGF;

            d4 = controltable.EnforcedThinningGrade.a;
            d5 = controltable.EnforcedThinningGrade.b1;

            if (gf > gm)
                d5 = controltable.EnforcedThinningGrade.b2;

            // b1 applies when gf ≤ gm and b2 when gf > gm. With a = 1, b1 = 0.5, gf = 15 and gm =
            // 20, the grade is 1·(1 − 0.5·0.25) = 0.875 before HMath.MinMax with 0.05 and 1.0.
            PGF = d4 * (1.0 - d5 * (1.0 - gf / gm));

            return HMath.MinMax(0.05, PGF, 1.0);

        }

        public static double GetThinningGrade(SimulationControlTable controltable, double baBefore, double baBeforeRec, double baAfterRec, double relativeAge, double dominantHeight)
        {
            double thinningGrade = 0.0;
            if (baBefore >= baBeforeRec)
            {
                thinningGrade = 1.0 - baAfterRec / baBeforeRec;
            }
            else
            {
                thinningGrade = 1.0 - baAfterRec / baBefore;
            }
            double tgMin = controltable.ThinningGrade.A * dominantHeight * 0.1 + controltable.ThinningGrade.B; // m2/ha
            if (thinningGrade < 0.35)
            {
                if (thinningGrade * baBefore >= tgMin)
                {
                    return thinningGrade;
                }
                return 0.0;
            }
            // Grades of 0.35 and above are capped at 0.35 when relative age exceeds 0.5, and at
            // 0.40 otherwise. If the capped removal misses tgMin, the result is 0.
            if (relativeAge > 0.5)
            {
                if (0.35 * baBefore >= tgMin)
                {
                    return 0.35;
                }
            }
            else if (Math.Min(thinningGrade, 0.40) * baBefore >= tgMin)
            {
                return Math.Min(thinningGrade, 0.40);
            }
            return 0.0;
        }
        #endregion
    }
}
