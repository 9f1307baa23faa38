/*
 * Holds a circle as an integer center point and an integer radius; both constructors and both
 * setters store the values as given, so a negative radius is kept unchanged.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
	public struct Circle
	{
		private System.Drawing.Point center;
		private int radius;

		public Circle(int x, int y, int r)
		{
			center = new System.Drawing.Point(x,y);
			radius = r;
		}
		
		public Circle(System.Drawing.Point c, int r)
		{
			center = c;
			radius = r;
		}

		public System.Drawing.Point Center 
		{
			get { return center; }
			set { center = value; }
		}
		
		public int Radius 
		{
			get  { return radius; }
			set { radius = value; }
		}
	}
}
