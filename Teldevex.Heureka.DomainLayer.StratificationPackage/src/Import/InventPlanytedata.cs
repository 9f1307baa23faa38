/*
 * Maps a record with a four-position AntalRader at 20 to 23, followed by eight integer fields of
 * three positions each, running contiguously from 24 to 47.
 */
#region

using System.CodeDom;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
  public class InventPlanytedata : InventIdentity
  {
    public InventPlanytedata(string data)
      : base(data)
    {

    }

    /// <summary>
    /// AntalRader is the only four-position field here; the rest follow without gaps, so inserting
    /// a field shifts every later range.
    /// </summary>
    [InventField(20, 23)]
    public int AntalRader { get; set; }

    [InventField(24, 26)]
    public int AntalBiplantgrupper { get; set; }

    [InventField(27, 29)]
    public int ImpedimentProcent { get; set; }

    [InventField(30, 32)]
    public int AntalHuvudplantor { get; set; }

    [InventField(33, 35)]
    public int AvstandTillHuvudplanta { get; set; }

    [InventField(36, 38)]
    public int ForyngringsAtgard { get; set; }


    [InventField(39, 41)]
    public int RojningsAtgard { get; set; }


    [InventField(42, 44)]
    public int RojningsPeriod { get; set; }


    [InventField(45, 47)]
    public int AntalDodaHuvudplantor { get; set; }
  }

}
