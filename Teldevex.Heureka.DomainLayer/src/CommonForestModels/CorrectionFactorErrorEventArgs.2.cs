/*
 * Event data for a correction factor error raised during import, carrying the action the handler
 * picks. Setting that action keeps the inherited Cancel flag in step, so Cancel is true only for
 * the Cancel action.
 */
using Teldevex.Heureka.DomainLayer.Import;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
  public class CorrectionFactorErrorEventArgs : ImportErrorEventArgs  
  {
    #region enum

    public enum CorrectionFactorErrorActions : int
    {
      None,
      ContinueAndIgnore,
      ContinueAndCorrect,
      Cancel
    }

    #endregion

    #region wars

    private CorrectionFactorErrorActions _errorAction;

    #endregion

    #region constructor

    public CorrectionFactorErrorEventArgs(string message)
      : base(message)
    {
      ErrorAction = CorrectionFactorErrorActions.None;
    }

    #endregion

    #region public properties

    public CorrectionFactorErrorActions ErrorAction
    {
      get { return _errorAction; }
      set
      {
        // Any other action clears Cancel, so switching from Cancel to ContinueAndCorrect
        // un-cancels the event.
        Cancel = value == CorrectionFactorErrorActions.Cancel;
        _errorAction = value;
      }
    }
    #endregion
  }
}
