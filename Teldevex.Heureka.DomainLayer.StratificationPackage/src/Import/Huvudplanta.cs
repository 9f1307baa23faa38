/*
 * Describes one five-position group nested inside an InventHuvudplantor record: Tradslagskod at
 * positions 1 to 2 and Hojd at 3 to 5.
 */
#region

using System.CodeDom;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
  public class Huvudplanta : InventBase
  {
    public Huvudplanta(string data)
      : base(data)
    {

    }

    [InventField(1, 2)]
    public int Tradslagskod { get; set; }

    [InventField(3, 5)]
    public int Hojd { get; set; }
  }

}
