/*
 * Holds two display flags, for the map background and for selected objects. Both start false and
 * have no behaviour beyond get and set.
 */
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.GIS
{
	internal class GISlayer
	{
		#region fields

		private bool _viewMapBackground;
		private bool _viewSelectedObjects;
		#endregion fields

		public GISlayer()
		{
			
		}
		
		public bool ViewMapBackground
		{
			get{ return _viewMapBackground;}
			set{ _viewMapBackground = value;}
		}
		
		public bool ViewSelectedObjects
		{
			get{ return _viewSelectedObjects;}
			set{_viewSelectedObjects = value;}
		}
	}
}
