namespace Teldevex.Heureka.BaseLayer.CommandHandling
{
    /// <summary>
    /// A reversible action; callers should check SupportsUndo before calling Undo.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Main execution method
        /// </summary>
        void Do();

        /// <summary>
        /// This will return the command to its original state
        /// </summary>
        void Undo();


        string GetDescription();
        bool SupportsUndo();
  
    }


    /// <summary>
    /// Raised from both BeginUndo and EndUndo, so one handler sees the state before and after a
    /// change.
    /// </summary>
    public delegate void ExtendedPropertyChangedEvent(IUndoablePropertyChanged sender, ExtendedPropertyChangedEventArgs eventArgs);

    /// <summary>
    /// BeginUndo and EndUndo bracket one change; calls should come in pairs so the undo entry
    /// covers the whole change.
    /// </summary>
    public interface IUndoablePropertyChanged
    {
        /// <summary>
        /// Notify that a change has started
        /// </summary>
        void BeginUndo();

        /// <summary>
        /// Notify that a current change is over and the command can be added
        /// </summary>
        void EndUndo();

        /// <summary>
        /// Event that will be called on BeginUndo and EndUndo, so that old values can be remembered before the change
        /// and new values added after the change
        /// </summary>
        event ExtendedPropertyChangedEvent ExtendedPropertyChanged;
    }
}
