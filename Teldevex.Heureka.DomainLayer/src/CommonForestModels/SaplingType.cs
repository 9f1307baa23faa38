using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    /// <summary>
    /// Type of sapling, can be assigned when created or revived from the database.
    /// Can be multiple types Eg: Sown, Planted1YearOld.
    /// </summary>
    [Flags]
    public enum SaplingType
    {
        /// <summary>
        /// Naturally regenerated sapling
        /// </summary>
        Natural = 0,

        /// <summary>
        /// Sapling that has been established by sowing.
        /// </summary>
        Sown = 1,

        /// <summary>
        /// Sapling from infield planting.
        /// </summary>
        Planted = 2,

        /// <summary>
        /// Planting of plants from clone or crossing.
        /// </summary>
        PlantedBreeded = 4,

        /// <summary>
        /// Planting of plants that do not have a soil volume.
        /// </summary>
        PlantedBareRoot = 8,

        /// <summary>
        /// Planting of plants that are container grown.
        /// </summary>
        PlantedCoveredRoot = 16,

        /// <summary>
        /// Planting of plants that are grown for 1 year.
        /// </summary>
        Planted1YearOld = 32,

        /// <summary>
        /// Planting of plants that are grown for 2 years.
        /// </summary>
        Planted2YearOld = 64,

        /// <summary>
        /// Planting of plants that are grown for 3 years.
        /// </summary>
        Planted3YearOld = 128,

        /// <summary>
        /// Planting of plants that are grown for 4 years or more.
        /// </summary>
        Planted4YearOld = 256
    }
}
