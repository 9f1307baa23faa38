/*
 * Builds one upright textured quad and stores it in a Direct3D 9 vertex buffer as a four-vertex
 * triangle strip. The quad is one unit wide, centred on x, and one unit tall from y = 0. The
 * constructor sizes and creates the buffer, gives it to the base class, then fills it through
 * GenerateVertexData.
 */
using SlimDX.Direct3D9;
using SlimDX;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    public class TreeGeometry : Geometry
    {
        const int _NumVertices = 4;

        public TreeGeometry(Device dev) : base(dev)
        {
            VertexDeclaration = CustomVertex.PositionTextured.VertexDeclaration(dev);
            SetVertexBuffer(new VertexBuffer(dev, _NumVertices * CustomVertex.PositionTextured.SizeInBytes, Usage.WriteOnly, VertexFormat.None, Pool.Managed), CustomVertex.PositionTextured.SizeInBytes);
            GenerateVertexData(VertexBuffer);
        }

        public override void GenerateVertexData(VertexBuffer vb)
        {
            PrimitiveCount = 2;
            PrimitiveType = PrimitiveType.TriangleStrip;

            // Locking with offset 0 and size 0 locks the whole buffer. It must be unlocked after
            // writing before the device can draw from it.
            DataStream verts = vb.Lock(0, 0, LockFlags.None);
            CustomVertex.PositionTextured[] vertices = new CustomVertex.PositionTextured[_NumVertices];

            // The order bottom-left, top-left, bottom-right, top-right makes the strip two
            // triangles sharing the top-left to bottom-right diagonal, which matches
            // PrimitiveCount = 2.
            vertices[0].Position = new Vector3(-0.5f, 0, 0);
            vertices[0].Tu = 0;
            vertices[0].Tv = 1;

            vertices[1].Position = new Vector3(-0.5f, 1, 0);
            vertices[1].Tu = 0;
            // The top and right edges use 0.005 and 0.995 instead of 0 and 1.
            vertices[1].Tv = 0.005f;

            vertices[2].Position = new Vector3(0.5f, 0, 0);
            vertices[2].Tu = 0.995f;
            vertices[2].Tv = 1;

            vertices[3].Position = new Vector3(0.5f, 1, 0);
            vertices[3].Tu = 0.995f;
            vertices[3].Tv = 0.005f;

            verts.WriteRange(vertices);
            vb.Unlock();
        }
    }
}
