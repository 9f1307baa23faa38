/*
 * The modal dialogs the project's property grid editors open: the project's control categories,
 * and one category's control tables, each listed on the left and edited in a property grid on the
 * right. The grid works on the objects themselves, so an edit is in the project at once.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class ControlCategoryListControl : HeurekaForm
    {
        public ControlCategoryListControl(Project project)
        {
            Text = "Control categories";
            ListAndEdit.Fill(this, project.GetItems<ControlCategory>().ToArray());
        }
    }

    public class ControlTableListControl : HeurekaForm
    {
        public ControlTableListControl(ControlCategory category)
        {
            Text = category.ToString();
            ListAndEdit.Fill(this, category.ControlTables.ToArray());
        }
    }

    internal static class ListAndEdit
    {
        /// <summary>
        /// Puts the items in a list and the chosen one in a property grid, with a Close button.
        /// </summary>
        public static void Fill(Form form, ICollection items)
        {
            var list = new ListBox { Dock = DockStyle.Left, Width = 200, IntegralHeight = false };
            var grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            var close = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            foreach (object item in items)
                list.Items.Add(item);
            list.SelectedIndexChanged += (s, e) => grid.SelectedObject = list.SelectedItem;
            form.Controls.Add(grid);
            form.Controls.Add(list);
            form.Controls.Add(close);
            form.AcceptButton = close;
            form.Width = 600;
            form.Height = 420;
            form.StartPosition = FormStartPosition.CenterParent;
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
        }
    }
}
