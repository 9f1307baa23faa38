/*
 * Shows the outcome of an inventory import as a dialog with two parts: a read-only text box
 * listing one count per counted item category, and a tree of report nodes. The constructor copies
 * the report's node hierarchy into the tree, tagging property nodes. A caller may then call
 * RemoveEmptyNodes to prune branches that hold no property node, which hides the tree's panel if
 * nothing is left. The counts are written in the Load handler, and the OK button closes the dialog
 * with an OK result.
 */
using Teldevex.Heureka.BaseLayer;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
    /// <summary>
    /// A dialog used when HeurekaPro presents the number of inventory data types that were imported and the default values that were used when
    /// imported data misses some properties.
    ///  
    /// </summary>
    public class InventoryImportReportDialog : Form
    {
        /// <summary>
        /// The various items we count during import and present in the report
        /// </summary>
        public enum CountedItems
        {
            TreatmentUnits, ReferenceUnits, Trees, TreeSamples, PlantsMain, PlantsBi, SitePositions, TreatmentHistories, CorrectionFactors,

        }

        //The report
        private InventoryImportReport _report;

        /// <summary>
        /// Constructor
        /// </summary>
        public InventoryImportReportDialog(InventoryImportReport report)
            : base()
        {
            // This must run before the tree is built, because treeView is only created here.
            this.InitializeComponent();

            // Kept so the Load handler can read the item counts later.
            _report = report;

            //Build the default values tree
            buildReportedPropertiesTree(report.ReportNodes);

        }
        

        /// <summary>
        /// Builds the tree presented in the UI
        /// </summary>
        /// <param name="nodes">The report nodes to show</param>
        private void buildReportedPropertiesTree(List<InventoryImportReport.ReportNode> nodes)
        {
            // Clearing first keeps a repeated build from adding the nodes twice.
            this.treeView.Nodes.Clear();

            addReportNodes(nodes, this.treeView.Nodes);

        }

        /// <summary>
        /// Inserts the report nodes below some tree node in the UI
        /// 
        /// Recursive
        /// </summary>
        private void addReportNodes(List<InventoryImportReport.ReportNode> nodesToInsert, TreeNodeCollection treeNodes)
        {
            // Copies depth-first and keeps the report's child order; each Children list must be
            // non-null because the recursion enumerates it.
            foreach (InventoryImportReport.ReportNode r in nodesToInsert)
            {
                //Add the node to the UI
                TreeNode node = new TreeNode(r.Text);
                if (r.IsProperty)
                {
                    // This tag is the only mark removeEmptyNodes uses to keep a leaf; every other
                    // node keeps a null Tag.
                    node.Tag = "property";
                }
                treeNodes.Add(node);
                addReportNodes(r.Children, node.Nodes);
                
            }
        }

        /// <summary>
        /// Call this to remove empty nodes that would result after properies have been set for a ReportTreeNode
        /// </summary>
        public void RemoveEmptyNodes()
        {
            // A parent left with no children after the pruning is itself removed in the same pass.
            removeEmptyNodes(this.treeView.Nodes);
            if (this.treeView.Nodes.Count == 0)
            {
                // With no node left there are no defaults to show, so the whole panel is hidden.
                this.defaultValuesPanel.Visible = false;
            }
        }

        /// <summary>
        /// Recursively removes empty nodes
        /// </summary>
        private void removeEmptyNodes(TreeNodeCollection nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                TreeNode node = nodes[i];
                // Children are pruned first. For example, in Group > Sub where Sub has no property
                // below it, Sub is removed, then Group has zero children and is removed too.
                removeEmptyNodes(node.Nodes);
                // A null Tag cast to string stays null and differs from "property", so untagged
                // leaves are removed.
                if (0 == node.Nodes.Count && ((string)node.Tag)!="property")
                {
                    nodes.RemoveAt(i);
                    // RemoveAt shifts later siblings down by one, so stepping back keeps the next
                    // sibling from being skipped.
                    i--;
                }
            }
        }


        /// <summary>
        /// Fill the node counters
        /// </summary>
        private void InventoryImportReportDialog_Load(object sender, EventArgs e)
        {
            foreach (InventoryImportReport.CountedItems item in Enum.GetValues(typeof(InventoryImportReport.CountedItems)))
            {
                // Text is appended, giving one line per enum value in value order.
                this.itemCountTextBox.Text += item.ToString() + ": " + _report.GetItemCount(item).ToString() + Environment.NewLine;
            }
           
        }


        #region Auto gen UI code

        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.TextBox itemCountTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel importedItemsPanel;
        private System.Windows.Forms.Panel defaultValuesPanel;
        private System.Windows.Forms.Panel okButtonPanel;

        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InventoryImportReportDialog));
            this._okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.treeView = new System.Windows.Forms.TreeView();
            this.itemCountTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.importedItemsPanel = new System.Windows.Forms.Panel();
            this.defaultValuesPanel = new System.Windows.Forms.Panel();
            this.okButtonPanel = new System.Windows.Forms.Panel();
            this.importedItemsPanel.SuspendLayout();
            this.defaultValuesPanel.SuspendLayout();
            this.okButtonPanel.SuspendLayout();

            this.SuspendLayout();

            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);

            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.Name = "treeView";

            // 
            // itemCountTextBox
            // 
            resources.ApplyResources(this.itemCountTextBox, "itemCountTextBox");
            this.itemCountTextBox.Name = "itemCountTextBox";
            this.itemCountTextBox.ReadOnly = true;

            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";

            // 
            // importedItemsPanel
            // 
            this.importedItemsPanel.Controls.Add(this.itemCountTextBox);
            this.importedItemsPanel.Controls.Add(this.label2);
            resources.ApplyResources(this.importedItemsPanel, "importedItemsPanel");
            this.importedItemsPanel.Name = "importedItemsPanel";

            // 
            // defaultValuesPanel
            // 
            this.defaultValuesPanel.Controls.Add(this.label1);
            this.defaultValuesPanel.Controls.Add(this.treeView);
            resources.ApplyResources(this.defaultValuesPanel, "defaultValuesPanel");
            this.defaultValuesPanel.Name = "defaultValuesPanel";

            // 
            // okButtonPanel
            // 
            this.okButtonPanel.Controls.Add(this._okButton);
            resources.ApplyResources(this.okButtonPanel, "okButtonPanel");
            this.okButtonPanel.Name = "okButtonPanel";

            // 
            // InventoryImportReportDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.importedItemsPanel);
            this.Controls.Add(this.defaultValuesPanel);
            this.Controls.Add(this.okButtonPanel);
            this.Name = "InventoryImportReportDialog";
            this.Load += new System.EventHandler(this.InventoryImportReportDialog_Load);
            this.importedItemsPanel.ResumeLayout(false);
            this.importedItemsPanel.PerformLayout();
            this.defaultValuesPanel.ResumeLayout(false);
            this.defaultValuesPanel.PerformLayout();
            this.okButtonPanel.ResumeLayout(false);

            this.ResumeLayout(false);
        }



        private void _okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it.
            this.DialogResult = DialogResult.OK;
        }

        #endregion

        #endregion  //Auto gen UI code
    }
}
