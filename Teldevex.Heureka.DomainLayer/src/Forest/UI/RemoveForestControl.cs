/*
 * Removes the forest data of selected areas, and of all their sub-areas, from the active project's
 * forest database after the user confirms. The constructor binds to the active project's analysis
 * area and refuses to build when that area has no usable forest database. RemoveForests expands
 * the selection into a flat list and runs the forest manager's deleter on it inside a progress
 * form. When the deleter finishes normally, those areas are removed from the project analysis
 * area and both the project area and the disconnected area passed in are refreshed, so views built
 * on either reflect the deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.ComponentModel;

using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Properties;


namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    /// <summary>
    /// Control for removing forest
    /// </summary>
    public class RemoveForestControl
    {
        /// <summary>
        /// AnalysisArea from ActiveProject
        /// </summary>
        private readonly AnalysisArea _projectAnalysisArea;
        /// <summary>
        /// Disconnected AnalysisArea
        /// </summary>
        private readonly AnalysisArea _disconnectedAnalysisArea;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="disconnectedAnalysisArea">AnalysisArea not connected to a Project</param>
        public RemoveForestControl(AnalysisArea disconnectedAnalysisArea)
        {
            _disconnectedAnalysisArea = disconnectedAnalysisArea;
            // get the ProjectAnalysisArea
            IProject pr = Service<IProjectService>.Get().ActiveProject;
            // If the project holds no AnalysisArea item, this gives null, which the check below
            // rejects.
            _projectAnalysisArea = (AnalysisArea)pr.GetItem(typeof(AnalysisArea));

            // Fails with a configuration error when there is no analysis area, no forest database,
            // or a provider of None.
            if (_projectAnalysisArea?.ForestDb == null
                || _projectAnalysisArea.ForestDb.Provider == DbProvider.Unknown)
            {
                throw new HeurekaConfigurationErrorException(Resources.RemoveForestDialog_loadAnalysisArea_msg_ForestDbNotSet);
            }
        }

        /// <summary>
        /// Remove forest of the selected area
        /// </summary>
        /// <param name="area">Selected area</param>
        public void RemoveForest(Area area)
        {
            // Wraps the single area so both entry points share the confirmation and deletion path.
            // A null area ends at the no-selection message.
            RemoveForests(new List<Area>(1){area});
        }

        /// <summary>
        /// Remove forest of the selected areas
        /// </summary>
        /// <param name="areas">Selected areas</param>
        public void RemoveForests(IList<Area> areas)
        {
            // A null list, an empty list, or a list holding only nulls shows an information
            // message and deletes nothing.
            if (areas == null 
                || (!areas.Any() || areas.All(area => area == null)) )
            {
                MessageBox.Show(Resources.RemoveForestDialog_msg_NoAreaSelected, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // prepare a question
            StringBuilder sb = new StringBuilder();
            // Builds text such as "Areas 'North' 'South'" followed by the confirmation resource;
            // null entries are left out of the listing.
            sb.Append(areas.Count() > 1 ? "Areas" : "Area");
            foreach (Area area in areas)
            {
                if (area != null)
                    sb.Append(" '" + area.Description + "'");
            }
            sb.AppendLine(Resources.RemoveForestDialog_removeSelected_AskIfContinuePermanentDelete);

            // make sure user wants to delete it
            DialogResult dr = MessageBox.Show(sb.ToString(), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dr != DialogResult.Yes)
                return;

            // start deleting
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Parents come before their descendants. An area selected together with one of its
                // ancestors is added once for each path that reaches it.
                IList<Area> collectAreaList = new List<Area>();
                foreach (var area in areas)
                {
                    if (area != null)
                        addAreas(area, collectAreaList);
                }
                AreaCollection areaCollection = new AreaCollection();
                areaCollection.AddRange(collectAreaList);

                // The progress form runs the deleter. Cancel and Abort each return without
                // refreshing and without the completion message; the deleter rolls back, so the
                // areas stay in the project analysis area.
                using (ProgressForm frm = new ProgressForm(_projectAnalysisArea.GetForestManager().GetDeleter(areaCollection) ))
                {
                    DialogResult res = frm.ShowDialog();
                    if (res == DialogResult.Cancel)
                    {
                        // A cancel is logged with a timestamp to the General output pane before
                        // the user is told.
                        OutputWindowPane pane = OutputWindow.Instance.GetPane("General");
                        pane.Activate();
                        pane.OutputString(string.Format(Resources.RemoveForestDialog_paneMsg_DeleteCancelledByUserWithParam, DateTime.Now));
                        MessageBox.Show(Resources.RemoveForestDialog_msg_DeleteCancelledByUser, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    else if (res == DialogResult.Abort)
                    {
                        // Abort means the deleter failed, so the form's Error is shown.
                        ErrorDialog dlg = new ErrorDialog(frm.Error, true);
                        dlg.ShowDialog();
                        return;
                    }
                }
                // Reached only when the progress form closed with neither Cancel nor Abort. Only
                // then are the deleted areas taken out of the project analysis area.
                _projectAnalysisArea.RemoveAreas(collectAreaList);
                _projectAnalysisArea.Refresh();
                _disconnectedAnalysisArea.Refresh();
                MessageBox.Show(Resources.RemoveForestDialog_msg_RemovalCompleted, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {
                // Any exception from the steps above is shown to the user instead of propagating.
                ErrorDialog dlg = new ErrorDialog(ex, true);
                dlg.ShowDialog();
            }
            finally
            {
                // Restores the cursor on every exit path, including the early returns.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Depth-first, parent before children: for area A with children B and C, where B has child
        /// D, the list gets A, B, D, C.
        /// </summary>
        private static void addAreas(Area area, IList<Area> list)
        {
            list.Add(area);
            
            foreach (Area childArea in area.Children)
            {
                addAreas(childArea, list);
            }
        }
    }
}
