/*
 * Parameterless delegate for node selection notifications, so handlers receive no sender and no
 * arguments.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public delegate void NodeSelectEventHandler();
}
