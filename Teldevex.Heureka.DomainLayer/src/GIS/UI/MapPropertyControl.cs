/*
 * The tree of result variables a map can be coloured by (new, written from its callers: the
 * CreateMapProperty dialogs read its standard palette rgbColor and fill the variable's node with
 * one child node a colour class, its MapProperty as Tag). The variables are the yes/no and
 * enumerated properties of the result types the shown result holds; the edit button opens the
 * dialog of the selected variable, and choosing a variable that has colour classes hands them on
 * through MapPropertiesChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class MapPropertyControl : UserControl
    {
        /// <summary>
        /// The standard palette the colour class dialogs give their classes in turn.
        /// </summary>
        public static readonly Color[] rgbColor =
        {
            Color.Red, Color.Blue, Color.Green, Color.Yellow, Color.Orange,
            Color.Purple, Color.Cyan, Color.Magenta, Color.Brown, Color.Gray
        };

        private readonly TreeControl _tree = new TreeControl { Dock = DockStyle.Fill };
        private readonly Dictionary<Color, int> _colorMap = new Dictionary<Color, int>();

        /// <summary>
        /// Raised when the colour classes of the chosen variable change; MapProperties holds them.
        /// </summary>
        public event EventHandler MapPropertiesChanged;

        public MapPropertyControl()
        {
            _tree.ImageList = new ImageList();
            _tree.AfterSelect += (tc, e) => onMapPropertiesChanged();
            var toolStrip = new ToolStrip { Dock = DockStyle.Top };
            var editButton = new ToolStripButton(Properties.Resources.element_edit) { ToolTipText = Properties.Resources.MapControlBase_createControls_Map_Properties };
            editButton.Click += (s, e) => EditSelectedVariable();
            toolStrip.Items.Add(editButton);
            Controls.Add(_tree);
            Controls.Add(toolStrip);
        }

        /// <summary>
        /// The colour classes of the chosen variable: empty when none is chosen or it has none.
        /// </summary>
        public MapPropertyCollection MapProperties
        {
            get
            {
                var properties = new MapPropertyCollection();
                Node node = _tree.SelectedNode;
                if (node != null && !(node.Tag is PropertyInfo))
                    node = node.Parent;
                if (node?.Tag is PropertyInfo)
                    properties.AddRange(node.Nodes.Cast<Node>().Select(n => n.Tag).OfType<MapProperty>());
                return properties;
            }
        }

        /// <summary>
        /// Lists the variables of the result types, one branch a type; the colour classes already
        /// made for a variable stay when its type is listed again.
        /// </summary>
        public void SetResultTypes(IEnumerable<Type> resultTypes)
        {
            var kept = new Dictionary<PropertyInfo, Node>();
            foreach (Node typeNode in _tree.Nodes)
                foreach (Node propertyNode in typeNode.Nodes)
                    kept[(PropertyInfo)propertyNode.Tag] = propertyNode;
            _tree.Nodes.Clear();
            foreach (Type type in resultTypes)
            {
                var typeNode = new Node(displayName(type));
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    Type propertyType = HGeneric.ConvertNullableToUnderlyingType(property.PropertyType);
                    var browsable = (BrowsableAttribute)Attribute.GetCustomAttribute(property, typeof(BrowsableAttribute));
                    if ((propertyType == typeof(bool) || propertyType.IsEnum) && (browsable == null || browsable.Browsable))
                        typeNode.Nodes.Add(kept.TryGetValue(property, out Node node) ? node : new Node(displayName(property)) { Tag = property });
                }
                if (typeNode.Nodes.Count > 0)
                    _tree.Nodes.Add(typeNode);
            }
        }

        /// <summary>
        /// Opens the colour class dialog of the chosen variable (yes/no or enumerated) and hands
        /// the classes on when it is closed with OK.
        /// </summary>
        public void EditSelectedVariable()
        {
            Node node = _tree.SelectedNode;
            if (node != null && !(node.Tag is PropertyInfo))
                node = node.Parent;
            if (!(node?.Tag is PropertyInfo property))
                return;
            Type propertyType = HGeneric.ConvertNullableToUnderlyingType(property.PropertyType);
            using (Form dialog = propertyType == typeof(bool)
                       ? new CreateMapPropertyBoolDialog(_colorMap, node, property, TreatmentUnitResultType.Before)
                       : new CreateMapPropertyEnumDialog(_colorMap, node, property, TreatmentUnitResultType.Before, rgbColor))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _tree.SelectedNode = node;
                    onMapPropertiesChanged();
                }
            }
        }

        private void onMapPropertiesChanged()
        {
            MapPropertiesChanged?.Invoke(this, EventArgs.Empty);
        }

        private static string displayName(MemberInfo member)
        {
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(member, typeof(DescriptionAttribute));
            return description?.Description ?? member.Name;
        }
    }
}
