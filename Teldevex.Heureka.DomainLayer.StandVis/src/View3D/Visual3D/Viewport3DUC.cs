/*
 * Draws a 3D scene of a visual forest into this WinForms control through a Direct3D device, and
 * moves a camera in response to mouse drags and to public one-step calls. Render is the central
 * path: it creates the device on demand, tries to recover a lost device, waits until textures are
 * loaded, and draws only when the forest-changed flag is set or the camera position differs from
 * the last drawn one. SetupDevice builds geometries from the forest manager and project, then
 * starts a background thread that loads textures. That thread raises TexturesLoaded, which is
 * posted back to the UI thread to hide the loading label and render. Render, image capture and
 * heightmap loading read the manager given to Initialize, and ReleaseDevice joins the loading
 * thread before it disposes geometries, textures and the device.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.StandVis;

using HeurekaProject = Teldevex.Heureka.DomainLayer.ProjectHandling.Project;

using VisualTreeFactory = View3D.Visual3D.TheGeometryFactory;
namespace View3D.Visual3D
{
    public class Viewport3DUC : UserControl
    {
        private IProjectService _projectService;
        /// <summary>
        /// Counter used in captured image file names; it is formatted to four digits and
        /// incremented after each save.
        /// </summary>
        private int _ImageSaveCount = 0;
        private Device _device = null;
        /// <summary>
        /// While true, Render returns without drawing; InitializeGraphics clears it on success.
        /// </summary>
        private bool pause = false;
        private Camera _camera;
        /// <summary>
        /// Starts at (-1, -1); MouseMove takes drag deltas from this point and updates it on every
        /// move.
        /// </summary>
        private Point _mouseLastPos;
        private bool _mouseLeftDrag;
        private bool _mouseRightDrag;
        /// <summary>
        /// Set when both buttons are down; MouseDown then clears the single-button flags so only
        /// zooming happens.
        /// </summary>
        private bool _mouseBothDrag;
        /// <summary>
        /// Kept so AttemptRecovery can Reset the device with the same parameters it was created
        /// with.
        /// </summary>
        private PresentParameters presentParams = new PresentParameters();
        /// <summary>
        /// SetViewportSize fills this in, and Render assigns it to the device each frame.
        /// </summary>
        private Viewport _viewport;
        private IProject _project;
        private VisualForestManager _vfmanager;
        /// <summary>
        /// Forest whose geometries were last built; the change handler compares against it to
        /// decide whether to rebuild.
        /// </summary>
        private VisualForest3D _currentVisualForest;
        private bool _visualForestHasChanged;
        /// <summary>
        /// Position at the last draw; setting it to the zero vector forces the next Render to draw
        /// unless the camera sits exactly at the origin.
        /// </summary>
        private Vector3 _lastCameraPosition = Vector3.Empty;
        private Control _loadingControl;
        /// <summary>
        /// When set, Render calls AttemptRecovery and returns without drawing until recovery
        /// succeeds.
        /// </summary>
        private bool _deviceLost;
        /// <summary>
        /// Prevents a second loading thread for the same device; ReleaseDevice resets it so a new
        /// device loads textures again.
        /// </summary>
        private bool _texturesLoadingStarted = false;
        /// <summary>
        /// Joined before the device is set up again or released, because the thread loads textures
        /// into _device.
        /// </summary>
        private Thread _loadingThread;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Raised on the loading thread, not the UI thread.
        /// </summary>
        private event EventHandler TexturesLoaded;
        private PresentParameters _present = new PresentParameters();

        public Viewport3DUC()
        {
            InitializeComponent();

            // With these styles the control paints itself and skips the separate background erase,
            // so Direct3D output is not wiped by a WinForms erase.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            _camera = new Camera();
            _mouseLastPos = new Point(-1, -1);
            // True so the first Render with loaded textures draws even if the camera has not
            // moved.
            _visualForestHasChanged = true;

            // Subscribed before InitializeGraphics, because that call can start the thread that
            // raises the event.
            this.TexturesLoaded += OnTexturesLoaded;

            // At startup we initialize the graphics to get the textures load.
            if (AppSettingsManager.Settings<AppSettingsVisual>().LoadTexturesOnStartup
                && _device == null)
            {
                // Failure here is silent: InitializeGraphics returns false, and Render retries
                // later.
                InitializeGraphics();
            }
        }

        /// <summary>
        /// The label is created once and then only shown or hidden.
        /// </summary>
        private void ShowLoadingControl()
        {
            if (this._loadingControl == null)
            {
                this._loadingControl = new Label()
                {
                    Text = "Loading textures",
                    Location = new Point(10, 10)
                };
                this.Controls.Add(_loadingControl);
            }
            this._loadingControl.Visible = true;
        }

        /// <summary>
        /// Does nothing if the label was never created.
        /// </summary>
        private void HideLoadingControl()
        {
            if (this._loadingControl == null)
            {
                return;
            }
            this._loadingControl.Visible = false;
        }

        public bool Pause
        {
            get { return pause; }
            set { pause = value; }
        }

        /// <summary>
        /// Create and set up the graphics device.
        /// </summary>
        /// <returns>True for success</returns>
        private bool InitializeGraphics()
        {
            try
            {
                // cheap trick to clear view
                _lastCameraPosition = Vector3.Empty;
                // Disposes any existing device along with its geometries and textures, so calling
                // this again rebuilds everything from scratch.
                ReleaseDevice();
                // Windowed presentation with a discarded back buffer and a 16-bit depth buffer,
                // matching the depth format used for image capture.
                presentParams.Windowed = true;
                presentParams.SwapEffect = SwapEffect.Discard;
                presentParams.EnableAutoDepthStencil = true;
                presentParams.AutoDepthStencilFormat = DepthFormat.D16;

                // A disposed control cannot host a device.
                if (this.IsDisposed)
                {
                    return false;
                }

                // Adapter 0 in hardware mode with software vertex processing, rendering into this
                // control.
                _device = new Device(0, DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing, presentParams);

                // SetupDevice also builds geometries and starts texture loading.
                SetupDevice();
                pause = false;
                _deviceLost = false;
                return true;
            }
            catch (DirectXException)
            {
                // _device stays null after a failed creation, so the next Render call tries
                // InitializeGraphics again.
                _deviceLost = true;
                return false;
            }
            catch (ObjectDisposedException)
            {
                _deviceLost = true;
                return false;
            }
        }

        private void SetupDevice()
        {
            // Waits for any earlier loading thread before changing device state, since that thread
            // works on the same device.
            WaitForTextureLoading();
            // No culling, so faces are drawn regardless of winding order.
            _device.RenderState.CullMode = Cull.None;

            _device.RenderState.Lighting = true;

            _device.RenderState.ZBufferEnable = true;

            // Disable any lights that the device might have created internally.
            foreach (Light l in _device.Lights)
            {
                l.Enabled = false;
            }

            // Matches the viewport and the camera aspect ratio to the current client size.
            SetViewportSize(this.ClientSize);

            if (_vfmanager != null)
            {
                // Recorded so that a later VisualForestChanged with the same forest does not
                // rebuild geometries.
                _currentVisualForest = _vfmanager.VisualForest3D;
                VisualTreeFactory.Instance().BuildGeometries(_device, _vfmanager, _project);
            }

            // Load textures
            if (!_texturesLoadingStarted)
            {
                _texturesLoadingStarted = true;
                ShowLoadingControl();
                _loadingThread = new Thread(new ThreadStart(loadTextures));
                _loadingThread.Start();
            }
        }

        private void WaitForTextureLoading()
        {
            if (_loadingThread != null)
            {
                // Blocks the calling thread until loading finishes; the event raised at the end
                // uses BeginInvoke, which does not wait on the UI thread, so the loader can
                // finish.
                _loadingThread.Join();
                _loadingThread = null;
            }
        }

        private void ReleaseDevice()
        {
            if (_device != null)
            {
                // The loading thread must finish before the factories dispose what it may still be
                // creating.
                WaitForTextureLoading();
                TheGeometryFactory.Instance().DisposeGeometries();
                TextureFactory.Instance().DisposeTextures();
                _texturesLoadingStarted = false;
                _device.Dispose();
                _device = null;
            }
        }

        /// <summary>
        /// Event handler for when the textures have been loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnTexturesLoaded(object sender, EventArgs eventArgs)
        {
            // Called on the loading thread; BeginInvoke posts the call to the UI thread and
            // returns at once.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                    new EventHandler<EventArgs>(OnTexturesLoaded),
                    new object[] { sender, eventArgs });

                return;
            }

            // Forces a draw even though the camera has not moved.
            _visualForestHasChanged = true;
            HideLoadingControl();
            Render();
        }

        private void loadTextures()
        {
            // Runs on the background thread with whatever device was current when SetupDevice
            // started it.
            TextureFactory.Instance().LoadTextures(_device);
            // Notify that the textures are loaded and rendering of vfmanagertrees 
            // can begin.
            if (TexturesLoaded != null)
            {
                TexturesLoaded(TextureFactory.Instance(), EventArgs.Empty);
            }
        }

        private void AttemptRecovery()
        {
            try
            {
                // Throws if the device is not usable; returning normally means it can be drawn to
                // again.
                _device.TestCooperativeLevel();
                _deviceLost = false;
            }
            catch (DeviceLostException)
            {
                // The device was lost and can not be reset yet.

            }
            catch (DeviceNotResetException)
            {
                // Lost but we can reset it now.
                try
                {
                    // Reset is retried on every Render call while it keeps failing with
                    // DeviceLostException.
                    _device.Reset(new PresentParameters[] { presentParams });
                    _deviceLost = false;
                }
                catch (DeviceLostException)
                {
                    // Still could not reset device, maybe next time...
                }
                catch (InvalidCallException)
                {
                    // One or more of the parameters is invalid.
                    // Re-create the device completely.
                    InitializeGraphics();
                }
            }
        }

        /// <summary>
        /// Initializes the viewport with a visualforest.
        /// </summary>
        public void Initialize(VisualForestManager vfmanager)
        {
            // unsubscribe 
            if (_vfmanager != null)
            {
                // Detaches from the old manager so it no longer triggers redraws of this control.
                _vfmanager.VisualForestChanged -= _vfmanager_VisualForestChanged;
            }

            // A null manager throws on the next line; the method itself builds no geometries.
            _vfmanager = vfmanager;

            // _vfmanager-object visualtreemanager in _vftreemanager has changed => update the display
            _vfmanager.VisualForestChanged += _vfmanager_VisualForestChanged;

        }

        void _vfmanager_VisualForestChanged(object sender, VisualForestEventArgs e)
        {
            // The manager may raise the event on another thread, so the handler re-posts itself to
            // the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                    new VisualForestManager.VisualForestChangedHandler(_vfmanager_VisualForestChanged),
                    new object[] { sender, e });

                return;

            }

            // if project where not set by SetProject, we do it here 
            if (_project == null && _projectService != null)
            {
                // Falls back to the service's active project when none has been set; the cast
                // assumes that project type.
                SetProject((HeurekaProject)_projectService.ActiveProject);

            }

            _visualForestHasChanged = true;

            // Rebuilds geometries only for a new forest and only with a live device and a project;
            // otherwise the flag alone makes the next Render redraw the existing geometries.
            if (_vfmanager.VisualForest3D != _currentVisualForest
                && _device != null
                && !_device.Disposed
                && _project != null)
            {
                SetupDevice();
            }

        }

        public void SetViewportSize(System.Drawing.Size size)
        {
            // The viewport is a value type stored in a field, so this updates the field Render
            // later assigns to the device.
            _viewport.Width = size.Width;
            _viewport.Height = size.Height;

            _viewport.MaxZ = 1.0f;

            // For example 800 by 600 gives 1.333; a height of 0 gives infinity or NaN in floating
            // point.
            _camera.AspectRatio = (float)size.Width / (float)size.Height;

            _camera.UpdateViewFrustumPlanes();
        }

        public void Render()
        {
            // Hidden controls are not drawn and do not create a device.
            if (!Visible)
            {
                return;
            }

            if (_device == null && !InitializeGraphics())
            {
                return;
            }



            // First check if device  has been lost
            if (_deviceLost)
            {
                // Recovery may fail, so the flag is checked again below.
                AttemptRecovery();
            }

            if (_deviceLost)
            {
                return;
            }

            bool begunScene = false;
            try
            {
                TextureFactory texFact = TextureFactory.Instance();

                // Nothing is drawn until textures are loaded; OnTexturesLoaded calls Render once
                // they are ready.
                if (pause || _device.Disposed || !texFact.TexturesLoaded)
                {
                    return;
                }

                // only need to do rendering if the the visual forest changes or the camera moves
                if (!_visualForestHasChanged)
                {
                    // Only Position is compared, so a change to the camera's target or up vector
                    // alone does not cause a redraw.
                    if (_camera.Position.Equals(_lastCameraPosition))
                        return;
                }

                this.Cursor = Cursors.WaitCursor;


                // The state is recorded as drawn before drawing, so an exception during drawing
                // does not cause a retry on the next call.
                _visualForestHasChanged = false;
                _lastCameraPosition = _camera.Position;

                // clear device
                _device.Viewport = _viewport;
                // Clears the colour to light grey, matching BackColor, and the depth buffer to 1,
                // the far plane.
                _device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.LightGray, 1, 0);

                try
                {

                    // begin the scene

                    _device.BeginScene();
                    // Tracked so EndScene and Present run only when BeginScene succeeded.
                    begunScene = true;

                    _device.Transform.View = _camera.View;
                    _device.Transform.Projection = _camera.Projection;

                    // The frustum planes are refreshed after the transforms are set and before the
                    // forest is drawn with this camera.
                    _camera.UpdateViewFrustumPlanes();

                    if (_vfmanager.VisualForest3D != null)
                    {
                        _vfmanager.VisualForest3D.Render(_device, _camera);

                    }
                }
                finally
                {
                    // Runs even when drawing throws, so the wait cursor never stays on.
                    this.Cursor = Cursors.Default;
                    // signal end of scene
                    if (begunScene)
                    {
                        _device.EndScene();

                        // copy what we drew to the screen
                        _device.Present();
                    }



                }





            }
            catch (DeviceLostException)
            {
                _deviceLost = true;
            }
            catch (System.NullReferenceException)
            {
                // A null reference, for example when no manager was set, is also treated as a lost
                // device, so the next Render goes through AttemptRecovery.
                _deviceLost = true;
            }
        }
        #region Image Capture
        /// <summary>
        /// Render scene to offscreen buffer and save it as a .jpg file.
        /// </summary>
        public void View3DUC_SaveImage(object sender, EventArgs e)
        {
            // The first value is passed in the width position to RenderToSurface, Texture and the
            // viewport, so the saved image is 1024 wide and 768 tall.
            int imgHeight = 1024;
            int imgWidth = 768;
            // Off-screen renderer with its own 16-bit depth buffer, independent of the window's
            // back buffer.
            RenderToSurface renderToSurface = new RenderToSurface(_device, imgHeight, imgWidth, Format.X8R8G8B8, true, DepthFormat.D16);

            Texture imageTexture = new Texture(_device, imgHeight, imgWidth, 1, 
                Usage.RenderTarget, Format.X8R8G8B8, Pool.Default);

            // Level 0 of the render-target texture is the surface that receives the scene.
            Surface imageSurface = imageTexture.GetSurfaceLevel(0);

            Viewport newViewport = new Viewport();
            newViewport.Width = imgHeight;
            newViewport.Height = imgWidth;
            newViewport.MaxZ = 1.0f;

            renderToSurface.BeginScene(imageSurface, newViewport);

            //Clear the background
            _device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, System.Drawing.Color.LightGray, 1, 0);

            // A clone, so the 1024/768 = 1.333 aspect ratio does not change the on-screen camera.
            Camera offCamera = _camera.Clone();
            offCamera.AspectRatio = (float)imgHeight / imgWidth;

            _device.Transform.View = offCamera.View;
            _device.Transform.Projection = offCamera.Projection;

            offCamera.UpdateViewFrustumPlanes();

            _vfmanager.VisualForest3D.Render(_device, offCamera);

            renderToSurface.EndScene(Filter.None);

            // A count of 7 gives shot3d_0007.jpg, a relative path resolved against the current
            // working directory.
            string fileName = "shot3d" + "_" + _ImageSaveCount.ToString("D4") + ".jpg";
            TextureLoader.Save(fileName, ImageFileFormat.Jpg, imageTexture);
            _ImageSaveCount++;
            // The surface, texture and renderer are created on every capture and disposed here.
            imageSurface.Dispose();
            imageTexture.Dispose();
            renderToSurface.Dispose();

        }
        #endregion Image Capture
        #region Event handlers

        private void View3DUC_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only lowercase c triggers a capture.
            if (e.KeyChar == 'c')
            {
                View3DUC_SaveImage(sender, e);
            }
        }


        private void View3DUC_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseRightDrag)
            {
                // A right drag strafes 0.1 units per pixel, a left drag rotates 0.2 degrees per
                // pixel, and a drag with both buttons zooms.
                float dx = (e.Location.X - _mouseLastPos.X) * 0.1f;
                float dy = (e.Location.Y - _mouseLastPos.Y) * 0.1f;

                StrafeCamera(dx, dy);
            }

            if (_mouseLeftDrag)
            {
                float dx = (e.Location.X - _mouseLastPos.X) * 0.2f;
                float dy = (e.Location.Y - _mouseLastPos.Y) * 0.2f;
                RotateCamera(dx, dy);
            }

            if (_mouseBothDrag)
            {
                // Negated so dragging up zooms in; 10 pixels up gives dy = 1, one unit toward the
                // target.
                float dy = -(e.Location.Y - _mouseLastPos.Y) * 0.1f;
                ZoomCamera(dy);
            }
            // Updated even without a drag, so the first drag step is measured from the last hover
            // position.
            _mouseLastPos = e.Location;

        }

        private void RotateCamera(float dx, float dy)
        {
            // Works on the offset from the target, so the camera orbits around the target.
            Vector3 position = _camera.Position - _camera.Target;
            Vector3 up = _camera.Up;

            // Input is in degrees; a positive dx turns by a negative angle about the world Y axis.
            float angle = -dx * (float)Math.PI / 180.0f;
            float verticalAngle = dy * (float)Math.PI / 180.0f;

            Matrix rotationMatrix = Matrix.RotationAxis(new Vector3(0, 1, 0), angle);

            position = Vector3.TransformCoordinate(position, rotationMatrix);
            up = Vector3.TransformCoordinate(up, rotationMatrix);


            Vector3 view = -position;
            view.Normalize();
            // Right axis of the view after yaw, used as the pitch axis below.
            Vector3 right = -1.0f * Vector3.Cross(view, up);
            right.Normalize();

            // The view direction projected onto the horizontal plane; pitch is applied only when
            // this has positive length.
            Vector3 viewVertically = new Vector3(view.X, 0, view.Z);
            viewVertically.Normalize();

            if (viewVertically.LengthSq() > 0.0f)
            {
                double award = (double)Vector3.Dot(view, viewVertically);
                // The angle between the view and its horizontal projection, which lies between 0
                // and 90 degrees whether the camera looks up or down.
                float angleAwayFromVertical = (float)Math.Acos(award);

                float newAngleAwayFromVertical = angleAwayFromVertical + verticalAngle;
                // Pitch is kept above 0 and at most 65 degrees: from 60 degrees a dy of 4 gives 64
                // and is applied, from 63 degrees it gives 67 and the pitch step is dropped while
                // yaw still applies.
                if ((newAngleAwayFromVertical > 0) && (newAngleAwayFromVertical <= 65.0 * (Math.PI / 180f)))
                {

                    angle = verticalAngle;
                    rotationMatrix = Matrix.RotationAxis(right, angle);
                    position = Vector3.TransformCoordinate(position, rotationMatrix);
                    up = Vector3.TransformCoordinate(up, rotationMatrix);
                }
            }

            // Converts the rotated offset back to a world position.
            _camera.Position = position + _camera.Target;
            _camera.Up = up;

        }

        private void ZoomCamera(float dy)
        {
            Vector3 cameraView = _camera.Target - _camera.Position;

            float distToTarget = cameraView.Length();



            // Moves along the view only if the remaining distance stays above 1: from 5 units, dy
            // 4.5 would leave 0.5 and is ignored. A negative dy moves away with no limit.
            if ((distToTarget - dy) > 1.0f)
            {
                cameraView.Normalize();
                _camera.Position += dy * cameraView;
            }

        }

        private void StrafeCamera(float dx, float dy)
        {
            Vector3 direction = _camera.Target - _camera.Position;
            direction.Normalize();

            // Sideways axis, perpendicular to both the view direction and up.
            Vector3 strafeDir = Vector3.Cross(direction, _camera.Up);
            strafeDir.Normalize();

            Vector3 strafeDirH = strafeDir * dx;
            // A positive dy moves the camera and target against the up vector.
            Vector3 strafeDirV = _camera.Up * -dy;

            Vector3 cameraPos = _camera.Position + strafeDirV;
            Vector3 cameraTarget = _camera.Target + strafeDirV;

            // Hinder cameratarget from going below zero, prevents flipping camera when looking from under
            if (cameraTarget.Y >= 0.0)
            {
                // Only the vertical step is dropped; the sideways step below always applies.
                _camera.Target = cameraTarget;
                _camera.Position = cameraPos;
            }

            _camera.Target += strafeDirH;
            _camera.Position += strafeDirH;

        }

        private void View3DUC_MouseDown(object sender, MouseEventArgs e)
        {

            if (e.Button == MouseButtons.Left)
                _mouseLeftDrag = true;
            if (e.Button == MouseButtons.Right)
            {
                _mouseRightDrag = true;
            }

            // Pressing the second button switches from rotate or strafe to zoom.
            if (_mouseLeftDrag && _mouseRightDrag)
            {
                _mouseBothDrag = true;
                _mouseRightDrag = false;
                _mouseLeftDrag = false;
            }

        }

        private void View3DUC_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                _mouseLeftDrag = false;

            if (e.Button == MouseButtons.Right)
            {
                _mouseRightDrag = false;
            }

            // Releasing either button ends zoom, and the other button's flag stays cleared until
            // it is pressed again.
            _mouseBothDrag = false;
        }

        #endregion


        /// <summary>
        /// Codes 1 and 2 move dx by -1 and +1, codes 3 and 4 move dy by -1 and +1, and any other
        /// code moves nothing. Render is not called, but the next Render sees the changed position.
        /// </summary>
        public void strafeOneStep(int direction)
        {
            float dx = 0.0f; float dy = 0.0f;
            switch (direction)
            {
                case 1:
                    dx = -1.0f;
                    break;
                case 2:
                    dx = 1.0f;
                    break;
                case 3:
                    dy = -1.0f;
                    break;
                case 4:
                    dy = 1.0f;
                    break;
            }
            StrafeCamera(dx, dy);
        }
        /// <summary>
        /// Codes 1 and 2 yaw by 3 and -3 degrees, codes 3 and 4 pitch by 4 and -4 degrees within
        /// RotateCamera's 65-degree limit, and other codes do nothing.
        /// </summary>
        public void rotateOneStep(int direction)
        {
            float dx = 0.0f; float dy = 0.0f;
            switch (direction)
            {
                case 1:
                    dx = 3.0f;
                    break;
                case 2:
                    dx = -3.0f;
                    break;
                case 3:
                    dy = 4.0f;
                    break;
                case 4:
                    dy = -4.0f;
                    break;
            }
            RotateCamera(dx, dy);
        }
        /// <summary>
        /// Positive values move toward the target by that many units, subject to the one-unit
        /// minimum distance.
        /// </summary>
        public void zoom(int relFactor)
        {
            float dy = relFactor;
            ZoomCamera(dy);
        }

        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            SetProject((HeurekaProject)_projectService.ActiveProject);

        }

        /// <summary>
        /// Sets the project used when building the geometries.
        /// </summary>
        /// <param name="project"></param>
        internal void SetProject(HeurekaProject project)
        {
            // Geometries are not rebuilt here; the project is used the next time SetupDevice runs.
            _project = project;
        }


        #region Overrides

        protected override void OnSizeChanged(EventArgs e)
        {
            // The base handler runs only for a non-empty, visible client area, so for example
            // minimizing does not raise it.
            if (this.ClientSize.Height > 0)
            {
                if (this.ClientSize.Width > 0 && Visible)
                {
                    try
                    {
                        base.OnSizeChanged(e);
                        // Forces the next Render to draw after a resize.
                        _lastCameraPosition = Vector3.Empty;
                    }
                    catch (DeviceLostException)
                    {
                        _deviceLost = true;
                    }
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Need to clear the control while resizing.
            _lastCameraPosition = Vector3.Empty;
            base.OnPaint(e);
        }

        #endregion

        public void LoadHeightmap(string file)
        {
            try
            {
                // The ground geometry takes the height data first, so that each tree can
                // recalculate its height against it.
                TheGeometryFactory.Instance().GroundGeometry.LoadHeightData(file);

                foreach (VisualTree3D visualTree in _vfmanager.VisualForest3D.VisualTrees)
                {
                    visualTree.RecalculateHeight();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing forest, is shown as a warning instead of being
                // thrown.
                MessageBox.Show(ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #region Clean up
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                if (_vfmanager != null)
                {
                    // Detaches so the manager no longer calls into a disposed control;
                    // ReleaseDevice may block until texture loading ends.
                    _vfmanager.VisualForestChanged -= _vfmanager_VisualForestChanged;
                }
                ReleaseDevice();
            }
            base.Dispose(disposing);
        }
        #endregion Clean up

        #region Component Designer generated code
        /// <summary>
        /// Sets the light grey background and wires the key and mouse handlers that drive capture
        /// and camera control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Viewport3DUC));
            this.SuspendLayout();
            // 
            // Viewport3DUC
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.Name = "Viewport3DUC";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.View3DUC_KeyPress);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.View3DUC_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.View3DUC_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.View3DUC_MouseUp);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
