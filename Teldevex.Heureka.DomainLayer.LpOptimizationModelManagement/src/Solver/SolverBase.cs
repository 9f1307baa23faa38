/*
 * Base for pluggable solvers: holds the time and gap settings that derived Solve methods apply,
 * routes abort requests through DoAbort, and caches the license check.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    public abstract class SolverBase : ISolver, IPlugin
    {
        protected abstract bool DoAbort();

        /// <summary>
        /// AbortPending is set before DoAbort runs, so a derived class can read it inside DoAbort.
        /// </summary>
        public bool Abort()
        {
            AbortPending = true;
            return DoAbort();
        }

        #region Implementation of IPlugin

        public int TimeLimit { get; set; }
        public double RelativeMipGap { get; set; }
        public double AbsoluteMipGap { get; set; }
        
        #endregion

        #region Implementation of ISolver
        public abstract SolverResult Solve();
        protected abstract bool CheckLicense();

        #endregion
        public abstract string Name { get; }
        /// <summary>
        /// The first read calls CheckLicense and caches the answer; later reads reuse it even if
        /// the license state changes.
        /// </summary>
        public bool HasLicense
        {
            get
            {
                if (!_hasLicense.HasValue)
                    _hasLicense = CheckLicense();

                return _hasLicense.Value;
            }
        }

        #region private fieds
        protected bool AbortPending { get; set; }
        private bool? _hasLicense = null;
        #endregion
    }
}
