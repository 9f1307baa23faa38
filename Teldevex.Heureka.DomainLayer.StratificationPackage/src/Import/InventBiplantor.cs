/*
 * Maps a record whose fields from position 20 hold BiplantpostNr, AntalBiplantGrupper and then
 * nine BiplantGrupp slots laid back to back up to position 86. Each slot is handed to a nested
 * BiplantGrupp through the shared InventField mapping.
 */
#region

using System.CodeDom;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
  public class InventBiplantor : InventIdentity
  {
    public InventBiplantor(string data)
      : base(data)
    {

    }

    [InventField(20, 21)]
    public int BiplantpostNr { get; set; }

    /// <summary>
    /// The count is read as a plain field, while all nine slots stay declared whatever its value.
    /// </summary>
    [InventField(22, 23)]
    public int AntalBiplantGrupper { get; set; }

    /// <summary>
    /// Each slot spans seven positions, the same width that BiplantGrupp's own fields cover from 1
    /// to 7, so resizing a BiplantGrupp field means shifting every slot range here.
    /// </summary>
    [InventField(24, 30)]
    public BiplantGrupp BiplantGrupp1 { get; set; }

    [InventField(31, 37)]
    public BiplantGrupp BiplantGrupp2 { get; set; }

    [InventField(38, 44)]
    public BiplantGrupp BiplantGrupp3 { get; set; }

    [InventField(45, 51)]
    public BiplantGrupp BiplantGrupp4 { get; set; }

    [InventField(52, 58)]
    public BiplantGrupp BiplantGrupp5 { get; set; }

    [InventField(59, 65)]
    public BiplantGrupp BiplantGrupp6 { get; set; }

    [InventField(66, 72)]
    public BiplantGrupp BiplantGrupp7 { get; set; }

    [InventField(73, 79)]
    public BiplantGrupp BiplantGrupp8 { get; set; }

    [InventField(80, 86)]
    public BiplantGrupp BiplantGrupp9 { get; set; }

  }

}
