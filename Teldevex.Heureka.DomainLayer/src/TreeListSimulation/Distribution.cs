/*
 * Three positions in a diameter distribution, where High is 0 and Low is 2.
 */
namespace Teldevex.Heureka.DomainLayer.TreeListSimulation
{
    public enum Distribution { High, Middle, Low };

}
