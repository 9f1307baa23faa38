/*
 * Contract for an action that can be performed, described and possibly reversed.
 */
namespace Teldevex.Heureka.BaseLayer.CommandHandling
{
    public interface ICommand
    {
        void Do();
        void Undo();
        string GetDescription();
        bool SupportsUndo();
    }
}
