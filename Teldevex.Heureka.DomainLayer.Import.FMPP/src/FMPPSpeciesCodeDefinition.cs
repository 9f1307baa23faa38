namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    /// <summary>
    /// How the species codes of the files are read (SpeciesDef in IpakConfig.txt): the one-digit
    /// Ipak codes, Fmpp codes mapped by SpeciesDef.csv (a code mapped to no species is a dead
    /// tree), or the two-digit species codes of the program.
    /// </summary>
    public enum FMPPSpeciesCodeDefinition
    {
        Ipak,
        Fmpp,
        Heureka
    }
}
