/*
 * Keeps a list of tree nodes whose model items were taken out of the active model, shows clones of
 * them in its own tree, and can put them back or drop them for good. RemoveSelectedToTrash removes
 * each selected item from the model, wraps its node in a TrashNode that snapshots parent, path and
 * tree, detaches the node and rebinds the trash tree. Every bind adds one root clone per entry in
 * list order, and the selection-based methods rely on that index match to find the entries behind
 * selected clones. Recovery returns model items to the active model or re-attaches other nodes
 * under their stored path, marks them recovered, and only then drops marked entries and rebinds.
 * Emptying only discards entries, since their items already left the model when they were trashed.
 */
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// A modal dialog that displays the trash items
    /// </summary>
    public class TrashForm : HeurekaForm
    {
        /// <summary>
        /// Trash Node
        /// </summary>
        public class TrashNode
        {
            /// <summary>
            /// The wrapped node itself; the trash tree only ever shows clones of it, while
            /// insertNode, insertFolders and the parentless case of recoverNode re-attach this very
            /// instance.
            /// </summary>
            Node _node;
            /// <summary>
            /// Path, parent, child collection and tree are read once in the constructor, and both
            /// callers build the TrashNode before node.Remove, so these hold the node's position
            /// just before its own detachment.
            /// </summary>
            string _fullpath;
            Node _parent;
            NodeCollection _nodes;
            TreeControl _treeView;
            /// <summary>
            /// Set when recovery places the node or item back; entries still false after a recover
            /// pass are kept in the trash by RemoveAll(MarkedRecovered).
            /// </summary>
            bool _recovered;

            /// <summary>
            /// Node constructor
            /// </summary>
            /// <param name="n"> node </param>
            public TrashNode(Node n)
            {
                _node = n;
                _fullpath = n.FullPath;
                _nodes = n.Nodes;
                _parent = n.Parent;
                _treeView = n.TreeControl;
            }

            /// <summary>
            /// Full path of node
            /// </summary>
            public string FullPath { get { return _fullpath; } }
            /// <summary>
            /// Parent of node
            /// </summary>
            public Node Parent { get { return _parent; } }
            /// <summary>
            /// Child nodes
            /// </summary>
            public NodeCollection ChildNodes { get { return _nodes; } }
            /// <summary>
            /// Node
            /// </summary>
            public Node Node { get { return _node; } }
            /// <summary>
            /// The treeview
            /// </summary>
            public TreeControl TreeView { get { return _treeView; } }
            /// <summary>
            /// Is node recovered 
            /// </summary>
            public bool Recovered { get { return _recovered; } set { _recovered = value; } }
        }

        /// <summary>
        /// Order matters: bindtreeViewTrash adds one root clone per entry in this order, so root i
        /// of treeViewTrash stands for entry i until the next sort or bind.
        /// </summary>
        List<TrashNode> _trashCan;//trash can
        /// <summary>
        /// Source of ActiveModel, which items are removed from when trashed and added back to when
        /// recovered.
        /// </summary>
        ModelManager _modelManager;//The modelmanager        
        private System.ComponentModel.IContainer components;//Component container
        private System.Windows.Forms.ToolStrip toolStripModelExpBottom;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem emptyTrashacnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewTrashcanToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton2;
        private System.Windows.Forms.ToolStripMenuItem recoverAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recoverSelectedToolStripMenuItem;
        private Crownwood.DotNetMagic.Controls.TreeControl treeViewTrash;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modelManager">modelManager</param>
        public TrashForm(ModelManager modelManager)
        {
            // InitializeComponent must run first, because the second constructor sets
            // treeViewTrash.ImageList right after this one returns and needs the control to exist.
            InitializeComponent();
            _modelManager = modelManager;
            _trashCan = new List<TrashNode>();
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modelManager">modelManager</param>
        /// <param name="imgList">imagelist</param>
        public TrashForm(ModelManager modelManager, ImageList imgList)
            : this(modelManager) { treeViewTrash.ImageList = imgList; }
        /// <summary>
        /// Nodes containing item(s) that will be permenetly deleted
        /// from model when trash is fully emptied
        /// </summary>
        public List<TrashNode> TrashCan { get { return _trashCan; } set { _trashCan = value; } }
        /// <summary>
        /// Gets the modelManager
        /// </summary>
        public ModelManager ModelManager { get { return _modelManager; } }
        #region FormEvents

        /// <summary>
        /// Set imagelist with new images, image columns etc.
        /// </summary>
        /// <param name="imgList"></param>
        public void SetImageList(ImageList imgList)
        {
            treeViewTrash.ImageList = imgList;
        }
        /// <summary>
        /// Refresh trash can, bind nodes to treeControl
        /// </summary>
        internal void RefreshTrash()
        {
            // Only rebinds the visible clones; needed after the TrashCan list is replaced or
            // changed from outside so the tree matches the list again.
            bindtreeViewTrash();
        }
        /// <summary>
        /// Permanently delete all nodes in trash can
        /// </summary>
        internal void EmptyTrashCan()
        {
            // Lists each entry's text in the confirmation; unlike emptyTrashCan this does not
            // rebind, so the tree keeps showing the old clones until RefreshTrash runs.
            if (_trashCan.Count > 0)
            {
                string msg = "Permanetly delete all items in trash? \n\n";
                msg += "\t Items: \n";
                foreach (TrashNode tNode in _trashCan) msg += " - " + tNode.Node.Text.ToString() + "\n";
                if (MessageBox.Show(msg, "Heureka", MessageBoxButtons.YesNo) == DialogResult.No) return;
                _trashCan.Clear();
            }
            else System.Windows.Forms.MessageBox.Show("Trash can is empty!");
        }
        /// <summary>
        /// Bind nodes in trash to treecontrol
        /// </summary>
        private void bindtreeViewTrash()
        {
            // Clearing first makes each bind start empty, so entry i always becomes root i, which
            // selectedTrashNodes depends on.
            treeViewTrash.Nodes.Clear();
            foreach (TrashNode tNode in _trashCan)
            {
                // A clone is shown so the original node, which recovery may re-attach to its
                // source tree, never becomes a child of this tree; colours and check state are
                // reset on the clone only.
                Node nodeClone = tNode.Node.Clone() as Node;
                nodeClone.BackColor = System.Drawing.Color.White;
                nodeClone.Checked = false;
                nodeClone.ForeColor = System.Drawing.Color.Black;
                treeViewTrash.Nodes.Add(nodeClone);
            }
        }
        #endregion
        #region ButtonEvents
        /// <summary>
        /// Clear trashcan and delete all items
        /// permanently
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void emptyTrashCanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Wired to emptyTrashacnToolStripMenuItem in InitializeComponent.
            emptyTrashCan();
        }
        /// <summary>
        /// Empty trash and delete all nodes and items permanently
        /// </summary>
        private void emptyTrashCan()
        {
            if (_trashCan.Count > 0)
            {
                // Clears and rebinds, so nothing remains to recover afterwards; answering No
                // leaves both list and tree unchanged.
                if (MessageBox.Show("Permanetly delete all items ( " + _trashCan.Count.ToString() + " ) in trashcan?", "Heureka", MessageBoxButtons.YesNo) == DialogResult.No) return;
                _trashCan.Clear();
                bindtreeViewTrash();
            }
            else
                System.Windows.Forms.MessageBox.Show("Trash can is empty.");
        }
        /// <summary>
        /// Empty selected items in trashcan and delete
        /// permanently
        /// </summary>
        private void emptyTrashCanSelected()
        {
            if (_trashCan.Count > 0)
            {
                // This counts all selected nodes, but only selected roots map to entries, so a
                // selection made only of children inside a clone passes here and then removes
                // nothing.
                if (treeViewTrash.SelectedNodes.Count > 0)
                {
                    if (MessageBox.Show("Permanetly delete selected items ( " + treeViewTrash.SelectedNodes.Count.ToString() + " ) in trashcan?", "Heureka", MessageBoxButtons.YesNo) == DialogResult.No) return;
                    removeNodes(treeViewTrash);
                }
                else System.Windows.Forms.MessageBox.Show("No items is selected.");

            }
            else
                System.Windows.Forms.MessageBox.Show("Trash can is empty.");
        }
        /// <summary>
        /// Delete Selected nodes and items permanently
        /// from model
        /// </summary>
        /// <param name="treeControl"></param>
        private void removeNodes(TreeControl treeControl)
        {
            // The trash tree holds clones, so selected nodes are matched to trash entries
            // by their position in the trash tree.
            foreach (TrashNode t in selectedTrashNodes())
                _trashCan.Remove(t);

            // Rebinding restores the one-root-per-entry order after entries were removed.
            bindtreeViewTrash();
        }

        /// <summary>
        /// Trash entries whose clones are selected; root clones are bound in the same order as _trashCan
        /// </summary>
        /// <returns>selected trash entries</returns>
        private List<TrashNode> selectedTrashNodes()
        {
            List<TrashNode> result = new List<TrashNode>();
            foreach (Node n in treeViewTrash.SelectedNodes)
            {
                // IndexOf on the root collection gives the clone's position, e.g. with three
                // entries a selected second root gives 1 and maps to _trashCan[1]; a selected
                // child of a clone is not in the root collection and fails the range check.
                int i = treeViewTrash.Nodes.IndexOf(n);
                if (i >= 0 && i < _trashCan.Count)
                    result.Add(_trashCan[i]);
            }
            return result;
        }

        /// <summary>
        /// Selected trash items to be permanently deleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void viewTrashcanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Wired to viewTrashcanToolStripMenuItem, so that menu item deletes only the selected
            // entries.
            emptyTrashCanSelected();
        }
        /// <summary>
        /// Recover all items from trashcan
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void recoverAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeControl tv = null;
            // Each entry is tried with the path and tree stored when it was trashed; entries are
            // only marked here, because removing from a List during foreach throws
            // InvalidOperationException.
            foreach (TrashNode t in _trashCan)
            {
                string path = t.FullPath;
                tv = t.TreeView;
                SuspendLayout();
                recoverNode(path, tv, t);
                // Sorts the roots of the trash tree, not the target tree, so root order no longer
                // follows _trashCan until RefreshTrash rebinds below.
                sortTreeView(treeViewTrash.Nodes);
                ResumeLayout();
            }
            // Entries whose recovery found no place keep Recovered false and stay in the trash.
            _trashCan.RemoveAll(MarkedRecovered);
            RefreshTrash();
        }
        /// <summary>
        /// Recover all selected items from Trash
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void recoverSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeControl tv = null;
            // Selected entries are resolved before sorting changes the trash tree order.
            List<TrashNode> selected = selectedTrashNodes();
            // Walking _trashCan rather than the selection recovers the chosen entries in list
            // order.
            foreach (TrashNode t in _trashCan)
            {
                // Matching is by position for the same reason as in removeNodes.
                if (selected.Contains(t))
                {
                    string path = t.FullPath;
                    tv = t.TreeView;
                    SuspendLayout();
                    recoverNode(path, tv, t);
                    sortTreeView(treeViewTrash.Nodes);
                    ResumeLayout();
                }
            }
            _trashCan.RemoveAll(MarkedRecovered);
            RefreshTrash();
        }

        /// <summary>
        /// Recover nodes from Trashcan
        /// </summary>
        /// <param name="path">fullpath of node</param>
        /// <param name="tv">treeview</param>
        /// <param name="tNode">the trash node</param>
        private void recoverNode(string path, TreeControl tv, TrashNode tNode)
        {
            // Model items go straight back into ActiveModel; this branch places no tree node
            // itself and counts the entry as recovered once AddItem returns.
            ModelItem modelItem = tNode.Node.Tag as ModelItem;
            if (modelItem != null)
            {
                _modelManager.ActiveModel.AddItem(modelItem);
                tNode.Recovered = true;
            }
            else
            {
                // Other nodes are re-attached to the tree they came from by matching path segments
                // against node texts, so with duplicate texts the first match wins.
                NodeCollection treeCol = tv.Nodes;
                // A segment text that itself contains the separator character would split into
                // extra segments and not match any node.
                string[] pathItems = path.Split(Path.DirectorySeparatorChar);
                bool insert = true;

                // A node without a parent was a root, so it goes back at the end of its tree's
                // root collection.
                if (tNode.Parent == null)
                {
                    treeCol.Add(tNode.Node);
                    tNode.Recovered = true;
                    return;
                }
                else
                {
                    NodeCollection TreeCol1 = treeCol;
                    // insert is never reset to true, so only the first segment decides: if no root
                    // has that text, insertFolders builds the whole path from level 0; otherwise
                    // every later pass leaves insert false and insertNode runs after the loop.
                    for (int i = 0; i < pathItems.Length; i++)
                    {
                        for (int j = 0; j < TreeCol1.Count; j++)
                        {
                            if (TreeCol1[j].Text == pathItems[i])
                            {
                                insert = false;
                                break;
                            }
                        }
                        if (insert)
                        {
                            insertFolders(i, tNode, TreeCol1);
                            tNode.Recovered = true;
                            break;
                        }
                        else
                        {
                            if (i < TreeCol1.Count)
                                TreeCol1 = TreeCol1[i].Nodes;
                        }
                    }
                    if (!insert)
                    {
                        insertNode(tv, pathItems, tNode);
                    }
                }
            }
        }
        /// <summary>
        /// Insert node
        /// </summary>
        /// <param name="tv"></param>
        /// <param name="pathItems"></param>
        /// <param name="tNode"></param>
        private void insertNode(TreeControl tv, string[] pathItems, TrashNode tNode)
        {
            // Walks from the roots taking the first node whose text matches each segment, and adds
            // the trash node under the first one whose text equals the stored parent's text; if
            // none does, Recovered stays false and the entry remains in the trash.
            NodeCollection treeCol = tv.Nodes;
            foreach (string s in pathItems)
            {
                foreach (Node n in treeCol)
                {
                    if (n.Text == s)
                    {
                        if (n.Text == tNode.Parent.Text)
                        {
                            n.Nodes.Add(tNode.Node);
                            tNode.Recovered = true;
                            break;
                        }
                        else treeCol = n.Nodes;
                        // Ends the scan of this level at the first text match; after an insert
                        // treeCol is not advanced, so later segments are scanned at the same
                        // level.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Insert folder(s) in treecontrol
        /// </summary>
        /// <param name="i"></param>
        /// <param name="trashNode"></param>
        /// <param name="treeCol"></param>
        private void insertFolders(int i, TrashNode trashNode, NodeCollection treeCol)
        {
            // Called with the level i where no node matched and the collection at that level; the
            // caller sets Recovered afterwards.
            string[] fullPathStrings = trashNode.FullPath.Split(Path.DirectorySeparatorChar);

            // An empty level, or one whose first node shares the trash node's old parent, takes
            // the node directly with no new folders.
            if (treeCol.Count == 0 || treeCol[0].Parent == trashNode.Parent)
            {
                treeCol.Add(trashNode.Node);
                return;
            }
            else
            {
                // tempNode is a detached clone that the new folder chain hangs from, and
                // tempParent is a blank holder from which the first new folder is taken at the
                // end.
                Node tempNode = treeCol[0].Clone() as Node;
                Node tempParent = new Node();
                NodeCollection tempNodeCol = treeCol;

                // For i = 0, segments A, B, Item and node text Item: j = 0 makes folder A, j = 1
                // makes B under A, j = 2 adds the node under B, and A is then added to treeCol.
                for (int j = i; j < fullPathStrings.Length; j++)
                {
                    if (fullPathStrings[j] == trashNode.Node.Text)
                    {
                        tempNode.Nodes.Add(trashNode.Node);
                    }
                    else
                    {
                        // Each new folder is a clone of the first node at the current level with
                        // children cleared and text replaced, so it keeps that node's other
                        // properties as far as Clone copies them; tempNodeCol then moves one level
                        // down.
                        Node newFolder = tempNodeCol[0].Clone() as Node;
                        newFolder.Nodes.Clear();
                        newFolder.Text = fullPathStrings[j];
                        tempNode.Nodes.Add(newFolder);
                        tempNode = newFolder;
                        if (j == i) tempParent.Nodes.Add(tempNode);
                        tempNodeCol = tempNodeCol[0].Nodes;
                    }
                }
                treeCol.Add(tempParent.Nodes[0]);
            }
        }
        #endregion
        #region Delete
        /// <summary>
        /// Remove nodes to trashCan
        /// </summary>
        /// <param name="selectedNodes">Selected Nodes</param>
        internal void RemoveSelectedToTrash(SelectedNodeCollection selectedNodes)
        {
            // The tree control comes from the first selected node and is refreshed on every pass;
            // with nothing selected the method does nothing, not even a rebind.
            int nrOfNodesSelected = selectedNodes.Count;
            TreeControl treeviewControl = nrOfNodesSelected > 0 ? selectedNodes[0].TreeControl : null;
            if (nrOfNodesSelected > 0)
            {
                for (int i = 0; i < selectedNodes.Count; i++)
                {
                    treeviewControl.Refresh();
                    Node node = selectedNodes[i];
                    if (node.Tag is Folder)
                    {
                        if (node.Parent?.Tag is Model) continue;//skip to next treenode if node parent is model

                        // On failure the folder has already been put back under its parent and the
                        // loop moves on; items trashed from it before the failure stay in the
                        // trash.
                        bool deleteFolder = clearAndDeleteFolder(node);
                        if (!deleteFolder)
                            continue;
                    }
                    else
                    {
                        ModelItem item = node.Tag as ModelItem;
                        if (item != null)
                        {
                            // The node is trashed only when RemoveItem reports success; otherwise
                            // it stays in both the tree and the model.
                            bool success = _modelManager.ActiveModel.RemoveItem(item);
                            if (success)
                            {
                                TrashNode trashNode = new TrashNode(node);
                                _trashCan.Add(trashNode);
                                node.Remove();
                            }
                        }
                    }
                }
                // One bind after the loop shows all new entries, including those added by
                // clearAndDeleteFolder.
                bindtreeViewTrash();
            }
        }
        /// <summary>
        /// Clear and delete folder recursively
        /// </summary>
        /// <param name="folder">Folder to delete</param>
        /// <returns>true/false</returns>
        private bool clearAndDeleteFolder(Node folder)
        {
            // The folder is detached before its children are handled; on failure it is re-added
            // with Add, which places it after its old parent's other children rather than at its
            // old position.
            Node tempParent = folder.Parent;
            folder.Remove();
            // Each pass either removes Nodes[idx] from this folder, skips past it, or returns;
            // termination depends on that.
            int idx = 0;
            while (folder.Nodes.Count > idx)
            {
                Node node = folder.Nodes[idx];
                // A subfolder that succeeds has detached itself from folder.Nodes at the start of
                // its own call, so idx stays where it is.
                if (node.Tag is Folder)
                {
                    bool success = clearAndDeleteFolder(node); //recursion to delete all subfolders and items
                    if (!success)
                    {
                        tempParent?.Nodes.Add(folder);
                        return false;
                    }
                }
                else
                {
                    ModelItem item = node.Tag as ModelItem; //Do not delete navigation folders
                    if (item != null)
                    {
                        // Items trashed before a later failure stay in _trashCan and out of the
                        // model; only the folder nodes are put back.
                        bool success = _modelManager.ActiveModel.RemoveItem(item);
                        if (success)
                        {
                            TrashNode trashNode = new TrashNode(node);
                            _trashCan.Add(trashNode);
                            node.Remove();
                        }
                        else
                        {
                            tempParent?.Nodes.Add(folder);
                            return false;
                        }
                    }
                    else idx++;
                }
            }
            // Reached once only nodes that are neither folders nor model items remain; the folder
            // itself is not trashed and stays detached together with those nodes.
            return true;
        }
        #endregion
        #region FormClosing
        /// <summary>
        /// Hide form before close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormTrash_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled and the form hidden, so the same instance and its _trashCan
            // survive to be shown again.
            if (sender is TrashForm)
            {
                Hide();
                e.Cancel = true;
            }
        }
        #endregion
        /// <summary>
        /// The is node recovered
        /// </summary>
        /// <param name="t">The trash node</param>
        /// <returns>confirms</returns>
        private static bool MarkedRecovered(TrashNode t)
        {
            // Predicate for List.RemoveAll in both recover handlers.
            return t.Recovered ? true : false;
        }
        /// <summary>
        /// Sort treeview
        /// </summary>
        /// <param name="nodeCol">nodes to be sorted</param>
        private void sortTreeView(NodeCollection nodeCol)
        {
            // Nodes are copied out first because the collection is cleared before re-adding; only
            // this one level is sorted, not the children.
            List<Node> nodes = new List<Node>();
            foreach (Node n in nodeCol) nodes.Add(n);

            // Ordinal, case-insensitive and stable, so texts b, A, a come out as A, a, b with
            // equal texts keeping their previous order.
            nodes = nodes.OrderBy(node => node.Text, StringComparer.OrdinalIgnoreCase).ToList();
            nodeCol.Clear();
            foreach (Node n in nodes) nodeCol.Add(n);
        }
        private void TrashForm_Load(object sender, EventArgs e)
        {
            treeViewTrash.SetTreeControlStyle(TreeControlStyles.Explorer2);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components; base.Dispose runs whether or not
            // disposing is true.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrashForm));
            this.toolStripModelExpBottom = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.emptyTrashacnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewTrashcanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.recoverAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recoverSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.treeViewTrash = new Crownwood.DotNetMagic.Controls.TreeControl();
            this.toolStripModelExpBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripModelExpBottom
            // 
            this.toolStripModelExpBottom.AllowDrop = true;
            this.toolStripModelExpBottom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripModelExpBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButton1,
            this.toolStripDropDownButton2});
            resources.ApplyResources(this.toolStripModelExpBottom, "toolStripModelExpBottom");
            this.toolStripModelExpBottom.Name = "toolStripModelExpBottom";
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.emptyTrashacnToolStripMenuItem,
            this.viewTrashcanToolStripMenuItem});
            resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // emptyTrashacnToolStripMenuItem
            // 
            this.emptyTrashacnToolStripMenuItem.Name = "emptyTrashacnToolStripMenuItem";
            resources.ApplyResources(this.emptyTrashacnToolStripMenuItem, "emptyTrashacnToolStripMenuItem");
            this.emptyTrashacnToolStripMenuItem.Click += new System.EventHandler(this.emptyTrashCanToolStripMenuItem_Click);
            // 
            // viewTrashcanToolStripMenuItem
            // 
            this.viewTrashcanToolStripMenuItem.Name = "viewTrashcanToolStripMenuItem";
            resources.ApplyResources(this.viewTrashcanToolStripMenuItem, "viewTrashcanToolStripMenuItem");
            this.viewTrashcanToolStripMenuItem.Click += new System.EventHandler(this.viewTrashcanToolStripMenuItem_Click);
            // 
            // toolStripDropDownButton2
            // 
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.recoverAllToolStripMenuItem,
            this.recoverSelectedToolStripMenuItem});
            resources.ApplyResources(this.toolStripDropDownButton2, "toolStripDropDownButton2");
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            // 
            // recoverAllToolStripMenuItem
            // 
            this.recoverAllToolStripMenuItem.Name = "recoverAllToolStripMenuItem";
            resources.ApplyResources(this.recoverAllToolStripMenuItem, "recoverAllToolStripMenuItem");
            this.recoverAllToolStripMenuItem.Click += new System.EventHandler(this.recoverAllToolStripMenuItem_Click);
            // 
            // recoverSelectedToolStripMenuItem
            // 
            this.recoverSelectedToolStripMenuItem.Name = "recoverSelectedToolStripMenuItem";
            resources.ApplyResources(this.recoverSelectedToolStripMenuItem, "recoverSelectedToolStripMenuItem");
            this.recoverSelectedToolStripMenuItem.Click += new System.EventHandler(this.recoverSelectedToolStripMenuItem_Click);
            // 
            // treeViewTrash
            // 
            this.treeViewTrash.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.FixedSingle3D;
            resources.ApplyResources(this.treeViewTrash, "treeViewTrash");
            this.treeViewTrash.FocusNode = null;
            this.treeViewTrash.GroupArrows = true;
            this.treeViewTrash.GroupBorderStyle = Crownwood.DotNetMagic.Controls.GroupBorderStyle.Flat;
            this.treeViewTrash.GroupFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.treeViewTrash.GroupHotFontStyle = System.Drawing.FontStyle.Bold;
            this.treeViewTrash.GroupSelectedFontStyle = System.Drawing.FontStyle.Bold;
            this.treeViewTrash.HotBackColor = System.Drawing.Color.Empty;
            this.treeViewTrash.HotForeColor = System.Drawing.Color.Empty;
            this.treeViewTrash.Name = "treeViewTrash";
            this.treeViewTrash.SelectedNode = null;
            this.treeViewTrash.SelectedNoFocusBackColor = System.Drawing.SystemColors.Control;
            this.treeViewTrash.VerticalGranularity = Crownwood.DotNetMagic.Controls.VerticalGranularity.Standard;
            this.treeViewTrash.ViewControllers = Crownwood.DotNetMagic.Controls.ViewControllers.Default;
            // 
            // TrashForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeViewTrash);
            this.Controls.Add(this.toolStripModelExpBottom);
            this.Name = "TrashForm";
            this.ShowInTaskbar = false;
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormTrash_FormClosing);
            this.Load += new System.EventHandler(this.TrashForm_Load);
            this.toolStripModelExpBottom.ResumeLayout(false);
            this.toolStripModelExpBottom.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
