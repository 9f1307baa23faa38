namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    /// <summary>
    /// State of the inventory session
    /// </summary>
    public enum IventoryState
    {
        /// <summary>
        /// Inventory session is under development
        /// </summary>
        UnderConstruction=1,
        /// <summary>
        /// Inventory session is being executed and it is not available for publication
        /// </summary>
        UnderInventory = 2,
        /// <summary>
        /// Inventory session is ready for publication
        /// </summary>
        ReadyToPublish = 3,
        /// <summary>
        /// Inventory session has been published
        /// </summary>
        Published = 4,
        
    }
}
