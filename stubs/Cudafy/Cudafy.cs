// Cudafy.NET, a replacement of the two types the habitat model uses: the attribute that marks a
// GPU kernel and the CUDA grid dimension. There is no GPU here and none is needed: the habitat
// model already runs its kernel on the CPU, over its own simulated GPU threads.
namespace Cudafy
{
    /// <summary>Marks a method as translatable to a GPU kernel; it has no effect on the CPU.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field)]
    public sealed class CudafyAttribute : Attribute
    {
    }

    /// <summary>A grid or block size; unset dimensions are 1.</summary>
    public struct dim3
    {
        public int x, y, z;

        public dim3(int x, int y = 1, int z = 1) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator dim3(int x) => new dim3(x);
    }
}
