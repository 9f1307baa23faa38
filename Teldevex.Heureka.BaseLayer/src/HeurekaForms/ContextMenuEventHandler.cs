/*
 * Delegate signature for context menu event handlers, which receive the sender and
 * ContextMenuEventArgs.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public delegate void ContextMenuEventHandler(object sender, ContextMenuEventArgs e);
}
