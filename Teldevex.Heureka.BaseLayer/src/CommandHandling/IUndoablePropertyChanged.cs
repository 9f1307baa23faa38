/*
 * Lets an object raise extended property-change notifications, with the sender typed as this
 * interface, and mark changes between BeginUndo and EndUndo calls.
 */
namespace Teldevex.Heureka.BaseLayer.CommandHandling
{
    public delegate void ExtendedPropertyChangedEvent(IUndoablePropertyChanged sender, ExtendedPropertyChangedEventArgs eventArgs);

    public interface IUndoablePropertyChanged
    {
        void BeginUndo();
        void EndUndo();
        event ExtendedPropertyChangedEvent ExtendedPropertyChanged;
    }
}
