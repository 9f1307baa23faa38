/*
 * Draws a single red triangle as a Geometry subclass. The constructor sets a position-and-color
 * vertex declaration, creates a vertex buffer just big enough for three vertices, and fills it.
 * GenerateVertexData writes the vertices and sets the primitive type and count that
 * Geometry.Render uses.
 */
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D9;
using Color = System.Drawing.Color;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    /// <summary>
    /// Represents the red compass arrow triangle
    /// </summary>
    public class CompassArrow  : Geometry
    {

        /// <summary>
        /// Builds the compass arrow
        /// </summary>
        /// <param name="dev"></param>
        public CompassArrow(Device dev) : base(dev)
        {   
            // The order matters: the declaration comes first, then a managed write-only buffer
            // sized for exactly three vertices (3 × 16 bytes: a 12-byte position plus a 4-byte
            // color), and only then is the buffer filled.
            VertexDeclaration = CustomVertex.PositionColored.VertexDeclaration(dev);
            SetVertexBuffer(new VertexBuffer(dev,CustomVertex.PositionColored.SizeInBytes * 3, Usage.WriteOnly, VertexFormat.None, Pool.Managed), CustomVertex.PositionColored.SizeInBytes);
            GenerateVertexData(VertexBuffer);
            
        }

        /// <summary>
        /// Generate the arrow vertices
        /// </summary>
        /// <param name="vb"></param>
        public override  void GenerateVertexData(VertexBuffer vb)
        {
            // One triangle in a triangle list uses three vertices, which matches the buffer size.
            PrimitiveCount = 1;
            PrimitiveType = PrimitiveType.TriangleList;
            
            // An offset of 0 and a size of 0 lock the whole buffer.
            DataStream verts = vb.Lock(0, 0, LockFlags.None);

            CustomVertex.PositionColored[] vFaceNoux =
                new CustomVertex.PositionColored[3];

            // The triangle lies in the y=0 plane, with its tip at the origin and a base 3 units
            // wide at z=5, so it points toward -z.
            vFaceNoux[0].Position = new Vector3(0, 0, 0);
            vFaceNoux[0].Color = Color.Red.ToArgb();
            vFaceNoux[1].Position = new Vector3(1.5f, 0, 5);
            vFaceNoux[1].Color = Color.Red.ToArgb();
            vFaceNoux[2].Position = new Vector3(-1.5f, 0, 5);
            vFaceNoux[2].Color = Color.Red.ToArgb();

            verts.WriteRange(vFaceNoux);

            //and  unlock
            vb.Unlock();
        }
     
   
    }
}
