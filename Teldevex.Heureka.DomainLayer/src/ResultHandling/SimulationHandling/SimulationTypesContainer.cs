/*
 * Bundles a simulation with its name, guid, result type, date and database property names, all set
 * once through the constructor and still publicly settable; it holds data only and does no
 * checking.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling {
    public class SimulationTypesContainer {
        public string Name { get; set; }
        public Guid Guid { get; set; }
        public Simulation Simulation { get; set; }
        public ICollection<string> DbPropertyNames { get; set; }
        public ResultType ProgramType { get; set; }
        public DateTime Date { get; set; }
        public SimulationTypesContainer(string name, Guid guid, Simulation simulation, ICollection<string> dbProperties, ResultType type, DateTime date) {
            Name = name;
            Guid = guid;
            Simulation = simulation;
            DbPropertyNames = dbProperties;
            ProgramType = type;
            Date = date;
        }
    }
}
