using System;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.SiteIndexEquations {

    public abstract class SiteIndexEquationBase {
        double _ds;

        protected SiteIndexEquationBase() {
            // _ds is computed in the base constructor through virtual properties, so overrides
            // must return constants and must not depend on derived-class fields.
            _ds = Beta * Math.Pow(Asi, B2);
        }

        protected abstract double Asi { get; }

        protected abstract double Beta { get; }

        protected abstract double B2 { get; }

        protected abstract double C { get; }

        public double GetHeight(double age, double height, double periodLength) {
            // Despite its name, hCurrent holds the age (as the species adjusts it), and hNext is
            // the age at the end of the period.
            double hCurrent = GetAdjustedAge(age);

            // cm -> dm
            double htot = height * 0.1;
            double hNext = hCurrent + periodLength;

            // Ages below 1 are lifted to 1. If the period still does not reach past age 1, the
            // input height is returned unchanged in dm, not converted back to cm.
            if (hCurrent < 1) {
                hCurrent = 1;
                if (hNext <= hCurrent)
                    return htot;
            }

            double fel = Math.Sqrt(Math.Pow(htot - _ds, 2) + 4 * Beta * htot * Math.Pow(hCurrent, B2));
            double qu = 2 + 4 * Beta * (Math.Pow(hNext, B2)) / (htot - _ds + fel);
            // C is added in dm and the result is scaled by 10, giving cm.
            double hg = (((htot + _ds + fel) / qu) + C) * 10f;

            if (hg < 0 || double.IsNaN(hg) || double.IsInfinity(hg))
                throw new HeurekaModelErrorException("Invalid height, must be >= 0");

            return hg;
        }

        /// <summary>
        /// The age GetHeight projects from; the spruce override shifts it by 3.
        /// </summary>
        protected virtual double GetAdjustedAge(double age) {
            return age;
        }


    }
}
