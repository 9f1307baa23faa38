/*
 * Shows every control table type known to ControlTableManager, except SpeciesClassControlTable, as
 * a checked list and exposes the checked entries as a list of type names. The list is filled right
 * after InitializeComponent, so SelectedTypes can be read or set any time after construction. The
 * setter and getter agree on the type's short Name as the key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest.SpeciesClass;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.AppSettings.UI
{
    public partial class DefaultControlTableControl : UserControl
    {
        public DefaultControlTableControl()
        {
            InitializeComponent();
            loadControlTableList();
        }

        /// <summary>
        /// Each entry is a (display text, type) tuple; DisplayMember "Item1" and ValueMember
        /// "Item2" bind to those tuple properties.
        /// </summary>
        private void loadControlTableList() {
            List<Type> controlTables = ControlTableManager.GetControlTables().Keys.ToList();

            List<Tuple<string, Type>> displayDataSource = new List<Tuple<string, Type>>();
            foreach (var controlTable in controlTables) {
                if (controlTable == typeof(SpeciesClassControlTable))
                    continue;

                // A type without a DescriptionAttribute is shown by its type name, e.g. a table
                // type Foo with no attribute appears as "Foo".
                DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(controlTable, typeof(DescriptionAttribute));
                displayDataSource.Add(new Tuple<string, Type>(description == null ? controlTable.Name : description.Description,
                    controlTable));
            }

            checkedListBox1.DataSource = displayDataSource;
            checkedListBox1.DisplayMember = "Item1";
            checkedListBox1.ValueMember = "Item2";
        }

        public IList<string> SelectedTypes {
            get {
                List<string> selectedTypes = new List<string>();

                for (int i = 0; i < checkedListBox1.Items.Count; i++) {
                    if (checkedListBox1.GetItemChecked(i)) {
                        Tuple<string, Type> roleTypePair = (Tuple<string, Type>)checkedListBox1.Items[i];
                        // Only the short Name is collected, without namespace, matching what the
                        // setter compares against.
                        selectedTypes.Add(roleTypePair.Item2.Name);
                    }
                }

                return selectedTypes;
            }
            set {
                for (int i = 0; i < checkedListBox1.Items.Count; i++) {
                    Tuple<string, Type> item = (Tuple<string, Type>)checkedListBox1.Items[i];
                    // Items whose name is not in the given list are unchecked; names that match no
                    // item are ignored.
                    checkedListBox1.SetItemChecked(i, value.Any(s => s == item.Item2.Name));
                }
            }
        }
    }

}
