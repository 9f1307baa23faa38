namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.DllCallers
{
	#region enumerations

	/// <summary>
	/// Values mirror the native SCIP return codes, so they must not be renumbered; success is 1,
	/// plain failure 0, and every specific error is negative.
	/// </summary>
	public enum ScipErrorCode
	{
		
		/// <summary>
		/// Only this value means success; callers comparing against zero would treat failure as
		/// success.
		/// </summary>
		SCIP_OKAY = 1,   /**< normal termination */
		SCIP_ERROR = 0,   /**< unspecified error */
		SCIP_NOMEMORY = -1,   /**< insufficient memory error */
		SCIP_READERROR = -2,   /**< file read error */
		SCIP_WRITEERROR = -3,   /**< file write error */
		SCIP_NOFILE = -4,   /**< file not found error */
		SCIP_FILECREATEERROR = -5,   /**< cannot create file */
		SCIP_LPERROR = -6,   /**< error in LP solver */
		SCIP_NOPROBLEM = -7,   /**< no problem exists */
		SCIP_INVALIDCALL = -8,   /**< method cannot be called at this time in solution process */
		SCIP_INVALIDDATA = -9,   /**< error in input data */
		SCIP_INVALIDRESULT = -10,   /**< method returned an invalid result code */
		SCIP_PLUGINNOTFOUND = -11,   /**< a required plugin was not found */
		SCIP_PARAMETERUNKNOWN = -12,   /**< the parameter with the given name was not found */
		SCIP_PARAMETERWRONGTYPE = -13,   /**< the parameter is not of the expected type */
		SCIP_PARAMETERWRONGVAL = -14,    /**< the value is invalid for the given parameter */
		SCIP_KEYALREADYEXISTING = -15,   /**< a parameter or a menu entry with the same name already exists */
		SCIP_PARSEERROR = -16,   /**< error while parsing parameter file for instance measures */
		SCIP_MAXDEPTHLEVEL = -17   /**< maximal depth level exceeded */
	
	}

	#endregion enumerations

}
