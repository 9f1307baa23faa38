namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.DllCallers
{
	#region enumerations

	/** SCIP solution status */
	public enum ScipStatus
	{
		
		/// <summary>
		/// Numbering follows the native SCIP status codes, so values cast from the library map
		/// directly onto these members.
		/// </summary>
		SCIP_STATUS_UNKNOWN = 0,
		SCIP_STATUS_USERINTERRUPT = 1,   /**< the optimization was interrupted by the user */
				SCIP_STATUS_NODELIMIT  = 2,   /**< the maximal number of nodes was reached */
				SCIP_STATUS_STALLNODELIMIT = 3,   /**< the maximal number of stalling nodes was reached */
				SCIP_STATUS_TIMELIMIT = 4,   /**< the time limit was reached */
				SCIP_STATUS_MEMLIMIT  = 5,   /**< the memory limit was reached */
				SCIP_STATUS_GAPLIMIT  = 6,   /**< the gap limit was reached */
				SCIP_STATUS_SOLLIMIT  = 7,   /**< the solution limit was reached */
				SCIP_STATUS_BESTSOLLIMIT = 8,   /**< the best solution limit was reached */
				/// <summary>
				/// Statuses below this one mean the run stopped on a limit or interrupt, not a
				/// proof about the problem.
				/// </summary>
				SCIP_STATUS_OPTIMAL = 9,   /**< the problem was solved to optimality, an optimal solution is available */
				SCIP_STATUS_INFEASIBLE = 10,  /**< the problem was proven to be infeasible */
				SCIP_STATUS_UNBOUNDED =  11,  /**< the problem was proven to be unbounded */
				SCIP_STATUS_INFORUNBD = 12    /**< the problem was proven to be either infeasible or unbounded */
	}

	#endregion enumerations

}
