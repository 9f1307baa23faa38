/*
 * A chart axis class with an X position, a Y value and a display label.
 */
namespace Teldevex.Heureka.DomainLayer.ResultHandling;

public class AxisClass
{
	public double X;
	public double Y;
	public string AxisLabel;
}
