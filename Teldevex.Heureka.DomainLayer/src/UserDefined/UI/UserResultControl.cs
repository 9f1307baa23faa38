/*
 * The grid of UserResultDialog: one row per user result (UserResultDefinition.NumberOfResults),
 * its number and the description the user gives it.
 */
namespace Teldevex.Heureka.DomainLayer.UserDefined.UI
{
    using System.Linq;
    using System.Windows.Forms;

    public class UserResultControl : UserControl
    {
        private readonly DataGridView _grid;
        private UserResultDefinition _definition;

        public UserResultControl()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "No", HeaderText = "No", ReadOnly = true, FillWeight = 15 });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Description", HeaderText = "Description", FillWeight = 85 });
            for (int i = 0; i < UserResultDefinition.NumberOfResults; i++)
            {
                _grid.Rows.Add((i + 1).ToString(), string.Empty);
            }
            Controls.Add(_grid);
        }

        public void SetUserResultDefinition(UserResultDefinition definition)
        {
            _definition = definition;
            for (int i = 0; i < UserResultDefinition.NumberOfResults; i++)
            {
                _grid.Rows[i].Cells[1].Value = definition[i].Description;
            }
        }

        /// <summary>
        /// Writes the descriptions back into the definition that was set (a new one if none was);
        /// false with a message, and nothing written, when two results would get the same name.
        /// </summary>
        public bool GetUserResultDefinition(out UserResultDefinition definition, out string errorMessage)
        {
            _grid.EndEdit();
            string[] descriptions = _grid.Rows.Cast<DataGridViewRow>()
                .Select(r => (r.Cells[1].Value as string)?.Trim())
                .Select(d => string.IsNullOrEmpty(d) ? null : d).ToArray();
            string duplicate = descriptions.Where(d => d != null).GroupBy(d => d)
                .Where(g => g.Count() > 1).Select(g => g.Key).FirstOrDefault();
            definition = _definition ?? UserResultDefinition.Empty();
            if (duplicate != null)
            {
                errorMessage = "The name '" + duplicate + "' is given to more than one user result.";
                return false;
            }
            for (int i = 0; i < UserResultDefinition.NumberOfResults; i++)
            {
                definition[i].Description = descriptions[i];
            }
            errorMessage = null;
            return true;
        }
    }
}
