#region

using System;

#endregion

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// Event arguments class for the ResultChanged event
    /// </summary>
    public class ResultChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the type of the change
        /// </summary>
        /// <value>The type of the change.</value>
        public ResultChangeType ChangeType { get; private set; }

        /// <summary>
        /// If a result object has been added, this holds its Guid
        /// </summary>
        public Guid AddedGuid { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultChangedEventArgs"/> class.
        /// </summary>
        /// <param name="changeType">Type of the change.</param>
        /// <param name="added">Guid of the added result object, if any.</param>
        public ResultChangedEventArgs(ResultChangeType changeType, Guid? added = null)
        {
            // The change type is always set, whether or not a Guid accompanies it.
            ChangeType = changeType;

            // When no Guid is passed, AddedGuid stays Guid.Empty, so handlers cannot tell a
            // missing Guid from an empty one.
            if (added != null)
            {
                AddedGuid = added.Value;
            }
        }

        #endregion
    }
}
