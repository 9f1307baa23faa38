/*
 * Wraps the creation of one simulation as a one-step background operation. The manager, simulation
 * type, selected result properties and description are fixed when the object is built. DoWork
 * raises a single status event and then asks SimulationManager.NewSimulation for the new run. The
 * caller reads the result from Simulation afterwards. Simulation stays null until DoWork has
 * finished, and exceptions from NewSimulation propagate to whoever runs the work.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling
{
    public class SimulationCreatorWorker : ILongRunningOperation, IBackgroundOperation
    {
        #region Private fields
        private readonly SimulationManager _simMan;
        private readonly SimulationType _simType;
        private readonly IDictionary<Type, IList<ResultProperty>> _selectedProperties;
        private readonly string _description;
        #endregion

        public SimulationCreatorWorker(SimulationManager manager, SimulationType simulationType, IDictionary<Type, IList<ResultProperty>> selectedProperties, string description)
        {
            _simMan = manager;
            _simType = simulationType;
            _selectedProperties = selectedProperties;
            _description = description;
        }

        public void DoWork()
        {
            // The step value 1 matches NumberOfBigSteps. ProgressChanged and WorkChanged are never
            // raised in this class.
            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.Simulation_Initializing_Database, 1));
            Simulation = _simMan.NewSimulation(_simType, _selectedProperties, _description);
        }

        public int NumberOfBigSteps
        {
            get { return 1; }
        }

        public Simulation Simulation { get; private set; }

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

    }
}
