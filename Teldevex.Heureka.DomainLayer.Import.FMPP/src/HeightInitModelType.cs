namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    /// <summary>
    /// The height model that gives the sample trees their predicted height for the height
    /// correction factors: the Söderberg stand age or tree age model.
    /// </summary>
    public enum HeightInitModelType
    {
        Soderberg,
        SoderbergTreeAge
    }
}
