/*
 * Supplies the spruce constants for the shared site-index height curve and projects from the age
 * minus 3. Any age below 4 gives an adjusted age under 1, which GetHeight raises to 1.
 */
namespace Teldevex.Heureka.DomainLayer.ProductionModel.SiteIndexEquations {
    /// <summary>
    /// Spruce valdes tillväxtsekvens 'Pwshblsk2', Forest Eco
    /// </summary>
    public class SiteIndexEquationSpruce : SiteIndexEquationBase {

        protected override double Asi {
            get { return 10; }
        }

        protected override double Beta {
            get { return 1495.3; }
        }

        protected override double B2 {
            get { return -1.5978; }
        }

        protected override double C {
            get { return 0; }
        }

        protected override double GetAdjustedAge(double age) {
            return age - 3;
        }

    }
}
