/*
 * Shows read-only facts about the current treatment unit and its visual forest in two two-column
 * list views. Marked trees appear side by side in the right-hand list. The control listens to the
 * treatment manager, the forest manager and the project service. Any of their events leads to
 * UpdateInformation, which clears both lists and rebuilds them from the managers' current state.
 * The full constructor must be used for that wiring; the parameterless one only builds the
 * controls. Dispose unhooks every subscription that was made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class ViewTreeInfoUC : UserControl 
    {
        /// <summary>
        /// Set only by the full constructor, so it stays null when the designer constructor is used
        /// alone; Dispose checks for that.
        /// </summary>
        private IProjectService _projectService;

        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ListView lvwStandInfo;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chValue;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.ListView lvwTreeInfo;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.Container components;

        private VisualForestManager _visualForestManager;
        private TreatmentManager _treatmentManager;

        /// <summary>
        /// Chains to the parameterless constructor first, so the list views exist before
        /// SetManagers calls UpdateInformation and fills them.
        /// </summary>
        public ViewTreeInfoUC(VisualForestManager visualForestManager,TreatmentManager treatmentManager):this() {

            _projectService = Service<IProjectService>.Get();
            _projectService.ActiveProjectChanged += new EventHandler(_projectService_ActiveProjectChanged);
            SetManagers(visualForestManager, treatmentManager);
            
        
        }

        /// <summary>
        /// Subscribes to both managers and fills the lists at once. Calling it again adds handlers
        /// a second time and does not remove the earlier ones.
        /// </summary>
        public void SetManagers(VisualForestManager visualForestManager, TreatmentManager treatmentManager)
        {
            _visualForestManager = visualForestManager;
            _treatmentManager = treatmentManager;

            _treatmentManager.TreatmentUnitChanged += new EventHandler<TreatmentManager.TreatmentUnitEventArgs>(TreatmentManager_TreatmentUnitChanged);
            _visualForestManager.VisualForestChanged += new VisualForestManager.VisualForestChangedHandler(VisualForestManager_VisualForestChanged);

            // Fills the lists right away instead of waiting for the first change event from either
            // manager.
            UpdateInformation();
        }

        /// <summary>
        /// Builds the child controls only. With no managers set, UpdateInformation clears the lists
        /// and returns.
        /// </summary>
        public ViewTreeInfoUC()
        {
            InitializeComponent();
        }

        void VisualForestManager_VisualForestChanged(object sender, VisualForestEventArgs e)
        {
            // Forest changes may arrive off the UI thread, so the call is re-posted to the
            // control's thread before the lists are touched.
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the same handler with the same arguments and returns at once.
                // On the UI thread InvokeRequired is false, so the second pass reaches
                // UpdateInformation.
                this.BeginInvoke(new VisualForestManager.VisualForestChangedHandler(VisualForestManager_VisualForestChanged), new object[] {sender,e});
                return;             
            }
            UpdateInformation();

        }

        /// <summary>
        /// Unlike the forest handler, this calls UpdateInformation directly on whichever thread
        /// raises the event.
        /// </summary>
        void TreatmentManager_TreatmentUnitChanged(object sender, TreatmentManager.TreatmentUnitEventArgs e)
        {
            UpdateInformation();
        }

        /// <summary>
        /// Unhooks from the managers and the project service so that they no longer hold this
        /// control alive or call into it after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The handlers are removed with new delegates to the same methods; delegate equality
            // matches them to the ones added in SetManagers.
            if (_treatmentManager != null)
            {
                _treatmentManager.TreatmentUnitChanged -= new EventHandler<TreatmentManager.TreatmentUnitEventArgs>(TreatmentManager_TreatmentUnitChanged);
                _treatmentManager = null;
            }

            if (_visualForestManager != null)
            {
                _visualForestManager.VisualForestChanged -= new VisualForestManager.VisualForestChangedHandler(VisualForestManager_VisualForestChanged);
                _visualForestManager = null;
            }

            if (_projectService != null)
            {
                _projectService.ActiveProjectChanged -= new EventHandler(_projectService_ActiveProjectChanged);
                _projectService = null;
            }

            // Runs after the unhooking, so the base disposal happens with no manager still
            // pointing at this control.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Most sizes, docking and texts come from the resource file through ApplyResources. The
        /// SizeChanged hooks set the value column widths.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewTreeInfoUC));
            this.panelRight = new System.Windows.Forms.Panel();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.lvwStandInfo = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chValue = new System.Windows.Forms.ColumnHeader();
            this.labelHeader = new System.Windows.Forms.Label();
            this.lvwTreeInfo = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRight
            // 
            resources.ApplyResources(this.panelRight, "panelRight");
            this.panelRight.Name = "panelRight";
            // 
            // panelLeft
            // 
            resources.ApplyResources(this.panelLeft, "panelLeft");
            this.panelLeft.Name = "panelLeft";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.lvwStandInfo);
            this.splitContainer1.Panel1.Controls.Add(this.labelHeader);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.lvwTreeInfo);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            // 
            // lvwStandInfo
            // 
            this.lvwStandInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chValue});
            resources.ApplyResources(this.lvwStandInfo, "lvwStandInfo");
            this.lvwStandInfo.FullRowSelect = true;
            this.lvwStandInfo.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvwStandInfo.MinimumSize = new System.Drawing.Size(200, 0);
            this.lvwStandInfo.Name = "lvwStandInfo";
            this.lvwStandInfo.UseCompatibleStateImageBehavior = false;
            this.lvwStandInfo.View = System.Windows.Forms.View.Details;
            this.lvwStandInfo.SizeChanged += new System.EventHandler(this.lvwStandInfo_SizeChanged);
            // 
            // chName
            // 
            resources.ApplyResources(this.chName, "chName");
            // 
            // chValue
            // 
            resources.ApplyResources(this.chValue, "chValue");
            // 
            // labelHeader
            // 
            resources.ApplyResources(this.labelHeader, "labelHeader");
            this.labelHeader.Name = "labelHeader";
            // 
            // lvwTreeInfo
            // 
            this.lvwTreeInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            resources.ApplyResources(this.lvwTreeInfo, "lvwTreeInfo");
            this.lvwTreeInfo.FullRowSelect = true;
            this.lvwTreeInfo.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvwTreeInfo.MinimumSize = new System.Drawing.Size(200, 0);
            this.lvwTreeInfo.Name = "lvwTreeInfo";
            this.lvwTreeInfo.UseCompatibleStateImageBehavior = false;
            this.lvwTreeInfo.View = System.Windows.Forms.View.Details;
            this.lvwTreeInfo.SizeChanged += new System.EventHandler(this.lvwTreeInfo_SizeChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ViewTreeInfoUC
            // 
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelRight);
            this.Name = "ViewTreeInfoUC";
            resources.ApplyResources(this, "$this");
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Rebuilds both lists from scratch on every call. If the managers, the treatment unit or
        /// the forest are missing, the lists are simply left empty.
        /// </summary>
        public void UpdateInformation()
        {
            // Both lists are cleared before the early returns below, so missing data shows as
            // empty lists rather than stale rows.
            lvwStandInfo.Items.Clear();
            lvwTreeInfo.Items.Clear();

            if (_treatmentManager == null || _visualForestManager == null)
                return;

            if (_treatmentManager.TreatmentUnit == null)
                return;

            if (_visualForestManager.VisualForest == null)
                return;

            bool showTreeInfo = false;
            lvwStandInfo.Enabled = true;

            Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit tu = _treatmentManager.TreatmentUnit;

            // Counts every visual tree, whether or not it is selected or marked for info.
            int visualTreesCount = _visualForestManager.VisualForest.VisualTrees.Count;

            int selectedTreesCount = 0;
            double selectedBasalArea = 0;
            List<VisualTree> infoTreeList = new List<VisualTree>();
            foreach (VisualTree vt in _visualForestManager.VisualForest.VisualTrees)
            {
                if (vt.Selected)
                {
                    selectedTreesCount++;
                    // Selected trees are expected to carry a Tree. Only the info check below tests
                    // for null.
                    selectedBasalArea += vt.Tree.BasalArea;
                }
                // A tree can be both selected and marked for info, and then it counts in both
                // places.
                if (vt.InfoObject && vt.Tree!=null)
                {
                    infoTreeList.Add(vt);
                }
            }

            // Basal area is summed per tree and multiplied by 0.0001, which reads as cm² to m²,
            // then divided by the stand area in hectares. For example, 5000 × 0.0001 = 0.5, and
            // 0.5 / 2 ha gives 0.25 m²/ha. An area of zero gives infinity or NaN.
            selectedBasalArea = selectedBasalArea * 0.0001;
            selectedBasalArea = selectedBasalArea / tu.Area;


            // Rows are added in display order, so moving a line moves its row in the list.
            lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Description:", tu.Description }));
            lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Id:", tu.OriginalTreatmentUnitGuid.ToString() }));
            lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Area (ha):", tu.Area.ToString("#0.00") }));
            lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Dom Species:", tu.Before.DominantSpecies.ToString() }));
            lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Site Index Species:", tu.SiteData.SiteIndexSpecies.ToString() }));
            lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Site Index (m):", tu.Before.SiteIndex.ToString("#0.0") }));

            // The plot count comes from the original treatment unit, not the current one, and the
            // row is omitted when there is none.
            if (_treatmentManager.OriginalTreatmentUnit != null)
            {
                lvwStandInfo.Items.Add(new ListViewItem(new string[] { "No of plots:", _treatmentManager.OriginalTreatmentUnit.PredictionUnits.Count.ToString() }));
            }

            // Historic treatment rows are collected here and added to the list only after the
            // stand rows, under their own heading.
            List<ListViewItem> lvi = new List<ListViewItem>();
            // Site rows and historic treatments appear only when the unit has at least one plot.
            if (tu.PredictionUnits.Count > 0)
            {
                //note only take the first visual plot
                Teldevex.Heureka.DomainLayer.Forest.PredictionUnit vplot = tu.PredictionUnits[0];
                lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Latitude:", vplot.SiteData.Latitude.ToString("#0.0") }));
                lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Altitude (m):", vplot.SiteData.Altitude.ToString("#0") }));
                lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Moisture Type:", vplot.SiteData.SoilMoistCode.ToString() }));
                lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Vegetation Type:", vplot.SiteData.VegetationTypeCode.ToString() }));

                //this was added as part of req to show a list of most recent db treatments
                for (int index = 0; index >= -5; index--)
                {
                    // The loop looks up indexes 0, -1, -2, -3, -4 and -5, six lookups in all. Each
                    // database treatment found becomes one row.
                    foreach (Teldevex.Heureka.DomainLayer.Forest.Treatment tmt in vplot.PreviousTreatments[index])
                    {
                        //just add db treatments for now
                        if(tmt.DataBaseOrigin)
                        {
                            // The name column is left blank and the index is kept in the text. A
                            // treatment found at index -2 shows as its type followed by [-2].
                            lvi.Add(new ListViewItem(new string[] { "" , tmt.TreatmentType.ToString() + " [" + index.ToString() + "]" })); 
                        }
                    }
                }
            }
            // Period and tree count rows follow the plot rows whether or not any plot exists.
            lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Time period:", tu.CurrentPeriod.ToString() }));
            lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Visual trees:", visualTreesCount.ToString() }));

            // Both selection rows are skipped when nothing is selected, so the per-hectare figure
            // only shows for at least one selected tree.
            if (selectedTreesCount > 0)
            {
                lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Selected trees:", selectedTreesCount.ToString() }));
                lvwStandInfo.Items.Add(new ListViewItem(new string[] { "Selected basal area (m2/ha):", selectedBasalArea.ToString("#0.00") }));
            }

            // An empty row separates the stand facts from the historic treatments block.
            lvwStandInfo.Items.Add(new ListViewItem(""));
            if (lvi.Count == 0)
            {
                lvwStandInfo.Items.Add(new ListViewItem("No historic treatments"));
            }
            else
            {
                lvwStandInfo.Items.Add(new ListViewItem("Historic treatments:"));
                lvwStandInfo.Items.AddRange(lvi.ToArray());
            }

            if (infoTreeList.Count > 0)
            {
                showTreeInfo = true;

                List<Dictionary<string, string>> infoTreesList = new List<Dictionary<string, string>>();
                foreach (VisualTree vt in infoTreeList)
                {
                    infoTreesList.Add(getTreeProperties(vt));
                }

                // One label column plus one column per marked tree is needed. With three marked
                // trees and the two designer columns, two columns are added, giving four. New
                // columns copy column 1's width. Columns added earlier remain when fewer trees are
                // marked later.
                while (lvwTreeInfo.Columns.Count < infoTreesList.Count + 1)
                    lvwTreeInfo.Columns.Add(string.Empty, lvwTreeInfo.Columns[1].Width);

                // Row labels come from the first info tree's keys. Every dictionary from
                // getTreeProperties has the same keys, so each marked tree adds one value column
                // per row.
                foreach (string key in infoTreesList[0].Keys)
                {
                    // Each row holds the label, then that property's value for every marked tree
                    // in list order.
                    List<string> listStr = new List<string>();

                    listStr.Add(key);
                    foreach (Dictionary<string, string> dictionary in infoTreesList)
                        listStr.Add(dictionary[key]);
                    lvwTreeInfo.Items.Add(new ListViewItem(listStr.ToArray()));
                }
            }

            // Disabled and collapsed together, so the stand list takes the full width when no tree
            // is marked.
            lvwTreeInfo.Enabled = showTreeInfo;
            // The tree panel is collapsed whenever no tree is marked for info.
            splitContainer1.Panel2Collapsed = !showTreeInfo;

        }

        /// <summary>
        /// Builds one label-to-text map for a marked tree. The caller only passes trees whose Tree
        /// is non-null. Each call adds the same labels in the same sequence, which lets
        /// UpdateInformation use one tree's keys for all rows.
        /// </summary>
        private Dictionary<string, string> getTreeProperties(VisualTree infoTree)
        {
            Teldevex.Heureka.DomainLayer.Forest.Tree tree = infoTree.Tree;

            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            dictionary.Add("Tree Id:", tree.TreeGuid.ToString());
            dictionary.Add("Original Id:", tree.OriginalId.ToString());
            dictionary.Add("Plot Id:", tree.PredictionUnit.PredictionUnitGuid.ToString());
            dictionary.Add("Plot Description:", tree.PredictionUnit.SiteData.Description);
            dictionary.Add("Species Group: ", tree.SpeciesGroup.ToString());
            dictionary.Add("Species Code: ", tree.Species.ToString());
            dictionary.Add("Type: ", tree.TreeTypeResidual.ToString());
            dictionary.Add("Category: ", tree.TreeCategoryResidual.ToString());
            // Stems are rounded to 2 decimals and the size values to 1; the ages are rounded to
            // whole numbers.
            dictionary.Add("Stems: ", Math.Round(tree.StemsResidual, 2).ToString());
            dictionary.Add("Diameter:", Math.Round(tree.Diameter, 1) + " cm");
            dictionary.Add("AgeBh:", Math.Round(tree.AgeBH).ToString());
            dictionary.Add("AgeTotal:", Math.Round(tree.AgeTotal).ToString());
            dictionary.Add("Height:", Math.Round(tree.Height, 1) + " dm");
            dictionary.Add("Volume: ", Math.Round(tree.Volume, 1) + " dm3");
            // The map position is local to the forest frame. Adding the plot's east and north
            // coordinates gives the absolute position, and a missing coordinate counts as 0.
            float x = infoTree.Stem.Center.X;
            float y = infoTree.Stem.Center.Y;
            dictionary.Add("Map Position:", "[" + Math.Round(x, 2) + ";" + Math.Round(y, 2) + "]");
            // For example, a local x of 12.3 and an east coordinate of 650000 give 650012.3, shown
            // rounded as 650012.
            x += (float)((infoTree.Tree.PredictionUnit.SiteData.EastCoordinate != null) ? infoTree.Tree.PredictionUnit.SiteData.EastCoordinate : 0);
            y += (float)((infoTree.Tree.PredictionUnit.SiteData.NorthCoordinate != null) ? infoTree.Tree.PredictionUnit.SiteData.NorthCoordinate : 0);
            dictionary.Add("GPS Position:", "[" + Math.Round(x) + ";" + Math.Round(y) + "]");
            return dictionary;
        }

        /// <summary>
        /// The ListView MinimumSize is 200 wide, so the value column keeps at least 70. A list 330
        /// wide gives a value column of 200.
        /// </summary>
        private void lvwStandInfo_SizeChanged(object sender, EventArgs e)
        {
            // The value column takes the width left after a fixed 130 for the name column.
            lvwStandInfo.Columns[1].Width = lvwStandInfo.Width - 130;

        }

        /// <summary>
        /// Resizing is skipped while the list is hidden, as it is when the tree panel is collapsed.
        /// </summary>
        private void lvwTreeInfo_SizeChanged(object sender, EventArgs e)
        {
            if (lvwTreeInfo.Visible)
            {
                lvwTreeInfo.Columns[1].Width = lvwTreeInfo.Width - 130;
            }
        }

        /// <summary>
        /// A project switch rebuilds the lists from the same managers.
        /// </summary>
        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            UpdateInformation();
        }
    }
}
