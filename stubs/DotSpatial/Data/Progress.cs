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
