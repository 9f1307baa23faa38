/*
 * A combo box whose drop-down is a tree. Picking a node closes the drop-down, shows the node's text
 * (its whole path, joined by BranchSeparator, when one is set) and raises ValueChanged. With
 * AbsoluteChildrenSelectableOnly only leaves can be picked; a branch just opens or closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ComboBoxTree : UserControl
    {
        private readonly TextBox _textBox;
        private readonly Button _dropDownButton;
        private readonly TreeView _treeView;
        private readonly ToolStripDropDown _dropDown;
        private TreeNode _selectedNode;

        public event EventHandler ValueChanged;

        public ComboBoxTree()
        {
            _textBox = new TextBox { ReadOnly = true, Dock = DockStyle.Fill, BackColor = SystemColors.Window };
            _dropDownButton = new Button { Dock = DockStyle.Right, Width = 18, Text = "▼", FlatStyle = FlatStyle.System };
            _treeView = new TreeView { BorderStyle = BorderStyle.None, HideSelection = false };
            _dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoSize = false };
            _dropDown.Items.Add(new ToolStripControlHost(_treeView) { Padding = Padding.Empty, Margin = Padding.Empty, AutoSize = false });

            Controls.Add(_textBox);
            Controls.Add(_dropDownButton);
            Height = _textBox.PreferredHeight;

            _dropDownButton.Click += (s, e) => ShowDropDown();
            _textBox.Click += (s, e) => ShowDropDown();
            _treeView.NodeMouseClick += (s, e) => pick(e.Node);
            _treeView.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter && _treeView.SelectedNode != null)
                    pick(_treeView.SelectedNode);
            };
        }

        /// <summary>
        /// The tree of the drop-down; callers fill its nodes.
        /// </summary>
        [Browsable(false)]
        public TreeView TreeView
        {
            get { return _treeView; }
        }

        [DefaultValue(false)]
        public bool AbsoluteChildrenSelectableOnly { get; set; }

        /// <summary>
        /// Null or empty shows the node's own text; else the path from the root, joined by it.
        /// </summary>
        public string BranchSeparator { get; set; }

        public ImageList Imagelist
        {
            get { return _treeView.ImageList; }
            set { _treeView.ImageList = value; }
        }

        /// <summary>
        /// The node last picked; null until one is.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeNode SelectedNode
        {
            get { return _selectedNode; }
            set
            {
                _selectedNode = value;
                _treeView.SelectedNode = value;
                _textBox.Text = value == null ? string.Empty : nodeText(value);
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override string Text
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        public void ShowDropDown()
        {
            _dropDown.Size = new Size(Math.Max(Width, 150), 200);
            _dropDown.Items[0].Size = _dropDown.Size;
            _dropDown.Show(this, new Point(0, Height));
            _treeView.Focus();
        }

        private void pick(TreeNode node)
        {
            if (AbsoluteChildrenSelectableOnly && node.Nodes.Count > 0)
                return;
            _dropDown.Close();
            SelectedNode = node;
        }

        private string nodeText(TreeNode node)
        {
            if (string.IsNullOrEmpty(BranchSeparator))
                return node.Text;
            string text = node.Text;
            for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
                text = parent.Text + BranchSeparator + text;
            return text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _dropDown.Dispose();
            base.Dispose(disposing);
        }
    }
}
