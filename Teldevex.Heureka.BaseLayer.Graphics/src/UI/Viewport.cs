using SlimDX;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Graphics.UI
{


	/// <summary>
	/// Provides an a part of the window to render the stage with.
	/// The performance of this class is similar to a win window control.
	/// </summary>
	public class Viewport : UserControl
	{
		private Renderer _renderer;
		private Vector2 _invClientSize;
		private IContainer components = null;

		/// <summary>
		/// The renderer has been created and accessible now.
		/// </summary>
		public event Action RendererCreated;


		/// <summary>
		/// Renderer of this viewport can be used to select the stage and render it.
		/// </summary>
		public Renderer Renderer { get { return _renderer; } }


		/// <summary>
		/// Create a new viewport.
		/// </summary>
		public Viewport()
		{
			InitializeComponent();

			if( ClientSize.Height > 0 )
			{
				if( ClientSize.Width > 0 )
				{
					// Cached reciprocals, e.g. 800x600 gives (0.00125, 0.00167), turn pixel
					// positions into 0..1 with a multiply.
					_invClientSize = new Vector2( 1.0f / ClientSize.Width, 1.0f / ClientSize.Height );
				}
			}
		}


		/// <summary>
		/// Render the stage to the viewport.
		/// </summary>
		public void Render()
		{
			if( _renderer != null )
				_renderer.Render();
		}


		/// <summary>
		/// Clean up any resources being used by the renderer in this viewport (this will destroy the d3d device as well).
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( Boolean disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}

			// The renderer is disposed before the base control, so the native window handle it was
			// created with still exists by then.
			if( disposing && _renderer != null )
				_renderer.Dispose();

			base.Dispose( disposing );
		}


		/// <summary>
		/// The size changed. Please adapt the context and the renderer.
		/// </summary>
		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			onResize();
		}


		/// <summary>
		/// The parent changed. Eventually the viewport is resized as well.
		/// </summary>
		protected override void OnParentChanged( EventArgs e )
		{
			base.OnParentChanged( e );
			onResize();
		}


		/// <summary>
		/// The parent changed its visibility. Eventually the viewport is resized as well.
		/// </summary>
		protected override void OnParentVisibleChanged( EventArgs e )
		{
			base.OnParentVisibleChanged( e );
			onResize();
		}


		/// <summary>
		/// The visibility changed. Eventually the viewport is resized as well.
		/// </summary>
		protected override void OnVisibleChanged( EventArgs e )
		{
			base.OnVisibleChanged( e );
			onResize();
		}


		/// <summary>
		/// The viewport is loaded for the first time. Create the renderer on demand.
		/// </summary>
		private void Viewport_Load( object sender, EventArgs e )
		{
			// Handle is read here, so the native window exists before the renderer binds to it;
			// the renderer is sized from the client area at load time, and until then Render and
			// resize do nothing.
			_renderer = new Renderer( Handle, ClientSize.Width, ClientSize.Height );

			if( RendererCreated != null )
				RendererCreated();
		}


		/// <summary>
		/// Something with the size changed. Reject empty sizes and resize the renderer.
		/// </summary>
		private void onResize()
		{
			// A zero width or height would give infinite inverse sizes and an empty render target,
			// so such sizes and hidden states are skipped and the last valid size is kept.
			if( ClientSize.Height > 0 )
			{
				if( ClientSize.Width > 0 )
				{
					if( Visible )
					{
						// Resize events can fire before Load creates the renderer; the cached
						// inverse size is still updated so it stays current.
						if( _renderer != null )
							_renderer.Resize( ClientSize.Width, ClientSize.Height );
						_invClientSize = new Vector2( 1.0f / ClientSize.Width, 1.0f / ClientSize.Height );
					}
				}
			}
		}


		/// <summary>
		/// Set up the layout of the control.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "Viewport";
			this.Load += new System.EventHandler( this.Viewport_Load );
			this.ResumeLayout( false );
		}
	}
}
