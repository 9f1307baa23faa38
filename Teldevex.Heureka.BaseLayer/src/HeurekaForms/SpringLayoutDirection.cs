/*
 * The axis of a spring layout, either horizontal or vertical.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public enum SpringLayoutDirection { Horizontal, Vertical }
}
