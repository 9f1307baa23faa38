/*
 * The map's Heureka variables page (new, written from LegendAndToolBoxControl, which builds it
 * with its title, and MapControlMultiple, which gives it the guid of the map properties it
 * shows): holds the MapPropertyControl of the variables and hands on its colour classes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class MapPropertyControlContainer : UserControl
    {
        private readonly MapPropertyControl _mapPropertyControl = new MapPropertyControl { Dock = DockStyle.Fill };

        public MapPropertyControlContainer(string title)
        {
            Text = title;
            Controls.Add(_mapPropertyControl);
            _mapPropertyControl.MapPropertiesChanged += (s, e) => MapPropertiesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Identifies the map properties of several maps that show the same result.
        /// </summary>
        public Guid MapPropertiesGuid { get; set; }

        /// <summary>
        /// Raised when the colour classes the maps are to show change.
        /// </summary>
        public event EventHandler MapPropertiesChanged;

        public MapPropertyCollection MapProperties => _mapPropertyControl.MapProperties;

        public void SetResultTypes(IEnumerable<Type> resultTypes)
        {
            _mapPropertyControl.SetResultTypes(resultTypes);
        }
    }
}
