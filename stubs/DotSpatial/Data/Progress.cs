// Part of the DotSpatial replacement: the progress contracts the program's hosts implement.
namespace DotSpatial.Data
{
    public interface IProgressHandler
    {
        void Progress(int percent, string message);
        void Reset();
    }

    public interface ICancelProgressHandler : IProgressHandler
    {
        bool Cancel { get; }
    }

    /// <summary>The older keyed form of a progress report; the key names the task and is not shown.</summary>
    public static class ProgressHandlerExtensions
    {
        public static void Progress(this IProgressHandler handler, string key, int percent, string message)
        {
            handler.Progress(percent, message);
        }
    }
}

namespace DotSpatial.Data
{
    /// <summary>Thrown where a value that must be there is missing.</summary>
    public class NullException : ArgumentNullException
    {
        public NullException(string message) : base(null, message)
        {
        }
    }
}
