/*
 * Draws a compass arrow as one red triangle lying in the XZ plane. The constructor creates a
 * managed three-vertex buffer in the position-and-color format and fills it through
 * GenerateVertexData. That method also sets the primitive type and count that Geometry.Render uses
 * to draw the buffer.
 */
using SlimDX;
using SlimDX.Direct3D9;
using Teldevex.Heureka.DomainLayer.StandVis.Visual3D;
using System.Drawing;

namespace View3D.Visual3D
{
    public class CompassArrow : Geometry
    {

        #region Constructor

        public CompassArrow(SlimDX.Direct3D9.Device dev)
            : base(dev)
        {
            // Set the format first, because the vertex buffer below is created with it.
            VertexFormat = Teldevex.Heureka.DomainLayer.StandVis.Visual3D.CustomVertex.PositionColored.Format;

            VertexBuffer vb = new VertexBuffer(dev, Teldevex.Heureka.DomainLayer.StandVis.Visual3D.CustomVertex.PositionColored.SizeInBytes * 3,
                Usage.WriteOnly, VertexFormat,
                Pool.Managed);

            SetVertexBuffer(vb, Teldevex.Heureka.DomainLayer.StandVis.Visual3D.CustomVertex.PositionColored.SizeInBytes);
            GenerateVertexData(VertexBuffer);

        }

        #endregion

        #region Overrides

        public override void GenerateVertexData(SlimDX.Direct3D9.VertexBuffer vb)
        {
            PrimitiveCount = 1;
            PrimitiveType = SlimDX.Direct3D9.PrimitiveType.TriangleList;

            SlimDX.DataStream ds = vb.Lock(0, 0, LockFlags.None);

            CustomVertex.PositionColored[] verts = new  CustomVertex.PositionColored[3];

            // The tip is at the origin and the base is 5 units along +Z and 3 units wide (x from
            // -1.5 to 1.5), all at y = 0.
            verts[0].Position = new Vector3(0f, 0f, 0f);
            verts[0].Color = Color.Red.ToArgb();

            verts[1].Position = new Vector3(1.5f, 0f, 5.0f);
            verts[1].Color = Color.Red.ToArgb();

            verts[2].Position = new Vector3(-1.5f, 0f, 5.0f);
            verts[2].Color = Color.Red.ToArgb();

            ds.WriteRange<CustomVertex.PositionColored>(verts);
            vb.Unlock();
        }

        #endregion
    }


}
