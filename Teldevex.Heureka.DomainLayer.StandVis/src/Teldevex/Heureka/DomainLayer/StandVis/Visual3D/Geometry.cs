/*
 * Serves as a base for drawable vertex-buffer geometry. A subclass supplies a vertex buffer with
 * its stride, a vertex declaration, and a primitive type and count, and fills the buffer in
 * GenerateVertexData. Render binds these to a device and draws them. Dispose lets the subclass
 * clean up first, then releases the buffer and declaration.
 */
using System;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D9;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    public class Geometry : IDisposable
    {
        private VertexBuffer _vertexBuffer;
        private VertexDeclaration _vertexDeclaration;
        private PrimitiveType _primitiveType;
        private int _primitiveCount;
        /// <summary>
        /// This is the byte size of one vertex, passed to SetStreamSource so the device steps
        /// through the buffer one vertex at a time.
        /// </summary>
        private int _stride;

        /// <summary>
        /// Subclasses call this with the buffer and its vertex size; the geometry then owns the
        /// buffer, and Dispose releases it.
        /// </summary>
        public void SetVertexBuffer(VertexBuffer buffer, int stride)
        {
            _vertexBuffer = buffer;
            _stride = stride;
        }

        public VertexBuffer VertexBuffer
        {
            get { return _vertexBuffer; }
        }

        public VertexDeclaration VertexDeclaration
        {
            get { return _vertexDeclaration; }
            protected set { _vertexDeclaration = value; }
        }

        public PrimitiveType PrimitiveType
        {
            get { return _primitiveType; }
            protected set { _primitiveType = value; }
        }

        public int PrimitiveCount
        {
            get { return _primitiveCount; }
            protected set { _primitiveCount = value; }
        }

        /// <summary>
        /// The geometry starts with no buffer and zero primitives, so Render draws nothing until a
        /// subclass supplies a buffer.
        /// </summary>
        public Geometry(Device dev)
        {
            _vertexBuffer = null;

            _primitiveType = PrimitiveType.TriangleList;
            _primitiveCount = 0;
        }

        /// <summary>
        /// This is an event-handler form of GenerateVertexData; the sender must be a VertexBuffer,
        /// or the cast throws.
        /// </summary>
        public void OnCreateVertexBuffer(object sender, EventArgs e)
        {
            VertexBuffer vb = (VertexBuffer) sender;
            GenerateVertexData(vb);
        }

        public virtual void GenerateVertexData(VertexBuffer vb)
        {
            //Override me!
        }

        /// <summary>
        /// Binds stream 0 and the declaration, then draws _primitiveCount primitives starting at
        /// vertex 0; any exception from DrawPrimitives is caught and dropped.
        /// </summary>
        public virtual void Render(Device dev)
        {
            if (_vertexBuffer != null)
            {
                dev.SetStreamSource(0, _vertexBuffer, 0, _stride);
                dev.VertexDeclaration = _vertexDeclaration;
                try
                {
                    dev.DrawPrimitives(_primitiveType, 0, _primitiveCount);
                }
                catch (Exception)
                {
                }
            }
        }
        protected virtual void OnDispose()
        {
            //Override me!
        }

        #region IDisposable Members

        /// <summary>
        /// OnDispose runs first so a subclass can release its own resources while the base
        /// resources still exist; the fields are then set to null so a repeated call does not
        /// dispose them twice.
        /// </summary>
        public void Dispose()
        {

            OnDispose();

            if (_vertexBuffer != null)
            {
                _vertexBuffer.Dispose();
                _vertexBuffer = null;
            }
            if (_vertexDeclaration != null)
            {
                _vertexDeclaration.Dispose();
                _vertexDeclaration = null;
            }
        }

        #endregion
    }
}
