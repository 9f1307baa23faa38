/*
 * The renderer of the graphics layer, a plain stand-in: the stage is drawn with Direct3D, which
 * these machines lack (stubs/SlimDX), so the renderer a Viewport creates for its window draws
 * nothing. It has the members the Viewport calls.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Graphics
{
	public class Renderer : IDisposable
	{
		/// <summary>
		/// A renderer for the window with the given handle and client size.
		/// </summary>
		public Renderer( IntPtr windowHandle, int width, int height )
		{
		}

		/// <summary>
		/// Render the stage to the window.
		/// </summary>
		public void Render()
		{
		}

		/// <summary>
		/// The window's client area changed to the given size.
		/// </summary>
		public void Resize( int width, int height )
		{
		}

		public void Dispose()
		{
		}
	}
}
