/*
 * Describes one seven-position group nested inside an InventBiplantor record: a two-position
 * Tradslagskod, a three-position Medelhojd and a two-position AntalPlantor, covering positions 1
 * to 7.
 */
#region

using System.CodeDom;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
  public class BiplantGrupp : InventBase
  {
    public BiplantGrupp(string data)
      : base(data)
    {

    }

    [InventField(1, 2)]
    public int Tradslagskod { get; set; }

    [InventField(3, 5)]
    public int Medelhojd { get; set; }

    [InventField(6, 7)]
    public int AntalPlantor { get; set; }
  }
}
