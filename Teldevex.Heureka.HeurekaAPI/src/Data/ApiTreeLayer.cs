using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    /// <summary>
    /// Layer type options
    /// </summary>
    [Flags]
    public enum ApiLayerType
    {
        /// <summary>
        /// Regeneration
        /// </summary>
        Saplings = 1,
        /// <summary>
        /// Regular tree layer
        /// </summary>
        Trees = 1 << 1,
        /// <summary>
        /// Grouth tree layer
        /// </summary>
        Overstorey = 1 << 2,
        /// <summary>
        /// Ingrown trees (inactive)
        /// </summary>
        IngrownTrees = 1 << 3,
        /// <summary>
        /// Retained trees, Pending being active
        /// </summary>
        RetainedTrees = 1 << 4
    }

    /// <summary>
    /// Tree type object.
    /// </summary>
    [Obsolete("Use ApiLayerType instead")]
    public enum ApiTreeLayerType
    {
        /// <summary>
        /// Main tree layer.
        /// </summary>
        Main = 1,
        /// <summary>
        /// Pine seed tree layer.
        /// </summary>
        SeedTrees_Pine = 2,
        /// <summary>
        /// Spruce seed tree layer.
        /// </summary>
        SeedTrees_Spruce = 3,
        /// <summary>
        /// Regeneration tree layer.
        /// </summary>
        Plants = 4,
        /// <summary>
        /// Other tree layer.
        /// </summary>
        Other = 9
    }

}
