namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    /// <summary>
    /// Assortment a part of a stem ends up in. The values index the per-quality arrays of
    /// BuckingResult and TreeFellingValue: 1 to 3 are the timber logs (butt, middle, top), 4 is
    /// pulpwood and 5 and 6 are what the price list's shares move out of timber and pulpwood.
    /// </summary>
    public enum QualityType
    {
        None = 0,
        ButtLog = 1,
        MiddleLog = 2,
        TopLog = 3,
        Pulp = 4,
        LogCull = 5,
        Fuelwood = 6
    }
}
