/*
 * Reports progress: Start with a maximum count, IncreaseProgress for each step, Message for text,
 * and Stop.
 */
namespace Teldevex.Heureka.BaseLayer.UICommands
{
    public interface IProgressReporter
    {
        void Start(int max);
        void IncreaseProgress();
        void Stop();
        void Message(string text);
    }
}
