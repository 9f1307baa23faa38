/*
 * Lists the registered control table types as checkable entries and converts the check marks to
 * and from simple type names. The constructor builds the list once from ControlTableManager.
 * SelectedTypes then reads and writes the check marks against that fixed list.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest.SpeciesClass;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.AppSettings.UI
{
    /// <summary>
    /// Configuration dialog for default stand control tables.
    /// </summary>
    public partial class DefaultControlTableControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultControlTableControl"/> class.
        /// </summary>
        public DefaultControlTableControl()
        {
            InitializeComponent();
            loadControlTableList();
        }

        private void loadControlTableList()
        {
            // Only the Type keys of the manager's dictionary are used; the table values are
            // ignored.
            var types = ControlTableManager.GetControlTables().Keys.ToList();
            var additionalData = new List<Tuple<string, Type>>();

            foreach (var type in types)
            {
                // SpeciesClassControlTable is never offered, so it can never be checked or
                // returned by SelectedTypes.
                if (type == typeof(SpeciesClassControlTable))
                {
                    continue;
                }

                var description = Attribute.GetCustomAttribute(type, typeof(System.ComponentModel.DescriptionAttribute));
                // The DescriptionAttribute text becomes the visible label; when a type has no such
                // attribute, its simple name is shown instead.
                additionalData.Add(new Tuple<string, Type>(description == null ? type.Name : ((System.ComponentModel.DescriptionAttribute)description).Description, type));
            }

            checkedListBox1.DataSource = additionalData;
            // Item1 is the label shown and Item2 is the Type held as the value.
            checkedListBox1.DisplayMember = "Item1";
            checkedListBox1.ValueMember = "Item2";
        }

        /// <summary>
        /// Gets or sets the selected control table types.
        /// </summary>
        public IList<string> SelectedTypes
        {
            get
            {
                var selectedTypes = new List<string>();

                for (int i = 0; i < checkedListBox1.Items.Count; i++)
                {
                    if (checkedListBox1.GetItemChecked(i))
                    {
                        var item = (Tuple<string, Type>)checkedListBox1.Items[i];
                        // Only the simple type name is returned, without its namespace.
                        selectedTypes.Add(item.Item2.Name);
                    }
                }

                return selectedTypes;
            }

            set
            {
                for (int i = 0; i < checkedListBox1.Items.Count; i++)
                {
                    var item = (Tuple<string, Type>)checkedListBox1.Items[i];
                    // Matching is by simple name and is case-sensitive; names with no matching
                    // entry are ignored, and every entry not named is unchecked.
                    checkedListBox1.SetItemChecked(i, value.Any(s => s == item.Item2.Name));
                }
            }
        }
    }
}
