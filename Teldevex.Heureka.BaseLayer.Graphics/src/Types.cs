using SlimDX;
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Graphics
{


	/// <summary>
	/// Define how the graphics interact with itself. Define the blend mode of the effects.
	/// </summary>
	public enum BlendMode
	{
		/// <summary>
		/// Overwrite what is rendered already with what is rendered now.
		/// </summary>
		Opaque = 0,

		/// <summary>
		/// Blend what is rendered already with what is rendered now.
		/// </summary>
		AlphaBlend = 1,

		/// <summary>
		/// Blend what is rendered already with what is rendered now by adding the colors.
		/// </summary>
		AdditiveBlend = 2
	}


	/// <summary>
	/// A description of the interfaces to check for object collision.
	/// </summary>
	public interface Bounds
	{
		/// <summary>
		/// Check whether the provided point is inside of this bounding area
		/// by the use of the specified frustum.
		/// </summary>
		/// <param name="planes"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		Boolean IsInside( Plane[] planes, Vector3 point );
	}


	/// <summary>
	/// Mesh types that are built into the graphics application.
	/// </summary>
	public enum BuiltinMesh
	{
		/// <summary>
		/// A plain, horizontal plane.
		/// </summary>
		Plane = 0,

		/// <summary>
		/// A plane which adjusts its orientation to look at the camera.
		/// </summary>
		Billboard = 1,

		/// <summary>
		/// A plane which adjusts its scale to match the same size on screen,
		/// useful for rendering labels
		/// </summary>
		Compass = 2,
	}


	/// <summary>
	/// All information that is necessary to create a buffer for a rendered object.
	/// All textures are referenced (with the name of their key) to retrieve from the rendering components
	/// when they are called.
	/// </summary>
	[Obsolete( "Use MeshDescription instead" )]
	public struct DrawableDescription
	{
		/// <summary>
		/// Identifies in which camera space the service should be rendered
		/// </summary>
		[Obsolete( "World is now independent of DrawableDescription, please pass it to Drawable as constructor has been changed to take a World parameter in Drawable." )]
		public enum RenderingCamera
		{
			/// <summary>
			/// The object is rendered within the 3D world space.
			/// </summary>
			World = 0,

			/// <summary>
			/// The object is rendered within 2D space, overlayed on the world.
			/// </summary>
			UI = 1
		}

		/// <summary>
		/// The name + hlsl extension of the effect. The effect will be built automatically on startup.
		/// </summary>
		public String Effect;

		/// <summary>
		/// The mesh description which defines the mesh type, texture coordinates and texture projection
		/// </summary>
		public MeshDescription MeshDescription;

		/// <summary>
		/// A dictionary to associate textures (values) with variable names (keys).
		/// </summary>
		public Dictionary<String, String> Textures;

		/// <summary>
		/// A texture provider reference which creates the textures on demand.
		/// </summary>
		public ITextureProvider TextureProvider;

		/// <summary>
		/// Denotes which mode is used to blend this object with existing pixels.
		/// </summary>
		public BlendMode BlendMode;

		/// <summary>
		/// The type of space to render this drawable in. By default, objects exist within a 3D world, 
		/// but objects like the compass map that persist between worlds may be in an alternative UI, 
		/// with different transforms and camera perspective.
		/// </summary>
		public RenderingCamera Camera;
	}


	/// <summary>
	/// A drawable information set to render objects with specific information within a map update service.
	/// </summary>
	public interface IDrawable
	{
		/// <summary>
		/// All settings for rendering to buffers.
		/// </summary>
		[Obsolete( "Use MeshDescription in combination with DrawableDesription to construct Drawables" )]
		DrawableDescription DrawableDescription { get; }

		/// <summary>
		/// Absolute position, rotation, scale information of the object to render in world space.
		/// </summary>
		Matrix World { get; }

		/// <summary>
		/// Checks whether the object is in the frustum planes.
		/// Therefore it does not need to be displayed when outside.
		/// </summary>
		Bounds Bounds { get; }


		/// <summary>
		/// This method can retrieve all necessary information to write into each and every property defined in the shader.
		/// It must fill all values and textures data stream while doing so, and in the right order as defined in the effect.
		/// Please take into account that every value (texture and value) needs managed handling (it is copied every frame)!
		/// </summary>
		/// <param name="writeStream">A writable data stream to add the information to.</param>
		void WriteProperties( DataStream writeStream );
	}

	/// <summary>
	/// Denotes a delegate of a texture modified handler method.
	/// </summary>
	/// <param name="name"></param>
	/// <param name="buffer"></param>
	public delegate void TextureModifiedHandler( String name, Byte[] buffer );

	/// <summary>
	/// Every class which is capable of providing maps textures by name can implement this interface.
	/// </summary>
	public interface ITextureProvider
	{
		/// <summary>
		/// The textures available by name.
		/// </summary>
		Dictionary<String, String> Textures { get; }

		/// <summary>
		/// Notify that a texture is modified.
		/// </summary>
		event TextureModifiedHandler TextureModified;
	}
}
