/*
 * Settings for equal-width axis classes: the start of the first class, the class count and the
 * width of each class.
 */
namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public struct ClassWidthSettings
	{
		public int MinValue;
		public int NumClasses;
		public int ClassWidth;

		public ClassWidthSettings(int minValue, int numClasses, int classWidth)
		{
			MinValue = minValue;
			NumClasses = numClasses;
			ClassWidth = classWidth;
		}
	}
}
