namespace Teldevex.Heureka.BaseLayer.Utilities;

/// <summary>
/// Helper for making composite hash codes.
/// </summary>
public class CompositeHash
{
    int _hash = 773;

    /// <summary>
    /// Hashe a hash code to the existing hash.
    /// </summary>
    public void AddHashCode(int hash)
    {
        _hash = _hash * 89 + hash;
    }

    /// <summary>
    /// Get the combined hash code.
    /// </summary>
    /// <returns>Hash</returns>
    public override int GetHashCode()
    {
        return _hash;
    }
}
