using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Static class for constants shared by several classes in program
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Report name for ampl data exported to file
        /// </summary>
        public const string AmplDataFilename = "AmplData.dat";

		/// <summary>
		/// Report name for preview data exported to file
		/// </summary>
		public const string previewDataFilename = "preview.csv";

        /// <summary>
        ///  List with known solvers for AMPL favorit language
        ///  Contains only the ones known in the current AMPL installation on the computer
        /// </summary>
        public static Dictionary<string, string> AmplSolvers = new Dictionary<string, string>() {
                { "CoinOR CBC" , "cbc" },
                { "HiGHS" , "highs" },
                { "Gurobi", "gurobi" },
                { "CPLEX", "cplex" }
        };
    }
}
