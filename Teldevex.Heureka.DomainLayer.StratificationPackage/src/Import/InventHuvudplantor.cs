/*
 * Maps a record with Huvudplantpostnummer and AntalHuvudplantor at positions 20 to 23, followed by
 * twelve Huvudplanta slots laid back to back from 24 to 83. Each slot is parsed as a nested
 * Huvudplanta.
 */
#region

using System.CodeDom;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
  public class InventHuvudplantor : InventIdentity
  {
    public InventHuvudplantor(string data)
      : base(data)
    {

    }

    [InventField(20, 21)]
    public int Huvudplantpostnummer { get; set; }

    /// <summary>
    /// All twelve slots are declared regardless of the count read here.
    /// </summary>
    [InventField(22, 23)]
    public int AntalHuvudplantor { get; set; }

    /// <summary>
    /// Each slot is five positions wide, matching Huvudplanta's fields at 1 to 5, so slot n starts
    /// at 24 + 5 × (n − 1); for example, slot 12 starts at 24 + 55 = 79 and ends at 83.
    /// </summary>
    [InventField(24, 28)]
    public Huvudplanta Huvudplanta1 { get; set; }

    [InventField(29, 33)]
    public Huvudplanta Huvudplanta2 { get; set; }

    [InventField(34, 38)]
    public Huvudplanta Huvudplanta3 { get; set; }

    [InventField(39, 43)]
    public Huvudplanta Huvudplanta4 { get; set; }

    [InventField(44, 48)]
    public Huvudplanta Huvudplanta5 { get; set; }

    [InventField(49, 53)]
    public Huvudplanta Huvudplanta6 { get; set; }

    [InventField(54, 58)]
    public Huvudplanta Huvudplanta7 { get; set; }

    [InventField(59, 63)]
    public Huvudplanta Huvudplanta8 { get; set; }

    [InventField(64, 68)]
    public Huvudplanta Huvudplanta9 { get; set; }

    [InventField(69, 73)]
    public Huvudplanta Huvudplanta10 { get; set; }

    [InventField(74, 78)]
    public Huvudplanta Huvudplanta11 { get; set; }

    [InventField(79, 83)]
    public Huvudplanta Huvudplanta12 { get; set; }
  }

}
