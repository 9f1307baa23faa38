/*
 * The tree height model that fills in heights of sample trees without a measured height when
 * plots are imported (FMPPImporterPtfi): Söderberg's model by stand age or by tree age.
 */
namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public enum HeightInitModelType
    {
        Soderberg,
        SoderbergTreeAge
    }
}
