/*
 * The clone area dialog of the main window's menu (new, written from ExtendedMainForm, which
 * opens it on the analysis area's forest database and reads Changed, and from
 * CloneAndSplitAreaWorker, whose inputs it asks for): the root area to copy, the new area's name
 * and whether the copies' management class becomes NO. OK runs the worker under a progress form;
 * Changed tells whether a copy was written.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class CloneAreaWithNCUnitsDialog : HeurekaForm
    {
        private readonly DBInfo _forestDb;
        private readonly ComboBox _rootAreaComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _newAreaNameTextBox = new TextBox { Dock = DockStyle.Top };
        private readonly CheckBox _changeManagementClassToNoCheckBox = new CheckBox { Dock = DockStyle.Top, Text = "Management class NO" };

        public CloneAreaWithNCUnitsDialog(DBInfo forestDb)
        {
            _forestDb = forestDb;
            Text = "Clone area";
            var okButton = new Button { Text = "OK" };
            var cancelButton = new Button { Text = Resources.Cancel, DialogResult = DialogResult.Cancel };
            okButton.Click += (s, e) => cloneArea();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
            Controls.Add(_changeManagementClassToNoCheckBox);
            Controls.Add(_newAreaNameTextBox);
            Controls.Add(new Label { Text = "New area name:", Dock = DockStyle.Top, Height = 20, TextAlign = System.Drawing.ContentAlignment.BottomLeft });
            Controls.Add(_rootAreaComboBox);
            Controls.Add(new Label { Text = "Area to copy:", Dock = DockStyle.Top, Height = 20, TextAlign = System.Drawing.ContentAlignment.BottomLeft });
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(300, 150);
            foreach (Area area in new ForestManager(forestDb).GetRootAreas())
                _rootAreaComboBox.Items.Add(area);
            if (_rootAreaComboBox.Items.Count > 0)
                _rootAreaComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// True once a copy of an area has been written to the forest database.
        /// </summary>
        public bool Changed { get; private set; }

        private void cloneArea()
        {
            var worker = new CloneAndSplitAreaWorker(_forestDb, _rootAreaComboBox.SelectedItem as Area, _newAreaNameTextBox.Text,
                _changeManagementClassToNoCheckBox.Checked);
            using (var progressForm = new ProgressForm(worker))
            {
                DialogResult result = progressForm.ShowDialog(this);
                if (result == DialogResult.Abort)
                {
                    new ErrorDialog(progressForm.Error).ShowDialog(this);
                    return;
                }
                if (worker.Message != null)
                {
                    MessageBox.Show(this, worker.Message, Text);
                    return;
                }
                Changed = result == DialogResult.OK;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
