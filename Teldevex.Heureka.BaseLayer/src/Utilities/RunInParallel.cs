/*
 * Callback for one item of parallel work, given the item and a cancel action.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public delegate void RunInParallelDelegate<T>(T item, System.Action cancelAction);
}
