/*
 * Shows the project's ControlCategory items of one category type as root nodes of a flat tree and
 * hands back the user's choice through SelectedControlCategories or SelectedControlCategory. The
 * constructor picks checkbox multi-select or single-node select, loads the nodes with earlier
 * choices pre-marked, then sets the initial OK state. In multi-select mode AfterCheck keeps OK
 * enabled only while some node is checked; in single-select mode AfterSelect enables it once a
 * node is selected. The result list is filled only when OK is clicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI {
    /// <summary>
    /// Dialog listing the project's control categories of one type; in multi-select mode categories
    /// are ticked with checkboxes, in single-select mode one node is selected.
    /// </summary>
    public class SelectControlCategory : HeurekaForm {
        private readonly IProject _project;
        private IEnumerable<Guid> _previous;

        /// <summary>
        /// Empty until OK is clicked; the same instance is cleared and refilled on each OK.
        /// </summary>
        private readonly List<ControlCategory> _selectedControlCategories =
            new List<ControlCategory>();

        /// <summary>
        /// Only project categories whose CategoryType equals this value become nodes.
        /// </summary>
        readonly ControlCategoryType _controlCategoryType;
        private bool _selectMultiple;

        private IContainer components;
        private TreeView _controlCategoryListBox;
        private Button _cancelButton;
        private Button _okButton;
        private Button _deselectAllButton;
        private Button _selectAllButton;
        private Panel panel1;

        /// <summary>
        /// Entries of previous whose Guid matches a listed category start out ticked, or selected
        /// in single-select mode; previous may be null.
        /// </summary>
        public SelectControlCategory(IProject project, IEnumerable<Guid> previous,
            ControlCategoryType controlCategoryType, bool selectMultiple = true) {
            InitializeComponent();

            _project = project;
            _previous = previous;
            _controlCategoryType = controlCategoryType;
            _selectMultiple = selectMultiple;

            // Single-select mode drops checkboxes, so select all and deselect all have nothing to
            // act on and are hidden.
            if (!selectMultiple) {
                _controlCategoryListBox.CheckBoxes = false;
                _selectAllButton.Visible = false;
                _deselectAllButton.Visible = false;
            }

            // Loading must come before updateOkButton so the initial OK state reflects the
            // pre-ticked categories.
            loadListBox();
            if (_selectMultiple) {
                updateOkButton();
            } else {
                _okButton.Enabled = (_controlCategoryListBox.SelectedNode != null);
            }
        }

        private void loadListBox() {
            // Nodes follow the order in which the project returns its ControlCategory items.
            IProjectItem[] controlCategories = _project.GetItems(typeof (ControlCategory));
            var categoriesToAdd = new List<ControlCategory>();

            foreach (ControlCategory currentCategory in controlCategories) {
                if (currentCategory.CategoryType == _controlCategoryType) {
                    categoriesToAdd.Add(currentCategory);
                }
            }

            foreach (ControlCategory currentCategory in categoriesToAdd) {
                // Tag keeps the category so the OK handler can read it back from the node.
                var treeNode = new TreeNode(currentCategory.Name) {
                    Tag = currentCategory
                };
                _controlCategoryListBox.Nodes.Add(treeNode);

                // In single-select mode each match replaces SelectedNode, so if previous names
                // several listed categories, the last one in node order stays selected.
                if (_previous != null && _previous.Contains(currentCategory.Guid)) {
                    if (_selectMultiple) {
                        treeNode.Checked = true;
                    } else {
                        // The constructor enables OK in single-select mode from this selected
                        // node.
                        _controlCategoryListBox.SelectedNode = treeNode;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<ControlCategory> SelectedControlCategories {
            get { return _selectedControlCategories; }
        }

        /// <summary>
        /// Only valid after OK was clicked; before that, or with an empty list, indexing element 0
        /// throws.
        /// </summary>
        public ControlCategory SelectedControlCategory {
            get { return _selectedControlCategories[0]; }
        }

        /// <summary>
        /// Rebuilds the result from the current tree so repeated OK clicks never accumulate
        /// duplicates.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e) {
            _selectedControlCategories.Clear();

            if (_selectMultiple) {
                // Checked categories are collected in node order.
                foreach (TreeNode treeNode in _controlCategoryListBox.Nodes) {
                    var category = treeNode.Tag as ControlCategory;
                    // Nodes whose Tag is not a ControlCategory are skipped.
                    if (treeNode.Checked && category != null) {
                        _selectedControlCategories.Add(category);
                    }
                }
            } else {
                // Assumes a node is selected; OK is only enabled by AfterSelect when SelectedNode
                // is non-null.
                _selectedControlCategories.Add(_controlCategoryListBox.SelectedNode.Tag as ControlCategory);
            }

            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }

        private void _deselectAll_Click(object sender, EventArgs e) {
            foreach (TreeNode node in _controlCategoryListBox.Nodes) {
                node.Checked = false;
            }
        }

        private void _selectAllButton_Click(object sender, EventArgs e) {
            foreach (TreeNode node in _controlCategoryListBox.Nodes) {
                node.Checked = true;
            }
        }

        /// <summary>
        /// SelectedControlCategories is left as it is, so a cancel on a fresh dialog leaves it
        /// empty.
        /// </summary>
        private void _cancelButton_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Opens the help topic keyed by this string.
        /// </summary>
        private void SelectControlCategory_HelpButtonClicked(object sender, CancelEventArgs e) {
            HeurekaHelp.ShowHelp(this, "Select_Control_Category");
        }

        /// <summary>
        /// Each node toggled by select all or deselect all raises AfterCheck, so the OK state
        /// follows bulk changes too.
        /// </summary>
        private void _controlCategoryListBox_AfterCheck(object sender, TreeViewEventArgs e) {
            updateOkButton();
        }

        /// <summary>
        /// In single-select mode no node is ever checked, so this disables OK until AfterSelect
        /// enables it.
        /// </summary>
        private void updateOkButton() {
            // Cast is needed because TreeNodeCollection is not generic; with no nodes Any is false
            // and OK stays off.
            var isAnyControlCategoryChecked = _controlCategoryListBox.Nodes.Cast<TreeNode>().Any(n => n.Checked);
            _okButton.Enabled = isAnyControlCategoryChecked;
        }

        private void _controlCategoryListBox_AfterSelect(object sender, TreeViewEventArgs e) {
            if (!_selectMultiple) {
                // Multi-select mode ignores selection here; its OK state follows checks only.
                _okButton.Enabled = (_controlCategoryListBox.SelectedNode != null);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// CheckBoxes starts true here, and the constructor clears it afterwards for single-select
        /// mode, before any nodes are added.
        /// </summary>
        private void InitializeComponent() {
            var resources = new ComponentResourceManager(typeof (SelectControlCategory));
            this._controlCategoryListBox = new TreeView();
            this._cancelButton = new Button();
            this._okButton = new Button();
            this._deselectAllButton = new Button();
            this._selectAllButton = new Button();
            this.panel1 = new Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // _controlCategoryListBox
            //
            resources.ApplyResources(this._controlCategoryListBox, "_controlCategoryListBox");
            this._controlCategoryListBox.CheckBoxes = true;
            this._controlCategoryListBox.Name = "_controlCategoryListBox";
            this._controlCategoryListBox.ShowLines = false;
            this._controlCategoryListBox.ShowPlusMinus = false;
            this._controlCategoryListBox.ShowRootLines = false;
            this._controlCategoryListBox.AfterCheck += this._controlCategoryListBox_AfterCheck;
            this._controlCategoryListBox.AfterSelect += this._controlCategoryListBox_AfterSelect;
            //
            // _cancelButton
            //
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += this._cancelButton_Click;
            //
            // _okButton
            //
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += this._okButton_Click;
            //
            // _deselectAllButton
            //
            resources.ApplyResources(this._deselectAllButton, "_deselectAllButton");
            this._deselectAllButton.Name = "_deselectAllButton";
            this._deselectAllButton.UseVisualStyleBackColor = true;
            this._deselectAllButton.Click += this._deselectAll_Click;
            //
            // _selectAllButton
            //
            resources.ApplyResources(this._selectAllButton, "_selectAllButton");
            this._selectAllButton.Name = "_selectAllButton";
            this._selectAllButton.UseVisualStyleBackColor = true;
            this._selectAllButton.Click += this._selectAllButton_Click;
            //
            // panel1
            //
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this._selectAllButton);
            this.panel1.Controls.Add(this._cancelButton);
            this.panel1.Controls.Add(this._okButton);
            this.panel1.Controls.Add(this._deselectAllButton);
            this.panel1.Name = "panel1";
            //
            // SelectControlCategory
            //
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._controlCategoryListBox);
            this.Controls.Add(this.panel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectControlCategory";
            this.Style = VisualStyle.Plain;
            this.HelpButtonClicked += this.SelectControlCategory_HelpButtonClicked;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
