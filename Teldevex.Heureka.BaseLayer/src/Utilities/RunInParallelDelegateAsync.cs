/*
 * Asynchronous callback for one item that returns a Task and receives a cancel action; T is
 * contravariant.
 */
using System.Threading.Tasks;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public delegate Task RunInParallelDelegateAsync<in T>(T item, System.Action cancelAction);
}
