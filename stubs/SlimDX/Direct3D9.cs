// SlimDX Direct3D 9, a plain stand-in: there is no Direct3D on these machines, so creating the
// Direct3D object or a device throws SlimDXException, the error the 3D views already catch (they
// mark the device lost and draw nothing). The other members exist so the callers compile; without
// a device none of them is reached. Written from the callers; only the members they use.
using System.Drawing;

namespace SlimDX
{
    public class SlimDXException : Exception
    {
        public SlimDXException(string message) : base(message) { }

        internal static SlimDXException NoDirect3D() => new SlimDXException("Direct3D 9 is not available on this machine.");
    }

    /// <summary>
    /// IsSuccess here is a settable property that starts false, so every Result the members below
    /// return reports failure; in SlimDX it is read-only and follows the result code of the call.
    /// </summary>
    public struct Result
    {
        public bool IsSuccess { get; set; }
    }

    /// <summary>The locked memory of a buffer; nothing can be locked without a device.</summary>
    public class DataStream : IDisposable
    {
        DataStream() { }

        public void WriteRange<T>(T[] data) where T : struct => throw SlimDXException.NoDirect3D();

        public void Dispose() { }
    }
}

namespace SlimDX.Direct3D9
{
    public class Direct3D : IDisposable
    {
        public Direct3D() => throw SlimDXException.NoDirect3D();

        public void Dispose() { }
    }

    public class Device : IDisposable
    {
        public Device(Direct3D direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, params PresentParameters[] presentParameters)
            => throw SlimDXException.NoDirect3D();

        public bool Disposed { get; private set; }
        public Viewport Viewport { get; set; }
        public Material Material { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexFormat VertexFormat { get; set; }

        /// <summary>
        /// Returns without asking any device whether it is lost, unlike SlimDX, where the result
        /// code tells the caller whether the device is lost or needs a reset.
        /// </summary>
        public Result TestCooperativeLevel() => new Result();
        public Result Reset(params PresentParameters[] presentParameters) => new Result();
        public Result Clear(ClearFlags flags, Color color, float zdepth, int stencil) => new Result();
        public Result BeginScene() => new Result();
        public Result EndScene() => new Result();
        public Result Present() => new Result();
        public Result SetTransform(TransformState state, Matrix value) => new Result();
        public Result SetRenderState(RenderState state, bool value) => new Result();
        public Result SetRenderState<T>(RenderState state, T value) where T : struct => new Result();
        public Result SetSamplerState(int sampler, SamplerState type, TextureFilter textureFilter) => new Result();
        public Result SetTextureStageState(int stage, TextureStage type, TextureOperation textureOperation) => new Result();
        public Result SetTextureStageState(int stage, TextureStage type, TextureArgument textureArgument) => new Result();
        public Result SetTexture(int sampler, BaseTexture texture) => new Result();
        public Result SetLight(int index, Light light) => new Result();
        public Result EnableLight(int index, bool enable) => new Result();
        public Result SetStreamSource(int stream, VertexBuffer streamData, int offsetInBytes, int stride) => new Result();
        public Result DrawPrimitives(PrimitiveType primitiveType, int startIndex, int primitiveCount) => new Result();

        public void Dispose() => Disposed = true;
    }

    public class PresentParameters
    {
        public bool Windowed { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public Format AutoDepthStencilFormat { get; set; }
        public Format BackBufferFormat { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public int BackBufferCount { get; set; }
    }

    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinZ { get; set; }
        public float MaxZ { get; set; }
    }

    /// <summary>
    /// Has no members, unlike the SlimDX Material, which holds the diffuse, ambient, specular and
    /// emissive colours and the specular power.
    /// </summary>
    public struct Material
    {
    }

    public struct Light
    {
        public LightType Type { get; set; }
        public Color Diffuse { get; set; }
        public Color Specular { get; set; }
        public Color Ambient { get; set; }
        public Vector3 Direction { get; set; }
        public Vector3 Position { get; set; }
    }

    public class VertexElement
    {
        /// <summary>
        /// Ignores all its arguments and keeps none of them, unlike SlimDX, which stores them in
        /// the element's fields.
        /// </summary>
        public VertexElement(short stream, short offset, DeclarationType type, DeclarationMethod method, DeclarationUsage usage, byte usageIndex) { }
    }

    public class VertexDeclaration : IDisposable
    {
        public VertexDeclaration(Device device, VertexElement[] elements) => throw SlimDXException.NoDirect3D();

        public void Dispose() { }
    }

    public class VertexBuffer : IDisposable
    {
        public VertexBuffer(Device device, int sizeInBytes, Usage usage, VertexFormat format, Pool pool) => throw SlimDXException.NoDirect3D();

        public DataStream Lock(int offset, int size, LockFlags flags) => throw SlimDXException.NoDirect3D();
        public Result Unlock() => new Result();

        public void Dispose() { }
    }

    public struct SurfaceDescription
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class Surface : IDisposable
    {
        public void Dispose() { }
    }

    public class BaseTexture : IDisposable
    {
        public TextureFilter AutoMipGenerationFilter { get; set; }

        /// <summary>
        /// Does nothing here, while SlimDX has Direct3D build the texture's lower mipmap levels.
        /// </summary>
        public void GenerateMipSublevels() { }

        public static Result ToFile(BaseTexture texture, string fileName, ImageFileFormat format) => throw SlimDXException.NoDirect3D();

        public void Dispose() { }
    }

    public class Texture : BaseTexture
    {
        public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool) => throw SlimDXException.NoDirect3D();

        public static Texture FromFile(Device device, string fileName, Usage usage, Pool pool) => throw SlimDXException.NoDirect3D();

        public static Texture FromFile(Device device, string fileName, int width, int height, int numLevels, Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
            => throw SlimDXException.NoDirect3D();

        /// <summary>
        /// Gives a zero width and height for any level, unlike SlimDX, which reports the size
        /// Direct3D holds for that level.
        /// </summary>
        public SurfaceDescription GetLevelDescription(int level) => new SurfaceDescription();
        public Surface GetSurfaceLevel(int level) => throw SlimDXException.NoDirect3D();
    }

    public class RenderToSurface : IDisposable
    {
        public RenderToSurface(Device device, int width, int height, Format format, Format depthStencilFormat) => throw SlimDXException.NoDirect3D();

        public Result BeginScene(Surface renderSurface, Viewport viewport) => new Result();
        public Result EndScene(Filter mipFilter) => new Result();

        public void Dispose() { }
    }

    public enum DeviceType { Hardware = 1 }
    [Flags] public enum CreateFlags { SoftwareVertexProcessing = 0x20 }
    public enum SwapEffect { Discard = 1 }
    public enum Format { Unknown = 0, X8R8G8B8 = 22, D16 = 80 }
    [Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
    public enum TransformState { View = 2, Projection = 3, World = 256 }
    public enum RenderState { ZEnable = 7, ZWriteEnable = 14, SourceBlend = 19, DestinationBlend = 20, CullMode = 22, AlphaBlendEnable = 27, Lighting = 137, DiffuseMaterialSource = 145, SpecularMaterialSource = 146, AmbientMaterialSource = 147 }
    public enum Cull { None = 1 }
    public enum Blend { SourceAlpha = 5, InverseSourceAlpha = 6 }
    public enum ColorSource { Color1 = 1 }
    public enum SamplerState { MagFilter = 5, MinFilter = 6, MipFilter = 7 }
    public enum TextureFilter { None = 0, Point = 1, Anisotropic = 3 }
    public enum TextureStage { ColorOperation = 1, ColorArg1 = 2, ColorArg2 = 3, AlphaOperation = 4, AlphaArg1 = 5 }
    public enum TextureOperation { Disable = 1, SelectArg1 = 2 }
    public enum TextureArgument { Diffuse = 0, Texture = 2 }
    public enum LightType { Directional = 3 }
    public enum PrimitiveType { TriangleList = 4, TriangleStrip = 5 }
    [Flags] public enum Usage { None = 0, RenderTarget = 1, WriteOnly = 8, AutoGenerateMipMap = 0x400 }
    public enum Pool { Managed = 1 }
    [Flags] public enum LockFlags { None = 0 }
    [Flags] public enum VertexFormat { None = 0, Position = 2, Normal = 0x10, Diffuse = 0x40, Texture1 = 0x100 }
    public enum DeclarationType { Float2 = 1, Float3 = 2, Color = 4 }
    public enum DeclarationMethod { Default = 0 }
    public enum DeclarationUsage { Position = 0, Normal = 3, TextureCoordinate = 5, Color = 10 }
    [Flags] public enum Filter { None = 1, Triangle = 4 }
    public enum ImageFileFormat { Jpg = 1 }
}
