/*
 * Hosts a Direct3D 9 device in a WinForms control that draws the 3D forest held by a
 * VisualForestManager and moves an orbiting camera from mouse and step calls. InitializeGraphics
 * creates the device. SetupDevice then sets render state, builds geometries and starts a worker
 * thread that loads textures. Render draws nothing until TextureFactory reports the textures
 * loaded; the TexturesLoaded event then returns to the UI thread to draw. Render redraws only when
 * the forest-changed flag is set or the camera position moved since the last frame, and size and
 * paint events clear the stored position to force a frame. Device failures set a lost flag, and
 * the next Render tries to clear it by resetting or recreating the device.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    using SlimDX;
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using SlimDX.Direct3D9;
    using BitMiracle.LibTiff.Classic;
    using Teldevex.Heureka.BaseLayer.AppSettings;
    using Teldevex.Heureka.BaseLayer.Projects;
    using Teldevex.Heureka.BaseLayer;
    using Teldevex.Heureka.DomainLayer.ProjectHandling;
    using Teldevex.Heureka.DomainLayer.StandVis.Visual;

    public class Viewport3DUC : UserControl
    {
        /// <summary>
        /// Source of the active project when _project is still unset; read by the forest-change
        /// handler and the ActiveProjectChanged handler.
        /// </summary>
        private IProjectService _projectService;

        /// <summary>
        /// Counter for screenshot file names, starting at zero for each control and incremented
        /// after each saved image.
        /// </summary>
        int _ImageSaveCount = 0;

        Device _device = null;
        /// <summary>
        /// Kept for the life of the control so AttemptRecovery and SetViewportSize can reset the
        /// device with the same settings and the current back-buffer size.
        /// </summary>
        PresentParameters _presentParams = new PresentParameters();

        /// <summary>
        /// While true, Render returns before drawing; InitializeGraphics clears it.
        /// </summary>
        bool _pause = false;
        Camera _camera;
        /// <summary>
        /// Last mouse position seen by MouseMove, used to turn pointer movement into drag deltas.
        /// </summary>
        Point _mouseLastPos = new Point(-1, -1);
        bool _mouseLeftDrag = false;
        bool _mouseRightDrag = false;
        /// <summary>
        /// Set when both buttons are down; it replaces the single-button flags so movement zooms
        /// instead of strafing or rotating.
        /// </summary>
        bool _mouseBothDrag = false;
        /// <summary>
        /// Camera position at the last drawn frame; Render skips a frame while the camera still
        /// sits here and the forest has not changed, so writing zero forces the next frame.
        /// </summary>
        Vector3 _lastCameraPosition = Vector3.Zero;

        /// <summary>
        /// Sized by SetViewportSize and applied to the device at the start of each frame in Render.
        /// </summary>
        Viewport _viewport;

        /// <summary>
        /// Client size at the first SetViewportSize call; later calls leave it as it is.
        /// </summary>
        Size? _initialSize = null;
        IProject _project = null;
        VisualForestManager _vfmanager;
        /// <summary>
        /// Forest that the device geometries were last built for; the forest-change handler
        /// compares against it to decide whether to rebuild them.
        /// </summary>
        VisualForest3D _currentVisualForest = null;

        /// <summary>
        /// Forces the next Render to draw even when the camera has not moved.
        /// </summary>
        private bool _visualForestHasChanged;
        private Control _loadingControl;
        /// <summary>
        /// Set on device failures; Render then calls AttemptRecovery before drawing and returns
        /// while the flag stays set.
        /// </summary>
        private bool _deviceLost;
        /// <summary>
        /// Keeps a second texture load from starting for the same device; ReleaseDevice clears it.
        /// </summary>
        private bool _texturesLoadingStarted;
        /// <summary>
        /// Worker thread running loadTextures; it is joined before the device is set up again or
        /// released, so the load has finished first.
        /// </summary>
        private Thread _loadingThread;
        private System.ComponentModel.IContainer components;
        
        // Methods
        #region Methods

        public Viewport3DUC()
        {
            this.InitializeComponent();
            // User painting with all painting in WM_PAINT keeps WinForms from erasing the
            // background between Direct3D frames.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            _camera = new Camera();
            _camera.UpdateViewFrustumPlanes();
            _mouseLastPos = new Point(-1, -1);
            _visualForestHasChanged = true;

            // Subscribed before any device exists, because the loading thread that SetupDevice
            // starts raises this event.
            this.TexturesLoaded += this.OnTexturesLoaded;
            
            if (!DesignMode)
            {
                // With the startup setting on, the device and the texture load start here;
                // otherwise the first visible Render creates them.
                if (AppSettingsManager.Settings<AppSettingsVisual>().LoadTexturesOnStartup && _device == null)
                {
                    InitializeGraphics();
                }
            }
        }

        private void ShowLoadingControl()
        {
            if (_loadingControl == null)
            {
                // Created once and afterwards only shown or hidden.
                _loadingControl = new Label() { Text = "Loading textures", Location = new Point(10, 10) };
                this.Controls.Add(_loadingControl);
            }

            _loadingControl.Visible = true;
        } // Show Loading Control

        private void HideLoadingControl()
        {
            if (_loadingControl == null)
            {
                return; 
            }
            
            _loadingControl.Visible = false;
        } // Hide Loading Control

        public bool Pause
        {
            get { return _pause; }
            set { _pause = value; }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // A zero-sized or hidden control skips the base call, so no SizeChanged handlers run
            // for it.
            if (ClientSize.Height > 0)
            {
                if (ClientSize.Width > 0 && Visible)
                {
                    try
                    {
                        base.OnSizeChanged(e);
                        // Clearing the stored camera position makes the next Render draw a full
                        // frame at the new size.
                        _lastCameraPosition = Vector3.Zero;
                    }
                    catch (SlimDXException)
                    {
                        // A device error thrown from the size handlers is left to Render's
                        // recovery path.
                        _deviceLost = true;
                    }
                }
            }
        }

        private bool InitializeGraphics()
        {
            try
            {
                _lastCameraPosition = Vector3.Zero;
                // Any previous device is released first, which also drops its geometries and
                // textures and clears the texture flag so SetupDevice loads them again.
                ReleaseDevice();

                _presentParams.Windowed = true;
                _presentParams.SwapEffect = SwapEffect.Discard;
                _presentParams.EnableAutoDepthStencil = true;
                _presentParams.AutoDepthStencilFormat = Format.D16;
                _presentParams.BackBufferFormat = Format.X8R8G8B8;
                // Uses the control's outer size; SetupDevice replaces it with the client size
                // through SetViewportSize and resets the device.
                _presentParams.BackBufferWidth = Width;
                _presentParams.BackBufferHeight = Height;
                _presentParams.BackBufferCount = 1;

                // Handle cannot be used on a disposed control, so creation stops here.
                if (IsDisposed) return false;
                _device = new Device(new Direct3D(),
                                     0,
                                     DeviceType.Hardware,
                                     Handle,
                                     CreateFlags.SoftwareVertexProcessing,
                                     _presentParams);

                SetupDevice();
                _pause = false;
                _deviceLost = false;
                return true;
            }
            catch (SlimDXException dxe)
            {
                // Failure is reported by returning false; with no device Render returns at once,
                // and a device created before the failure goes through AttemptRecovery on the next
                // Render.
                _deviceLost = true;
                return false;
            }
            catch (ObjectDisposedException ode)
            {
                _deviceLost = true;
                return false;
            }
        } // Initialize Graphics

        private void SetupDevice()
        {
            // Blocks the calling thread until any earlier loadTextures run has ended before render
            // states are set and geometries rebuilt.
            WaitForTextureLoading();
            // With no culling, billboards and the ground show from both sides.
            _device.SetRenderState(RenderState.CullMode, Cull.None);
            _device.SetRenderState(RenderState.Lighting, true);
            _device.SetRenderState(RenderState.ZEnable, true);

            // Resets the device with a client-sized back buffer and sets the camera aspect ratio.
            SetViewportSize(ClientSize);
            _device.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Anisotropic);
            _device.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Anisotropic);
            _device.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.Anisotropic);

            if (_vfmanager != null)
            {
                // Records which forest the geometries built below belong to.
                _currentVisualForest = _vfmanager.VisualForest3D;
                TheGeometryFactory.Instance().BuildGeometries(_device, _vfmanager, _project);
            }

            // Textures are loaded once per device. Render draws nothing until
            // TextureFactory reports them loaded.
            if (!_texturesLoadingStarted)
            {
                _texturesLoadingStarted = true;
                this.ShowLoadingControl();
                // The load runs on a worker thread against the current device; its completion
                // event hides the label and triggers a Render.
                _loadingThread = new Thread(loadTextures);
                _loadingThread.Start();
            }
        } // End, SetupDevice

        private void WaitForTextureLoading()
        {
            if (_loadingThread != null)
            {
                // Join blocks the caller until the load finishes; clearing the field makes later
                // calls return at once.
                _loadingThread.Join();
                _loadingThread = null;
            }
        }

        private void ReleaseDevice()
        {
            if (_device != null)
            {
                // Geometries and textures were created on the old device, so they are released
                // before it, and the textures load again on a new one.
                WaitForTextureLoading();
                TheGeometryFactory.Instance().DisposeGeometries();
                TextureFactory.Instance().DisposeTextures();
                _texturesLoadingStarted = false;
                _device.Dispose();
                _device = null;
            }
        }

        /// <summary>
        /// Occurs when the textures are loaded.
        /// </summary>
        private event EventHandler TexturesLoaded;

        private void OnTexturesLoaded(object sender, EventArgs eventArgs)
        {
            // The event is raised on the loading thread, so the handler queues itself on the UI
            // thread before it touches controls.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<EventArgs>(this.OnTexturesLoaded), sender, eventArgs);
                return;
            }

            // Finished textures change the content even with a still camera, so the next Render
            // must not be skipped.
            _visualForestHasChanged = true;
            this.HideLoadingControl();
            this.Render();
        }

        private void loadTextures()
        {
            // Runs on the worker thread and reads _device when this line executes.
            TextureFactory.Instance().LoadTextures(_device);
            // The constructor attaches OnTexturesLoaded, so the UI handler runs after each load
            // that returns.
            if (this.TexturesLoaded != null)
            {
                this.TexturesLoaded(TextureFactory.Instance(), EventArgs.Empty);
            }
        } // End, loadTextures

        private void AttemptRecovery()
        {
            // Success means the device can be reset now; any other result leaves the lost flag
            // set, and the next Render calls here again.
            Result result = _device.TestCooperativeLevel();
            if (result.IsSuccess)
            {
                try
                {
                    // Reset reuses _presentParams with the back-buffer size last set by
                    // SetViewportSize.
                    _device.Reset(_presentParams);
                    _deviceLost = false;
                }
                catch (SlimDXException dxe)
                {
                    // If the reset fails, the device is rebuilt from scratch, which also reloads
                    // the textures.
                    InitializeGraphics();
                }
            }
        } // End, AttemptRecovery


        public void Initialize(VisualForestManager vfmanager)
        {
            // Detaching from a replaced manager stops its changes from reaching this control.
            if (_vfmanager != null)
            {
                _vfmanager.VisualForestChanged -= _vfmanager_VisualForestChanged;
            }

            _vfmanager = vfmanager;
            // vfmanager must not be null, because the subscription dereferences it.
            _vfmanager.VisualForestChanged += _vfmanager_VisualForestChanged;

        } // End, Initialize

        private void _vfmanager_VisualForestChanged(object sender, VisualForestEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new VisualForestManager.VisualForestChangedHandler(_vfmanager_VisualForestChanged), sender, e);
                return;
            }

            // On the first forest change with no project set, the project is fetched from the
            // service.
            if (_project == null && _projectService != null)
            {
                SetProject((Project)_projectService.ActiveProject);
            }

            _visualForestHasChanged = true;
            // Geometries are rebuilt only for a different forest object on a live device with a
            // project; otherwise the changed flag alone makes the next Render redraw.
            if (_vfmanager.VisualForest3D!=_currentVisualForest && _device != null && !_device.Disposed && _project != null)
            {
                SetupDevice();
            }

        } // End, _vfmanager_VisualForestChanged

        public void SetViewportSize(Size size)
        {
            if (!_initialSize.HasValue)
            {
                _initialSize = size;
            }
            // Both scales are 1, so the viewport and back buffer match the given size; for
            // example, 800x600 gives an aspect ratio of 800/600 ≈ 1.33.
            float scaleX = 1.0F;
            float scaleY = 1.0F;

            _viewport.Width = (int)(size.Width * scaleX);
            _viewport.Height = (int)(size.Height * scaleY);
            _viewport.MaxZ = 1.0F;

            _presentParams.BackBufferWidth = (int)(size.Width * scaleX);
            _presentParams.BackBufferHeight = (int)(size.Height * scaleY);

            // Precondition: size.Height is non-zero, or the float division gives an infinite or
            // NaN aspect ratio.
            _camera.AspectRatio = (float)size.Width / (float)size.Height;
            _camera.UpdateViewFrustumPlanes();

            if (_device != null)
            {
                // Reset makes the existing device use the new back-buffer size.
                _device.Reset(_presentParams);
            }

        } // End, SetViewportSize

        public void Render()
        {
            if (!Visible)
            {
                return;
            }

            // The device is created lazily on the first visible Render, and nothing is drawn if
            // that fails.
            if (_device == null && !InitializeGraphics())
            {
                return;
            }
            // The lost flag is checked twice because AttemptRecovery may clear it and let this
            // same call draw.
            if (_deviceLost)
            {
                AttemptRecovery();
            }
            if (_deviceLost)
            {
                return;
            }

            bool sceneBegun = false;
            try
            {
                TextureFactory tf = TextureFactory.Instance();

                // Nothing is drawn while paused or before the background texture load has
                // finished.
                if (_pause || _device.Disposed || !tf.TexturesLoaded) return;

                // An unchanged forest plus a camera at the same position as the last frame means
                // the back buffer is still current; rotating, strafing and zooming all move
                // Position, so any camera move draws.
                if (!_visualForestHasChanged)
                {
                    if (_camera.Position.Equals(_lastCameraPosition))
                    {
                        return;
                    }
                }
                _visualForestHasChanged = false;
                _lastCameraPosition = _camera.Position;
               
                _device.Viewport = _viewport;

                // Clears colour and depth before the scene so billboards depth-test against the
                // ground of this frame only.
                _device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.LightGray, 1.0F, 0);

                try
                {
                    _device.BeginScene();
                    sceneBegun = true;

                    _device.SetTransform(TransformState.View, _camera.View);
                    _device.SetTransform(TransformState.Projection, _camera.Projection);

                    // Frustum planes are rebuilt from the current camera before the forest culls
                    // trees against them.
                    _camera.UpdateViewFrustumPlanes();

                    // Before the manager has a forest, the frame shows only the clear colour.
                    if (_vfmanager.VisualForest3D != null)
                    {
                        _vfmanager.VisualForest3D.Render(_device, _camera);
                    }
                }
                finally
                {
                    // EndScene and Present run only when BeginScene succeeded, so a throw inside
                    // the scene still closes it and presents the frame.
                    if (sceneBegun)
                    {
                        _device.EndScene();
                        _device.Present();
                    }
                }
            }
            catch (SlimDXException dxe)
            {
                // Both exception kinds mark the device lost, so the next Render call tries
                // AttemptRecovery first.
                _deviceLost = true;
            }
            catch (NullReferenceException ode)
            {
                _deviceLost = true;
            }
        } // End, Render

        public void View3DUC_SaveImage(object sender, EventArgs e)
        {
            //save 3DUC to file
            int renderWidth = 1024;
            // Fixed 1024x768 off-screen target, independent of the control's size.
            int renderHeight = 768;

            // Draws into the texture's top surface through RenderToSurface, so the on-screen back
            // buffer is untouched.
            RenderToSurface renderToSurface = new RenderToSurface(_device, renderWidth, renderHeight, Format.X8R8G8B8, Format.D16);
            Texture outTexture = new Texture(_device, renderWidth, renderHeight, 1, Usage.RenderTarget, Format.X8R8G8B8, Pool.Managed);
            Surface surface = outTexture.GetSurfaceLevel(0);

            Viewport viewport = new Viewport();
            viewport.Width = renderWidth;
            viewport.Height = renderHeight;
            viewport.MaxZ = 1.0f;

            renderToSurface.BeginScene(surface, viewport);
            this._device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.LightGray, 1.0F, 0);
            // A clone takes the 4:3 aspect ratio, so the live camera keeps the control's ratio.
            Camera camera = _camera.Clone();
            camera.AspectRatio = (float)renderWidth / (float)renderHeight;

            this._device.SetTransform(TransformState.View, camera.View);
            this._device.SetTransform(TransformState.Projection, camera.Projection);

            camera.UpdateViewFrustumPlanes();

            // Precondition: a device and a VisualForest3D exist, because this path does not check
            // for them.
            this._vfmanager.VisualForest3D.Render(this._device, camera);
            renderToSurface.EndScene(Filter.None);

            // save to file
            string fileName = string.Format("shot3d_{0}.jpg", _ImageSaveCount.ToString("D4"));

            // Files are written relative to the current directory; D4 pads the counter, so a count
            // of 7 gives shot3d_0007.jpg.
            BaseTexture.ToFile(outTexture, fileName, ImageFileFormat.Jpg);
               
            _ImageSaveCount++;
            surface.Dispose();
            outTexture.Dispose();
            renderToSurface.Dispose();
        } // End, View3DUC_SaveImage

        private void View3DUC_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only a lowercase c saves a screenshot.
            if (e.KeyChar == 'c')
            {
                View3DUC_SaveImage(sender, e);
            }
        } // End, View3DUC_KeyPress

        private void View3DUC_MouseMove(object sender, MouseEventArgs e)
        {
            // Each mode scales the pixel delta; for example, a 10-pixel left drag to the right
            // gives dx = 2, which rotateCamera turns into a 2-degree yaw.
            if (_mouseRightDrag)
            {
                float dx = (e.Location.X - _mouseLastPos.X) * -0.12f;
                float dy = (e.Location.Y - _mouseLastPos.Y) * -0.12f;
                strafeCamera(dx, dy);
            }
            if (_mouseLeftDrag)
            {
                float dx = (e.Location.X - _mouseLastPos.X) * 0.2f;
                float dy = (e.Location.Y - _mouseLastPos.Y) * 0.2f;
                rotateCamera(dx, dy);
            }
            if (_mouseBothDrag)
            {
                float dy = -(e.Location.Y - _mouseLastPos.Y) * 0.12f;
                ZoomCamera(dy);
            }
            // Updated on every move, dragging or not, so a drag's first delta is measured from the
            // pointer's last position.
            _mouseLastPos = e.Location;
        } // End, View3DUC_MouseMove

        private void rotateCamera(float dx, float dy)
        {
            // Works on the offset from the target, so both rotations orbit the camera around it.
            Vector3 position = _camera.Position - _camera.Target;
            Vector3 up = _camera.Up;

            // Deltas arrive in degrees and are turned into radians for the rotation matrices.
            float dxradians = -dx * (float)Math.PI / 180.0f;
            float dyradians = dy * (float)Math.PI / 180.0f;

            // rotate up and position vector by dx around y axis
            Matrix rot = Matrix.RotationAxis(new Vector3(0, 1, 0), dxradians);
            position = Vector3.TransformCoordinate(position, rot);
            up = Vector3.TransformCoordinate(up, rot);

            // calculate right vector
            Vector3 forward = -position; // vector from camera position to target
            forward.Normalize();
            Vector3 right = -1 * Vector3.Cross(forward, up);
            right.Normalize();

            // calculate forward vector projected onto plance y=0
            Vector3 forwardZeroY = new Vector3(forward.X, 0, forward.Z);
            forwardZeroY.Normalize();
            // A vertical view has no horizontal part, so pitching is skipped then.
            if (forwardZeroY.LengthSquared() > 0)
            {
                // rotate up and position vector by dy around right vector
                float angleForward = (float)Math.Acos(Vector3.Dot(forward, forwardZeroY));
                float downAngle = angleForward + dyradians;
                // Pitch is applied only if the resulting angle stays in (0°, 65°]; for example, at
                // 30° a step of 4° gives 34° and is applied, while at 63° it would give 67° and is
                // dropped.
                if (downAngle > 0 && downAngle <= (Math.PI * 65 / 180))
                {
                    rot = Matrix.RotationAxis(right, dyradians);
                    position = Vector3.TransformCoordinate(position, rot);
                    up = Vector3.TransformCoordinate(up, rot);
                }
            }

            // update camera
            _camera.Position = position + _camera.Target;
            _camera.Up = up;
        } // End, rotateCamera

        private void ZoomCamera(float dy)
        {
            Vector3 towardsFocus = _camera.Target - _camera.Position;
            // The move is made only if more than one unit would remain to the target; for example,
            // at distance 10, dy = 3 moves to 7, while dy = 9.5 would leave 0.5 and is ignored. A
            // negative dy moves away and always passes.
            if (towardsFocus.Length() - dy > 1.0)
            {
                towardsFocus.Normalize();
                _camera.Position += dy * towardsFocus;
            }
        } // End, ZoomCamera

        private void strafeCamera(float dx, float dy)
        {
            Vector3 diff = _camera.Target - _camera.Position;
            diff.Normalize();
            // The sideways axis comes from the view direction and the camera's up vector.
            Vector3 right = Vector3.Cross(diff, _camera.Up);
            right.Normalize();
            Vector3 xvec = right * dx;
            Vector3 yvec = _camera.Up * -dy;
            Vector3 total = xvec + yvec;
            // Height clamp: for example, Y = 0.5 with total.Y = -1 gives am = 0.4 and total.Y =
            // -0.4, which leaves the camera at 0.1.
            if (_camera.Position.Y + total.Y < 0.1)
            {
                float am = _camera.Position.Y - 0.1f;
                total.Y = am * -1;
            }
            Vector3 camPos = _camera.Position + total;
            // The target moves by the same offset, so the view direction does not change.
            Vector3 camTarget = _camera.Target + total;
            _camera.Position = camPos;
            _camera.Target = camTarget;
        }  // End, strafeCamera

        private void View3DUC_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            { _mouseLeftDrag = true; }
            if (e.Button == MouseButtons.Right)
            { _mouseRightDrag = true; }

            // Pressing the second button turns the drag into a zoom and clears both single flags.
            if (_mouseLeftDrag && _mouseRightDrag)
            {
                _mouseBothDrag = true;
                _mouseRightDrag = false;
                _mouseLeftDrag = false;
            }
        } // End, View3DUC_MouseDown

        private void View3DUC_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing either button ends the zoom; the other button, still held, does not resume
            // its single drag until it is pressed again.
            if (e.Button == MouseButtons.Left)
            { _mouseLeftDrag = false; }
            if (e.Button == MouseButtons.Right)
            { _mouseRightDrag = false; }
            _mouseBothDrag = false;
        }

        public void strafeOneStep(int direction)
        {
            float dx = 0;
            float dy = 0;
            // Codes 1 to 4 move 3 units; any other value passes zero offsets.
            switch (direction)
            {
                case 1: // left
                    dx = -3;
                    break;

                case 2: // right
                    dx = 3;
                    break;

                case 3: // up
                    dy = -3;
                    break;

                case 4: // down
                    dy = 3;
                    break;
            }
            strafeCamera(dx, dy);
        } // End, strafeOneStep

        public void rotateOneStep(int direction)
        {
            float dx = 0;
            float dy = 0;
            // Yaw steps are 3 degrees and pitch steps 4, still bound by rotateCamera's (0°, 65°]
            // limit.
            switch (direction)
            {
                case 1: // left
                    dx = 3;
                    break;

                case 2: // right
                    dx = -3;
                    break;

                case 3: // up
                    dy = 4;
                    break;

                case 4: // down
                    dy = -4;
                    break;
            }
            rotateCamera(dx, dy);
        }   // End, rotateOneStep

        public void zoom(int relFactor)
        {
            // Positive values move toward the target, subject to ZoomCamera's one-unit minimum
            // distance.
            float dy = (float)relFactor;
            ZoomCamera(dy);
        } // End, zoom

        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            // The cast needs the active project to be a Project or null.
            SetProject((Project)_projectService.ActiveProject);
        }

        internal void SetProject(Project project)
        {
            _project = project;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Paint clears the stored camera position so the next Render is not skipped as
            // unchanged.
            _lastCameraPosition = Vector3.Zero;
            base.OnPaint(e);
        }

        public void LoadHeightmap(string file)
        {
            try 
            {
                // After new height data loads, each tree in VisualTrees is flagged so its Y is
                // re-sampled from the ground the next time it is drawn.
                TheGeometryFactory.Instance().GroundGeometry.LoadHeightData(file);
                foreach (VisualTree3D tree in _vfmanager.VisualForest3D.VisualTrees)
                {
                    tree.RecalculateHeight();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Unsubscribing keeps the manager from calling into a disposed control;
                // ReleaseDevice joins the load thread and frees the geometries, textures and
                // device.
                if (_vfmanager != null)
                {
                    _vfmanager.VisualForestChanged -= _vfmanager_VisualForestChanged;
                }
                ReleaseDevice();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the designer resources and wires the key and mouse handlers that drive
        /// screenshots and camera moves.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Viewport3DUC));
            this.SuspendLayout();
            // 
            // $this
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



        #endregion

    }
}
