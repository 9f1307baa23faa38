using SlimDX.Direct3D9;
using SlimDX;
using System.Drawing;
namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    /// <summary>
    /// Container structures to create custom vertices.
    /// </summary>
    public class CustomVertex 
    {
        /// <summary>
        /// Creates an instance of CustomVertex.
        /// </summary>
        public CustomVertex() {}
        
        /// <summary>
        /// An untransformed vertex with position and color information.
        /// </summary>
        public struct PositionColored
        {    
            /// <summary>
            /// Field order must match the declaration offsets: Position at byte 0 (12 bytes), Color
            /// at byte 12.
            /// </summary>
            public Vector3 Position;
            /// <summary>
            /// Packed ARGB value as returned by Color.ToArgb, read by the Color declaration type.
            /// </summary>
            public int Color;
               

            
            
            /// <summary>
            /// Converts the Color to packed ARGB and delegates to the int constructor.
            /// </summary>
            public PositionColored(Vector3 pos, Color color) : this(pos, color.ToArgb())
            {

            }
            
            /// <summary>
            /// Creates an instance of PositionColored.
            /// </summary>
            /// <param name="pos">The position vector of the vertex.</param>
            /// <param name="color">The color of the vertex.</param>
            public PositionColored(Vector3 pos, int color)
            {
                Position = pos;
                Color = color;
            }

            /// <summary>
            /// Creates a vertex declaration for PositionColored vertices.
            /// </summary>
            /// <param name="device">Device for which the vertex declaration will be created.</param>
            /// <returns>A new VertexDeclaration instance.</returns>
            public static VertexDeclaration VertexDeclaration(Device device)
            {
                // Offsets must track the struct fields. Adding or reordering a field means
                // updating these offsets and SizeInBytes together.
                VertexElement[] elements = new VertexElement[]{
		            new VertexElement( 0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0 ),
		            new VertexElement( 0, 12, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0 ),
		            };

                // Each call creates a new declaration that the caller owns and must dispose.
                // Geometry.Dispose releases the one it holds.
                return new VertexDeclaration(device, elements);
            }         
            
            /// <summary>
            /// The size of a PositionColored vertex.
            /// </summary>
            public static readonly int SizeInBytes = (Vector3.SizeInBytes + 4);
            /// <summary>
            /// The FVF flags for a PositionColored vertex.
            /// </summary>
            public static readonly VertexFormat Format = VertexFormat.Position | VertexFormat.Diffuse;
        }

        /// <summary>
        /// An untransformed vertex with position and texture coordinates.
        /// </summary>
        public struct PositionTextured
        {
            /// <summary>
            /// Position occupies bytes 0-11, and the texture coordinates start at byte 12, as the
            /// declaration expects.
            /// </summary>
            public Vector3 Position;
            public float Tu,Tv;

            /// <summary>
            /// Creates an instance of PositionTextured.
            /// </summary>
            /// <param name="pos">The position vector of the vertex.</param>
            /// <param name="u">The u texture coordinate.</param>
            /// <param name="v">The v texture coordinate.</param>
            public PositionTextured(Vector3 pos,float u,float v)
            {
                Position = pos;
                Tu = u;
                Tv = v;
            }
           
            /// <summary>
            /// Creates a vertex declaration for PositionTextured vertices.
            /// </summary>
            /// <param name="device">Device for which the vertex declaration will be created.</param>
            /// <returns>A new VertexDeclaration instance.</returns>
            public static VertexDeclaration VertexDeclaration(Device device)
            {         
                VertexElement[] elements = new VertexElement[]{
		            new VertexElement( 0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0 ),
		            new VertexElement( 0, 12, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0 ),
		            };

                return new VertexDeclaration(device, elements); 
            }         
            /// <summary>
            /// The size of a PositionTextured vertex.
            /// </summary>
            public static readonly int SizeInBytes = (Vector3.SizeInBytes + 8);
            /// <summary>
            /// The FVF flags for a PositionTextured vertex.
            /// </summary>
            public static readonly VertexFormat Format = VertexFormat.Position | VertexFormat.Texture1 ;
        }
        /// <summary>
        /// Draw Position,Normal ,color and texture 
        /// </summary>
        public struct PositionNormalColoredTextured
        {
            /// <summary>
            /// Layout must match the declaration: Position at 0, Normal at 12, Color at 24, Tu at
            /// 28, Tv at 32.
            /// </summary>
            public Vector3 Position;
            public Vector3 Normal;
            public int Color;
            public float Tu, Tv;

            /// <summary>
            /// Creates an instance of PositionNormalColoredTextured.
            /// </summary>
            /// <param name="pos">The position vector of the vertex.</param>
            /// <param name="normal">The normal vector of the vertex.</param>
            /// <param name="color">The color of the vertex.</param>
            /// <param name="u">The u texture coordinate.</param>
            /// <param name="v">The v texture coordinate.</param>
            public PositionNormalColoredTextured(Vector3 pos,Vector3 normal, Color color,float u,float v) : this(pos, normal, color.ToArgb(),u,v) { }

            /// <summary>
            /// Creates an instance of PositionNormalColoredTextured.
            /// </summary>
            /// <param name="pos">The position vector of the vertex.</param>
            /// <param name="normal">The normal vector of the vertex.</param>
            /// <param name="color">The color of the vertex.</param>
            /// <param name="u">The u texture coordinate.</param>
            /// <param name="v">The v texture coordinate.</param>
            public PositionNormalColoredTextured(Vector3 pos,Vector3 normal, int color, float u, float v)
            {
                Position = pos;
                Normal = normal;
                Color = color;
                Tu = u;
                Tv = v;
            }

            /// <summary>
            /// Creates a vertex declaration for PositionNormalColoredTextured vertices.
            /// </summary>
            /// <param name="device">Device for which the vertex declaration will be created.</param>
            /// <returns>A new VertexDeclaration instance.</returns>
            public static VertexDeclaration VertexDeclaration(Device device)
            {
                // Offsets follow the field sizes: 12, 12, 4, then 8 bytes for the two floats.
                VertexElement[] elements = new VertexElement[]{
		            new VertexElement( 0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0 ),
		            new VertexElement( 0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0 ),
		            new VertexElement( 0, 24, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0 ),
		            new VertexElement( 0, 28, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0 )
		            };

                return new VertexDeclaration(device, elements);
            }         
            
            /// <summary>
            /// The size of a PositionNormalColoredTextured vertex.
            /// </summary>
            public static readonly int SizeInBytes = (Vector3.SizeInBytes*2 + 4 + 8);
            /// <summary>
            /// The FVF flags for a PositionNormalColoredTextured vertex.
            /// </summary>
            public static readonly VertexFormat Format = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse | VertexFormat.Texture1;
        }
    }
}
