/*
 * Maps a record of integer fields from position 20 to 49. Status takes the single position 28, and
 * no property in this class covers positions 38 to 46, so Skada starts at 47.
 */
#region

using System.CodeDom;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
  public class InventProvtrad : InventIdentity
  {
    public InventProvtrad(string data)
      : base(data)
    {

    }

    [InventField(20, 22)]
    public int Provtradstyp { get; set; }

    [InventField(23, 25)]
    public int Diameter { get; set; }


    [InventField(26, 27)]
    public int Tradslagskod { get; set; }

    [InventField(28, 28)]
    public int Status { get; set; }

    [InventField(29, 31)]
    public int Hojd { get; set; }

    [InventField(32, 34)]
    public int Rotstockskvalite { get; set; }

    [InventField(35, 37)]
    public int Brosthojdsalder { get; set; }

    [InventField(47, 49)]
    public int Skada { get; set; }
  }
}
