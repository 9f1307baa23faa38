/*
 * Maps a record with StampostNr and AntalStammar at positions 20 to 23, then nine StamData slots
 * of seven positions each, running from 24 to 86.
 */
#region

using System.CodeDom;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
  public class InventStammar : InventIdentity
  {
    public InventStammar(string data)
      : base(data)
    {

    }

    [InventField(20, 21)]
    public int StampostNr { get; set; }

    [InventField(22, 23)]
    public int AntalStammar { get; set; }

    /// <summary>
    /// The seven-position width covers StamData's six mapped positions plus the seventh character
    /// that its constructor reads directly.
    /// </summary>
    [InventField(24, 30)]
    public StamData Stam1 { get; set; }

    [InventField(31, 37)]
    public StamData Stam2 { get; set; }

    [InventField(38, 44)]
    public StamData Stam3 { get; set; }

    [InventField(45, 51)]
    public StamData Stam4 { get; set; }

    [InventField(52, 58)]
    public StamData Stam5 { get; set; }

    [InventField(59, 65)]
    public StamData Stam6 { get; set; }

    [InventField(66, 72)]
    public StamData Stam7 { get; set; }

    [InventField(73, 79)]
    public StamData Stam8 { get; set; }

    [InventField(80, 86)]
    public StamData Stam9 { get; set; }

  }

}
