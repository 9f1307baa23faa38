/*
 * Selects what is simulated: nothing, trees or saplings, with None as the default.
 */
namespace Teldevex.Heureka.DomainLayer.TreeListSimulation
{

    public enum SimulationType
    {
        None,
        Trees,
        Saplings
    }

}
