/*
 * The host of the maps (new, written from MapControlSingle, MapControlMultiple and the result
 * views that show them): a tool strip with the map operations, zoom to fit, export to a shape
 * file and help; the MapContentsToolStrip that chooses result and period; one HeurekaMap a map
 * setting, laid out by InitialMapLayout; and the LegendAndToolBoxControl beside them, whose
 * variables page colours the maps and whose treatment unit page shows the stand selected on one.
 * The subclasses call initializeMapControl, setupEventConnections and initializeMapData in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS2;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class MapControlBase : UserControl
    {
        private readonly TableLayoutPanel _mapsPanel = new TableLayoutPanel { Dock = DockStyle.Fill };
        private readonly LegendAndToolBoxControl _legendAndToolBox = new LegendAndToolBoxControl { Dock = DockStyle.Fill };
        private InitialStateManager _initialStateManager;
        private ResultType _resultType;
        private IProject _project;

        public MapControlBase()
        {
            ToolStrip = new ToolStrip();
            foreach (MapOperations operation in new[] { MapOperations.Pan, MapOperations.ZoomIn, MapOperations.ZoomOut, MapOperations.SelectItem })
            {
                var button = new ToolStripButton(operation.ToString());
                button.Click += (s, e) =>
                {
                    foreach (HeurekaMap map in MapComponents.OfType<HeurekaMap>())
                        map.ButtonPressed(operation);
                };
                ToolStrip.Items.Add(button);
            }
            var zoomButton = new ToolStripButton("Zoom to fit");
            zoomButton.Click += (s, e) => UpdateMapZoom(null);
            var exportButton = new ToolStripButton(Properties.Resources.Save) { ToolTipText = "Export map" };
            exportButton.Click += (s, e) => exportMap();
            var helpButton = new ToolStripButton(Properties.Resources.help) { Name = "helpButton" };
            helpButton.Click += (s, e) => HeurekaHelp.ShowHelp(this, Properties.Resources.MapControlBase_helpPage);
            ToolStrip.Items.AddRange(new ToolStripItem[] { zoomButton, exportButton, new ToolStripSeparator(), helpButton });

            MapContentsToolStrip = new MapContentsToolStrip();
            DescriptionLabel = new Label { Dock = DockStyle.Top, AutoSize = true, Visible = false };
            var splitContainer = new SplitContainer { Dock = DockStyle.Fill };
            splitContainer.Panel1.Controls.Add(_mapsPanel);
            splitContainer.Panel2.Controls.Add(_legendAndToolBox);
            Controls.Add(splitContainer);
            Controls.Add(DescriptionLabel);
            Controls.Add(MapContentsToolStrip);
            Controls.Add(ToolStrip);
        }

        protected ToolStrip ToolStrip { get; }

        protected MapContentsToolStrip MapContentsToolStrip { get; }

        /// <summary>
        /// Hidden until a view shows it; it gives the description of the result shown.
        /// </summary>
        public Label DescriptionLabel { get; }

        protected IList<IMapComponent> MapComponents { get; } = new List<IMapComponent>();

        protected MapPropertyControlContainer MapPropertyControlContainer => _legendAndToolBox.HeurekaLayersControl;

        protected bool SimulationIsSelectable { get; set; } = true;

        protected bool ShowTreatmentUnitProperties { get; set; } = true;

        protected MapLayout InitialMapLayout { get; set; }

        /// <summary>
        /// The result variable the view that opened the maps had chosen.
        /// </summary>
        protected ResultProperty SelectedResultProperty { get; set; }

        /// <summary>
        /// The result files of the buffer zone tool of one of the maps.
        /// </summary>
        public event EventHandler<string[]> OnNewBufferZoneResults;

        /// <summary>
        /// Creates one map a map setting; without settings one map shows the analysis area of the
        /// initial state manager or of the project.
        /// </summary>
        protected void initializeMapControl(InitialStateManager initialStateManager, ResultType resultType, IProject project, List<MapSettings> mapSettings, bool allowForestDomainEditing)
        {
            _initialStateManager = initialStateManager;
            _resultType = resultType;
            _project = project ?? initialStateManager?.Project ?? Service<IProjectService>.Get().ActiveProject;
            if (mapSettings == null)
            {
                AnalysisArea analysisArea = initialStateManager?.AnalysisArea ?? (AnalysisArea)_project?.GetItem(typeof(AnalysisArea));
                mapSettings = new List<MapSettings> { new MapSettings { AnalysisArea = analysisArea } };
            }
            int columns = InitialMapLayout?.Columns ?? mapSettings.Count;
            _mapsPanel.ColumnCount = Math.Max(1, columns);
            _mapsPanel.RowCount = InitialMapLayout?.Rows ?? 1;
            foreach (MapSettings settings in mapSettings)
            {
                var map = new HeurekaMap(allowForestDomainEditing) { MapSettings = settings, Dock = DockStyle.Fill, Legend = _legendAndToolBox.Legend };
                MapComponents.Add(map);
                _mapsPanel.Controls.Add(map);
            }
            for (int i = 0; i < _mapsPanel.ColumnCount; i++)
                _mapsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / _mapsPanel.ColumnCount));
        }

        protected void setupEventConnections()
        {
            MapContentsToolStrip.ResultChanged += (s, e) => showResult(MapContentsToolStrip.Result);
            MapContentsToolStrip.PeriodChanged += (s, e) => updateMaps(settings => settings.Period = MapContentsToolStrip.Period);
            MapPropertyControlContainer.MapPropertiesChanged += (s, e) => updateMaps(settings => settings.MapPropertyList = MapPropertyControlContainer.MapProperties);
            foreach (HeurekaMap map in MapComponents.OfType<HeurekaMap>())
            {
                if (ShowTreatmentUnitProperties)
                    map.TreatmentUnitSelected += (s, e) => _legendAndToolBox.TuInfoControl.RefreshProperty(e.MapSettings);
                map.ZoomToFitRequested += (s, e) => ((HeurekaMap)s).ZoomMapToFitWindow();
                map.OnNewBufferZoneResults += (s, e) => OnNewBufferZoneResults?.Invoke(this, e);
            }
            if (_initialStateManager != null)
                _initialStateManager.InitialStateChanged += (s, e) => initializeMapData();
        }

        /// <summary>
        /// Shows the initial state, when one is given, or offers the project's simulations.
        /// </summary>
        protected void initializeMapData()
        {
            if (_initialStateManager != null)
            {
                if (_initialStateManager.InitialStateExists())
                    MapContentsToolStrip.SetResult(_initialStateManager.InitialStateSimulation());
            }
            else if (SimulationIsSelectable && _resultType == ResultType.Simulation && _project != null)
            {
                MapContentsToolStrip.SetSimulationManager(((ResultConfiguration)_project.GetItem(typeof(ResultConfiguration))).SimulationManager);
            }
            if (!SimulationIsSelectable)
                MapContentsToolStrip.SimulationControlsVisible = false;
            updateMaps(settings => { });
        }

        /// <summary>
        /// The tools page shows the map tools, which these maps do not add; it is left out.
        /// </summary>
        protected void removeTabPages()
        {
            if (_legendAndToolBox.ToolsTabPage.Parent is TabControl tabControl && _legendAndToolBox.ToolManager.Nodes.Count == 0)
                tabControl.TabPages.Remove(_legendAndToolBox.ToolsTabPage);
        }

        /// <summary>
        /// Fits the map to its window, or every map when none is given.
        /// </summary>
        public void UpdateMapZoom(IMapComponent mapComponent)
        {
            foreach (HeurekaMap map in (mapComponent == null ? MapComponents : new[] { mapComponent }).OfType<HeurekaMap>())
                map.ZoomMapToFitWindow();
        }

        public MapContentsToolStrip GetContentToolStrip()
        {
            return MapContentsToolStrip;
        }

        /// <summary>
        /// Shows the result chosen in a result list, when one row is chosen.
        /// </summary>
        public void ActiveResultChanged(object sender, ResultListControl.ResultHeaderEventArgs e)
        {
            if (e.ResultHeaders.Count == 1)
                SetActiveResult(e.ResultHeaders[0]);
        }

        public void SetActiveResult(IResultHeader result)
        {
            MapContentsToolStrip.SetResult(result);
        }

        private void showResult(IResultHeader result)
        {
            DescriptionLabel.Text = result?.Description;
            ISimulation simulation = result as ISimulation ?? (result as IOptimization)?.Simulation;
            if (simulation != null)
                MapPropertyControlContainer.SetResultTypes(simulation.ResultTypes);
            updateMaps(settings =>
            {
                settings.Simulation = result;
                settings.Period = MapContentsToolStrip.Period;
            });
        }

        private void updateMaps(Action<MapSettings> change)
        {
            foreach (IMapComponent map in MapComponents)
            {
                change(map.MapSettings);
                ((HeurekaMap)map).UpdateResultReader();
            }
        }

        private void exportMap()
        {
            IResultHeader result = MapContentsToolStrip.Result;
            if (result == null || MapComponents.Count == 0)
            {
                MessageBox.Show(this, Properties.Resources.MapControlBase_NoSimulationChosenException, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            ExportMapCommand command = result is IOptimization optimization
                ? new ExportMapCommand(MapComponents[0], optimization, this)
                : new ExportMapCommand(MapComponents[0], (ISimulation)result, this);
            command.Do();
        }
    }
}
