/*
 * Hosts a Viewport3DUC under a top panel of camera buttons and passes user and host requests on to
 * it. The constructor subscribes to the project service's active-project change. It then pushes
 * the current project into the viewport before initializing the viewport with the forest manager,
 * so a project is set first. Each button sends a fixed numeric code to rotateOneStep,
 * strafeOneStep or zoom. Pause, Render, viewport sizing and heightmap loading are forwarded in the
 * same way.
 */
using System;
using SlimDX.Direct3D9;
using System.Drawing;
using System.Windows.Forms;
using SlimDX;
using DotSpatial.Data;

using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    public partial class View3DUC : UserControl
    {
        IProjectService _projectService;

        #region Constructors

        public View3DUC(VisualForestManager visualForestManager)
        {
            InitializeComponent();

            // Subscribe to events related to project Load/change etc.
            _projectService = Service<IProjectService>.Get();
            // Later project switches reach the viewport through
            // _projectService_ActiveProjectChanged, which repeats the same cast and SetProject
            // call.
            _projectService.ActiveProjectChanged += new EventHandler(_projectService_ActiveProjectChanged);

            // Make sure we use the correct Project.
            SetProject((Project)_projectService.ActiveProject);

            // Initialize the Viewport3DUC
            view3DUC1.Initialize(visualForestManager);
        }

        #endregion

        #region Event Handlers

        #region View Control Buttons
        private void btnRotateLeft_Click(object sender, EventArgs e)
        {
            // Rotation and pan codes run 1 left, 2 right, 3 up, 4 down, matching the buttons. What
            // each code does is decided inside Viewport3DUC.
            view3DUC1.rotateOneStep(1);
        }


        private void btnRotateRight_Click(object sender, EventArgs e)
        {
            view3DUC1.rotateOneStep(2);
        }

        private void brnRotateUp_Click(object sender, EventArgs e)
        {
            view3DUC1.rotateOneStep(3);
        }

        private void btnRotateDown_Click(object sender, EventArgs e)
        {
            view3DUC1.rotateOneStep(4);
        }

        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            // Zoom in and zoom out pass the same step with opposite signs, +6 and -6.
            view3DUC1.zoom(6);
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            view3DUC1.zoom(-6);
        }

        private void btnPanLeft_Click(object sender, EventArgs e)
        {
            view3DUC1.strafeOneStep(1);
        }

        private void btnPanRight_Click(object sender, EventArgs e)
        {
            view3DUC1.strafeOneStep(2);
        }

        private void btnPanUp_Click(object sender, EventArgs e)
        {
            view3DUC1.strafeOneStep(3);
        }

        private void btnPanDown_Click(object sender, EventArgs e)
        {
            view3DUC1.strafeOneStep(4);
        }

        #endregion

        public bool Pause
        {
            get { return view3DUC1.Pause; }
            set { view3DUC1.Pause = value; }
        }

        public void SetViewportSize(Size size)
        {
            // The panel is docked above the viewport, so the viewport gets the requested size
            // minus the panel's height. For example, 329x328 with the 41-pixel panel gives
            // 329x287.
            int controlsHeight = pnlControls.ClientSize.Height;

            Size s = size;
            s.Height -= controlsHeight;
            view3DUC1.SetViewportSize(s);
        }

        public void Render()
        {
            view3DUC1.Render();
        }

        #region ProjectService EventHandlers

        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            // The cast requires the active project to be a Project. Any other type throws
            // InvalidCastException, while null passes through unchanged.
            SetProject((Project)_projectService.ActiveProject);
        }

        #endregion

        #endregion

        #region Public methods

        public void SetProject(Project project)
        {
            view3DUC1.SetProject(project);
        }

        #endregion

        #region heightmap loading
        private void heightMapButton_Click(object sender, EventArgs e)
        {
            openLoadHeightmapFromFileDialog();
        }

        private void openLoadHeightmapFromFileDialog()
        {
            OpenFileDialog loadHeightmapDialog = new OpenFileDialog();

            // Only .tif and .tiff files are offered. If the dialog is cancelled, LoadHeightmap is
            // not called and nothing is loaded.
            loadHeightmapDialog.Filter = "TIFF Images|*.tiff;*.tif";

            if (loadHeightmapDialog.ShowDialog(this) == DialogResult.OK)
            {
                view3DUC1.LoadHeightmap(loadHeightmapDialog.FileName);
            }

        }
        #endregion

    }
}
