/*
 * Lets the user pick a simulation, one of its treatment units and an alternative from a
 * three-level tree, and choose result properties in an embedded SelectPropertiesControl. Root
 * nodes carry a Simulation in Tag, their children a treatment unit Guid and the leaves an int
 * alternative number. The OK handler reads the choice back from these tags by walking up from the
 * selected leaf. Treatment unit and alternative nodes are built on first expand, and whenever the
 * current simulation changes, the property tree is rebuilt from that simulation's result types.
 * When an alternative was chosen beforehand, the tree pane is hidden and only properties are
 * picked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class SelectAlternativeDialog : HeurekaForm
    {
        /// <summary>
        /// Alternative, treatment unit and description are set only by the OK handler while the
        /// tree is in use; otherwise they keep -1, Guid.Empty and an empty string.
        /// </summary>
        private int _selectedAlternative;
        private Guid _selectedTreatmentUnit;
        private string _selectedTreatmentUnitDescription;
        private Simulation _selectedSimulation;

        private bool _alternativeAlreadySelected;
        /// <summary>
        /// Added to the result variables alongside each simulation's own result types, so
        /// properties of these types are always offered.
        /// </summary>
        private static readonly Type[] _alwaysIncludedTypes = new[] {typeof (TreatmentUnit), typeof (StandObjectData), typeof (SiteData), typeof(TreatmentUnitExternalData)};

        public SelectAlternativeDialog(bool alternativeAlreadySelected, bool displayTreatmentUnit = false,
            bool onlyGeneratedResults = false)
        {
            InitializeComponent();
            selectPropertiesControl1.MovePresetButtons(2);

            this._selectedSimulation = null;

            this._selectedAlternative = -1;
            this._selectedTreatmentUnit = System.Guid.Empty;
            this._selectedTreatmentUnitDescription = string.Empty;

            _alternativeAlreadySelected = alternativeAlreadySelected;
            // Key passed to the properties control for storing the last selection; callers can
            // replace it through StoreIdentifier.
            selectPropertiesControl1.StoreIdentifier = "SelectAlternative";

            selectPropertiesControl1.ResultControl.Types |=
                Forest.ResultCollection.AllowedTypes.IncludeUserMortalityClasses;

            // Gives property selection the always-included types before any simulation is chosen;
            // choosing a simulation later clears and replaces this list.
            if (displayTreatmentUnit)
            {
                foreach (Type type in _alwaysIncludedTypes)
                {
                    this.ResultControl.ResultVariables.Add(type);
                }
            }

            ResultConfiguration config = ResultConfiguration.GetResultConfiguration();

            // With no configuration, or with neither strategic nor tactical simulations, the
            // dialog marks itself Abort and returns early, so callers can see Abort in
            // DialogResult before showing it; the generated-results flag and tree collapse below
            // are then skipped.
            if (config == null || config.SimulationManager == null || (!config.SimulationManager.StrategicSimulations.Any() && !config.SimulationManager.TacticalSimulations.Any()))
            {
                this.DialogResult = DialogResult.Abort;
                return;
            }

            if (alternativeAlreadySelected)
            {
                okButton.Enabled = true;

                // The properties pane width is read before the tree pane collapses, then used as
                // the whole form width so the form shrinks to the properties alone.
                int controlWidth = this.splitContainer1.Panel2.Size.Width;

                this.splitContainer1.Panel1Collapsed = true;

                this.Width = controlWidth;
                this.Text = "Select Results";

            }
            else
            {
                // OK stays disabled until an alternative leaf is selected; treeView1_AfterSelect
                // turns it on.
                okButton.Enabled = false;

                // Only strategic simulations are listed. Each gets a placeholder child with no Tag
                // so the expand arrow shows; treeView1_BeforeExpand recognises it by that null Tag
                // and replaces it.
                foreach (Simulation simulation in config.SimulationManager.StrategicSimulations)
                {
                    TreeNode node = new TreeNode();
                    node.Text = String.Format("{0} ({1})", simulation.SimulationNo, simulation.SimulationDate.ToShortDateString());
                    node.Tag = simulation;
                    node.Nodes.Add("Dummy");
                    node.Collapse();
                    treeView1.Nodes.Add(node);
                }
            }
            this.selectPropertiesControl1.ResultControl.ShowOnlyGeneratedResults = onlyGeneratedResults;
            treeView1.CollapseAll();
        }

        public ResultControl ResultControl
        {
            get { return selectPropertiesControl1.ResultControl; }
        }

        public int SelectedAlternative
        {
            get { return this._selectedAlternative; }
        }

        public Guid SelectedTreatmentUnit
        {
            get { return this._selectedTreatmentUnit; }
        }

        public string SelectedTreatmentUnitDescription
        {
            get { return this._selectedTreatmentUnitDescription; }
        }

        public Simulation SelectedSimulation
        {
            get
            {
                return _selectedSimulation;
            }
            set
            {
                // Value must not be null, as its ResultTypes and SelectedProperties are read. All
                // result variables are replaced with the simulation's types plus the
                // always-included ones, then the property tree is rebuilt from that simulation's
                // stored selection.
                this._selectedSimulation = value;

                List<Type> resultTypes = new List<Type>(this._selectedSimulation.ResultTypes);
                resultTypes.AddRange(_alwaysIncludedTypes);
                this.selectPropertiesControl1.ResultControl.ResultVariables.Clear();
                this.selectPropertiesControl1.ResultControl.ResultVariables.Add(resultTypes);

                this.selectPropertiesControl1.ResultControl.BuildTree(this._selectedSimulation.SelectedProperties);
                this.selectPropertiesControl1.ResultControl.RefreshUserNodeNames(this._selectedSimulation);
            }
        }

        public string StoreIdentifier
        {
            get => selectPropertiesControl1.StoreIdentifier;
            set => selectPropertiesControl1.StoreIdentifier = value;
        }

        /// <summary>
        /// Returns, for each property currently ticked for the given result type, the species
        /// groups chosen for it.
        /// </summary>
        public IDictionary<System.Reflection.PropertyInfo, System.Collections.Generic.IList<Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode>> GetSelectedProperties(Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType treatmentUnitResultType)  {
            return selectPropertiesControl1.ResultControl.GetSelectedProperties(treatmentUnitResultType);
        }

        /// <summary>
        /// Reads the selection last saved under storeIdentifier without needing a dialog instance.
        /// </summary>
        public static IDictionary<System.Reflection.PropertyInfo, System.Collections.Generic.IList<Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode>> GetLastSelectedProperties(Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType treatmentUnitResultType, string storeIdentifier)  {
            return SelectPropertiesControl.GetLastSelectedProperties(treatmentUnitResultType, storeIdentifier);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // While the tree is in use, OK is enabled only when an int-tagged leaf is selected, so
            // that node, its parent and its grandparent are the alternative, treatment unit and
            // simulation.
            if (!_alternativeAlreadySelected)
            {
                this._selectedAlternative = (int) treeView1.SelectedNode.Tag;
                this._selectedTreatmentUnit = (Guid) treeView1.SelectedNode.Parent.Tag;
                this._selectedTreatmentUnitDescription = treeView1.SelectedNode.Parent.Text;
                this._selectedSimulation = (Simulation) treeView1.SelectedNode.Parent.Parent.Tag;
            }
            // Saves the property selection before closing so a later dialog with the same store
            // identifier can restore it.
            this.selectPropertiesControl1.SaveLastSelection();

            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag is int)
                okButton.Enabled = true;
            else
                okButton.Enabled = false;

            // Finds the owning simulation from the selected node's depth: the grandparent of an
            // alternative, the parent of a treatment unit, or the node itself.
            Simulation simulation = null;
            if (e.Node.Tag is int)
            {
                simulation = (Simulation)treeView1.SelectedNode.Parent.Parent.Tag;
            }
            else if (e.Node.Tag is Simulation)
            {
                simulation = (Simulation) e.Node.Tag;
            }
            else if (e.Node.Tag is System.Guid)
            {
                simulation = (Simulation)treeView1.SelectedNode.Parent.Tag;
            }

            // Reassigns only on change, since the setter clears and rebuilds the whole property
            // tree; moving between alternatives of one simulation keeps the current ticks.
            if (simulation != null && simulation != this._selectedSimulation)
            {
                SelectedSimulation = simulation;
            }
        }

        private void treeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only simulation nodes need filling; treatment unit nodes already hold their
            // alternatives.
            Simulation simulation = e.Node?.Tag as Simulation;

            if (simulation == null)
                return;

            // A single child with a null Tag is the constructor's placeholder, so the children are
            // built on the first expand only.
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
            {
                //Remove dummy
                e.Node.Nodes.Clear();
           
                // Maps each treatment unit Guid to its alternative numbers; every unit from
                // GetTreatmentUnitData must have a key here, or the indexer below throws
                // KeyNotFoundException.
                Dictionary<Guid, List<int>> alternatives = simulation.GetAlternatives();

                // sort by description and add _ and a number as an unique ID at the end if there are duplicates.
                SortedDictionary<string, Guid> sortedDescriptions = new SortedDictionary<string, Guid>();
                foreach (BaseLayer.Database.ResultDb.Models.TreatmentUnitResultEntity tuResults in simulation.GetTreatmentUnitData())
                {
                    Guid tuGuid = tuResults.TreatmentUnitGuid;
                    string text = tuResults.Description;

                    int id = 1;
                    // Suffixes build on the already-suffixed text: three units described as A
                    // become A, A_1 and A_1_2, keeping every key distinct.
                    while (sortedDescriptions.ContainsKey(text))
                        text = $"{text}_{id++}";

                    sortedDescriptions.Add(text, tuGuid);
                }

                // SortedDictionary enumerates in key order, so units appear sorted by their
                // possibly suffixed description.
                foreach(var values in sortedDescriptions)
                {
                    TreeNode tuNode = new TreeNode();
                    tuNode.Tag = values.Value;
                    tuNode.Text = values.Key;

                    e.Node.Nodes.Add(tuNode);

                    List<int> alts = alternatives[values.Value];
                    // Alternatives are listed in ascending numeric order.
                    alts.Sort();

                    foreach (int alt in alts)
                    {
                        TreeNode altNode = new TreeNode();
                        altNode.Text = alt.ToString();
                        altNode.Tag = alt;
                        tuNode.Nodes.Add(altNode);
                    }
                }

            }

            // Runs on every expand of a simulation node, but the property tree is rebuilt only when
            // the simulation changes and no alternative is selected, so ticks and OK's choice hold.
            if (simulation != this._selectedSimulation && !(treeView1.SelectedNode?.Tag is int))
                this.SelectedSimulation = simulation;

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectAlternativeDialog));
            panel1 = new System.Windows.Forms.Panel();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            treeView1 = new System.Windows.Forms.TreeView();
            label1 = new System.Windows.Forms.Label();
            selectPropertiesControl1 = new Teldevex.Heureka.DomainLayer.Forest.UI.SelectPropertiesControl();
            label2 = new System.Windows.Forms.Label();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(okButton);
            panel1.Controls.Add(cancelButton);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;
            // 
            // splitContainer1
            // 
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(treeView1);
            splitContainer1.Panel1.Controls.Add(label1);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(selectPropertiesControl1);
            splitContainer1.Panel2.Controls.Add(label2);
            // 
            // treeView1
            // 
            resources.ApplyResources(treeView1, "treeView1");
            treeView1.Name = "treeView1";
            treeView1.BeforeExpand += treeView1_BeforeExpand;
            treeView1.AfterSelect += treeView1_AfterSelect;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // selectPropertiesControl1
            // 
            resources.ApplyResources(selectPropertiesControl1, "selectPropertiesControl1");
            selectPropertiesControl1.Name = "selectPropertiesControl1";
            selectPropertiesControl1.StoreIdentifier = null;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // SelectAlternativeDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Controls.Add(panel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SelectAlternativeDialog";
            ShowIcon = false;
            Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Silver;
            panel1.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ResumeLayout(false);
        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Label label1;
        private SelectPropertiesControl selectPropertiesControl1;
        private Label label2;
        #endregion
    }
}
