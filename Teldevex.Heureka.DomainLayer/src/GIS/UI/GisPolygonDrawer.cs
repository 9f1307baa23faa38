/*
 * Declares the event handler signatures for map settings and status strip events.
 */
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	public delegate void MapSettingsEventHandler(object sender, MapSettingsEventArgs e);
	public delegate void StatusStripEventHandler(object sender, StatusStripEventArgs e);
}
