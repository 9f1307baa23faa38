/*
 * Places two designer-built tree combo boxes beside a label and exposes them as read-only Left and
 * Right properties. The attributes show both properties in the designer's property grid under
 * TreeView. Content serialization makes the designer save the boxes' inner settings rather than
 * replace the boxes.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public partial class DoubleComboTreeView : UserControl
    {
        public DoubleComboTreeView()
        {
            InitializeComponent();
        }

        // Properties

        /// <summary>
        /// Gets the Left ComboTreeView.
        /// </summary>
        [
        Browsable(true),
        Description("Gets the Left ComboTreeView"),
        Category("TreeView"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        ]
        public ComboBoxTree ComboTreeViewLeft
        {
            // Left is backed by comboBoxTree1 and Right, below, by comboBoxTree2.
            get { return comboBoxTree1; }
        }

        /// <summary>
        /// Gets the Right ComboTreeView.
        /// </summary>
        [
        Browsable(true),
        Description("Gets the Right ComboTreeView"),
        Category("TreeView"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        ]
        public ComboBoxTree ComboTreeViewRight
        {
            get { return comboBoxTree2; }
        }
    }
}
