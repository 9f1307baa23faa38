/*
 * Holds one simulation's name, guid, Simulation object, database property names, result type and
 * date, all set by the constructor and writable afterwards.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class SimulationTypesContainer
    {
        public string Name { get; set; }
        public Guid Guid { get; set; }
        public Simulation Simulation { get; set; }
        public ICollection<string> DbPropertyNames { get; set; }
        public ResultType ProgramType { get; set; }
        public DateTime Date { get; set; }

        /// <summary>
        /// Every argument is stored as given without checks, so null values pass through unchanged.
        /// </summary>
        public SimulationTypesContainer(string name, Guid guid, Simulation simulation, ICollection<string> dbProperties, ResultType type, DateTime date)
        {
            Name = name;
            Guid = guid;
            Simulation = simulation;
            DbPropertyNames = dbProperties;
            ProgramType = type;
            Date = date;
        }
    }
}
