/*
 * Builds a single-map control and places the first map component's own tool strip items ahead of
 * the help button. Construction runs in a fixed order: map control setup, event connections, map
 * data, tab removal, then the toolbar items, which read MapComponents[0], and finally an initial
 * zoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using MathNet.Numerics.Statistics;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ForestData;
using Teldevex.Heureka.DomainLayer.GIS2;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public partial class MapControlSingle : MapControlBase
    {
        private IList<ToolStripButton> _currentButtons;
        private int? _buttonIndexStart = null;

        public MapControlSingle(InitialStateManager initialStateManager) : this(initialStateManager, ResultType.Simulation)
        {
        }

        public MapControlSingle(ResultType resultType) : this(null, resultType)
        {
        }

        /// <summary>
        /// Passing an InitialStateManager turns off SimulationIsSelectable; the public constructors
        /// supply either the Simulation result type or no manager.
        /// </summary>
        private MapControlSingle(InitialStateManager initialStateManager, ResultType resultType)
        {
            InitializeComponent();

            if (initialStateManager != null)
            {
                SimulationIsSelectable = false;
            }

            initializeMapControl(initialStateManager, resultType);

            setupEventConnections();
            initializeMapData();

            removeTabPages();

            updateCurrentButtons();

            UpdateMapZoom(null);
        }

        private void updateCurrentButtons()
        {
            if (_currentButtons != null)
            {
                foreach(ToolStripButton tsb in _currentButtons)
                {
                    ToolStrip.Items.Remove(tsb);
                }
            }

            bool nofound = false;
            _currentButtons = new List<ToolStripButton>();
            IMapComponent component = MapComponents[0];
            // The insertion point is found only on the first call and then cached. The scan passes
            // leading buttons and separators and stops at helpButton, at any other item type, or
            // at the end, in which case the separator is appended instead of inserted.
            if (_buttonIndexStart == null)
            {
                _buttonIndexStart = 0;
                while (ToolStrip.Items[_buttonIndexStart.Value] is ToolStripButton || ToolStrip.Items[_buttonIndexStart.Value] is ToolStripSeparator)
                {
                    if (ToolStrip.Items[_buttonIndexStart.Value].Name == "helpButton")
                    {
                        break;
                    }
                    _buttonIndexStart++;
                    if (_buttonIndexStart >= ToolStrip.Items.Count)
                    {
                        nofound = true;
                        break;
                    }
                }

                if (nofound)
                {
                    ToolStrip.Items.Add(new ToolStripSeparator());
                }
                else
                {
                    ToolStrip.Items.Insert(_buttonIndexStart.Value, new ToolStripSeparator());
                }
            }

            // Each item goes in at the cached index plus its position, which keeps the returned
            // order; because they enter at the separator's index, they land before that separator
            // and so before helpButton.
            int pos = 0;
            foreach (ToolStripItem tsi in component.GetCustomToolStripItems())
            {
                ToolStrip.Items.Insert(_buttonIndexStart.Value + pos++, tsi);
            }
        }

        /// <summary>
        /// Write-only; the value is passed straight on to MapContentsToolStrip.
        /// </summary>
        public bool SimulationControlsVisible
        {
            set { this.MapContentsToolStrip.SimulationControlsVisible = value; }
        }
    }
}
