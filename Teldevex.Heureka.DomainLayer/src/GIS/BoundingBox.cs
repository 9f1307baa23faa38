/*
 * Holds the minimum and maximum X and Y of a rectangle as four independent doubles. Nothing checks
 * that a minimum stays at or below its maximum.
 */
using System;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.GIS
{
	public class BoundingBox:ICloneable
	{
		
		private double _xMin;
		private double _xMax;
		private double _yMin;
		private double _yMax;
		
		/// <summary>
		/// Every field is a double, so MemberwiseClone already gives a copy that shares nothing
		/// with the original.
		/// </summary>
		public object Clone()
		{
			// Shallow copy version
			return MemberwiseClone();
		}
		
		public  double Xmin
		{
			get{return _xMin;}
			set{_xMin = value;}
		}
		
		public  double Xmax
		{
			get{return _xMax;}
			set{_xMax = value;}
		}

		public  double Ymin
		{
			get{return _yMin;}
			set{_yMin = value;}
		}
		
		public  double Ymax
		{
			get{return _yMax;}
			set{_yMax = value;}
		}
		
		public  BoundingBox()
		{
			
		}

	}
}
