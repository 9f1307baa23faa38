/*
 * Maps a wide record from position 20 to 127 onto mostly three-position integer fields, a few bool
 * flags and two seven-position fields, GPSE and GPSN. The ranges are not contiguous: positions 54
 * to 56, 63 to 68 and 82 to 84 belong to no property in this class, so a range can't be derived
 * from its neighbour.
 */
#region

using System.CodeDom;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
  public class InventYtdata : InventIdentity
  {
    public InventYtdata(string data)
      : base(data)
    {

    }

    [InventField(20, 23)]
    public int AntalRader { get; set; }

    [InventField(24, 26)]
    public int AntalProvtrad { get; set; }

    /// <summary>
    /// Klavgransyta is a bool read from a three-position range, unlike the single-position flags at
    /// 126 and 127; how those positions become true or false is decided outside this class.
    /// </summary>
    [InventField(27, 29)]
    public bool Klavgransyta { get; set; }

    [InventField(30, 32)]
    public int ImpedimentProcent { get; set; }

    [InventField(33, 35)]
    public int Medelalder { get; set; }


    [InventField(36, 38)]
    public int Likaldrighetsklass { get; set; }


    [InventField(39, 41)]
    public int Gallringshistorik { get; set; }


    [InventField(42, 44)]
    public int MedelkvalitetTall { get; set; }


    [InventField(45, 47)]
    public int MedelkvalitetGran { get; set; }

    [InventField(48, 50)]
    public int Markslag { get; set; }

    [InventField(51, 53)]
    public int Markfuktighet { get; set; }

    [InventField(57, 59)]
    public int Standortsindex { get; set; }

    [InventField(60, 62)]
    public int Boniteringstradslag { get; set; }

    /// <summary>
    /// Plantyta is likewise a bool, spanning the two positions 69 and 70.
    /// </summary>
    [InventField(69, 70)]
    public bool Plantyta { get; set; }

    [InventField(71, 75)]
    public int Provyteareal { get; set; }

    [InventField(76, 78)]
    public int Ytstrukturklass { get; set; }

    [InventField(79, 81)]
    public int Lutningsklass { get; set; }

    [InventField(85, 87)]
    public int Textur { get; set; }


    [InventField(88, 90)]
    public int Skada { get; set; }

    /// <summary>
    /// GPSE and GPSN are each seven positions wide, so a seven-digit value such as 9999999 still
    /// fits within int.
    /// </summary>
    [InventField(91, 97)]
    public int GPSE { get; set; }

    [InventField(98, 104)]
    public int GPSN { get; set; }

    [InventField(105, 107)]
    public int Faltskikt { get; set; }

    [InventField(108, 110)]
    public int Bottenskikt { get; set; }

    [InventField(111, 113)]
    public int Markvatten { get; set; }

    [InventField(114, 116)]
    public int Jorddjup { get; set; }

    [InventField(117, 119)]
    public int Dikning { get; set; }

    [InventField(120, 122)]
    public int Grundforhallanden { get; set; }

    [InventField(123, 125)]
    public int Lav10 { get; set; }

    [InventField(126, 126)]
    public bool Naturvardesinventering { get; set; }

    [InventField(127, 127)]
    public bool Hanglavskog { get; set; }
  }
}
