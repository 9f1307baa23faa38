/*
 * Shows a forest as a zoomable 2D picture and lets the user inspect trees, select trees and strip
 * roads, or draw strip roads with the mouse, in one of three tool modes. The visual forest manager
 * raises a change event; the control then tracks the current forest, fits the zoom and listens to
 * that forest's strip road list. Mouse handlers turn pixel positions into forest coordinates by
 * dividing by the zoom scale, call the forest's selection and strip road methods, then redraw and
 * notify the manager. The tool mode is saved in a shared configuration store and changed through
 * the environment's command manager. The active project's treatment model control table decides,
 * through its HarvestStriproads flag, whether manual and automatic drawing is allowed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;

using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.StandVis;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
	/// <summary>
	/// Implements IControlMenu by handing out the menu strip items captured in the constructor.
	/// </summary>
	public class View2DUC : System.Windows.Forms.UserControl, IControlMenu
	{
		private Teldevex.Heureka.BaseLayer.Projects.IProjectService _projectService;
		/// <summary>
		/// Current project, whose PropertyChanged event this control is subscribed to while it is
		/// set.
		/// </summary>
		private Teldevex.Heureka.BaseLayer.Projects.IProject _project;
		/// <summary>
		/// Static, so every instance shares one store, created once when the type is initialised;
		/// it keeps the last tool mode under the key "ToolType".
		/// </summary>
		private static readonly ConfigurationStore _store = createStore();

		/// <summary>
		/// Number used in the default screenshot file name; it goes up only when a file is actually
		/// saved.
		/// </summary>
		private int _ImageSaveCount;
		/// <summary>
		/// Holds the scale in pixels per forest unit; every screen position is divided by its Scale
		/// to get forest coordinates.
		/// </summary>
		private ZoomLevel _zoom;
		/// <summary>
		/// Off-screen bitmap the forest is drawn into before being copied to DrawArea; it starts at
		/// 100 by 100 and SetupDrawAreaSize resizes it to the draw area.
		/// </summary>
		private BackBuffer _backBuffer;
		/// <summary>
		/// Draws rubber-band lines and rectangles on DrawArea; the handlers draw a shape a second
		/// time to remove it.
		/// </summary>
		private DrawReversible _drawRev;
		/// <summary>
		/// Pixel position of the right click that opened the context menu; auto draw uses it as its
		/// reference point.
		/// </summary>
		private Point _contextMenuPos;
		private ToolType _op;
		/// <summary>
		/// Last mouse position in DrawArea pixels, or (-1, -1) before the first move.
		/// </summary>
		private Point _mousePosOnMove;
		/// <summary>
		/// Anchor in pixels: the start of the drag rectangle in Select mode, the last accepted
		/// point of the road being drawn in Draw mode; (-1, -1) means none.
		/// </summary>
		private Point _mousePosOnClick;
		/// <summary>
		/// Points of the strip road being drawn, in forest coordinates; a right click turns them
		/// into a road and empties the list.
		/// </summary>
		private PointListF _pointList;
		private VisualForestManager _visualForestManager;
		/// <summary>
		/// Forest currently shown; kept separately from the manager's forest so the handler can
		/// tell when the instance changes and move the ListChanged subscription.
		/// </summary>
		private VisualForest _visualForest;
		private System.ComponentModel.Container components;

		private static ConfigurationStore createStore()
		{
			return Configuration.Instance.GetStore("View2D");
		}

		#region Constructor

		/// <summary>
		/// The parameterless constructor runs first, so the UI and tool mode are set up before the
		/// manager and project are attached.
		/// </summary>
		public View2DUC(VisualForestManager visualForestManager)
			: this()
		{
			// Replays a change event at once, so the current forest, zoom and delete actions are
			// in step from the start.
			SetVisualForestManager(visualForestManager);

			_projectService = BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.Projects.IProjectService>.Get();
			_projectService.ActiveProjectChanged += new EventHandler(_projectService_ActiveProjectChanged);
			// Applying the active project now sets the drawing flag from its treatment model table
			// before any mouse input.
			SetProject(_projectService.ActiveProject);
		}
	
		/// <summary>
		/// Subscribes to the manager's change event and calls the handler directly with the
		/// manager's current forest, so the view does not wait for the next change.
		/// </summary>
		public void SetVisualForestManager(VisualForestManager visualForestManager)
		{
			_visualForestManager = visualForestManager;
			_visualForestManager.VisualForestChanged += new VisualForestManager.VisualForestChangedHandler(VisualForestManager_VisualForestChanged);
			VisualForestManager_VisualForestChanged(_visualForestManager, new VisualForestEventArgs(_visualForestManager.VisualForest));
		}

		/// <summary>
		/// False when the treatment model table has HarvestStriproads set; it blocks manual
		/// drawing, hides auto draw and gives the Arrow cursor in Draw mode.
		/// </summary>
		private bool _drawPossible = true;
		/// <summary>
		/// Creates a View2D User Control
		/// </summary>
		public View2DUC()
		{
			// The zoom must exist before InitDrawMembers resets it.
			_zoom = new ZoomLevel();
			_backBuffer = new BackBuffer(100, 100);
			// The stored integer is cast back to the enum; Info is used when nothing is stored
			// yet.
			_op = (ToolType)_store.GetInt32("ToolType", (int)ToolType.Info);
			
			// InitializeComponent must run before DrawReversible is built on DrawArea, and
			// InitDrawMembers before ResetMode, which clears the point list.
			InitializeComponent();
			InitDrawMembers();
			_drawRev = new DrawReversible(DrawArea);

			#region DotNetMagic GUI Stuff
			// The menu strip items are copied into an array that GetMainMenuItems hands out to the
			// host.
			_mainMenuItems = new ToolStripItem[menuStrip1.Items.Count];
			menuStrip1.Items.CopyTo(_mainMenuItems, 0);

			// Hidden until a forest arrives whose area the manager reports as reduced.
			reducedAreaStatusPanel.Visible = false;
			ResetMode();
			this.Focus();
			#endregion
			
			// The start mode goes through the command manager; _visualForestManager is still null
			// at this point when called through the other constructor.
			this.ExecuteCommand(new ChangeViewerModeCommand(_op, this, _visualForestManager));
		}

		/// <summary>
		/// Shows or hides the top tool strip panel that holds the mode buttons.
		/// </summary>
		public bool Toolbar
		{
			get { return toolStripContainer1.TopToolStripPanelVisible; }
			set { toolStripContainer1.TopToolStripPanelVisible = value; }
		}

		/// <summary>
		/// Runs on every change to the current forest's strip road list, so the delete actions
		/// follow adds, removals and selection changes.
		/// </summary>
		private void VisualStripRoads_ListChanged(object sender, ListChangedEventArgs e)
		{
			updateDeleteActions();
		}

		/// <summary>
		/// Delete actions are enabled by content (any road for delete all, a selected road for
		/// delete) and visible only in Draw mode; with no forest all four are disabled.
		/// </summary>
		private void updateDeleteActions()
		{
			bool hasStrips = _visualForest != null && _visualForest.VisualStripRoads.Count > 0;
			bool hasSelStrips = _visualForest != null && _visualForest.VisualStripRoads.Contains("Selected", true);

			deleteAllStripRoadsMenuItem.Enabled = hasStrips;
			deleteAllStripRoadsToolStripMenuItem.Enabled = hasStrips;
			deleteStripRoadsToolStripMenuItem.Enabled = hasSelStrips;
			mitmDelStripRoads.Enabled = hasSelStrips;

			deleteAllStripRoadsMenuItem.Visible = _op == ToolType.Draw;
			deleteAllStripRoadsToolStripMenuItem.Visible = _op == ToolType.Draw;
			deleteStripRoadsToolStripMenuItem.Visible = _op == ToolType.Draw;
			mitmDelStripRoads.Visible = _op == ToolType.Draw;
		}

		#endregion Constructor

		public enum ToolType
		{
			Info,
			Select,
			Draw
		};

		#region Properties
		public ToolType Mode
		{
			get { return _op; }
		}

		public VisualForestManager VisualForestManager
		{
			get { return _visualForestManager; }
		}
		
		// Need this indirect visual forest manager because Visual could be in two states:
		// without manager before controlTabs are clicked or the new forest manager is created.
		// Visual will subscribe to event after the manager switch but before the treatment
		// tab click event will hit the forest manager. This will just pass events to the
		// right place.
		private void VisualForestManager_VisualForestChanged(object sender, VisualForestEventArgs e)
		{
			// The manager may raise the event from another thread; BeginInvoke queues the same
			// handler on the UI thread and this call returns.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new VisualForestManager.VisualForestChangedHandler(VisualForestManager_VisualForestChanged), new object[] { sender, e });
				return;
			}
			// The redraw happens even when the forest instance has not changed, for example when
			// only its content changed.
			this.RedrawDrawArea(true);

			// Only a new forest instance refits the zoom and moves the ListChanged subscription
			// from the old forest to the new one; ZoomFit reads the size from the manager, so it
			// already uses the new forest.
			if (_visualForestManager != null && _visualForest != _visualForestManager.VisualForest)
			{
				ZoomFit();
				if (_visualForest != null)
					_visualForest.VisualStripRoads.ListChanged -= new ListChangedEventHandler(VisualStripRoads_ListChanged);
				
				_visualForest = _visualForestManager.VisualForest;
				reducedAreaStatusPanel.Visible = _visualForestManager.AreaIsReduced;

				if (_visualForest != null)
					_visualForest.VisualStripRoads.ListChanged += new ListChangedEventHandler(VisualStripRoads_ListChanged);
			}
		}

		/// <summary>
		/// Clears every strip road of the manager's current forest; it needs both the manager and
		/// its forest to be non-null.
		/// </summary>
		private void TreatmentManager_TreatmentUnitChanged(object sender, TreatmentHandling.TreatmentManager.TreatmentUnitEventArgs e)
		{
			_visualForestManager.VisualForest.VisualStripRoads.Clear();
			this.RedrawDrawArea(true);
		}
		
		#endregion Properties

		/// <summary>
		/// Any change of the visual environment forces a full redraw.
		/// </summary>
		private void VisualEnvironmentChanged(object sender, EventArgs e)
		{
			this.RedrawDrawArea(true);
		}

		#region Methods

		/// <summary>
		/// Common step after each mode change: saves the mode, drops the anchor and any half-drawn
		/// road, hides auto draw (SetDrawMode shows it again), syncs button and menu checks and
		/// picks the cursor.
		/// </summary>
		private void ResetMode()
		{
			_store.SetInt32("ToolType", (int)_op);
			
			_mousePosOnClick.X = -1;
			_mousePosOnClick.Y = -1;

			_pointList.Clear();
					
			mitmAutoDraw.Visible = false;
			autodrawStripRoadsToolStripMenuItem.Visible = false;

			selectToolStripButton.Checked = (_op == ToolType.Select);
			drawToolStripButton.Checked = (_op == ToolType.Draw);
			infoToolStripButton.Checked = (_op == ToolType.Info);

			selectToolStripMenuItem.Checked = (_op == ToolType.Select);
			drawToolStripMenuItem.Checked = (_op == ToolType.Draw);
			infoToolStripMenuItem.Checked = (_op == ToolType.Info);

			// Help for Info, Hand for Select, Cross for Draw, and Arrow for Draw when drawing is
			// disabled.
			DrawArea.Cursor = 
				(_op == ToolType.Info) ? Cursors.Help :
				(_op == ToolType.Select) ? Cursors.Hand :
				(_drawPossible) ? Cursors.Cross : Cursors.Arrow;

			updateDeleteActions();
		}

		public void SetSelectMode()
		{
			_op = ToolType.Select;
			
			ResetMode();
		}

		/// <summary>
		/// The auto draw items must be shown after ResetMode, which has just hidden them, and only
		/// while drawing is allowed.
		/// </summary>
		public void SetDrawMode()
		{
			_op = ToolType.Draw;
			ResetMode();
			if (_drawPossible)
			{
				mitmAutoDraw.Visible = true;
				autodrawStripRoadsToolStripMenuItem.Visible = true;
			}
		}

		public void SetInfoMode()
		{
			_op = ToolType.Info;

			ResetMode();
		}

		/// <summary>
		/// Removes each selected road after deselecting the trees inside its polygon; i is stepped
		/// back after a removal so the element moved into slot i is checked too. Example: roads [A
		/// selected, B selected, C] removes A at i=0, then checks B at i=0 again.
		/// </summary>
		public void DeleteStripRoads()
		{
			if (_visualForestManager.VisualForest != null)
			{
				ExtendedBindingList<VisualStripRoad> vlist = _visualForestManager.VisualForest.VisualStripRoads;
				for (int i = 0; i < vlist.Count; ++i)
				{
					if (vlist[i].Selected)
					{
						SelectionMethod selMethod = new SelectByPolygon(vlist[i].Polygon);
						_visualForestManager.VisualForest.SetSelectionOfTrees(selMethod, false);
						vlist.RemoveAt(i);
						i--;
					}
				}

				this.RedrawDrawArea(true);
				_visualForestManager.VisualForestHasChanged();
				// Only the context menu items are disabled here; the tool strip menu items follow
				// through the ListChanged handler.
				if (_visualForestManager.VisualForest.VisualStripRoads.Count == 0)
				{
					mitmDelStripRoads.Enabled = false;
					mitmToggleStripRoads.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Deselects the trees under every road first, while the polygons are still in the list,
		/// then empties the list in one call.
		/// </summary>
		public void deleteAllStripRoads()
		{
			if (_visualForestManager.VisualForest != null)
			{
				ExtendedBindingList<VisualStripRoad> vlist = _visualForestManager.VisualForest.VisualStripRoads;

				for (int i = 0; i < vlist.Count; ++i)
				{
					SelectionMethod selMethod = new SelectByPolygon(vlist[i].Polygon);
					_visualForestManager.VisualForest.SetSelectionOfTrees(selMethod, false);
				}
				vlist.Clear();
				
				this.RedrawDrawArea(true);
				_visualForestManager.VisualForestHasChanged();
				if (_visualForestManager.VisualForest.VisualStripRoads.Count == 0)
				{
					mitmDelStripRoads.Enabled = false;
					mitmToggleStripRoads.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Deselects all trees, then selects again the trees inside every strip road polygon, so
		/// afterwards only trees under strip roads are selected.
		/// </summary>
		public void ClearTreeSelection()
		{
			if (_visualForestManager.VisualForest != null)
			{
				_visualForestManager.VisualForest.SetSelectionOfTrees(new SelectAll(), false);

				foreach (VisualStripRoad vsr in _visualForestManager.VisualForest.VisualStripRoads)
				{
					SelectionMethod selMethod = new SelectByPolygon(vsr.Polygon);
					_visualForestManager.VisualForest.SetSelectionOfTrees(selMethod, true);
				}

				this.RedrawDrawArea(true);
				_visualForestManager.VisualForestHasChanged();
			}
		}

		/// <summary>
		/// Toggles the trees inside each road's polygon in turn; a tree under two overlapping roads
		/// is toggled once for each road.
		/// </summary>
		public void ToggleStripRoads()
		{
			if (_visualForestManager.VisualForest != null)
			{
				foreach (VisualStripRoad vsr in _visualForestManager.VisualForest.VisualStripRoads)
				{
					SelectionMethod selMethod = new SelectByPolygon(vsr.Polygon);
					_visualForestManager.VisualForest.ToggleSelectionOfTrees(selMethod);
				}

				this.RedrawDrawArea(true);
				_visualForestManager.VisualForestHasChanged();
			}
		}

		/// <summary>
		/// Resets the zoom, clears both mouse positions to (-1, -1) and creates a new empty point
		/// list.
		/// </summary>
		private void InitDrawMembers()
		{
			_zoom.Reset();
			_mousePosOnMove = new Point(-1, -1);
			_mousePosOnClick = new Point(-1, -1);

			_pointList = new PointListF(50);
		}

		/// <summary>
		/// Pixel size is the forest size rounded up, times the scale, truncated. Example: width
		/// 100.3 at scale 2.5 gives 101 * 2.5 = 252.5, so 252 px. With no forest a fixed 320 by 240
		/// is used without scaling.
		/// </summary>
		private void SetupDrawAreaSize(float scale)
		{
			int treatmentAreaWidthMeters = 320;
			int treatmentAreaHeightMeters = 240;
			if (_visualForestManager != null && _visualForestManager.VisualForest != null)
			{
				treatmentAreaWidthMeters = (int)(Math.Ceiling(_visualForestManager.VisualForest.Size.Width) * scale);
				treatmentAreaHeightMeters = (int)(Math.Ceiling(_visualForestManager.VisualForest.Size.Height) * scale);
			}

			// Setup DrawArea size
			Size s = new Size(treatmentAreaWidthMeters, treatmentAreaHeightMeters);

			// Setting AutoScrollMinSize lets Panel2D scroll when the zoomed forest is larger than
			// its client area.
			Panel2D.AutoScrollMinSize = s;
			DrawArea.Size = s;
			
			// The back buffer is resized only for a positive size, since a zero-width or
			// zero-height bitmap cannot be made.
			if (s.Width > 0 && s.Height > 0)
				_backBuffer.Resize(s.Width, s.Height);
		}
		#endregion Methods

		/// <summary>
		/// Unsubscribes from the project, the project service, the manager and the strip road list,
		/// so those longer-lived objects hold no reference to the disposed control and no longer
		/// call its handlers.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (components != null)
					components.Dispose();

			// unsubscribe from event
			if (_project != null)
			{
				_project.PropertyChanged -= new PropertyChangedEventHandler(projectPropertyChanged);
				_project = null;
			}

			// Unsubscribe from events sent by project service
			if (_projectService != null)
			{
				_projectService.ActiveProjectChanged -= new EventHandler(_projectService_ActiveProjectChanged);
				_projectService = null;
			}

			if (_visualForestManager != null)
			{ 
				_visualForestManager.VisualForestChanged -= new VisualForestManager.VisualForestChangedHandler(VisualForestManager_VisualForestChanged);
				_visualForestManager = null;
			}

			if (_visualForest != null)
			{
				_visualForest.VisualStripRoads.ListChanged -= new ListChangedEventHandler(VisualStripRoads_ListChanged);
				_visualForest = null;
			}

			base.Dispose(disposing);
		}

		private System.Windows.Forms.MenuItem mitmZoomFit;
		private System.Windows.Forms.MenuItem mitmZoomReset;
		private System.Windows.Forms.MenuItem mitmZoomIn;
		private System.Windows.Forms.MenuItem mitmZoomOut;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mitmSaveImage;
		private System.Windows.Forms.MenuItem mitmDelStripRoads;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mitmClearSel;
		private System.Windows.Forms.MenuItem mitmAutoDraw;
		/// <summary>
		/// Context menu opened by a right click on DrawArea while no strip road is being drawn.
		/// </summary>
		private System.Windows.Forms.ContextMenu ToolMenu;
		private System.Windows.Forms.MenuItem mitmToggleStripRoads;
		private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
		private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
		private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
		private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
		private System.Windows.Forms.ToolStripContentPanel ContentPanel;
		private System.Windows.Forms.ToolStrip infoToolStrip;
		private System.Windows.Forms.ToolStripButton selectToolStripButton;
		private System.Windows.Forms.ToolStripButton drawToolStripButton;
		private System.Windows.Forms.ToolStripButton infoToolStripButton;
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.MenuItem deleteAllStripRoadsMenuItem;
		private System.Windows.Forms.Panel Panel2D;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem drawingModeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem drawingModeToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem selectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem drawToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem infoToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem clearSelectionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deSelectTreesInStripRoadsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem autodrawStripRoadsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteStripRoadsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteAllStripRoadsToolStripMenuItem;
		private Crownwood.DotNetMagic.Controls.StatusBarControl statusBarControl1;
		private Crownwood.DotNetMagic.Controls.StatusPanel coordinatesStatusPanel;
		private Crownwood.DotNetMagic.Controls.StatusPanel scaleStatusPanel;
		private System.Windows.Forms.Panel DrawArea;
		private Crownwood.DotNetMagic.Controls.StatusPanel reducedAreaStatusPanel;

		#region Component Designer generated code
		/// <summary>
		/// Builds the child controls and wires DrawArea's paint and mouse events, the context menu
		/// clicks and the tool strip buttons to the handlers in this class.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View2DUC));
			this.ToolMenu = new System.Windows.Forms.ContextMenu();
			this.mitmZoomFit = new System.Windows.Forms.MenuItem();
			this.mitmZoomReset = new System.Windows.Forms.MenuItem();
			this.mitmZoomIn = new System.Windows.Forms.MenuItem();
			this.mitmZoomOut = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mitmClearSel = new System.Windows.Forms.MenuItem();
			this.mitmToggleStripRoads = new System.Windows.Forms.MenuItem();
			this.mitmAutoDraw = new System.Windows.Forms.MenuItem();
			this.mitmDelStripRoads = new System.Windows.Forms.MenuItem();
			this.deleteAllStripRoadsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mitmSaveImage = new System.Windows.Forms.MenuItem();
			this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
			this.infoToolStrip = new System.Windows.Forms.ToolStrip();
			this.selectToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.drawToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.infoToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.Panel2D = new System.Windows.Forms.Panel();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.drawingModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.drawingModeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.selectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.drawToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.infoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.clearSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deSelectTreesInStripRoadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.autodrawStripRoadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteStripRoadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteAllStripRoadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DrawArea = new System.Windows.Forms.Panel();
			this.statusBarControl1 = new Crownwood.DotNetMagic.Controls.StatusBarControl();
			this.coordinatesStatusPanel = new Crownwood.DotNetMagic.Controls.StatusPanel();
			this.reducedAreaStatusPanel = new Crownwood.DotNetMagic.Controls.StatusPanel();
			this.scaleStatusPanel = new Crownwood.DotNetMagic.Controls.StatusPanel();
			this.infoToolStrip.SuspendLayout();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.Panel2D.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ToolMenu
			// 
			this.ToolMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mitmZoomFit,
            this.mitmZoomReset,
            this.mitmZoomIn,
            this.mitmZoomOut,
            this.menuItem4,
            this.mitmClearSel,
            this.mitmToggleStripRoads,
            this.mitmAutoDraw,
            this.mitmDelStripRoads,
            this.deleteAllStripRoadsMenuItem,
            this.menuItem2,
            this.mitmSaveImage});
			this.ToolMenu.Popup += new System.EventHandler(this.ToolMenu_Popup);
			// 
			// mitmZoomFit
			// 
			this.mitmZoomFit.Index = 0;
			resources.ApplyResources(this.mitmZoomFit, "mitmZoomFit");
			this.mitmZoomFit.Click += new System.EventHandler(this.mitmZoomFit_Click);
			// 
			// mitmZoomReset
			// 
			this.mitmZoomReset.Index = 1;
			resources.ApplyResources(this.mitmZoomReset, "mitmZoomReset");
			this.mitmZoomReset.Click += new System.EventHandler(this.mitmZoomReset_Click);
			// 
			// mitmZoomIn
			// 
			this.mitmZoomIn.Index = 2;
			resources.ApplyResources(this.mitmZoomIn, "mitmZoomIn");
			this.mitmZoomIn.Click += new System.EventHandler(this.mitmZoomIn_Click);
			// 
			// mitmZoomOut
			// 
			this.mitmZoomOut.Index = 3;
			resources.ApplyResources(this.mitmZoomOut, "mitmZoomOut");
			this.mitmZoomOut.Click += new System.EventHandler(this.mitmZoomOut_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 4;
			resources.ApplyResources(this.menuItem4, "menuItem4");
			// 
			// mitmClearSel
			// 
			this.mitmClearSel.Index = 5;
			resources.ApplyResources(this.mitmClearSel, "mitmClearSel");
			this.mitmClearSel.Click += new System.EventHandler(this.mitmClearSel_Click);
			// 
			// mitmToggleStripRoads
			// 
			resources.ApplyResources(this.mitmToggleStripRoads, "mitmToggleStripRoads");
			this.mitmToggleStripRoads.Index = 6;
			this.mitmToggleStripRoads.Click += new System.EventHandler(this.mitmToggleStripRoads_Click);
			// 
			// mitmAutoDraw
			// 
			this.mitmAutoDraw.Index = 7;
			resources.ApplyResources(this.mitmAutoDraw, "mitmAutoDraw");
			this.mitmAutoDraw.Click += new System.EventHandler(this.mitmAutoDraw_Click);
			// 
			// mitmDelStripRoads
			// 
			resources.ApplyResources(this.mitmDelStripRoads, "mitmDelStripRoads");
			this.mitmDelStripRoads.Index = 8;
			this.mitmDelStripRoads.Click += new System.EventHandler(this.mitmDelStripRoads_Click);
			// 
			// deleteAllStripRoadsMenuItem
			// 
			this.deleteAllStripRoadsMenuItem.Index = 9;
			resources.ApplyResources(this.deleteAllStripRoadsMenuItem, "deleteAllStripRoadsMenuItem");
			this.deleteAllStripRoadsMenuItem.Click += new System.EventHandler(this.deleteAllStripRoadsMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 10;
			resources.ApplyResources(this.menuItem2, "menuItem2");
			// 
			// mitmSaveImage
			// 
			this.mitmSaveImage.Index = 11;
			resources.ApplyResources(this.mitmSaveImage, "mitmSaveImage");
			this.mitmSaveImage.Click += new System.EventHandler(this.mitmSaveImage_Click);
			// 
			// BottomToolStripPanel
			// 
			resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
			this.BottomToolStripPanel.Name = "BottomToolStripPanel";
			this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			// 
			// TopToolStripPanel
			// 
			resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
			this.TopToolStripPanel.Name = "TopToolStripPanel";
			this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			// 
			// RightToolStripPanel
			// 
			resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
			this.RightToolStripPanel.Name = "RightToolStripPanel";
			this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			// 
			// LeftToolStripPanel
			// 
			resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
			this.LeftToolStripPanel.Name = "LeftToolStripPanel";
			this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			// 
			// ContentPanel
			// 
			resources.ApplyResources(this.ContentPanel, "ContentPanel");
			// 
			// infoToolStrip
			// 
			resources.ApplyResources(this.infoToolStrip, "infoToolStrip");
			this.infoToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectToolStripButton,
            this.drawToolStripButton,
            this.infoToolStripButton});
			this.infoToolStrip.Name = "infoToolStrip";
			// 
			// selectToolStripButton
			// 
			this.selectToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.selectToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources.selection;
			resources.ApplyResources(this.selectToolStripButton, "selectToolStripButton");
			this.selectToolStripButton.Name = "selectToolStripButton";
			this.selectToolStripButton.Click += new System.EventHandler(this.selectToolStripMenuItem_Click);
			// 
			// drawToolStripButton
			// 
			this.drawToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.drawToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources.graph_edge_curved;
			resources.ApplyResources(this.drawToolStripButton, "drawToolStripButton");
			this.drawToolStripButton.Name = "drawToolStripButton";
			this.drawToolStripButton.Click += new System.EventHandler(this.drawToolStripMenuItem_Click);
			// 
			// infoToolStripButton
			// 
			this.infoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.infoToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources.Arrow;
			resources.ApplyResources(this.infoToolStripButton, "infoToolStripButton");
			this.infoToolStripButton.Name = "infoToolStripButton";
			this.infoToolStripButton.Click += new System.EventHandler(this.infoToolStripMenuItem_Click);
			// 
			// toolStripContainer1
			// 
			this.toolStripContainer1.BottomToolStripPanelVisible = false;
			// 
			// toolStripContainer1.ContentPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			this.toolStripContainer1.ContentPanel.Controls.Add(this.Panel2D);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.statusBarControl1);
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			this.toolStripContainer1.LeftToolStripPanelVisible = false;
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.RightToolStripPanelVisible = false;
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.infoToolStrip);
			// 
			// Panel2D
			// 
			resources.ApplyResources(this.Panel2D, "Panel2D");
			this.Panel2D.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.Panel2D.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Panel2D.Controls.Add(this.menuStrip1);
			this.Panel2D.Controls.Add(this.DrawArea);
			this.Panel2D.Name = "Panel2D";
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.drawingModeToolStripMenuItem});
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			// 
			// drawingModeToolStripMenuItem
			// 
			this.drawingModeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.drawingModeToolStripMenuItem1,
            this.toolStripSeparator1,
            this.clearSelectionToolStripMenuItem,
            this.deSelectTreesInStripRoadsToolStripMenuItem,
            this.autodrawStripRoadsToolStripMenuItem,
            this.deleteStripRoadsToolStripMenuItem,
            this.deleteAllStripRoadsToolStripMenuItem});
			this.drawingModeToolStripMenuItem.Name = "drawingModeToolStripMenuItem";
			resources.ApplyResources(this.drawingModeToolStripMenuItem, "drawingModeToolStripMenuItem");
			// 
			// drawingModeToolStripMenuItem1
			// 
			this.drawingModeToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectToolStripMenuItem,
            this.drawToolStripMenuItem,
            this.infoToolStripMenuItem});
			this.drawingModeToolStripMenuItem1.Name = "drawingModeToolStripMenuItem1";
			resources.ApplyResources(this.drawingModeToolStripMenuItem1, "drawingModeToolStripMenuItem1");
			// 
			// selectToolStripMenuItem
			// 
			this.selectToolStripMenuItem.Image = global::Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources.selection;
			this.selectToolStripMenuItem.Name = "selectToolStripMenuItem";
			resources.ApplyResources(this.selectToolStripMenuItem, "selectToolStripMenuItem");
			// 
			// drawToolStripMenuItem
			// 
			this.drawToolStripMenuItem.Image = global::Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources.graph_edge_curved;
			this.drawToolStripMenuItem.Name = "drawToolStripMenuItem";
			resources.ApplyResources(this.drawToolStripMenuItem, "drawToolStripMenuItem");
			// 
			// infoToolStripMenuItem
			// 
			this.infoToolStripMenuItem.Image = global::Teldevex.Heureka.DomainLayer.StandVis.Properties.Resources.Arrow;
			this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
			resources.ApplyResources(this.infoToolStripMenuItem, "infoToolStripMenuItem");
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// clearSelectionToolStripMenuItem
			// 
			this.clearSelectionToolStripMenuItem.Name = "clearSelectionToolStripMenuItem";
			resources.ApplyResources(this.clearSelectionToolStripMenuItem, "clearSelectionToolStripMenuItem");
			// 
			// deSelectTreesInStripRoadsToolStripMenuItem
			// 
			this.deSelectTreesInStripRoadsToolStripMenuItem.Name = "deSelectTreesInStripRoadsToolStripMenuItem";
			resources.ApplyResources(this.deSelectTreesInStripRoadsToolStripMenuItem, "deSelectTreesInStripRoadsToolStripMenuItem");
			// 
			// autodrawStripRoadsToolStripMenuItem
			// 
			this.autodrawStripRoadsToolStripMenuItem.Name = "autodrawStripRoadsToolStripMenuItem";
			resources.ApplyResources(this.autodrawStripRoadsToolStripMenuItem, "autodrawStripRoadsToolStripMenuItem");
			// 
			// deleteStripRoadsToolStripMenuItem
			// 
			this.deleteStripRoadsToolStripMenuItem.Name = "deleteStripRoadsToolStripMenuItem";
			resources.ApplyResources(this.deleteStripRoadsToolStripMenuItem, "deleteStripRoadsToolStripMenuItem");
			// 
			// deleteAllStripRoadsToolStripMenuItem
			// 
			this.deleteAllStripRoadsToolStripMenuItem.Name = "deleteAllStripRoadsToolStripMenuItem";
			resources.ApplyResources(this.deleteAllStripRoadsToolStripMenuItem, "deleteAllStripRoadsToolStripMenuItem");
			// 
			// DrawArea
			// 
			this.DrawArea.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.DrawArea, "DrawArea");
			this.DrawArea.Name = "DrawArea";
			this.DrawArea.Paint += new System.Windows.Forms.PaintEventHandler(this.DrawArea_Paint);
			this.DrawArea.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DrawArea_MouseDown);
			this.DrawArea.MouseLeave += new System.EventHandler(this.DrawArea_MouseLeave);
			this.DrawArea.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DrawArea_MouseMove);
			this.DrawArea.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DrawArea_MouseUp);
			// 
			// statusBarControl1
			// 
			resources.ApplyResources(this.statusBarControl1, "statusBarControl1");
			this.statusBarControl1.Name = "statusBarControl1";
			this.statusBarControl1.SizingGrip = false;
			this.statusBarControl1.StatusPanels.AddRange(new Crownwood.DotNetMagic.Controls.StatusPanel[] {
            this.coordinatesStatusPanel,
            this.reducedAreaStatusPanel,
            this.scaleStatusPanel});
			this.statusBarControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			// 
			// coordinatesStatusPanel
			// 
			resources.ApplyResources(this.coordinatesStatusPanel, "coordinatesStatusPanel");
			this.coordinatesStatusPanel.AutoSizing = Crownwood.DotNetMagic.Controls.StatusPanelAutoSize.Spring;
			this.coordinatesStatusPanel.Name = "coordinatesStatusPanel";
			this.coordinatesStatusPanel.PanelBorder = Crownwood.DotNetMagic.Controls.PanelBorder.BorderNone;
			this.coordinatesStatusPanel.RequestedWidth = 150;
			this.coordinatesStatusPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.coordinatesStatusPanel_Paint);
			// 
			// reducedAreaStatusPanel
			// 
			resources.ApplyResources(this.reducedAreaStatusPanel, "reducedAreaStatusPanel");
			this.reducedAreaStatusPanel.AutoSizing = Crownwood.DotNetMagic.Controls.StatusPanelAutoSize.Spring;
			this.reducedAreaStatusPanel.Name = "reducedAreaStatusPanel";
			this.reducedAreaStatusPanel.PanelBorder = Crownwood.DotNetMagic.Controls.PanelBorder.BorderNone;
			this.reducedAreaStatusPanel.RequestedWidth = 150;
			// 
			// scaleStatusPanel
			// 
			this.scaleStatusPanel.Alignment = System.Drawing.StringAlignment.Far;
			resources.ApplyResources(this.scaleStatusPanel, "scaleStatusPanel");
			this.scaleStatusPanel.Name = "scaleStatusPanel";
			this.scaleStatusPanel.PanelBorder = Crownwood.DotNetMagic.Controls.PanelBorder.BorderNone;
			this.scaleStatusPanel.RequestedWidth = 120;
			// 
			// View2DUC
			// 
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "View2DUC";
			resources.ApplyResources(this, "$this");
			this.Resize += new System.EventHandler(this.View2DUC_Resize);
			this.infoToolStrip.ResumeLayout(false);
			this.infoToolStrip.PerformLayout();
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.Panel2D.ResumeLayout(false);
			this.Panel2D.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Sets the buffer's redraw flag and calls Refresh, which repaints the control and its
		/// children at once; DrawArea_Paint redraws the forest and clears the flag.
		/// </summary>
		public void RedrawDrawArea(bool doFullRedraw)
		{
			_backBuffer.Redraw = doFullRedraw;
			this.Refresh();
		}

		/// <summary>
		/// Clears both the back buffer and the visible DrawArea to white without touching the
		/// forest.
		/// </summary>
		public void ClearDrawArea()
		{
			_backBuffer.Graphics.Clear(Color.White);
			using (Graphics g = DrawArea.CreateGraphics())
				g.Clear(Color.White);
		}

		/// <summary>
		/// The transform is reset first so repeated calls do not multiply scales; a scale of zero
		/// or less is not applied, leaving drawing at one unit per pixel.
		/// </summary>
		private void DrawVisualForest(Graphics g, VisualForest vforest)
		{
			g.Clear(Color.White);
			g.ResetTransform();
			if (_zoom.Scale > 0f)
				g.ScaleTransform(_zoom.Scale, _zoom.Scale);
			if (vforest != null)
				vforest.Draw(g);
		}

		/// <summary>
		/// Fits the forest size, or 320 by 240 with no forest, into Panel2D's client area, then
		/// resizes DrawArea and the back buffer to the new scale. Runs on every resize and forest
		/// change.
		/// </summary>
		private void ZoomFit()
		{
			float width = 320.0f;
			float height = 240.0f;
			if (_visualForestManager != null && _visualForestManager.VisualForest != null)
			{
				width = _visualForestManager.VisualForest.Size.Width;
				height = _visualForestManager.VisualForest.Size.Height;
			}

			_zoom.FitBoxInWindow(new SizeF(width, height), Panel2D.ClientSize);
			SetupDrawAreaSize(_zoom.Scale);
			RedrawDrawArea(true);
		}

		#region Draw

		/// <summary>
		/// On every paint the forest is drawn into the back buffer and the bitmap copied at (0, 0);
		/// nothing is drawn while no manager is attached.
		/// </summary>
		private void DrawArea_Paint(object sender, PaintEventArgs e)
		{
			if (_visualForestManager != null)
			{
				Graphics gOut = e.Graphics;
				DrawVisualForest(_backBuffer.Graphics, _visualForestManager.VisualForest);
				_backBuffer.Redraw = false;
				gOut.DrawImage(_backBuffer.Bitmap, 0, 0);
				DrawScaleInfo();
			}
		}

		/// <summary>
		/// A right click with no road in progress opens the context menu in any mode. In Select
		/// mode a left click sets the drag anchor. In Draw mode a left click adds a point and a
		/// right click with points in progress finishes the road.
		/// </summary>
		private void DrawArea_MouseDown(object sender, MouseEventArgs e)
		{
			this.Focus();
			
			if (e.Button == MouseButtons.Right && _pointList.Count == 0)
			{
				_contextMenuPos = new Point(e.X, e.Y);
				ToolMenu.Show(DrawArea, _contextMenuPos);
				return;
			}
			else if (_op == ToolType.Select)
			{
				if (e.Button == MouseButtons.Left)
				{
					_mousePosOnClick.X = e.X;
					_mousePosOnClick.Y = e.Y;
					return;
				}
			}
			else if (_op == ToolType.Draw)
			{
				if (e.Button == MouseButtons.Left)
				{
					// do nothing if strip drawing is not possible
					if (!_drawPossible)
					{
						MessageBox.Show("Drawing not possible when HarvestStripRoads is set to true in the treatment model control table",
							Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
					Graphics canvas = DrawArea.CreateGraphics();
					Pen p = new Pen(Color.Black, -1);

					Point curPoint = new Point(e.X, e.Y);

					// Only insert point at least one strip road width from the previous
					float stripWidth;
					CircleF circle;
					bool curPointInsidePrev = false;
					if (_mousePosOnClick.X != -1 && _mousePosOnClick.Y != -1 && _visualForestManager.VisualForest != null)
					{
						circle = new CircleF((PointF)_mousePosOnClick, _zoom.Scale * _visualForestManager.VisualForest.StripRoadWidth / 2);
						curPointInsidePrev = Intersect2D.PointInCircleF((PointF)curPoint, circle);
					}

					if (curPointInsidePrev == false)
					{

						if (_mousePosOnClick.X != -1 && _mousePosOnClick.Y != -1)
							canvas.DrawLine(p, (Point)_mousePosOnClick, curPoint);

						// Width 4 is used for the marker only when no forest is loaded.
						stripWidth = 4.0f;
						if (_visualForestManager.VisualForest != null)
							stripWidth = _visualForestManager.VisualForest.StripRoadWidth;

						// Marker radius in pixels, truncated. Example: scale 2.5 and width 4 give
						// 10 / 2 = 5, so a 10 by 10 ellipse is drawn around the click.
						int width = (int)((_zoom.Scale * stripWidth) / 2);
						canvas.DrawEllipse(p, e.X - width, e.Y - width, width * 2, width * 2);

						// The point is stored in forest coordinates, so the road is independent of
						// the current zoom.
						_pointList.Add(new PointF(e.X / _zoom.Scale, e.Y / _zoom.Scale));
						_mousePosOnClick = curPoint;
					}
					p.Dispose();
					canvas.Dispose();
				}
				else // Create the strip road on right button clicked
				{
					// A road needs at least two points; a single point is dropped. The pending
					// rubber-band line is drawn again first to remove it.
					if (_pointList.Count > 1)
					{
						if (_mousePosOnMove.X != -1 && _mousePosOnMove.Y != -1)
							_drawRev.DrawLine(_mousePosOnClick, _mousePosOnMove);

						PointListF newList = new PointListF(_pointList);

						if (_visualForestManager.VisualForest != null)
						{
							// The new road is added to the forest and the trees inside its polygon
							// are selected.
							VisualStripRoad vsr = new VisualStripRoad(newList, _visualForestManager.VisualForest.StripRoadWidth, _visualForestManager.VisualForest.VisualStripRoads);
							_visualForestManager.VisualForest.AddStripRoad(vsr);
							SelectionMethod selMethod = new SelectByPolygon(vsr.Polygon);
							_visualForestManager.VisualForest.SetSelectionOfTrees(selMethod, true);
							mitmDelStripRoads.Enabled = true;
							mitmToggleStripRoads.Enabled = true;
						}
					}
					// The point list and anchor are reset whether or not a road was made, and the
					// full redraw removes the markers drawn straight onto the screen.
					_pointList.Clear();
					RedrawDrawArea(true);
					_visualForestManager.VisualForestHasChanged();
					_mousePosOnClick.X = -1;
					_mousePosOnClick.Y = -1;
				}
			}
		}

		/// <summary>
		/// In Select mode, releasing the left button turns the dragged rectangle into a selection;
		/// in Info mode a left release picks the object under the cursor.
		/// </summary>
		private void DrawArea_MouseUp(object sender, MouseEventArgs e)
		{
			if (_op == ToolType.Select)
			{
				if (e.Button == MouseButtons.Left)
				{
					// remove old drawn rectangle
					if (_mousePosOnMove.X != -1 && _mousePosOnMove.Y != -1)
						_drawRev.DrawRectangle(_mousePosOnClick, _mousePosOnMove, FrameStyle.Dashed);

					// Normalised inclusive rectangle. Example: down at (10, 20), up at (4, 30)
					// gives l=4, t=20, w=7, h=11.
					int l = Math.Min(_mousePosOnClick.X, e.X);
					int t = Math.Min(_mousePosOnClick.Y, e.Y);
					int w = Math.Max(_mousePosOnClick.X, e.X) - l + 1;
					int h = Math.Max(_mousePosOnClick.Y, e.Y) - t + 1;

					RectangleF wRect = new RectangleF(
						l / _zoom.Scale, t / _zoom.Scale,
						w / _zoom.Scale, h / _zoom.Scale);

					SelectionMethod selMethod = null;
					// A release on the pressing pixel gives w=1 and h=1, so a point selection is
					// used instead of a rectangle.
					if (w < 2 && h < 2)
						selMethod = new SelectByPoint(wRect.Location);
					else
						selMethod = new SelectByRectangle(wRect);

					if (_visualForestManager.VisualForest != null)
					{
						// Toggles both trees and strip roads hit by the same selection, so a
						// second drag over the same area undoes the first.
						_visualForestManager.VisualForest.ToggleSelectionOfTrees(selMethod);
						_visualForestManager.VisualForest.ToggleSelectionOfStripRoads(selMethod);
					}

					_mousePosOnClick.X = -1;
					_mousePosOnClick.Y = -1;

					RedrawDrawArea(true);
					_visualForestManager.VisualForestHasChanged();
				}
			}
			else if (_op == ToolType.Info)
			{
				if (e.Button == MouseButtons.Left)
				{
					SelectionMethod selMethod = null;
					selMethod = new SelectByPoint(new PointF(e.X / _zoom.Scale, e.Y / _zoom.Scale));

					if (_visualForestManager.VisualForest != null)
					{
						// Sets the forest's info object from the clicked point, converted to
						// forest coordinates.
						_visualForestManager.VisualForest.SetInfoObject(selMethod);
					}

					_mousePosOnClick.X = -1;
					_mousePosOnClick.Y = -1;
					
					RedrawDrawArea(true);
					_visualForestManager.VisualForestHasChanged();
				}
			}
		}

		/// <summary>
		/// Keeps the rubber band in step: the shape to the new position is drawn and the one to the
		/// previous position drawn again to remove it. Then it stores the position and updates the
		/// coordinate readout.
		/// </summary>
		private void DrawArea_MouseMove(object sender, MouseEventArgs e)
		{
			if (_op == ToolType.Select)
			{
				if (_mousePosOnClick.X != -1 && _mousePosOnClick.Y != -1)
				{
					_drawRev.DrawRectangle(_mousePosOnClick, new Point(e.X, e.Y), FrameStyle.Dashed);
					if (_mousePosOnMove.X != -1 && _mousePosOnMove.Y != -1)
						_drawRev.DrawRectangle(_mousePosOnClick, _mousePosOnMove, FrameStyle.Dashed);
				}
			}
			else if (_op == ToolType.Draw)
			{
				if (_mousePosOnClick.X != -1 && _mousePosOnClick.Y != -1)
				{
					if (_mousePosOnMove.X != -1 && _mousePosOnMove.Y != -1)
						_drawRev.DrawLine(_mousePosOnClick, _mousePosOnMove);
					_drawRev.DrawLine(_mousePosOnClick, new Point(e.X, e.Y));
				}
			}
			// The position is stored in every mode, so a mode switch mid-move still has a valid
			// previous point.
			_mousePosOnMove.X = e.X;
			_mousePosOnMove.Y = e.Y;

			if (_visualForestManager.VisualForest != null)
			{
				// Forest coordinates are offset by the boundary envelope's minimum X and Y, so the
				// status bar shows map coordinates rounded to whole units rather than positions
				// inside the plot.
				PointF p = new PointF(e.X / _zoom.Scale, e.Y / _zoom.Scale);
				float x = p.X + (float)_visualForestManager.VisualForest.PolygonBoundary.Geometry.EnvelopeInternal.MinX;
				float y = p.Y + (float)_visualForestManager.VisualForest.PolygonBoundary.Geometry.EnvelopeInternal.MinY;

				coordinatesStatusPanel.Text = string.Format("X: {0:#0} Y: {1:#0}", x, y);

				DrawScaleInfo();
			}
		}

		#endregion Draw

		#region Methods

		/// <summary>
		/// Each zoom action changes the scale, resizes the draw area and back buffer to it, and
		/// redraws.
		/// </summary>
		private void mitmZoomIn_Click(object sender, System.EventArgs e)
		{
			_zoom.Increase();

			SetupDrawAreaSize(_zoom.Scale);
			RedrawDrawArea(true);
		}

		private void mitmZoomOut_Click(object sender, System.EventArgs e)
		{
			_zoom.Decrease();

			SetupDrawAreaSize(_zoom.Scale);
			RedrawDrawArea(true);
		}

		private void mitmZoomFit_Click(object sender, System.EventArgs e)
		{
			ZoomFit();
		}

		private void mitmZoomReset_Click(object sender, System.EventArgs e)
		{
			_zoom.Reset();

			SetupDrawAreaSize(_zoom.Scale);
			RedrawDrawArea(true);
		}

		/// <summary>
		/// Renders the forest at DrawArea's current size and zoom into a 24-bit bitmap, so the file
		/// matches the screen scale; the default name is screenshot_0000.jpg, then
		/// screenshot_0001.jpg after a save.
		/// </summary>
		private void mitmSaveImage_Click(object sender, System.EventArgs e)
		{
			int w = DrawArea.Width;
			int h = DrawArea.Height;
			Bitmap vfBitmap = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(vfBitmap);

			g.Clear(Color.White);

			if (_visualForestManager.VisualForest != null)
				DrawVisualForest(g, _visualForestManager.VisualForest);

			SaveFileDialog fDialog = new SaveFileDialog();

			fDialog.DefaultExt = "jpg";
			fDialog.AddExtension = true;
			fDialog.Filter = "JPEG (*.jpg)|*.jpg";
			fDialog.FileName = string.Format("screenshot_{0}.jpg", _ImageSaveCount.ToString("D4"));
			fDialog.Title = "Save screenshot";
			
			if (fDialog.ShowDialog() == DialogResult.OK)
			{
				vfBitmap.Save(fDialog.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
				_ImageSaveCount++;
			}
			fDialog.Dispose();
			g.Dispose();
			vfBitmap.Dispose();
		}

		/// <summary>
		/// Refresh wipes the panel, then the scale bar is drawn straight onto it; that drawing is
		/// not kept, so Paint, MouseMove and MouseLeave each call this again.
		/// </summary>
		private void DrawScaleInfo()
		{
			scaleStatusPanel.Refresh();
			Graphics g = scaleStatusPanel.CreateGraphics();
			// Only draw if the status panel is large enough
			if (Panel2D.ClientSize.Width > 300)
			{
				SolidBrush sb = new SolidBrush(Color.Black);
				Pen p = new Pen(sb, -1);
				g.DrawLine(p, 10, 4, 100, 4);
				g.DrawLine(p, 10, 2, 10, 6);
				g.DrawLine(p, 100, 2, 100, 6);

				Font f = new System.Drawing.Font("Arial", 8);
				// The bar is 90 px long (from x 10 to 100), and the label is 90 px divided by the
				// scale. At scale 2 the label reads 45 m.
				float scaleInMeter = (float)90 / _zoom.Scale;

				// The N format shows the length with two decimals in the current culture's number
				// format.
				String txt = String.Format("{0:N} m", scaleInMeter);

				g.DrawString(txt, f, sb, new Point(40, 8));
				f.Dispose();
				p.Dispose();
				sb.Dispose();
			}
			g.Dispose();
		}

		private void mitmClearSel_Click(object sender, System.EventArgs e)
		{
			ClearTreeSelection();
		}

		private void mitmDelStripRoads_Click(object sender, System.EventArgs e)
		{
			DeleteStripRoads();
		}

		private void mitmToggleStripRoads_Click(object sender, System.EventArgs e)
		{
			ToggleStripRoads();
		}

		/// <summary>
		/// Fills the plot with parallel strip roads through the right-click point, spaced
		/// StripRoadAutoDistance apart and pointing along the negated StripRoadAutoDirection in
		/// degrees. Each line is clipped to the plot's bounding box and its trees are selected.
		/// </summary>
		private void mitmAutoDraw_Click(object sender, System.EventArgs e)
		{
			if (_visualForestManager != null && _visualForestManager.VisualForest != null)
			{
				// direction and distance for the strip roads we want to draw
				float stripDir = -_visualForestManager.VisualForest.StripRoadAutoDirection;
				float stripDistance = _visualForestManager.VisualForest.StripRoadAutoDistance;
				// convert clicked point to 'area point' (point on visual forest, regardning zoom)
				Point refPoint = new Point((int)(_contextMenuPos.X / _zoom.Scale), (int)(_contextMenuPos.Y / _zoom.Scale));
				// get direction vector by evaluating the endpoint direction in degrees
				PointF dirVec = new PointF((float)(Math.Cos(stripDir * Math.PI / 180)), (float)(Math.Sin(stripDir * Math.PI / 180)));
				// get normal vector
				PointF normVec = new PointF(-dirVec.Y, dirVec.X);

				// get corners of rectangle that wraps the plot border
				Point p1 = new Point(0, 0);
				Point p2 = new Point((int)Math.Ceiling(_visualForestManager.VisualForest.Size.Width) - 1, 0);
				Point p3 = new Point((int)Math.Ceiling(_visualForestManager.VisualForest.Size.Width) - 1, (int)Math.Ceiling(_visualForestManager.VisualForest.Size.Height) - 1);
				Point p4 = new Point(0, (int)Math.Ceiling(_visualForestManager.VisualForest.Size.Height) - 1);

				// evaluate distance from reference point for each point
				GeneralLineF refLine = new GeneralLineF(refPoint, stripDir);
				float[] distance = new float[4];
				distance[0] = refLine.DistanceToPoint(p1);
				distance[1] = refLine.DistanceToPoint(p2);
				distance[2] = refLine.DistanceToPoint(p3);
				distance[3] = refLine.DistanceToPoint(p4);
				
				// get min and max distances (one of each sign)
				float minDist = float.MaxValue;
				float maxDist = float.MinValue;
				for (int i=0; i<4; ++i)
				{
					if (distance[i] < minDist)
						minDist = distance[i];
					if (distance[i] > maxDist)
						maxDist = distance[i];
				}

				int nLines;
				// draws lines crossing reference point, along reference direction,
				// continues to draw lines in order to cover extreme point in both directions
				// (new lines are drawn at multiples of stripDistance, along reference normal vector direction)

				CreateAutoStripRoadFromPointDir(refPoint, dirVec);
				
				Point stepPoint = refPoint;
				// Count per side is the distance divided by the spacing, truncated. Example: a
				// minimum distance of -95 with spacing 20 gives 4 roads beyond the reference road
				// on that side.
				nLines = (int)(Math.Abs(minDist)/stripDistance);
				for (int i = 0; i < nLines; ++i) 
				{
					// Each step moves along the normal, with the offset truncated to whole units.
					stepPoint.X -= (int)(stripDistance * normVec.X);
					stepPoint.Y -= (int)(stripDistance * normVec.Y);
					CreateAutoStripRoadFromPointDir(stepPoint, dirVec);
				}

				stepPoint = refPoint;
				nLines = (int)(Math.Abs(maxDist)/stripDistance);
				for (int i = 0; i < nLines; ++i) 
				{
					stepPoint.X += (int)(stripDistance * normVec.X);
					stepPoint.Y += (int)(stripDistance * normVec.Y);
					CreateAutoStripRoadFromPointDir(stepPoint, dirVec);
				}

				mitmToggleStripRoads.Enabled = true;
				RedrawDrawArea(true);
				_visualForestManager.VisualForestHasChanged();
			}
		}

		/// <summary>
		/// Extends the point by d = w + h both ways along the direction; w + h is never less than
		/// the diagonal, so from a point inside the plot the segment spans the whole box. Example:
		/// w=300, h=200 gives d=500 against a diagonal of about 361.
		/// </summary>
		private void CreateAutoStripRoadFromPointDir(Point p, PointF dirVec)
		{
			Point l = p;
			Point r = p;

			// continues the line to make sure it is crossing the entire plot on the forward direction
			int w = (int)Math.Ceiling(_visualForestManager.VisualForest.Size.Width);
			int h = (int)Math.Ceiling(_visualForestManager.VisualForest.Size.Height);
			Rectangle rect = new Rectangle(0, 0, w, h);
			int d = w + h;	// max distance we will require to find crossing
			l.X += (int)(d * dirVec.X);
			l.Y += (int)(d * dirVec.Y);
			r.X += (int)(-d * dirVec.X);
			r.Y += (int)(-d * dirVec.Y);

			// if we have intersection, draw the line
			if (Intersect2D.ClipLineToRectangle(ref l, ref r, rect))
			{
				VisualStripRoad vsr = new VisualStripRoad(new PointListF(new PointF[] { l, r }), _visualForestManager.VisualForest.StripRoadWidth, _visualForestManager.VisualForest.VisualStripRoads);
				_visualForestManager.VisualForest.AddStripRoad(vsr);
				SelectionMethod selMethod = new SelectByPolygon(vsr.Polygon);
				_visualForestManager.VisualForest.SetSelectionOfTrees(selMethod, true);
				// population of trees and selection is done completelty on visual level
			}
		}

		/// <summary>
		/// Any resize refits the forest into the new client area.
		/// </summary>
		private void View2DUC_Resize(object sender, System.EventArgs e)
		{
			ZoomFit();
		}
		#endregion Methods

		/// <summary>
		/// An event from a service other than the stored one only unsubscribes from that sender;
		/// the active project is taken only from the stored service.
		/// </summary>
		private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
		{
			if (sender != _projectService)
			{
				((IProjectService)sender).ActiveProjectChanged -= new EventHandler(_projectService_ActiveProjectChanged);
				return;
			}
			SetProject(_projectService.ActiveProject);
		}

		/// <summary>
		/// Switching to the same project does nothing. Otherwise the old project's handler is
		/// removed and the new project's default treatment model table sets the drawing flag. A
		/// null project leaves the flag as it was.
		/// </summary>
		private void SetProject(IProject p)
		{
			if (p == _project) return;

			// unsubscribe from event
			if (_project != null)
			{
				_project.PropertyChanged -= new PropertyChangedEventHandler(projectPropertyChanged);
			}

			_project = p;
			// update fields from operations table
			if (p != null)
			{
				// subscribe to event
				var t = (TreatmentModelControlTable)ControlCategory.GetDefault(p, BaseLayer.ConfigurationHandling.ControlCategoryType.ControlCategory).GetControlTable(typeof(TreatmentModelControlTable), true);
				_drawPossible = !t.HarvestStriproads;

				p.PropertyChanged += new PropertyChangedEventHandler(projectPropertyChanged);
			}
		}

		/// <summary>
		/// Runs the command through the environment service's command manager.
		/// </summary>
		private void ExecuteCommand(ICommand command) { Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(command); }

		#region Event Handlers

		/// <summary>
		/// Ignores the project's IsChanged notifications and reacts only to HarvestStriproads
		/// changes on the treatment model table.
		/// </summary>
		private void projectPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// ignore project changes
			if (sender is Project && e.PropertyName == "IsChanged") return;

			if (sender is TreatmentModelControlTable && e.PropertyName == "HarvestStriproads")
			{
				// When harvest strip roads are turned on, drawing is disabled, the mode is reset
				// so the cursor becomes Arrow in Draw mode, auto draw is hidden and every strip
				// road is deleted.
				if ((sender as TreatmentModelControlTable).HarvestStriproads)
				{
					// deactivate strip roads
					_drawPossible = false;
					ResetMode();
					this.ResetMouseEventArgs();

					mitmAutoDraw.Visible = false;
					autodrawStripRoadsToolStripMenuItem.Visible = false;

					deleteAllStripRoads();

					this.Update();
				}
				else
				{
					// activate strip roads
					_drawPossible = true;
					ResetMode();

					// Auto draw comes back only in Draw mode, since ResetMode has just hidden it.
					if (_op == ToolType.Draw)
					{
						mitmAutoDraw.Visible = true;
						autodrawStripRoadsToolStripMenuItem.Visible = true;
					}
				}
			}
		}

		/// <summary>
		/// Each mode button and menu item focuses the control, then asks the command manager to
		/// change the mode instead of setting it directly.
		/// </summary>
		private void selectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Focus();
			this.ExecuteCommand(new ChangeViewerModeCommand(ToolType.Select, this, _visualForestManager));
		}

		private void drawToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Focus();
			this.ExecuteCommand(new ChangeViewerModeCommand(ToolType.Draw, this, _visualForestManager));
		}

		private void infoToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Focus();
			this.ExecuteCommand(new ChangeViewerModeCommand(ToolType.Info, this, _visualForestManager));
		}
		#endregion Event Handlers

		/// <summary>
		/// Filled once in the constructor from menuStrip1's items and returned unchanged by
		/// GetMainMenuItems.
		/// </summary>
		private ToolStripItem[] _mainMenuItems;
		#region IControlMenu Members

		public ToolStripItem[] GetMainMenuItems()
		{
			return _mainMenuItems;
		}

		#endregion

		private void deleteAllStripRoadsMenuItem_Click(object sender, EventArgs e)
		{
			deleteAllStripRoads();
		}

		private void coordinatesStatusPanel_Paint(object sender, PaintEventArgs e)
		{

		}

		/// <summary>
		/// Clears the coordinate readout when the mouse leaves the draw area and redraws the scale
		/// bar that Refresh wipes.
		/// </summary>
		private void DrawArea_MouseLeave(object sender, EventArgs e)
		{
			coordinatesStatusPanel.Text = string.Empty;
			DrawScaleInfo();
		}

		/// <summary>
		/// Focuses the control whenever the context menu opens.
		/// </summary>
		private void ToolMenu_Popup(object sender, EventArgs e)
		{
			this.Focus();
		}

	}
}
