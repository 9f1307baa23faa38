/*
 * A Windows Forms user control that lists the areas of an AreaCollection in a tree, optionally
 * with each area's child areas, and lets the user pick them by selecting or checking nodes.
 * Setting SelectionType sets two flags, switches the tree's check-box mode and rebuilds the tree;
 * UseAreaCollection stores the collection and rebuilds it too. SelectedAreas walks the nodes for
 * check marks, CurrentArea reads the selected node, and selection changes are passed on through
 * NodeSelected. The AfterCheck handler detaches itself while it re-checks a node, so its own
 * change does not re-enter it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI {
    public class SelectAreaControl : UserControl {
        public enum SelectionTypes { SelectSingleArea,SelectMultipleAreas,SelectSingleTreatmentUnit, SelectMultipleTreatmentUnits };
        protected event EventHandler<ItemChangedEventArgs<Area>> _nodeSelected;
        /// <summary>
        /// Read only while the tree is built, so a change takes effect only after a rebuild, which
        /// the SelectionType setter does.
        /// </summary>
        protected bool _showTreatmentUnits;
        protected bool _singleSelection;
        /// <summary>
        /// Chooses between two-state check boxes with cascading checks and no check boxes with one
        /// clearing pass.
        /// </summary>
        protected bool _selectMultiple;
        protected AreaCollection _areaCollection;
        protected SelectionTypes _selectionType;
        private const SelectionTypes DEFAULT_SELECTIONTYPE = SelectionTypes.SelectSingleTreatmentUnit;

        #region Controls/Components
        private Crownwood.DotNetMagic.Controls.TreeControl areaTreeView;
        private System.ComponentModel.IContainer components;
        #endregion/Controls/Components

        public SelectAreaControl() {
            this.InitializeComponent();
            areaTreeView.AfterSelect+=new Crownwood.DotNetMagic.Controls.NodeEventHandler(areaTreeView_AfterSelect);
            // Attached once here; stopListeningForChecks and startListeningForChecks detach and
            // reattach it around programmatic checks.
            startListeningForChecks();
            // Runs after InitializeComponent, so it replaces the designer's ThreeStateCheck mode
            // and builds an empty tree, since no collection is set yet.
            this.SelectionType = DEFAULT_SELECTIONTYPE;
        }
        public SelectAreaControl(AreaCollection areaCollection) : this() {
            UseAreaCollection(areaCollection);
        }
        public void UseAreaCollection(AreaCollection areaCollection)
        {
            _areaCollection = areaCollection;
            updateTree();
        }
        public Area CurrentArea {
            get {
                if (areaTreeView.SelectedNode==null)
                    return null;
                // Every node's Tag is set to an Area when the tree is built; "as" yields null for
                // anything else.
                return areaTreeView.SelectedNode.Tag as Area;
            }
        }
        public IList<Area> SelectedAreas {
            get {
                return getCheckedAreas(areaTreeView.Nodes);
            }
        }
        /// <summary>
        /// Depth-first, with a parent before its descendants, and unchecked parents are still
        /// searched. Example: an unchecked root with one checked child yields a list holding only
        /// the child.
        /// </summary>
        private IList<Area> getCheckedAreas(Crownwood.DotNetMagic.Controls.NodeCollection col) {
            List<Area> areas=new List<Area>();
            foreach(Crownwood.DotNetMagic.Controls.Node n in col) {
                if (n.Checked)
                    areas.Add(n.Tag as Area);
                areas.AddRange(getCheckedAreas(n.Nodes));
            }
            return areas;
        }
        private void updateTree() {
            updateTree(_areaCollection);
        }
        private void updateTree(AreaCollection areaCollection) {
            // Clearing first keeps old nodes from piling up, and a null collection leaves the tree
            // empty.
            areaTreeView.Nodes.Clear();
            if (areaCollection!=null) {
                foreach (Area a in areaCollection)
                {
                    Crownwood.DotNetMagic.Controls.Node n = new Crownwood.DotNetMagic.Controls.Node { Tag = a, Text = a.Description };
                    areaTreeView.Nodes.Add(n);
                    if (_showTreatmentUnits)
                        addChildNodes(n);
                }
            }
        }
        /// <summary>
        /// Builds the whole subtree recursively; each child gets its own descendants before it is
        /// attached to its parent.
        /// </summary>
        private void addChildNodes(Crownwood.DotNetMagic.Controls.Node node) {
            Area a = node.Tag as Area;
            if (a != null) {
                foreach (Area child in a.Children) {
                    Crownwood.DotNetMagic.Controls.Node childNode = new Crownwood.DotNetMagic.Controls.Node { Tag = child, Text = child.Description };
                    addChildNodes(childNode);
                    node.Nodes.Add(childNode);
                }
            }
        }
		private void areaTreeView_AfterSelect(Crownwood.DotNetMagic.Controls.TreeControl tc, Crownwood.DotNetMagic.Controls.NodeEventArgs e) {
			// Copying to a local means the null check and the call use the same delegate list. The
			// argument is the tree's SelectedNode rather than e.Node.
			EventHandler<ItemChangedEventArgs<Area>> handler = _nodeSelected;
			if (handler != null)
				handler(this, new ItemChangedEventArgs<Area>(areaTreeView.SelectedNode.Tag as Area, ListChangedType.ItemChanged));
		}
		public event EventHandler<ItemChangedEventArgs<Area>> NodeSelected{
			add{
				_nodeSelected+=value;
			}
			remove{
				_nodeSelected-=value;
			}
		}
		private void areaTreeView_AfterCheck(Crownwood.DotNetMagic.Controls.TreeControl tc, Crownwood.DotNetMagic.Controls.NodeEventArgs e) {
			Crownwood.DotNetMagic.Controls.Node n = e.Node;
			// In single mode, only top-level nodes are unchecked before the listener is detached.
			// The clicked node is then re-checked and selected without this handler running again.
			if (n.Checked && !_selectMultiple) {
				foreach(Crownwood.DotNetMagic.Controls.Node tn in areaTreeView.Nodes)
					tn.Checked=false;
				stopListeningForChecks();
				e.Node.Checked=true;
				areaTreeView.SelectedNode=e.Node;
				startListeningForChecks();
			} else
				checkNodeChildren(n,n.Checked);
		}
		private void checkNodeChildren(Crownwood.DotNetMagic.Controls.Node n,bool check){
			foreach (Crownwood.DotNetMagic.Controls.Node i in n.Nodes)
				i.Checked=check;
		}
		/// <summary>
		/// Removing a new delegate instance works because delegates compare equal when they have
		/// the same target and method.
		/// </summary>
		void stopListeningForChecks(){
			areaTreeView.AfterCheck-=new Crownwood.DotNetMagic.Controls.NodeEventHandler(areaTreeView_AfterCheck);
		}
		void startListeningForChecks(){
			areaTreeView.AfterCheck+=new Crownwood.DotNetMagic.Controls.NodeEventHandler(areaTreeView_AfterCheck);
		}

        [Description("Type of nodes visible in tree and the way of selection available."),
        Category("Heureka"), 
        DefaultValue(SelectionTypes.SelectSingleTreatmentUnit)]
        public SelectionTypes SelectionType {
            get { return _selectionType; }
            set {
                _selectionType = value;
                switch (_selectionType) {
                    case SelectionTypes.SelectMultipleAreas:
                        _selectMultiple = true;
                        _showTreatmentUnits = false;
                        break;
                    case SelectionTypes.SelectMultipleTreatmentUnits:
                        _selectMultiple = true;
                        _showTreatmentUnits = true;
                        break;
                    case SelectionTypes.SelectSingleTreatmentUnit:
                        _selectMultiple = false;
                        _showTreatmentUnits = true;
                        break;
                    case SelectionTypes.SelectSingleArea:
                        _selectMultiple = false;
                        _showTreatmentUnits = false;
                        break;
                }
                // Single modes show no check boxes, so the user picks an area by selecting it,
                // which raises NodeSelected.
                areaTreeView.CheckStates = (_selectMultiple) ? Crownwood.DotNetMagic.Controls.CheckStates.TwoStateCheck : Crownwood.DotNetMagic.Controls.CheckStates.None;
                // Rebuilt so that child nodes appear or disappear to match the new
                // _showTreatmentUnits.
                updateTree();
            }
        }
        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ){
            // Designer components are disposed only when called from Dispose(), not from a
            // finalizer.
            if( disposing ){
                if(components != null){
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.areaTreeView = new Crownwood.DotNetMagic.Controls.TreeControl();
            this.SuspendLayout();
            // 
            // areaTreeView
            // 
            this.areaTreeView.CheckStates = Crownwood.DotNetMagic.Controls.CheckStates.ThreeStateCheck;
            this.areaTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.areaTreeView.FocusNode = null;
            this.areaTreeView.GroupFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.areaTreeView.HotBackColor = System.Drawing.Color.Empty;
            this.areaTreeView.HotForeColor = System.Drawing.Color.Empty;
            this.areaTreeView.LabelEdit = false;
            this.areaTreeView.Location = new System.Drawing.Point(0, 0);
            this.areaTreeView.Name = "areaTreeView";
            this.areaTreeView.SelectedNode = null;
            this.areaTreeView.SelectedNoFocusBackColor = System.Drawing.SystemColors.Control;
            this.areaTreeView.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.ExtendedSelect;
            this.areaTreeView.Size = new System.Drawing.Size(215, 309);
            this.areaTreeView.TabIndex = 3;
            this.areaTreeView.Text = "Analysis Area";
            // 
            // SelectAreaControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.areaTreeView);
            this.Name = "SelectAreaControl";
            this.Size = new System.Drawing.Size(215, 309);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
