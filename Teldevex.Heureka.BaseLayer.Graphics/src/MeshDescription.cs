/*
 * The description of a mesh that a DrawableDescription carries (mesh type, texture coordinates
 * and texture projection). Nothing reads its members: the renderer is a stand-in (Renderer.cs).
 */
namespace Teldevex.Heureka.BaseLayer.Graphics
{
	public struct MeshDescription
	{
	}
}
