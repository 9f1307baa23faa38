/*
 * Lists the project's control categories of one type as a flat TreeView and fills
 * SelectedControlCategories when OK is pressed. In multi-select mode, nodes have check boxes and
 * Guids in previous come pre-checked. OK is then enabled only while some node is checked. In
 * single-select mode, check boxes and the select/deselect-all buttons are hidden, and a previous
 * Guid becomes the selected node. OK is then driven by AfterSelect. The constructor sets
 * _selectMultiple before loadListBox, which reads it to choose between checking and selecting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
	/// <summary>
	/// Form to let the user select a control category.
	/// </summary>
	public class SelectControlCategory : BaseLayer.HeurekaForms.HeurekaForm
	{
		/// <summary>
		/// Cleared and refilled only by the OK click; stays empty when the dialog is cancelled.
		/// </summary>
		private readonly List<ControlCategory> _selectedControlCategories = new List<ControlCategory>();
		private readonly IProject _project;
		/// <summary>
		/// May be null; its Guids are matched against each category's Guid to preset the choice.
		/// </summary>
		private IEnumerable<Guid> _previous;
		private readonly BaseLayer.ConfigurationHandling.ControlCategoryType _controlCategoryType;
		private bool _selectMultiple;

		private IContainer components;
		private TreeView _controlCategoryListBox;
		private Button _cancelButton;
		private Button _okButton;
		private Button _deselectAllButton;
		private Button _selectAllButton;
		private Panel panel1;

		/// <summary>
		/// Gets the selected control categories
		/// </summary>
		public List<ControlCategory> SelectedControlCategories
		{
			get { return _selectedControlCategories; }
		}

		/// <summary>
		/// Gets the selected control category
		/// </summary>
		public ControlCategory SelectedControlCategory
		{
			// Indexes element 0, so it throws ArgumentOutOfRangeException when nothing has been
			// chosen, for example after Cancel.
			get { return _selectedControlCategories[0]; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="project"></param>
		/// <param name="previous"></param>
		/// <param name="controlCategoryType">Type of category to choose from.</param>
		/// <param name="selectMultiple">True if more than one category should be selectable.</param>
		public SelectControlCategory(IProject project, IEnumerable<Guid> previous, BaseLayer.ConfigurationHandling.ControlCategoryType controlCategoryType, bool selectMultiple = true)
		{
			InitializeComponent();
			_project = project;
			_previous = previous;
			_controlCategoryType = controlCategoryType;
			_selectMultiple = selectMultiple;
            if (!selectMultiple)
            {
                this._controlCategoryListBox.CheckBoxes = false;
                this._selectAllButton.Visible = false;
                this._deselectAllButton.Visible = false;
            }
            loadListBox();

            // In single-select mode OK starts from the preselected node, and AfterSelect events
            // update it afterwards.
            if (_selectMultiple)
            {
                updateOkButton();
            }
            else
            {
                this._okButton.Enabled = this._controlCategoryListBox.SelectedNode != null;
            }
		}

		private void loadListBox()
		{
			// The typed foreach below casts every returned item to ControlCategory.
			IProjectItem[] controlCategories = this._project.GetItems(typeof(ControlCategory));

			// Keep only the control categories of the currrent type
			List<ControlCategory> selectedControlCategories = new List<ControlCategory>();
			foreach (ControlCategory cc in controlCategories)
			{
				if (cc.CategoryType == this._controlCategoryType)
				{
					selectedControlCategories.Add(cc);
				}
			}

			foreach (ControlCategory cc in selectedControlCategories)
			{
				TreeNode tn = new TreeNode(cc.Name);
				tn.Tag = cc;
				this._controlCategoryListBox.Nodes.Add(tn);

				// In single-select mode, each match replaces the selected node, so the last
				// matching category wins.
				if( this._previous != null &&
				    this._previous.Contains(
					    cc.Guid) ) {
					if( _selectMultiple ) {
						tn.Checked = true;
					}
					else {
						this._controlCategoryListBox.SelectedNode = tn;
					}
				}
			}
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			this._selectedControlCategories.Clear();

			if (this._selectMultiple)
			{
				// Walks nodes in display order, so the result keeps the list order. Nodes whose
				// Tag is not a ControlCategory are skipped.
				foreach (TreeNode tn in this._controlCategoryListBox.Nodes)
				{
					ControlCategory cc = tn.Tag as ControlCategory;
					if (tn.Checked && cc != null)
					{
						this._selectedControlCategories.Add(cc);
					}
				}
			}
			else
			{
				// Reads SelectedNode without a null check, so it depends on OK being enabled only
				// while a node is selected.
				this._selectedControlCategories.Add(this._controlCategoryListBox.SelectedNode.Tag as ControlCategory);
			}

			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Each Checked change raises AfterCheck, so OK is re-evaluated node by node.
		/// </summary>
		private void _deselectAll_Click(object sender, EventArgs e)
		{
			foreach(TreeNode tn in this._controlCategoryListBox.Nodes)
			{
				tn.Checked = false;
			}
		}

		private void _selectAllButton_Click(object sender, EventArgs e)
		{
			foreach(TreeNode tn in this._controlCategoryListBox.Nodes)
			{
				tn.Checked = true;
			}
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void SelectControlCategory_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			BaseLayer.HeurekaForms.HeurekaHelp.ShowHelp(this, "Select_Control_Category");
		}

		private void _controlCategoryListBox_AfterCheck(object sender, TreeViewEventArgs e)
		{
			updateOkButton();
		}

		private void updateOkButton()
		{
			// Activate or deactivate OkButton depending on whether any category is checked
			bool isChecked = this._controlCategoryListBox.Nodes.Cast<TreeNode>().Any(n => n.Checked);
			
			this._okButton.Enabled = isChecked;
		}

		private void _controlCategoryListBox_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if(!this._selectMultiple)
			{
				// In multi-select mode selection is ignored here, and OK follows check state only.
				this._okButton.Enabled = this._controlCategoryListBox.SelectedNode != null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectControlCategory));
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
			this._controlCategoryListBox.AfterCheck += new TreeViewEventHandler(this._controlCategoryListBox_AfterCheck);
			this._controlCategoryListBox.AfterSelect += new TreeViewEventHandler(this._controlCategoryListBox_AfterSelect);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new EventHandler(this._cancelButton_Click);
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new EventHandler(this._okButton_Click);
			// 
			// _deselectAllButton
			// 
			resources.ApplyResources(this._deselectAllButton, "_deselectAllButton");
			this._deselectAllButton.Name = "_deselectAllButton";
			this._deselectAllButton.UseVisualStyleBackColor = true;
			this._deselectAllButton.Click += new EventHandler(this._deselectAll_Click);
			// 
			// _selectAllButton
			// 
			resources.ApplyResources(this._selectAllButton, "_selectAllButton");
			this._selectAllButton.Name = "_selectAllButton";
			this._selectAllButton.UseVisualStyleBackColor = true;
			this._selectAllButton.Click += new EventHandler(this._selectAllButton_Click);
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
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this.HelpButtonClicked += new CancelEventHandler(this.SelectControlCategory_HelpButtonClicked);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
