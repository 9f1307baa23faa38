/*
 * Reads one seven-character entry of an InventStammar record: mapped fields cover positions 1 to
 * 6, and the constructor sets Provtrad from the seventh.
 */
#region

using System.CodeDom;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
  public class StamData : InventBase
  {
    public StamData(string data)
      : base(data)
    {
      // Index 6 is the seventh character; only an uppercase P sets Provtrad, and input shorter
      // than seven characters throws IndexOutOfRangeException.
      Provtrad = data[6] == 'P';
    }

    [InventField(1, 2)]
    public int Tradslagskod { get; set; }

    [InventField(3, 3)]
    public int Status { get; set; }

    [InventField(4, 6)]
    public int Diameter { get; set; }

    public bool Provtrad { get; set; }

  }
}
