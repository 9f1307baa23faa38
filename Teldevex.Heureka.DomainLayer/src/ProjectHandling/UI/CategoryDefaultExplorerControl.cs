/*
 * Builds a two-root tree of the project's control categories and domain settings that differ from
 * their defaults, and narrows a shared property grid to the differing properties of whichever
 * table node is picked. createProjectTree asks ControlCategory.GetNonDefaultSettings for a map
 * from category to table to property names. It files each category under a root chosen by its
 * CategoryType and hangs one Node2 per table below it, each carrying its name set. Selecting a
 * node copies that set into the grid's BrowsableProperties; the grid's object itself is not set
 * here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class CategoryDefaultExplorerControl : CategoryExplorerControl
    {
        /// <summary>
        /// Passed as the exclusion set to GetNonDefaultSettings on every rebuild of the tree.
        /// </summary>
        private static readonly ISet<string> _excludedTables = new HashSet<string>() {"Species Classes"};

        private FilteredPropertyGrid _grid;
        private IContainer components;

        /// <summary>
        /// The grid may be null, in which case the selection handler changes nothing.
        /// </summary>
        public CategoryDefaultExplorerControl(FilteredPropertyGrid grid)
        {
            InitializeComponent();
            SetPricelistButtonVisible(false);
            _grid = grid;
            _controlCategoryTreeView.AfterSelect += _controlCategoryTreeView_AfterSelect;
        }

        protected override void createProjectTree()
        {
            if (!_controlCategoryTreeView.IsDisposed)
            {
                // Clearing first makes a rebuild replace the earlier nodes instead of appending a
                // second set of roots.
                _controlCategoryTreeView.Nodes.Clear();
            }

            Node defaultControlCategoryNode = new Node("Control Categories") {ImageIndex = 0, SelectedImageIndex = 0};
            Node defaultDomainSettingCategoryNode =
                new Node("Domain Settings") {ImageIndex = 4, SelectedImageIndex = 4};
            _controlCategoryTreeView.Nodes.Add(defaultControlCategoryNode);
            _controlCategoryTreeView.Nodes.Add(defaultDomainSettingCategoryNode);
            defaultControlCategoryNode.Expand();
            defaultDomainSettingCategoryNode.Expand();

            IDictionary<ControlCategory, IDictionary<ControlTable, ISet<string>>> ccDictionary =
                ControlCategory.GetNonDefaultSettings(_project, _excludedTables);
            foreach (ControlCategory cc in ccDictionary.Keys)
            {
                bool isDefaultControlSetting = cc.CategoryType == ControlCategoryType.ControlCategory;
                // Image 0 marks control categories and image 4 domain settings, matching their
                // roots; table nodes use image 1.
                int imageIndex = isDefaultControlSetting ? 0 : 4;
                NodeCollection collection = isDefaultControlSetting
                    ? defaultControlCategoryNode.Nodes
                    : defaultDomainSettingCategoryNode.Nodes;
                Node ccNode = new Node(cc.Name);
                ccNode.ImageIndex = imageIndex;
                ccNode.SelectedImageIndex = imageIndex;
                ccNode.Tag = cc;
                collection.Add(ccNode);
                var d = ccDictionary[cc];
                foreach (ControlTable table in d.Keys)
                {
                    // The node is labelled with the table type's description from
                    // ControlTableManager, not with the table's name.
                    Node2 ctNode = new Node2(ControlTableManager.GetDescription(table.GetType()));
                    ctNode.ImageIndex = 1;
                    ctNode.SelectedImageIndex = 1;
                    // Tag holds the category's own table of that type from GetControlTable, not
                    // the dictionary key used to look up the names.
                    ctNode.Tag = cc.GetControlTable(table.GetType(), true);
                    ctNode.VisibleProperties = d[table];
                    ccNode.Nodes.Add(ctNode);
                }

                ccNode.Expand();
            }
        }

        private void _controlCategoryTreeView_AfterSelect(TreeControl tc, NodeEventArgs e)
        {
            Node2 node = e.Node as Node2;
            if (_grid != null)
                _grid.BrowsableProperties = node?.VisibleProperties.ToArray();
        }

        protected override void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling every opening suppresses the inherited context menu on this explorer.
            e.Cancel = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "CategoryDefaultExplorerControl";
        }
    }

    /// <summary>
    /// Tree node that also carries the set of property names the grid should show for its table.
    /// </summary>
    class Node2 : Node
    {

        public Node2(string label) : base(label)
        {
        }

        public ISet<String> VisibleProperties { get; set; }

    }

}
