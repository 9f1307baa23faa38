/*
 * Command that puts one treatment unit's tree data on the clipboard as tab-separated text, with a
 * header row and one row per tree. Do passes the unit given at construction to the static copy
 * method. That method writes the headings, then walks every prediction unit and its trees. Each
 * row has nine fixed columns followed by fifteen values for each period from 0 through
 * CurrentPeriod inclusive. Column order in the heading loop and in the value loop must stay in
 * step, because the text is read by position only.
 */
using System.Windows.Forms;

using System.Text;

using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    /// <summary>
    /// Copies the treatment unit display to clipboard.
    /// </summary>
    public class CopyTreatmentUnitToClipboardCommand : CommandBase
    {
        /// <summary>
        /// Null when the command is built through the protected constructor, in which case Do
        /// copies nothing.
        /// </summary>
        private TreatmentUnit _treatmentUnit;
        
        /// <summary>
        /// Do not use this constructor. Use the full constructor.
        /// </summary>
        protected CopyTreatmentUnitToClipboardCommand() { }

        /// <summary>
        /// Creates a command copying the given treatment unit.
        /// </summary>
        /// <param name="treatmentUnit"></param>
        public CopyTreatmentUnitToClipboardCommand(TreatmentUnit treatmentUnit) 
        {
            _treatmentUnit = treatmentUnit;
        }
        
        /// <summary>
        /// Copies the treatment unit to the clipboard.
        /// </summary>
        public override void Do()
        {
            CopyTreatmentUnitToClipboard(_treatmentUnit);
        }

        /// <summary>
        /// Copies the given treatment unit as text to clipboard.
        /// </summary>
        /// <param name="treatmentUnit"></param>
        protected static void CopyTreatmentUnitToClipboard(TreatmentUnit treatmentUnit)
        {
            // A null unit leaves the clipboard unchanged.
            if (treatmentUnit == null)
                return;

            StringBuilder str = new StringBuilder();

            // Headings
            str.Append("TU Guid\t");
            str.Append("TU Desc\t");
            str.Append("Cell Guid\t");
            str.Append("Ref unit Guid\t");
            str.Append("Cell Desc\t");
            str.Append("Original Id\t");
            str.Append("Species\t");
            str.Append("East coord\t");
            str.Append("North coord\t");
            // Periods include CurrentPeriod itself: with CurrentPeriod 2 there are 3 period
            // blocks, so 9 + 3 × 15 = 54 columns.
            for (int i = 0; i <= treatmentUnit.CurrentPeriod; i++)
            {
                str.AppendFormat("Diameter {0}\t", i);
                str.AppendFormat("Age BH {0}\t", i);
                str.AppendFormat("Age Tot {0}\t", i);
                str.AppendFormat("Height {0}\t", i);
                str.AppendFormat("Volume {0}\t", i);
                str.AppendFormat("Growth {0}\t", i);
                str.AppendFormat("Mortality {0}\t", i);
                str.AppendFormat("Weight bef {0}\t", i);
                str.AppendFormat("Weight aft {0}\t", i);
                str.AppendFormat("Cat bef {0}\t", i);
                str.AppendFormat("Cat aft {0}\t", i);
                str.AppendFormat("Type bef {0}\t", i);
                str.AppendFormat("Type aft {0}\t", i);
                str.AppendFormat("CropTree bef {0}\t", i);
                // The last heading of a block has no tab. The next line adds a tab between blocks
                // or a CRLF after the final block, so no row ends in a trailing tab.
                str.AppendFormat("CropTree aft {0}", i);
                str.Append(i == treatmentUnit.CurrentPeriod ? "\r\n" : "\t");
            }

            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                foreach (Tree tree in predictionUnit.Trees)
                {
                    // tu info
                    str.AppendFormat("{0}\t", treatmentUnit.OriginalTreatmentUnitGuid);
                    str.AppendFormat("{0}\t", treatmentUnit.Description);
                    str.AppendFormat("{0}\t", predictionUnit.CellGuid);
                    str.AppendFormat("{0}\t", predictionUnit.ReferenceUnitGuid);
                    // The prediction unit's site description, which fills the 'Cell Desc' column.
                    str.AppendFormat("{0}\t", predictionUnit.SiteData.Description);

                    // tree info
                    str.AppendFormat("{0}\t", tree.OriginalId);
                    str.AppendFormat("{0}\t", tree.Species);
                    // Missing GPS coordinates become empty cells. Numbers here and below are
                    // formatted with the current culture.
                    str.AppendFormat("{0}\t", tree.IsGPSEastNull() ? "" : tree.GPSEast.ToString());
                    str.AppendFormat("{0}\t", tree.IsGPSNorthNull() ? "" : tree.GPSNorth.ToString());
                    // Each per-tree array is indexed 0 through CurrentPeriod, so every array needs
                    // at least CurrentPeriod + 1 entries.
                    for (int i = 0; i <= treatmentUnit.CurrentPeriod; i++)
                    {
                        str.AppendFormat("{0}\t", tree.DiameterArray[i]);
                        str.AppendFormat("{0}\t", tree.AgeBHArray[i]);
                        str.AppendFormat("{0}\t", tree.AgeTotalArray[i]);
                        str.AppendFormat("{0}\t", tree.HeightArray[i]);
                        str.AppendFormat("{0}\t", tree.VolumeArray[i]);
                        str.AppendFormat("{0}\t", tree.GrowthArray[i]);
                        str.AppendFormat("{0}\t", tree.MortalityArray[i]);
                        // The 'Weight bef' and 'Weight aft' columns carry StemsArray and
                        // StemsResidualArray, matched to the headings by position.
                        str.AppendFormat("{0}\t", tree.StemsArray[i]);
                        str.AppendFormat("{0}\t", tree.StemsResidualArray[i]);
                        str.AppendFormat("{0}\t", tree.TreeCategoryArray[i]);
                        str.AppendFormat("{0}\t", tree.TreeCategoryResidualArray[i]);
                        str.AppendFormat("{0}\t", tree.TreeTypeArray[i]);
                        str.AppendFormat("{0}\t", tree.TreeTypeResidualArray[i]);
                        str.AppendFormat("{0}\t", tree.CropTreeProbablityArray[i]);
                        str.AppendFormat("{0}", tree.CropTreeProbablityResidualArray[i]);
                        str.Append(i == treatmentUnit.CurrentPeriod ? "\r\n" : "\t");
                    }
                }
            }

            // Passing true keeps the text on the clipboard after the application exits.
            Clipboard.SetDataObject(str.ToString(), true);
        }
    }
}
