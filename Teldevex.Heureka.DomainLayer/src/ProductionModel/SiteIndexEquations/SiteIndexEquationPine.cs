namespace Teldevex.Heureka.DomainLayer.ProductionModel.SiteIndexEquations {
    /// <summary>
    /// Pine valdes tillväxtsekvens 'Pwshcomm2', Forest Eco
    /// Contorta use same equation as pine (max age 155 years, given site index
    /// </summary>
    public class SiteIndexEquationPine : SiteIndexEquationBase {

        protected override double Asi {
            get { return 25; }
        }

        protected override double Beta {
            get { return 7395.6; }
        }

        protected override double B2 {
            get { return -1.7829; }
        }

        protected override double C {
            get { return 0; }
        }

    }
}
