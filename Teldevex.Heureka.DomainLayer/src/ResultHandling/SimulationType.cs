/*
 * Simulation kinds numbered from 1, so the default value zero matches no member.
 */
namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public enum SimulationType
    {
        Strategic = 1,
        Tactical = 2,
        InitialState = 3,
        MCDA = 4,
        PredefinedTreatments = 5,
        StartYear = 6
    }
}
