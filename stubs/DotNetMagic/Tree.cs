// Replacement for the Crownwood DotNetMagic tree control, written from the program's calls (not
// the library's code): the program's nodes are shown through a Windows Forms TreeView, one view
// node for each visible node, and the view's selection, check and label edits come back as the
// control's events. Setting a node's check state raises BeforeCheck and AfterCheck as a click does
// (but not BeforeCheck again for what its BeforeCheck handler sets on that node).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    public enum CheckState
    {
        Unchecked,
        Indeterminate,
        Checked,
        UnChecked = Unchecked
    }

    /// <summary>Whether the control gives its nodes check boxes.</summary>
    public enum CheckStates
    {
        None,
        TwoStateCheck,
        ThreeStateCheck
    }

    /// <summary>Normal follows the control; the others give the node a check box.</summary>
    public enum NodeCheckStates
    {
        Normal,
        CheckBox,
        TwoStateCheck
    }

    // Settings of the control's look that the designer writes.
    public enum SelectMode { Single, ExtendedSelect }
    public enum Indicators { AutoHide }
    public enum ClickExpandAction { None, Toggle }
    public enum GroupBorderStyle { None, Flat, BottomEdge, Blend }
    public enum TreeBorderStyle { FixedSingle, FixedSingle3D, Theme }
    public enum VerticalGranularity { Node, Low, Normal, Standard }
    public enum ViewControllers { Default, Group }
    public enum TreeControlStyles { Explorer2 }

    public delegate void NodeEventHandler(TreeControl tc, NodeEventArgs e);
    public delegate void CancelNodeEventHandler(TreeControl tc, CancelNodeEventArgs e);
    public delegate void LabelEditEventHandler(TreeControl tc, LabelEditEventArgs e);

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(Node node)
        {
            Node = node;
        }

        public Node Node { get; }
    }

    public class CancelNodeEventArgs : CancelEventArgs
    {
        public CancelNodeEventArgs(Node node)
        {
            Node = node;
        }

        public Node Node { get; }
    }

    public class LabelEditEventArgs : CancelEventArgs
    {
        public LabelEditEventArgs(Node node, string label)
        {
            Node = node;
            Label = label;
        }

        public Node Node { get; }

        /// <summary>The edited text, or null when the edit left it as it was.</summary>
        public string Label { get; }
    }

    public class Node : ICloneable
    {
        private string _text = string.Empty;
        private string _tooltip;
        private int _imageIndex = -1;
        private int _selectedImageIndex = -1;
        private Color _foreColor;
        private Color _backColor;
        private bool _visible = true;
        private CheckState _checkState;
        private NodeCheckStates _checkStates;
        internal bool Expanded;
        internal bool InBeforeCheck;
        internal NodeCollection Collection;
        internal TreeNode View;

        public Node()
        {
            Nodes = new NodeCollection(null, this);
        }

        public Node(string text)
            : this()
        {
            _text = text ?? string.Empty;
        }

        public NodeCollection Nodes { get; }
        public object Tag { get; set; }
        public Node Parent => Collection?.OwnerNode;
        public TreeControl TreeControl => Collection?.Tree;
        public bool IsSelected => TreeControl != null && TreeControl.SelectedNode == this;

        /// <summary>The texts from the top node down, split as file paths are.</summary>
        public string FullPath => Parent == null ? _text : Parent.FullPath + Path.DirectorySeparatorChar + _text;

        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; if (View != null) View.Text = _text; }
        }

        public string Tooltip
        {
            get { return _tooltip; }
            set { _tooltip = value; if (View != null) View.ToolTipText = value; }
        }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; if (View != null) View.ImageIndex = value; }
        }

        public int SelectedImageIndex
        {
            get { return _selectedImageIndex; }
            set { _selectedImageIndex = value; if (View != null) View.SelectedImageIndex = value; }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; if (View != null) View.ForeColor = value; }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; if (View != null) View.BackColor = value; }
        }

        /// <summary>A hidden node, and all below it, is left out of the view.</summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                Collection?.UpdateView(this);
            }
        }

        public bool Checked
        {
            get { return _checkState == CheckState.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        /// <summary>A change goes through BeforeCheck, which may cancel it, and then AfterCheck.</summary>
        public CheckState CheckState
        {
            get { return _checkState; }
            set
            {
                if (value == _checkState)
                    return;
                TreeControl tree = TreeControl;
                if (tree != null && !tree.RaiseBeforeCheck(this))
                    return;
                _checkState = value;
                // The view's check box has only two states, so Indeterminate is shown as unchecked
                // here, whereas the library's three-state check draws it as its own state.
                if (View != null)
                    tree.SetViewChecked(View, value == CheckState.Checked);
                tree?.RaiseAfterCheck(this);
            }
        }

        public NodeCheckStates CheckStates
        {
            get { return _checkStates; }
            set { _checkStates = value; TreeControl?.ShowCheckBox(this); }
        }

        public void Expand()
        {
            Expanded = true;
            View?.Expand();
        }

        public void Collapse()
        {
            Expanded = false;
            View?.Collapse();
        }

        public void Select()
        {
            if (TreeControl != null)
                TreeControl.SelectedNode = this;
        }

        public void Deselect()
        {
            if (IsSelected)
                TreeControl.SelectedNode = null;
        }

        public void Remove()
        {
            Collection?.Remove(this);
        }

        /// <summary>A copy of the node and all below it, in no collection.</summary>
        public object Clone()
        {
            var clone = new Node(_text)
            {
                Tag = Tag, _tooltip = _tooltip, _imageIndex = _imageIndex, _selectedImageIndex = _selectedImageIndex,
                _foreColor = _foreColor, _backColor = _backColor, _visible = _visible, _checkState = _checkState,
                _checkStates = _checkStates, Expanded = Expanded
            };
            foreach (Node child in Nodes)
                clone.Nodes.Add((Node)child.Clone());
            return clone;
        }

        internal void ViewChecked(bool value)
        {
            _checkState = value ? CheckState.Checked : CheckState.Unchecked;
            TreeControl.RaiseAfterCheck(this);
        }

        internal void ViewEdited(string text)
        {
            _text = text;
        }

        internal TreeNode MakeView()
        {
            View = new TreeNode(_text) { Tag = this, ToolTipText = _tooltip, ForeColor = _foreColor, BackColor = _backColor, Checked = Checked };
            if (_imageIndex >= 0)
                View.ImageIndex = _imageIndex;
            if (_selectedImageIndex >= 0)
                View.SelectedImageIndex = _selectedImageIndex;
            foreach (Node child in Nodes)
                if (child._visible)
                    View.Nodes.Add(child.MakeView());
            return View;
        }

        internal void ViewShown(TreeControl tree)
        {
            tree.ShowCheckBox(this);
            foreach (Node child in Nodes)
                if (child.View != null)
                    child.ViewShown(tree);
            if (Expanded)
                View.Expand();
        }

        internal void DropView()
        {
            View = null;
            foreach (Node child in Nodes)
                child.DropView();
        }
    }

    /// <summary>The nodes of a tree control or under a node; a node stands in one collection at a time.</summary>
    public class NodeCollection : Collection<Node>
    {
        private readonly TreeControl _tree;
        internal readonly Node OwnerNode;

        internal NodeCollection(TreeControl tree, Node ownerNode)
        {
            _tree = tree;
            OwnerNode = ownerNode;
        }

        internal TreeControl Tree => _tree ?? OwnerNode.TreeControl;

        private TreeNodeCollection view => _tree != null ? _tree.ViewNodes : OwnerNode.View?.Nodes;

        public new Node Add(Node node)
        {
            base.Add(node);
            return node;
        }

        protected override void InsertItem(int index, Node item)
        {
            if (item.Collection != null)
            {
                if (item.Collection == this && IndexOf(item) < index)
                    index--;
                item.Collection.Remove(item);
            }
            base.InsertItem(index, item);
            item.Collection = this;
            show(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Node item = this[index];
            hide(item);
            base.RemoveItem(index);
            item.Collection = null;
        }

        protected override void SetItem(int index, Node item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveAt(Count - 1);
        }

        internal void UpdateView(Node item)
        {
            if (item.Visible)
                show(IndexOf(item), item);
            else
                hide(item);
        }

        private void show(int index, Node item)
        {
            TreeNodeCollection nodes = view;
            if (nodes == null || !item.Visible)
                return;
            int at = 0;
            for (int i = 0; i < index; i++)
                if (this[i].View != null)
                    at++;
            nodes.Insert(at, item.MakeView());
            item.ViewShown(Tree);
            if (OwnerNode != null && OwnerNode.Expanded)
                OwnerNode.View.Expand();
        }

        private static void hide(Node item)
        {
            if (item.View == null)
                return;
            TreeView view = item.View.TreeView;
            TreeNode before = item.View.PrevNode ?? item.View.Parent;
            item.View.Remove();
            item.DropView();
            // Mono's view numbers its rows again after a removal only when the removed row was in sight: the rows
            // under one removed out of sight were drawn a row lower than a click finds them.
            view?.GetType().GetMethod("RecalculateVisibleOrder", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(view, new object[] { before });
        }
    }

    public class SelectedNodeCollection : ReadOnlyCollection<Node>
    {
        internal SelectedNodeCollection(IList<Node> nodes)
            : base(nodes)
        {
        }
    }

    /// <summary>
    /// Shows its nodes and lets one be selected (AfterSelect), checked (BeforeCheck, AfterCheck)
    /// and renamed (AfterLabelEdit); a right click on a node selects it and opens ContextMenuNode.
    /// </summary>
    public class TreeControl : Control
    {
        public event NodeEventHandler AfterSelect;
        public event NodeEventHandler AfterCheck;
        public event CancelNodeEventHandler BeforeCheck;
        public event LabelEditEventHandler AfterLabelEdit;

        private readonly TreeView _view = new TreeView { Dock = DockStyle.Fill, HideSelection = false, ShowNodeToolTips = true, LabelEdit = true };
        private CheckStates _checkStates;
        private bool _labelEdit = true;
        private bool _autoEdit = true;
        private TreeBorderStyle _borderStyle;
        private int _settingView;

        public TreeControl()
        {
            Nodes = new NodeCollection(this, null);
            Controls.Add(_view);
            _view.AfterSelect += (s, e) => AfterSelect?.Invoke(this, new NodeEventArgs((Node)e.Node.Tag));
            _view.BeforeCheck += (s, e) => e.Cancel = _settingView == 0 && !RaiseBeforeCheck((Node)e.Node.Tag);
            _view.AfterCheck += (s, e) =>
            {
                if (_settingView == 0)
                    ((Node)e.Node.Tag).ViewChecked(e.Node.Checked);
            };
            _view.AfterExpand += (s, e) => ((Node)e.Node.Tag).Expanded = true;
            _view.AfterCollapse += (s, e) => ((Node)e.Node.Tag).Expanded = false;
            _view.AfterLabelEdit += (s, e) =>
            {
                var node = (Node)e.Node.Tag;
                var args = new LabelEditEventArgs(node, e.Label);
                AfterLabelEdit?.Invoke(this, args);
                e.CancelEdit = args.Cancel;
                if (!args.Cancel && e.Label != null)
                    node.ViewEdited(e.Label);
            };
            _view.NodeMouseClick += (s, e) =>
            {
                if (e.Button != MouseButtons.Right)
                    return;
                _view.SelectedNode = e.Node;
                ContextMenuNode?.Show(_view, e.Location);
            };
        }

        public NodeCollection Nodes { get; }
        internal TreeNodeCollection ViewNodes => _view.Nodes;

        public Node SelectedNode
        {
            get { return (Node)_view.SelectedNode?.Tag; }
            set { _view.SelectedNode = value?.View; }
        }

        /// <summary>The node with the focus: the selected one.</summary>
        public Node FocusNode
        {
            get { return SelectedNode; }
            set { SelectedNode = value; }
        }

        /// <summary>
        /// SelectMode is only stored and the view selects a single node, so this collection holds
        /// at most the selected node, unlike the library's control, which can hold several selected
        /// nodes.
        /// </summary>
        public SelectedNodeCollection SelectedNodes => new SelectedNodeCollection(SelectedNode == null ? new Node[0] : new[] { SelectedNode });

        public CheckStates CheckStates
        {
            get { return _checkStates; }
            set { _checkStates = value; _view.CheckBoxes = value != CheckStates.None; }
        }

        public ImageList ImageList
        {
            get { return _view.ImageList; }
            set { _view.ImageList = value; }
        }

        public ContextMenuStrip ContextMenuNode { get; set; }

        public bool LabelEdit
        {
            get { return _labelEdit; }
            set { _labelEdit = value; _view.LabelEdit = _labelEdit && _autoEdit; }
        }

        /// <summary>Whether a click on the selected node starts editing its label.</summary>
        public bool AutoEdit
        {
            get { return _autoEdit; }
            set { _autoEdit = value; _view.LabelEdit = _labelEdit && _autoEdit; }
        }

        public TreeBorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; _view.BorderStyle = value == TreeBorderStyle.FixedSingle ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.Fixed3D; }
        }

        // The look of the library's own drawing, which the view does not have.
        public SelectMode SelectMode { get; set; }
        public Indicators Indicators { get; set; }
        public VerticalGranularity VerticalGranularity { get; set; }
        public ViewControllers ViewControllers { get; set; }
        public Color HotBackColor { get; set; }
        public Color HotForeColor { get; set; }
        public Color SelectedNoFocusBackColor { get; set; }
        public Font GroupFont { get; set; }
        public bool GroupArrows { get; set; }
        public bool GroupAutoEdit { get; set; }
        public GroupBorderStyle GroupBorderStyle { get; set; }
        public ClickExpandAction GroupClickExpand { get; set; }
        public ClickExpandAction GroupDoubleClickExpand { get; set; }
        public FontStyle GroupHotFontStyle { get; set; }
        public FontStyle GroupSelectedFontStyle { get; set; }
        public Color GroupForeColor { get; set; }
        public bool GroupHotTrack { get; set; }
        public System.Drawing.Text.TextRenderingHint TextRenderingHint { get; set; }

        /// <summary>The explorer look: no lines, the node under the mouse underlined.</summary>
        public void SetTreeControlStyle(TreeControlStyles style)
        {
            // The style argument is not read, so any value gives this same look, whereas the
            // library applies the style it is given.
            _view.ShowLines = false;
            _view.HotTracking = true;
        }

        public void ExpandAll()
        {
            foreach (Node node in all(Nodes))
                node.Expand();
        }

        public void CollapseAll()
        {
            foreach (Node node in all(Nodes))
                node.Collapse();
        }

        private static IEnumerable<Node> all(NodeCollection nodes)
        {
            foreach (Node node in nodes)
            {
                yield return node;
                foreach (Node child in all(node.Nodes))
                    yield return child;
            }
        }

        internal bool RaiseBeforeCheck(Node node)
        {
            // What the node's own BeforeCheck handler sets on it is not put to the handler again.
            if (node.InBeforeCheck)
                return true;
            var e = new CancelNodeEventArgs(node);
            node.InBeforeCheck = true;
            try
            {
                BeforeCheck?.Invoke(this, e);
            }
            finally
            {
                node.InBeforeCheck = false;
            }
            return !e.Cancel;
        }

        internal void RaiseAfterCheck(Node node)
        {
            AfterCheck?.Invoke(this, new NodeEventArgs(node));
        }

        internal void SetViewChecked(TreeNode view, bool value)
        {
            _settingView++;
            try
            {
                view.Checked = value;
            }
            finally
            {
                _settingView--;
            }
        }

        internal void ShowCheckBox(Node node)
        {
            // Windows Forms check boxes belong to the whole view, so one node asking for a check
            // box gives every node one. In the library, only that node gets one. Nothing here
            // turns them off again.
            if (node.CheckStates != NodeCheckStates.Normal)
                _view.CheckBoxes = true;
        }
    }
}
