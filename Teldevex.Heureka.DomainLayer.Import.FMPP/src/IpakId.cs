namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    /// <summary>
    /// The key of a plot line: map sheet, department, treatment unit and plot number. The
    /// descriptions of areas, departments, treatment units and plots are made from it.
    /// </summary>
    public struct IpakId
    {
        public int KartaNummer;
        public int AvdelningNummer;
        public int BehandlingsEnhet;
        public int YtaNummer;
    }
}
