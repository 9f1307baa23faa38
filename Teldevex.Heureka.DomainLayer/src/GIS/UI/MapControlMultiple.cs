/*
 * Declares a status-text event argument and a map control that builds several maps for a project's
 * results. The long constructor sets the tree-unit, simulation, layout and selected-property flags
 * first, then runs the base initialization with the project and map settings. After that it
 * assigns the property container's GUID, connects events and loads map data, in that order.
 * Simulation controls are hidden last, when the caller said simulations cannot be selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DotSpatial.Controls;
using Teldevex.Heureka.DomainLayer.GIS2;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Projects;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    /// <summary>
    /// Carries one status string, fixed at construction, since Status has no setter.
    /// </summary>
    public class StatusStripEventArgs : EventArgs
    {
        public StatusStripEventArgs(String s)
        {
            _status = s;
        }

        private String _status;

        public String Status
        {
            get { return _status; }
        }
    }

    public class MapControlMultiple : MapControlBase
    {
        private IContainer components;

        /// <summary>
        /// Delegates with a null selected result property and Guid.Empty for the map properties
        /// GUID.
        /// </summary>
        public MapControlMultiple(IProject project, ResultType resultType, bool simulationSelectable, MapLayout mapLayout, List<MapSettings> mapSettings)
            : this(project, resultType, simulationSelectable, mapLayout, mapSettings, null, Guid.Empty)
        {
        }

        public MapControlMultiple(IProject project, ResultType resultType, bool simulationSelectable, MapLayout mapLayout, List<MapSettings> mapSettings, ResultProperty selectedResultProperty, Guid mapPropertiesGuid)
        {
            this.InitializeComponent();
            ShowTreatmentUnitProperties = false;
            SimulationIsSelectable = simulationSelectable;
            InitialMapLayout = mapLayout;
            SelectedResultProperty = selectedResultProperty;
            // Passes no initial state manager and false as the last argument, where the single-map
            // control passes true.
            initializeMapControl(null, resultType, project, mapSettings, false);
            MapPropertyControlContainer.MapPropertiesGuid = mapPropertiesGuid;
            setupEventConnections();
            initializeMapData();
            // Only hides the controls; a selectable simulation leaves the tool strip's visibility
            // unchanged.
            if (!simulationSelectable)
                MapContentsToolStrip.SimulationControlsVisible = false;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MapControlMultiple));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "MapControlMultiple";
            ResumeLayout(false);
            
        }
        #endregion
    }
}
