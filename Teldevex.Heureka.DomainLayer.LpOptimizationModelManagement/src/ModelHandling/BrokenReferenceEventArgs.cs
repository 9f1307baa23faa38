using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Event args with list of broken references
    /// </summary>
    public class BrokenReferenceEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="names">Name of broken reference items</param>
        public BrokenReferenceEventArgs(List<string> names)
        {
            // Keeps the caller's list instance. Readonly stops the field from being reassigned but
            // does not stop changes to the list's contents.
            BrokenReferencNames = names;
        }
        #endregion

        #region Fields
        /// <summary>
        /// List with broken reference item names
        /// </summary>
        public readonly List<string> BrokenReferencNames;

        #endregion
    }
}
