/*
 * Builds a checkable tree from the inventory's treatment units and their children, with each
 * node's Tag holding its data item, and binds the grid to whatever GetData returns for the
 * selected item. Tick changes and grid edits write back to the data or refresh the node and its
 * ancestors. The _loading flag keeps the AfterCheck handler from reacting to ticks that the code
 * sets itself. Save ends any pending grid edit, saves the inventory and rebuilds the tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
	/// <summary>
	/// Edits the field data of an inventory. The tree holds its treatment units, their reference
	/// units and below them the site data, trees, sample trees, dead trees and plants; the grid
	/// shows the rows of the selected item, and its values are edited there. A treatment unit or
	/// reference unit is ticked once its data are checked; an item whose check found errors is shown
	/// in red, with the errors as its tool tip. Save writes the changes to the forest database.
	/// </summary>
	public class EditInventoryDataForm : HeurekaForm
	{
		private readonly Inventory _inventory;
		/// <summary>
		/// True while code sets node ticks, during a rebuild or a refresh, because setting
		/// TreeNode.Checked raises AfterCheck; the AfterCheck handler returns at once while it is
		/// set.
		/// </summary>
		private bool _loading;

		private System.ComponentModel.IContainer components;
		private SplitContainer _splitContainer;
		private TreeView _dataTreeView;
		private DataGridView _dataGridView;
		private Button _saveButton;
		private Button _closeButton;

		public EditInventoryDataForm(Inventory inventory)
		{
			if (inventory == null)
			{
				throw new ArgumentNullException("inventory");
			}
			InitializeComponent();
			_inventory = inventory;
			// Runs after InitializeComponent, because the designer resources set the base title
			// that the description is appended to.
			Text = Text + " - " + _inventory.Description;
			loadTree();
		}

		private void loadTree()
		{
			// Clears every node and builds new ones, so the previous selection and expanded state
			// are not kept. The finally block resets _loading even if building throws.
			_loading = true;
			try
			{
				_dataTreeView.BeginUpdate();
				_dataTreeView.Nodes.Clear();
				foreach (InventoryTreatmentUnit treatmentUnit in _inventory.TreatmentUnits)
				{
					_dataTreeView.Nodes.Add(createNode(treatmentUnit));
				}
			}
			finally
			{
				_dataTreeView.EndUpdate();
				_loading = false;
			}
		}

		/// <summary>
		/// Recurses through Children depth first, so the node tree mirrors the data tree below each
		/// treatment unit.
		/// </summary>
		private TreeNode createNode(IInventoryData data)
		{
			TreeNode node = new TreeNode(data.Name);
			node.Tag = data;
			updateNode(node);
			foreach (IInventoryData child in data.Children)
			{
				node.Nodes.Add(createNode(child));
			}
			return node;
		}

		/// <summary>
		/// Only treatment units and reference units are checked; their tick follows Checked.
		/// </summary>
		private static void updateNode(TreeNode node)
		{
			IInventoryData data = (IInventoryData)node.Tag;
			if (data is InventoryTreatmentUnit)
			{
				// Only these two unit types get a tick from their data; other nodes keep whatever
				// tick they have.
				node.Checked = ((InventoryTreatmentUnit)data).Checked;
			}
			else if (data is InventoryReferenceUnit)
			{
				node.Checked = ((InventoryReferenceUnit)data).Checked;
			}
			bool error = data.State == DataState.Error;
			node.ForeColor = error ? Color.Red : SystemColors.WindowText;
			// The tool tip shows because ShowNodeToolTips is set in InitializeComponent.
			node.ToolTipText = error ? data.ErrorMessage : string.Empty;
		}

		private void _dataTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// A missing node, or a Tag that is not an IInventoryData, leaves the grid empty.
			IInventoryData data = e.Node == null ? null : e.Node.Tag as IInventoryData;
			_dataGridView.DataSource = data == null ? null : data.GetData();
		}

		private void _dataTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			if (_loading)
			{
				return;
			}
			// Ticks set below, including those from updateNode on ancestors, raise AfterCheck
			// again; the flag turns those calls into no-ops.
			_loading = true;
			try
			{
				object data = e.Node.Tag;
				if (data is InventoryTreatmentUnit)
				{
					((InventoryTreatmentUnit)data).Checked = e.Node.Checked;
				}
				else if (data is InventoryReferenceUnit)
				{
					((InventoryReferenceUnit)data).Checked = e.Node.Checked;
				}
				else
				{
					// Items other than the two unit types cannot stay ticked, so a user's tick on
					// them is undone at once.
					e.Node.Checked = false;
				}
				for (TreeNode node = e.Node; node != null; node = node.Parent)
				{
					updateNode(node);
				}
			}
			finally
			{
				_loading = false;
			}
		}

		/// <summary>
		/// Edits in the grid change the rows, so the states of the items are read again.
		/// </summary>
		private void _dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (_dataTreeView.SelectedNode != null)
			{
				_loading = true;
				try
				{
					// Refreshes the selected node and each ancestor, but not its children.
					for (TreeNode node = _dataTreeView.SelectedNode; node != null; node = node.Parent)
					{
						updateNode(node);
					}
				}
				finally
				{
					_loading = false;
				}
			}
		}

		private void _saveButton_Click(object sender, EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				// Commits the cell being edited to the grid before the binding's edit is ended.
				_dataGridView.EndEdit();
				// The grid's row stays in edit until its binding ends it; only then is the value in the data set.
				if (_dataGridView.DataSource != null)
				{
					BindingContext[_dataGridView.DataSource].EndCurrentEdit();
				}
				// The tree is rebuilt only after a successful save; on an error the dialog shows
				// it and the tree stays as it was.
				_inventory.Save();
				loadTree();
			}
			catch (Exception ex)
			{
				new ErrorDialog(ex, true).ShowDialog(this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void _closeButton_Click(object sender, EventArgs e)
		{
			Close();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditInventoryDataForm));
			this._splitContainer = new System.Windows.Forms.SplitContainer();
			this._dataTreeView = new System.Windows.Forms.TreeView();
			this._dataGridView = new System.Windows.Forms.DataGridView();
			this._saveButton = new System.Windows.Forms.Button();
			this._closeButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this._splitContainer)).BeginInit();
			this._splitContainer.Panel1.SuspendLayout();
			this._splitContainer.Panel2.SuspendLayout();
			this._splitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// _splitContainer
			// 
			resources.ApplyResources(this._splitContainer, "_splitContainer");
			this._splitContainer.Name = "_splitContainer";
			// 
			// _splitContainer.Panel1
			// 
			this._splitContainer.Panel1.Controls.Add(this._dataTreeView);
			// 
			// _splitContainer.Panel2
			// 
			this._splitContainer.Panel2.Controls.Add(this._dataGridView);
			// 
			// _dataTreeView
			// 
			this._dataTreeView.CheckBoxes = true;
			this._dataTreeView.HideSelection = false;
			this._dataTreeView.ShowNodeToolTips = true;
			resources.ApplyResources(this._dataTreeView, "_dataTreeView");
			this._dataTreeView.Name = "_dataTreeView";
			this._dataTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this._dataTreeView_AfterCheck);
			this._dataTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._dataTreeView_AfterSelect);
			// 
			// _dataGridView
			// 
			this._dataGridView.AllowUserToAddRows = false;
			this._dataGridView.AllowUserToDeleteRows = false;
			this._dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(this._dataGridView, "_dataGridView");
			this._dataGridView.Name = "_dataGridView";
			this._dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this._dataGridView_CellValueChanged);
			// 
			// _saveButton
			// 
			resources.ApplyResources(this._saveButton, "_saveButton");
			this._saveButton.Name = "_saveButton";
			this._saveButton.UseVisualStyleBackColor = true;
			this._saveButton.Click += new System.EventHandler(this._saveButton_Click);
			// 
			// _closeButton
			// 
			resources.ApplyResources(this._closeButton, "_closeButton");
			this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._closeButton.Name = "_closeButton";
			this._closeButton.UseVisualStyleBackColor = true;
			this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
			// 
			// EditInventoryDataForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._closeButton;
			this.Controls.Add(this._splitContainer);
			this.Controls.Add(this._saveButton);
			this.Controls.Add(this._closeButton);
			this.Name = "EditInventoryDataForm";
			this._splitContainer.Panel1.ResumeLayout(false);
			this._splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._splitContainer)).EndInit();
			this._splitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._dataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
