/*
 * Climate codes numbered 0 to 6 in declaration order; Other is 0.
 */
namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public enum ClimateCode
    {
        Other,
        M1,
        M2,
        M3,
        K1,
        K2,
        K3
    }
}
