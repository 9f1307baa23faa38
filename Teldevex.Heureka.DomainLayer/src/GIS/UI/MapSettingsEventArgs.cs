using System;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    /// <summary>
    /// The map settings a map reports with when its simulation or its selected treatment unit
    /// changes.
    /// </summary>
    public class MapSettingsEventArgs : EventArgs
    {
        public MapSettingsEventArgs(MapSettings mapSettings)
        {
            MapSettings = mapSettings;
        }

        public MapSettings MapSettings { get; private set; }
    }
}
