namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    using System;

    /// <summary>
    /// ParseEventArgs
    /// </summary>
    public class ParseEventArgs : EventArgs
    {
        /// <summary>
        /// ModelItemType
        /// </summary>
        public readonly Type ModelItemType;

        /// <summary>
        /// Name
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="type">ModelItemType</param>
        /// <param name="name">Name</param>
        public ParseEventArgs(Type type, string name)
        {
            // Both fields are readonly and set only here, so one instance always describes a
            // single model item type and name; null is accepted for either.
            this.ModelItemType = type;
            this.Name = name;
        }
    }
}
