/*
 * Event data for a correction factor error during import, carrying the action a handler chose;
 * setting that action also sets the inherited Cancel flag.
 */
using Teldevex.Heureka.DomainLayer.Import;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels;

/// <summary>
/// Class for handling of errors concerning correction factors
/// </summary>
public class CorrectionFactorErrorEventArgs : ImportErrorEventArgs
{
    private CorrectionFactorErrorActions _errorAction;

    public CorrectionFactorErrorEventArgs(string message)
        : base(message)
    {
        // Assigned through the property so that Cancel also starts as false.
        ErrorAction = CorrectionFactorErrorActions.None;
    }

    public CorrectionFactorErrorActions ErrorAction
    {
        get { return _errorAction; }
        // Cancel becomes true only for Cancel and is reset to false by every other action, so the
        // last assignment wins.
        set
        {
            Cancel = (value == CorrectionFactorErrorActions.Cancel);
            _errorAction = value;
        }
    }

    /// <summary>
    /// Executed Action, chosen by program or user
    /// </summary>
    public enum CorrectionFactorErrorActions
    {
        /// <summary>
        /// Nothing has been invoked.
        /// </summary>
        None,
        /// <summary>
        /// Ignorerar felet och fortsätter
        /// </summary>
        ContinueAndIgnore,
        /// <summary>
        /// Kan hända bara vid vissa fel, innebär att indata till ett estimat har använts istället
        /// </summary>
        ContinueAndCorrect,

        /// <summary>
        /// Avbryter körningen (inläsningen)
        /// </summary>
        Cancel
    }
}
