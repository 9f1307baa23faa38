/*
 * Lets the user pick the sets that form a model item's index domain, using two side-by-side list
 * boxes with Add and Remove buttons between them. SetModelItem must be called first: it stores the
 * item and its parent model and fills both lists. Additions change only the right-hand list until
 * UpdateModelItem writes the list back into the item and validates the model. Removals update both
 * the list and the item straight away.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Summary description for IndexDomainControl.
    /// </summary>
    public class IndexDomainControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Parent model of _modelItem, taken in SetModelItem; it supplies the available sets and is
        /// validated after each update.
        /// </summary>
        private Model _model;
        private ModelItem _modelItem;

        private System.ComponentModel.IContainer components;
        private Panel availableSetsPanel;
        private Label label1;
        private ListBox availableSetsListBox;
        private Panel buttonPanel;
        private Button removeButton;
        private Button addButton;
        private Panel selectedSetsPanel;
        private Label label2;
        private ListBox selectedSetsListBox;

        public IndexDomainControl()
        {
            InitializeComponent();
        }

        public void UpdateModelItem()
        {
            if (_modelItem == null)
            {
                throw new System.InvalidOperationException("Model item has not been set");
            }

            // Clearing before re-adding makes the list box replace the index domain rather than
            // append to it, and the list order becomes the new domain order.
            _modelItem.IndexDomain.Clear();

            foreach (String setName in selectedSetsListBox.Items)
            {
                _modelItem.IndexDomain.Add(setName);
            }

            // Validation runs only after the whole domain has been rebuilt.
            _model.Validate();
        }


        public void SetModelItem(ModelItem value)
        {
            if(value == null)
            {
                throw new System.ArgumentNullException("value");
            }
            _model = value.ParentModel;
            _modelItem = value;

            // Bind the selected and available sets
            bindList();
        }

        /// <summary>
        /// The left list holds Set objects, which btnAdd_Click casts back to Set. The right list
        /// holds index-name strings, which UpdateModelItem and btnRemove_Click read.
        /// </summary>
        private void bindList()
        {
            // populate the available sets list
            foreach (Set set in _model.Sets)
            {
                availableSetsListBox.Items.Add(set);
            }
            foreach (String set in _modelItem.IndexDomain)
            {
                selectedSetsListBox.Items.Add(set);
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            int selectedSetsCount = availableSetsListBox.SelectedItems.Count;
            // The limit counts entries already chosen plus those being added, and the whole batch
            // is rejected if over. With 4 chosen, adding 3 gives 7 and nothing is added; adding 2
            // gives 6 and is allowed.
            if (selectedSetsListBox.Items.Count + selectedSetsCount > 6)
            {
                MessageBox.Show(this, "You can't select more than 6 sets!", "Index error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            foreach (object selectedSet in availableSetsListBox.SelectedItems)
            {
                // The set's DefaultIndex string is stored, not the Set object.
                String item = ((Set)selectedSet).DefaultIndex;
                selectedSetsListBox.Items.Add(item);
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // first we need to copy the items in a temp array, else we cannot iterate and modify at the same time
            String[] items = new String[selectedSetsListBox.SelectedItems.Count];
            selectedSetsListBox.SelectedItems.CopyTo(items,0);
            
            foreach (String selected in items)
            {
                selectedSetsListBox.Items.Remove(selected);
                // Unlike adding, removal also changes the model item's IndexDomain at once,
                // without waiting for UpdateModelItem.
                _modelItem.IndexDomain.Remove(selected);
            }
        }

        private void IndexDomainControl_SizeChanged(object sender, EventArgs e)
        {
            // The width left after the button panel is split equally with integer division. For a
            // width of 500 and a 80-wide button panel, each side gets 210.
            int width = (this.Width - buttonPanel.Width) / 2;
            selectedSetsPanel.Width = width;
            availableSetsPanel.Width = width;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IndexDomainControl));
            this.availableSetsPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.availableSetsListBox = new System.Windows.Forms.ListBox();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.removeButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.selectedSetsPanel = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.selectedSetsListBox = new System.Windows.Forms.ListBox();
            this.availableSetsPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.selectedSetsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // availableSetsPanel
            // 
            this.availableSetsPanel.Controls.Add(this.availableSetsListBox);
            this.availableSetsPanel.Controls.Add(this.label1);
            resources.ApplyResources(this.availableSetsPanel, "availableSetsPanel");
            this.availableSetsPanel.Name = "availableSetsPanel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // availableSetsListBox
            // 
            resources.ApplyResources(this.availableSetsListBox, "availableSetsListBox");
            this.availableSetsListBox.FormattingEnabled = true;
            this.availableSetsListBox.Name = "availableSetsListBox";
            this.availableSetsListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.removeButton);
            this.buttonPanel.Controls.Add(this.addButton);
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.Name = "buttonPanel";
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // selectedSetsPanel
            // 
            this.selectedSetsPanel.Controls.Add(this.selectedSetsListBox);
            this.selectedSetsPanel.Controls.Add(this.label2);
            resources.ApplyResources(this.selectedSetsPanel, "selectedSetsPanel");
            this.selectedSetsPanel.Name = "selectedSetsPanel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // selectedSetsListBox
            // 
            resources.ApplyResources(this.selectedSetsListBox, "selectedSetsListBox");
            this.selectedSetsListBox.FormattingEnabled = true;
            this.selectedSetsListBox.Name = "selectedSetsListBox";
            this.selectedSetsListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            // 
            // IndexDomainControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.selectedSetsPanel);
            this.Controls.Add(this.buttonPanel);
            this.Controls.Add(this.availableSetsPanel);
            this.Name = "IndexDomainControl";
            this.SizeChanged += new System.EventHandler(this.IndexDomainControl_SizeChanged);
            this.availableSetsPanel.ResumeLayout(false);
            this.availableSetsPanel.PerformLayout();
            this.buttonPanel.ResumeLayout(false);
            this.selectedSetsPanel.ResumeLayout(false);
            this.selectedSetsPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
