/*
 * Builds the shared vertex buffer for tree billboards: a textured quad one unit wide, centered on
 * x = 0 and standing from y = 0 to y = 1 in the z = 0 plane.
 */
using SlimDX;
using SlimDX.Direct3D9;
using Teldevex.Heureka.DomainLayer.StandVis.Visual3D;

namespace View3D.Visual3D
{
    /// <summary>
    /// Quad geometry with origin at (0,0,0) and extending to (1,1,0) and with correct texture coordinates.
    /// </summary>
    public class TreeGeometry : Geometry
    {
        public TreeGeometry(Device dev) : base(dev)
        {
            VertexFormat = CustomVertex.PositionTextured.Format;
            SetVertexBuffer(new VertexBuffer(dev, _NumVertices * CustomVertex.PositionTextured.SizeInBytes, Usage.WriteOnly, VertexFormat, Pool.Managed), CustomVertex.PositionTextured.SizeInBytes);
            GenerateVertexData(VertexBuffer);
        }

        private const int _NumVertices = 4;

        public override void GenerateVertexData(SlimDX.Direct3D9.VertexBuffer vb)
        {
            // Four vertices in a triangle strip give two triangles, ordered bottom-left, top-left,
            // bottom-right, top-right.
            PrimitiveCount = 2;
            PrimitiveType = PrimitiveType.TriangleStrip;
            DataStream dataStream = vb.Lock(0, 0, LockFlags.None);
            CustomVertex.PositionTextured[] vertices = new CustomVertex.PositionTextured[_NumVertices];
            vertices[0].Position = new Vector3(-0.5f, 0, 0);
            vertices[0].Tu = 0f;
            // v = 1 at the base and near 0 at the top keeps the image upright; u and v stop at
            // 0.995 and 0.005, just inside the texture's right and top edges.
            vertices[0].Tv = 1;
            vertices[1].Position = new Vector3(-0.5f, 1, 0);
            vertices[1].Tu = 0f;
            vertices[1].Tv = .005f;
            vertices[2].Position = new Vector3(0.5f, 0, 0);
            vertices[2].Tu = .995f;
            vertices[2].Tv = 1;
            vertices[3].Position = new Vector3(0.5f, 1, 0);
            vertices[3].Tu = .995f;
            vertices[3].Tv = .005f;

            dataStream.WriteRange(vertices);
            vb.Unlock();
        }
    }
}
