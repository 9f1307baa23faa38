namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    /// <summary>
    /// The tree type digit of a tree in the plot and sample tree files; a character that is not a
    /// digit counts as Default (0).
    /// </summary>
    public enum IpakTreeType
    {
        Default = 0,
        RegenTree = 1,
        Overstory = 2,
        StandingDead = 3,
        FallenHwood = 4,
        FallenHwoodDeadTopHigh = 5
    }
}
