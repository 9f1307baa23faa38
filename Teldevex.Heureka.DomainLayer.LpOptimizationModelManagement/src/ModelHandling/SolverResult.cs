using System;
using Teldevex.Heureka.BaseLayer.Collections;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Used for read solver result in modelhandling
    /// </summary>
    [Serializable]
    public class SolverResult
    {
        #region Private fields

        /// <summary>
        /// Holds a snapshot model whose own solver result list is cleared when assigned.
        /// </summary>
        private Model _modelState;

        #endregion //Private fields

        #region public fields

        /// <summary>
        /// All the optimization result. This is an array because some solvers are able to store more than one solution.
        /// </summary>
        public IList<Optimization> OptimizationResult;
        #endregion

        #region Private constructors
        /// <summary>
        /// Used only by serialization; Variables stays null in objects built this way.
        /// </summary>
        private SolverResult()
        {
            ResultMetaData = null;
            ResultDetails = null;
            Solver = String.Empty;
        }

        #endregion//constructor

        #region Constructors

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="solver">The solver which produced the result</param>
        /// <param name="feasible">A boolean value representing a feasible solution</param>
        /// <param name="status">The status of the solution (such as unknown, optimal, feasible, infeasible etc.)</param>
        public SolverResult(string solver, bool feasible, SolverStatus status)
        {
            ResultMetaData = null;
            ResultDetails = null;
            Solver = solver;
            Feasible = feasible;
            SolverStatus = status;
            Variables = new DictionarySerializable<string, double>();
        }
        #endregion//Constructors

        #region Public Properties

        /// <summary>
        /// Textual information about solver result
        /// </summary>
        public string ResultMetaData
        {
            get;
            set;
        }

        /// <summary>
        /// Textual information about solver process
        /// </summary>
        public string ResultDetails
        {
            get;
            set;
        }

        /// <summary>
        /// SmartModel
        /// </summary>
        public Model ModelState
        {
            get { return this._modelState; }
            set
            {
                // Clearing the assigned model's results keeps a stored snapshot from nesting
                // earlier results; a null value throws here.
                value.SolverResults.Clear();
                this._modelState = value;
            }
        }

        /// <summary>
        /// Value of the decisionvariables
        /// </summary>
        public DictionarySerializable<string, double> Variables
        {
            get;
            set;
        }

        public double[] Slacks
        {
            get;
            set;
        }

        public double[] ReducedCosts
        {
            get;
            set;
        }

        /// <summary>
        /// Static values for the variables when there is integer restrictions in the model
        /// </summary>
        public double[] DualValues
        {
            get;
            set;
        }

        /// <summary>
        /// Timespan for solving
        /// </summary>
        public TimeSpan SolvingTime
        {
            get;
            set;
        }

        /// <summary>
        /// Timespan when reading
        /// </summary>
        public TimeSpan ReadModelTime
        {
            get;
            set;
        }

        /// <summary>
        /// Status of the Solving, for example unknown, optimal, infeasible, unbounded and/or feasible
        /// </summary>
        public SolverStatus SolverStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Amount of variables in model and solution
        /// </summary>
        public int NumberOfVariables
        {
            get;
            set;
        }

        /// <summary>
        /// Amount of binary variables in model and solution
        /// </summary>
        public int NumberOfBinaryVariables
        {
            get;
            set;
        }

        /// <summary>
        /// Amount of integer variables in model and solution
        /// </summary>
        public int NumberOfIntegerVariables
        {
            get;
            set;
        }

        /// <summary>
        /// Amount of constraints in model and solution
        /// </summary>
        public int NumberOfConstraints
        {
            get;
            set;
        }

        public string Status
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the solver that produced the solution.
        /// </summary>
        public string Solver
        {
            get;
            // Solver and Feasible are fixed at construction, with only the public constructor
            // setting them.
            private set;
        }

        /// <summary>
        /// Indicates if a solotuion is possible. 
        /// If not possible, the solver had not been called or the solver result has not been parsed.
        /// </summary>
        public bool Feasible
        {
            get;
            private set;
        }

		/// <summary>
		/// Optimality gap of MIP solutions, represented as fraction
		/// </summary>
		public double? RelMipGap { get; set; }

        #endregion //public properties

    }
}
