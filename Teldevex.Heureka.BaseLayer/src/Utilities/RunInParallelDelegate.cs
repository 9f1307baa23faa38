/*
 * Work callback for one item, which is also given an action it can invoke to cancel.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public delegate void RunInParallelDelegate<T>(T item, System.Action cancelAction);
}
