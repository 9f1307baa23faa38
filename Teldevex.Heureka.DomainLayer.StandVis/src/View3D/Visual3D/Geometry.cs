/*
 * Keeps a vertex buffer with its stride, vertex format, primitive type and primitive count, and
 * Render binds the buffer to stream 0 and draws it. Subclasses create the buffer and pass it to
 * SetVertexBuffer. They override GenerateVertexData to fill it and to set the primitive type and
 * count. Dispose calls the OnDispose hook and then releases the buffer.
 */
using System;
using Teldevex.Heureka.DomainLayer.StandVis.Visual3D;

namespace View3D.Visual3D
{
    /// <summary>
    /// Supports rendering of a set of primitives from a vertex buffer.
    /// </summary>
    public class Geometry : IDisposable
    {
        #region Fields

        SlimDX.Direct3D9.VertexBuffer       _vertexBuffer;
        SlimDX.Direct3D9.VertexFormat       _vertexFormat;
        SlimDX.Direct3D9.PrimitiveType      _primitiveType;
        int                                 _primitiveCount;
        int _stride;

        #endregion

        #region Methods

        /// <summary>
        /// Render steps through the buffer by this stride, so it must equal the size of one vertex
        /// in the format set through VertexFormat.
        /// </summary>
        public void SetVertexBuffer(SlimDX.Direct3D9.VertexBuffer buffer, int stride)
        {
            _vertexBuffer = buffer;
            _stride = stride;
        }

        #endregion

        #region Properties

        public SlimDX.Direct3D9.VertexBuffer VertexBuffer
        {
            get { return _vertexBuffer; }
        }

        public SlimDX.Direct3D9.VertexFormat VertexFormat
        {
            get { return _vertexFormat; }
            protected set { _vertexFormat = value; }
        }

        public SlimDX.Direct3D9.PrimitiveType PrimitiveType
        {
            get { return _primitiveType; }
            protected set { _primitiveType = value; }
        }

        public int PrimitiveCount
        {
            get { return _primitiveCount; }
            protected set { _primitiveCount = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The device is not stored. Until a subclass calls SetVertexBuffer there is no buffer and
        /// Render draws nothing.
        /// </summary>
        public Geometry(SlimDX.Direct3D9.Device dev)
        {
            _vertexBuffer = null;
            _vertexFormat = SlimDX.Direct3D9.VertexFormat.None;
            _primitiveType = SlimDX.Direct3D9.PrimitiveType.TriangleList;
            _primitiveCount = 0;
        }

        #endregion

        #region Event Handling

        public void OnCreateVertexBuffer(object sender, EventArgs e)
        {
            // The sender must be the vertex buffer to fill; any other object throws
            // InvalidCastException.
            SlimDX.Direct3D9.VertexBuffer vb = (SlimDX.Direct3D9.VertexBuffer)sender;
            GenerateVertexData(vb);
        }

        public virtual void GenerateVertexData(SlimDX.Direct3D9.VertexBuffer vb)
        {

        }
        #endregion

        #region Virtual Methods

        public virtual void Render(SlimDX.Direct3D9.Device dev)
        {
            if (_vertexBuffer != null)
            {
                dev.SetStreamSource(0, _vertexBuffer, 0, _stride);
                dev.VertexFormat = _vertexFormat;
                

                try
                {
                    // An exception from the draw call is caught and dropped, so this geometry is
                    // not drawn that frame and rendering goes on.
                    dev.DrawPrimitives(_primitiveType, 0, _primitiveCount);
                }
                catch (Exception)
                {
                }
            }
        }

        protected virtual void OnDispose()
        {
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            OnDispose();

            if (_vertexBuffer != null)
            {
                _vertexBuffer.Dispose();
                // Clearing the reference means a second Dispose releases nothing more, though
                // OnDispose still runs each time.
                _vertexBuffer = null;
            }

        }

        #endregion
    }
}
