/*
 * Shows a single map and merges the first map component's custom tool strip items into the
 * inherited toolbar. The private constructor runs base initialization, event setup and data
 * loading, then removes tab pages, inserts the component items and calls UpdateMapZoom with null.
 * On the first call, the insertion point is found by scanning the leading buttons and separators.
 * That index is cached with a new separator, and later calls insert at the same index without
 * scanning again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Symbology;
using Teldevex.Heureka.DomainLayer.GIS2;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class MapControlSingle : MapControlBase
    {
        private IList<ToolStripButton> _currentButtons;
        /// <summary>
        /// Null until the first update, then the toolbar index where component items are inserted.
        /// </summary>
        private int? _buttonIndexStart;
        private IContainer components;

        /// <summary>
        /// Supplying an initial state manager fixes the result type to Simulation and turns off
        /// simulation selection.
        /// </summary>
        public MapControlSingle(InitialStateManager initialStateManager)
            : this(initialStateManager, ResultType.Simulation)
        {
        }

        /// <summary>
        /// Leaves simulation selectability at whatever the base control holds.
        /// </summary>
        public MapControlSingle(ResultType resultType)
            : this(null, resultType)
        {
        }

        private MapControlSingle(InitialStateManager initialStateManager, ResultType resultType)
        {
            this.InitializeComponent();
            if (initialStateManager != null)
                SimulationIsSelectable = false;
            initializeMapControl(initialStateManager, resultType, null, null, true);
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
                //remove previous buttons
                foreach (ToolStripButton b in _currentButtons)
                    ToolStrip.Items.Remove(b);
            }

            //Place new buttons before the map controls and after the heureka buttons
            bool atTheEnd = false;
            _currentButtons = new List<ToolStripButton>();
            // Requires at least one map component, as index 0 is read unchecked.
            IMapComponent mapComponent = MapComponents[0];
            if (!_buttonIndexStart.HasValue)
            {
                //We only need to calc this the first time...              
                _buttonIndexStart = 0;
                // The toolbar must hold at least one item, since index 0 is read before any count
                // check. Example: items [button, button, separator, helpButton, combo] stop the
                // scan at 3. A separator is inserted there, and the component items then go in
                // from 3, landing before that separator and helpButton.
                while (ToolStrip.Items[_buttonIndexStart.Value] is ToolStripButton || ToolStrip.Items[_buttonIndexStart.Value] is ToolStripSeparator)
                {
                    if (ToolStrip.Items[_buttonIndexStart.Value].Name == "helpButton")
                        break;
                    _buttonIndexStart++;
                    // When every item is a button or separator and none is helpButton, the index
                    // ends at Count and the separator is appended.
                    if (_buttonIndexStart >= ToolStrip.Items.Count)
                    {
                        atTheEnd = true;
                        break;
                    }
                }
                if (atTheEnd)
                    ToolStrip.Items.Add(new ToolStripSeparator());
                else
                    ToolStrip.Items.Insert(_buttonIndexStart.Value, new ToolStripSeparator());
            }
            // Offsets each insert so the component's items keep their returned order.
            int cc = 0;
            foreach (ToolStripItem tsi in mapComponent.GetCustomToolStripItems())
                ToolStrip.Items.Insert(_buttonIndexStart.Value + cc++, tsi);
        }

        /// <summary>
        /// Write-only; forwards straight to the contents tool strip.
        /// </summary>
        public bool SimulationControlsVisible
        {
            set { MapContentsToolStrip.SimulationControlsVisible = value; }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MapControlSingle));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "MapControlSingle";
            ResumeLayout(false);
        }
        #endregion
    }
}
