/*
 * Projects an area of a forest database to a later date with the user: the projection dialog asks
 * for the date, the name of the new area and the treatment proposals, and the area projector then
 * runs in a progress window. A cancel or an error is shown to the user. When the new area is made,
 * the user may remove the original area from the database; the guid of the new area is returned.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public static class InteractiveAreaProjector
    {
        /// <summary>
        /// Projects the area with the guid; null when the user cancels, the area is not found or
        /// the projection fails.
        /// </summary>
        public static Guid? Project(IWin32Window owner, IProject project, Guid? areaGuid, DBInfo forestDb)
        {
            if (areaGuid == null)
            {
                return null;
            }
            Area area = new ForestManager(forestDb).GetArea(areaGuid.Value, 1);
            if (area == null)
            {
                return null;
            }
            using (var dialog = new AreaProjectionDialog(area))
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return null;
                }
                var projector = new AreaProjector(project, forestDb, area, dialog.ProjectionDate, dialog.ProjectionName,
                    dialog.GetProposalsPerTreatmentUnits(), dialog.CopyMaps, dialog.RemoveOverstorey);
                using (var progress = new ProgressForm(projector))
                {
                    DialogResult result = progress.ShowDialog(owner);
                    if (result == DialogResult.Cancel)
                    {
                        MessageBox.Show(owner, Resources.ProjectAreaControlArea_projection_cancelled_text,
                            Resources.ProjectAreaControlArea_projection_cancelled_title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return null;
                    }
                    if (result == DialogResult.Abort)
                    {
                        MessageBox.Show(owner, Resources.ProjectAreaControlArea_projection_error_text + Environment.NewLine + progress.Error?.Message,
                            Resources.InteractiveAreaProjector_Area_Projection_Failed, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
                    }
                }
                MessageBox.Show(owner, Resources.InteractiveAreaProjector_The_area_was_created_successfully,
                    Resources.InteractiveAreaProjector_Area_Projection_Complete, MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (MessageBox.Show(owner, Resources.InteractiveAreaProjector_Would_you_like_to_remove_the_original,
                        Resources.InteractiveAreaProjector_Remove_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    using (var progress = new ProgressForm(new ForestManager(forestDb).GetDeleter(new AreaCollection { area })))
                    {
                        if (progress.ShowDialog(owner) == DialogResult.Abort)
                        {
                            new ErrorDialog(progress.Error, true).ShowDialog(owner);
                        }
                    }
                }
                return projector.AreaProduced;
            }
        }
    }
}
