/*
 * Copies one treatment unit to the clipboard as a tab-separated table, a header row followed by
 * one row per tree of every prediction unit. Each row has nine fixed columns (unit, cell, species,
 * coordinates) and then a 15-column block for each period from 0 through CurrentPeriod. Rows end
 * with CRLF, so the text pastes straight into a spreadsheet.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
  public class CopyTreatmentUnitToClipboardCommand : CommandBase
  {
    /// <summary>
    /// Leaves _treatmentUnit null, so Do copies nothing unless a derived class supplies its own
    /// behaviour.
    /// </summary>
    protected CopyTreatmentUnitToClipboardCommand()
    {}

    public CopyTreatmentUnitToClipboardCommand(TreatmentUnit treatmentUnit)
    {
      _treatmentUnit = treatmentUnit;
    }

    private TreatmentUnit _treatmentUnit;

    public override void Do()
    {
      CopyTreatmentUnitToClipboard(_treatmentUnit);
    }

    protected static void CopyTreatmentUnitToClipboard(TreatmentUnit treatmentUnit)
    {
      // A null unit leaves the clipboard untouched.
      if (treatmentUnit == null)
      {
        return;
      }

      StringBuilder sb = new StringBuilder();
      sb.Append("TU Guid\t");
      sb.Append("TU Desc\t");
      sb.Append("Cell Guid\t");
      sb.Append("Ref unit Guid\t");
      sb.Append("Cell Desc\t");

      sb.Append("Original Id\t");
      sb.Append("Species\t");

      sb.Append("East coord\t");
      sb.Append("North coord\t");

      // With CurrentPeriod 2 there are three blocks, 45 period columns plus 9 fixed ones, 54 in
      // all; blocks are joined by a tab and the last ends the line.
      for (int part = 0; part <= treatmentUnit.CurrentPeriod; part++)
      {
        sb.AppendFormat("Diameter {0}\t", part);
        sb.AppendFormat("Age BH {0}\t", part);
        sb.AppendFormat("Age Tot {0}\t", part);
        sb.AppendFormat("Height {0}\t", part);
        sb.AppendFormat("Volume {0}\t", part);
        sb.AppendFormat("Growth {0}\t", part);
        sb.AppendFormat("Mortality {0}\t", part);
        sb.AppendFormat("Weight bef {0}\t", part);
        sb.AppendFormat("Weight aft {0}\t", part);
        sb.AppendFormat("Cat bef {0}\t", part);
        sb.AppendFormat("Cat aft {0}\t", part);

        sb.AppendFormat("Type bef {0}\t", part);
        sb.AppendFormat("Type aft {0}\t", part);
        sb.AppendFormat("CropTree bef {0}\t", part);
        sb.AppendFormat("CropTree aft {0}", part);

        if (part == treatmentUnit.CurrentPeriod)
          sb.Append("\r\n");
        else
          sb.Append("\t");
      }

      // A treatment unit without trees produces only the header row.
      foreach (PredictionUnit prediction in treatmentUnit.PredictionUnits)
      {
        foreach (Tree tree in prediction.Trees)
        {
          sb.AppendFormat("{0}\t", treatmentUnit.OriginalTreatmentUnitGuid);
          sb.AppendFormat("{0}\t", treatmentUnit.Description);
          sb.AppendFormat("{0}\t", prediction.CellGuid);
          sb.AppendFormat("{0}\t", prediction.ReferenceUnitGuid);
          sb.AppendFormat("{0}\t", prediction.SiteData.Description);

          sb.AppendFormat("{0}\t", tree.OriginalId);
          sb.AppendFormat("{0}\t", tree.Species);

          // A missing coordinate becomes an empty cell, so the following columns stay aligned.
          sb.AppendFormat("{0}\t", tree.IsGPSEastNull() ? "" : tree.GPSEast.ToString());
          sb.AppendFormat("{0}\t", tree.IsGPSNorthNull() ? "" : tree.GPSNorth.ToString());

          // Each per-period array must hold at least CurrentPeriod + 1 entries, or indexing
          // throws.
          for (int part = 0; part <= treatmentUnit.CurrentPeriod; part++)
          {
            sb.AppendFormat("{0}\t", tree.DiameterArray[part]);
            sb.AppendFormat("{0}\t", tree.AgeBHArray[part]);
            sb.AppendFormat("{0}\t", tree.AgeTotalArray[part]);
            sb.AppendFormat("{0}\t", tree.HeightArray[part]);
            sb.AppendFormat("{0}\t", tree.VolumeArray[part]);
            sb.AppendFormat("{0}\t", tree.GrowthArray[part]);
            sb.AppendFormat("{0}\t", tree.MortalityArray[part]);
            // The two Weight columns of the header are filled from StemsArray and
            // StemsResidualArray; the data order matches the header order column by column.
            sb.AppendFormat("{0}\t", tree.StemsArray[part]);
            sb.AppendFormat("{0}\t", tree.StemsResidualArray[part]);
            sb.AppendFormat("{0}\t", tree.TreeCategoryArray[part]);
            sb.AppendFormat("{0}\t", tree.TreeCategoryResidualArray[part]);
            sb.AppendFormat("{0}\t", tree.TreeTypeArray[part]);
            sb.AppendFormat("{0}\t", tree.TreeTypeResidualArray[part]);
            sb.AppendFormat("{0}\t", tree.CropTreeProbablityArray[part]);
            sb.AppendFormat("{0}", tree.CropTreeProbablityResidualArray[part]);

            if (part == treatmentUnit.CurrentPeriod)
              sb.Append("\r\n");
            else
              sb.Append("\t");
          }
        }
      }
      // Passing true keeps the text on the clipboard after the application exits.
      Clipboard.SetDataObject(sb.ToString(), true);
    }

  }
}
