/*
 * Combines added hash codes in order: it starts at 773, and each code multiplies the total by 89
 * and adds itself.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class CompositeHash
    {
        private int _hash = 773;

        public void AddHashCode(int hash)
        {
            _hash = (_hash * 89) + hash;
        }

        public override int GetHashCode()
        {
            return _hash;
        }
    }
}
