/*
 * User control that shows a stratification's domains in a tree and lets the user add, edit,
 * delete, rename and reorder them. SetStratification stores the stratification, subscribes to its
 * PropertyChanged and fills the tree; a StandRegisterId change rebuilds it. Each domain node holds
 * its domain in Tag and lists that domain's conditions beneath it. _clickedNode holds the current
 * selection and drives enableControls. Add, edit and delete rebuild the tree, clear _clickedNode
 * and recompute the buttons; moves rebuild the tree and reselect the moved domain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using LabelEditEventArgs = Crownwood.DotNetMagic.Controls.LabelEditEventArgs;


namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
	public class DomainBuilderControl : UserControl
	{
        private Stratification _stratification;
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Node last selected in the tree, or null after a rebuild; edit, delete and button
		/// enabling read it.
		/// </summary>
		private Node _clickedNode;
		private TreeControl treeView1;
		private Button _addButton;
		private Button _editButton;
		private Button _deleteButton;
		private ImageList imageList1;
		private Button _moveUpButton;
		private Button _moveDownButton;

		public DomainBuilderControl()
		{

			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

		}

        /// <summary>
        /// Must be called before the tree or buttons are used, because every handler reads
        /// _stratification.
        /// </summary>
        internal void SetStratification(Stratification stratification)
        {
            _stratification = stratification;
            _stratification.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_stratification_PropertyChanged);
            loadDomains();
        }

        private void _stratification_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a StandRegisterId change reacts here. The rebuild replaces every node, so the
            // saved selection is cleared first rather than left pointing at a node no longer in
            // the tree.
            if (sender is Stratification && e.PropertyName == "StandRegisterId")
            {
                _clickedNode = null;
                loadDomains();
                enableControls();
            }
        }

		/// <summary>
		/// Rebuilds the whole tree from _stratification.Domains in list order, so node order
		/// follows domain order, then expands every node.
		/// </summary>
		private void loadDomains()
		{
			treeView1.Nodes.Clear();

			foreach (StratificationDomain domain in _stratification.Domains)
			{
				addDomainNode(treeView1.Nodes, domain);
			}

			treeView1.ExpandAll();
		}

		/// <summary>
		/// Edit and delete are enabled only for a selected non-default domain node, and the move
		/// buttons follow the stratification's own checks for that domain. A node whose Tag is not
		/// a StratificationDomain, such as an OR node, leaves all four disabled.
		/// </summary>
		private void enableControls()
		{
			bool enabled = false;

			_moveUpButton.Enabled = false;
			_moveDownButton.Enabled = false;

			if (_clickedNode != null)
			{
				StratificationDomain domain = _clickedNode.Tag as StratificationDomain;

				//Enable change of domaintype.
                if (domain != null && domain.IsDefault == false)
				{
					enabled = true;
				}

				if (domain != null)
				{
                    if (_stratification.IsMoveStratificationDomainUpAllowed(domain))
                    {
                        _moveUpButton.Enabled = true;
                    }

                    if (_stratification.IsMoveStratificationDomainDownAllowed(domain))
                    {
                        _moveDownButton.Enabled = true;
                    }
				}
			}

			_editButton.Enabled = enabled;
			_deleteButton.Enabled = enabled;
			
		}

		private void addDomainNode(NodeCollection treeNodes, StratificationDomain domain)
		{
			Node node = new Node();

			node.Text = domain.Name;
			node.Tag = domain;
			node.ImageIndex = getImageIndex(node);
			node.SelectedImageIndex = node.ImageIndex;

			treeNodes.Add(node);

			addConditionNodes(node, domain);
		}

		/// <summary>
		/// domain.Conditions is a list of condition lists, and an OR node is placed between groups,
		/// so groups [A, B] and [C] give children A, B, OR, C.
		/// </summary>
		private void addConditionNodes(Node tn, StratificationDomain domain)
		{
			bool first = true;
			foreach (IList<Condition> list in domain.Conditions)
			{
				if (!first)
				{
					tn.Nodes.Add(new Node("OR"));
				}
				foreach (Condition condition in list)
				{
					Node conditionNode = new Node(condition.Name);

					conditionNode.Tag = condition;
					conditionNode.ImageIndex = getImageIndex(conditionNode);
                    conditionNode.SelectedImageIndex = conditionNode.ImageIndex;

					tn.Nodes.Add(conditionNode);
				}
				first = false;
			}
		}

		/// <summary>
		/// Returns an index into imageList1: 7 for a domain with no stands, 6 for one with stands,
		/// 1 for a condition and 2 otherwise. For a domain it also sets the tooltip, e.g. "Domain
		/// contains 12 stands".
		/// </summary>
		private static int getImageIndex(Node node)
		{
			if (node.Tag is StratificationDomain)
			{
				StratificationDomain s =  node.Tag as StratificationDomain;
				if (s.Stands.Count == 0)
				{
					node.Tooltip = "Domain contains no stands";
					return 7;
				}
				else
				{
					node.Tooltip = string.Format("Domain contains {0} stands", s.Stands.Count);
					return 6;
				}
			}
			else if (node.Tag is Condition)
			{
				return 1;
			}

			return 2;

		}

		/// <summary>
		/// The new domain is created first so the dialog can edit its condition list, but
		/// AddStratificationDomain is called only when the dialog returns OK. Property choices are
		/// limited to StandObjectData.
		/// </summary>
		private void _addButton_Click(object sender, System.EventArgs e)
		{
            StratificationDomain domain = _stratification.NewStratificationDomain();
			using (ConditionEditorDialog dia = new ConditionEditorDialog(domain.Conditions, domain.RecentProperties))
			{
                IList<Type> restrictions = new List<Type>();
                restrictions.Add(typeof(StandObjectData));
                dia.PropertyRestrictions = restrictions;
				if (dia.ShowDialog() == DialogResult.OK)
				{
					domain.SetConditions(dia.Result);
					domain.SetRecentProperties(dia.RecentProperties);
                    _stratification.AddStratificationDomain(domain);
                    _clickedNode = null;
					loadDomains();
					enableControls();
				}
			}
		}

		/// <summary>
		/// Walks up through parents until a node has a Domain in Tag, so a condition node resolves
		/// to its domain. Returns null once it passes the root without a match.
		/// </summary>
		private Domain DomainForNode(Node node)
		{
			if (node == null)
				return null;

			Domain domain = node.Tag as Domain;

			if (domain != null)
				return domain;

			return DomainForNode(node.Parent);
		}


		/// <summary>
		/// Resolves the selection to its owning domain, so the edit works on a selected condition
		/// node too. Default domains are never edited.
		/// </summary>
		private void _editButton_Click(object sender, System.EventArgs e)
		{
			if (_clickedNode == null)
				return;

			Domain domain = DomainForNode(_clickedNode);
			if (domain == null)
				return;
			if (domain.IsDefault)
				return;

			using (ConditionEditorDialog dia = new ConditionEditorDialog(domain.Conditions, domain.RecentProperties))
			{
                IList<Type> restrictions = new List<Type>();
                restrictions.Add(typeof(StandObjectData));
                dia.PropertyRestrictions = restrictions;
                if (dia.ShowDialog() == DialogResult.OK)
				{
					domain.SetConditions(dia.Result);
					domain.SetRecentProperties(dia.RecentProperties);

					_clickedNode = null;
					loadDomains();
					enableControls();
				}
			}
		}

		/// <summary>
		/// Acts only when the selected node itself holds a StratificationDomain. A default domain
		/// gets a warning and is kept.
		/// </summary>
		private void _deleteButton_Click(object sender, System.EventArgs e)
		{
			if (_clickedNode == null)
				return;

            StratificationDomain domain = _clickedNode.Tag as StratificationDomain;
			if (domain != null)
			{
				if (domain.IsDefault)
				{
					MessageBox.Show("Default domain cannot be deleted", Application.ProductName,
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

                _stratification.RemoveStratificationDomain(domain);
                _clickedNode = null;
				loadDomains();
				enableControls();
			}
		}

		private void treeView1_AfterSelect(TreeControl tc, NodeEventArgs e)
		{
			_clickedNode = e.Node;
			enableControls();
		}


		
		
		/// <summary>
		/// A rename is kept only for a non-empty label on a non-default domain node. Any failed
		/// check sets e.Cancel so the tree keeps the old text.
		/// </summary>
		private void treeView1_AfterLabelEdit(TreeControl tc, LabelEditEventArgs e)
		{
			Node node = e.Node;
			if (node == null || e.Label == null)
				return;
			//Make sure the new name is not empty
			if (e.Label.Length < 1)
			{
				// Cancel attempt to do the actual edit
				e.Cancel=true;
				return;
			}

			Domain property = e.Node.Tag as Domain;

			// Only non-default domains can be renamed
			if (property == null || property.IsDefault)
			{
				// Cancel attempt to do the actual edit
				e.Cancel=true;
				return;
			}

			//Make sure the new name does not already exist
			foreach (Node n in tc.Nodes)
			{
				if (n.Text == e.Label)
				{
					// Cancel attempt to do the actual edit
					e.Cancel=true;
					return;
				}
			}

			// Finally we can change the name of the domain
			node.Text=e.Label;
            // Setting both the node text and the domain name keeps the tree and the model in step
            // without a rebuild.
            property.Name = e.Label;
		}

		/// <summary>
		/// Relies on a selected node, since the button is enabled only for a domain. The domain is
		/// found again by Id after the rebuild, because every node is replaced.
		/// </summary>
		private void _moveUpButton_Click(object sender, System.EventArgs e)
		{
			if (treeView1.SelectedNode.Tag is StratificationDomain)
			{
				StratificationDomain domain = treeView1.SelectedNode.Tag as StratificationDomain;

                _stratification.MoveStratificationDomainUp(domain);
                loadDomains();
                Node treeNode = findNode(treeView1.Nodes, domain);
				treeView1.SelectedNode = treeNode;
			}
		}

		/// <summary>
		/// Same steps as moving up, but one place down.
		/// </summary>
		private void _moveDownButton_Click(object sender, System.EventArgs e)
		{
			if (treeView1.SelectedNode.Tag is StratificationDomain)
			{
				StratificationDomain domain = treeView1.SelectedNode.Tag as StratificationDomain;

                _stratification.MoveStratificationDomainDown(domain);
                loadDomains();
                Node treeNode = findNode(treeView1.Nodes, domain);
				treeView1.SelectedNode = treeNode;
			}
		}

		/// <summary>
		/// Searches only the given collection, not child nodes, and matches by Id rather than by
		/// reference. Returns null for a null domain or when nothing matches.
		/// </summary>
		private static Node findNode(NodeCollection collection, StratificationDomain domainNode)
		{
			if (domainNode == null)
				return null;

			foreach (Node node in collection)
			{
				StratificationDomain n = node.Tag as StratificationDomain;
				if (n != null && n.Id == domainNode.Id)
					return node;
			}
			return null;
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DomainBuilderControl));
            this.treeView1 = new Crownwood.DotNetMagic.Controls.TreeControl();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this._addButton = new System.Windows.Forms.Button();
            this._editButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this._moveUpButton = new System.Windows.Forms.Button();
            this._moveDownButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.AllowDrop = true;
            this.treeView1.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.Theme;
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.FocusNode = null;
            this.treeView1.GroupArrows = true;
            this.treeView1.GroupAutoEdit = true;
            this.treeView1.GroupBorderStyle = Crownwood.DotNetMagic.Controls.GroupBorderStyle.BottomEdge;
            this.treeView1.GroupClickExpand = Crownwood.DotNetMagic.Controls.ClickExpandAction.None;
            this.treeView1.GroupDoubleClickExpand = Crownwood.DotNetMagic.Controls.ClickExpandAction.Toggle;
            this.treeView1.GroupFont = new System.Drawing.Font("Segoe UI", 9F);
            this.treeView1.GroupHotFontStyle = System.Drawing.FontStyle.Bold;
            this.treeView1.GroupSelectedFontStyle = System.Drawing.FontStyle.Bold;
            this.treeView1.HotBackColor = System.Drawing.Color.Empty;
            this.treeView1.HotForeColor = System.Drawing.Color.Empty;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Indicators = Crownwood.DotNetMagic.Controls.Indicators.AutoHide;
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedNode = null;
            this.treeView1.SelectedNoFocusBackColor = System.Drawing.SystemColors.Control;
            this.treeView1.VerticalGranularity = Crownwood.DotNetMagic.Controls.VerticalGranularity.Node;
            this.treeView1.ViewControllers = Crownwood.DotNetMagic.Controls.ViewControllers.Group;
            this.treeView1.AfterSelect += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.treeView1_AfterSelect);
            this.treeView1.AfterLabelEdit += new Crownwood.DotNetMagic.Controls.LabelEditEventHandler(this.treeView1_AfterLabelEdit);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "elements1.png");
            this.imageList1.Images.SetKeyName(1, "branch_element.png");
            this.imageList1.Images.SetKeyName(2, "element.png");
            this.imageList1.Images.SetKeyName(3, "index.png");
            this.imageList1.Images.SetKeyName(4, "element_error.png");
            this.imageList1.Images.SetKeyName(5, "element_warning.png");
            this.imageList1.Images.SetKeyName(6, "SpruceSmall.ico");
            this.imageList1.Images.SetKeyName(7, "warning.png");
            // 
            // _addButton
            // 
            resources.ApplyResources(this._addButton, "_addButton");
            this._addButton.Name = "_addButton";
            this._addButton.UseVisualStyleBackColor = true;
            this._addButton.Click += new System.EventHandler(this._addButton_Click);
            // 
            // _editButton
            // 
            resources.ApplyResources(this._editButton, "_editButton");
            this._editButton.Name = "_editButton";
            this._editButton.UseVisualStyleBackColor = true;
            this._editButton.Click += new System.EventHandler(this._editButton_Click);
            // 
            // _deleteButton
            // 
            resources.ApplyResources(this._deleteButton, "_deleteButton");
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.UseVisualStyleBackColor = true;
            this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
            // 
            // _moveUpButton
            // 
            resources.ApplyResources(this._moveUpButton, "_moveUpButton");
            this._moveUpButton.Name = "_moveUpButton";
            this._moveUpButton.UseVisualStyleBackColor = true;
            this._moveUpButton.Click += new System.EventHandler(this._moveUpButton_Click);
            // 
            // _moveDownButton
            // 
            resources.ApplyResources(this._moveDownButton, "_moveDownButton");
            this._moveDownButton.Name = "_moveDownButton";
            this._moveDownButton.UseVisualStyleBackColor = true;
            this._moveDownButton.Click += new System.EventHandler(this._moveDownButton_Click);
            // 
            // DomainBuilderControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._moveDownButton);
            this.Controls.Add(this._moveUpButton);
            this.Controls.Add(this._deleteButton);
            this.Controls.Add(this._editButton);
            this.Controls.Add(this._addButton);
            this.Controls.Add(this.treeView1);
            this.Name = "DomainBuilderControl";
            this.ResumeLayout(false);

		}
		#endregion
	
	}
}
