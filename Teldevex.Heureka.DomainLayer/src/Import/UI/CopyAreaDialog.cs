/*
 * Asks for a unit name and a parent area, and lists only areas created by the plan treatment
 * proposals import. The constructor fills the area list from the forest database and then
 * preselects the given parent. On OK, the closing handler blocks an empty name. The caller then
 * reads SelectedAreaGuid and TreatmentUnitName.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
    /// <summary>
    /// Simple dialogue box for getting unit + parent area identifiers from the user.
    /// </summary>
    [SuppressMessage("SonarQube", "S3925", Justification = "We don't need serialization when copying to forest db")]
    public sealed partial class CopyAreaDialog : HeurekaForm
    {
        private readonly DBInfo _dbInfo;

        /// <summary>
        /// A new CopyAreaDialog.
        /// </summary>
        /// <param name="dbInfo">The connection to forest db</param>
        /// <param name="nameText">The name of the stand to copy</param>
        /// <param name="initialParent">A starting parent AreaGuid for pre-selecting the parent area.</param>
        public CopyAreaDialog(DBInfo dbInfo, string nameText, Guid initialParent)
        {
            InitializeComponent();
            // The connection info must be stored before the area list is loaded just below.
            _dbInfo = dbInfo;
            _nameTextBox.Text = nameText;
            loadAreaNodeComboBox();
            // Set after loading, so the given parent overrides the default first entry.
            _areaComboBox.SelectedValue = initialParent;
        }

        private void CopyAreaDialog_Load(object sender, EventArgs e)
        {
            _nameTextBox.Focus();
        }

        /// <summary>
        /// Loads the area_node combobox
        /// </summary>
        private void loadAreaNodeComboBox()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                using (var fdbContext = _dbInfo.CreateForestContext())
                {
                    var areas = fdbContext.Areas.Where(area => area.ImportSource == (int)ImportSourceType.Manual);
                    // Areas become a map from guid to description. Its pairs are bound sorted by
                    // description, which is why the value and display members are Key and Value.
                    var list = areas.Select(area => new { area.AreaGuid, area.Description }).ToDictionary(x => x.AreaGuid, x => x.Description);
                    _areaComboBox.ValueMember = "Key";
                    _areaComboBox.DisplayMember = "Value";
                    _areaComboBox.DataSource = new BindingSource(list.OrderBy(x => x.Value).ToList(), null);

                    if (_areaComboBox.Items.Count > 0)
                    {
                        // Defaults to the first area by description, and an empty list leaves
                        // nothing selected.
                        _areaComboBox.SelectedIndex = 0;
                    }
                }
            }
            finally
            {
                // The wait cursor is reset even when the query throws.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Gets the AreaGuid that is selected in the combobox.
        /// </summary>
        public Guid SelectedAreaGuid
        {
            // Returns Guid.Empty instead of null when nothing is selected.
            get { return (Guid?)_areaComboBox.SelectedValue ?? Guid.Empty; }
        }

        /// <summary>
        /// Gets the Unit name from the name textbox.
        /// </summary>
        public string TreatmentUnitName
        {
            // Returns the text exactly as typed, without trimming.
            get { return _nameTextBox.Text; }
        }

        private void CopyAreaDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The OK button closes the form with DialogResult OK. A blank or whitespace-only name
            // cancels that close here, so the dialog stays open. Cancelling the dialog skips this
            // check.
            if (this.DialogResult == DialogResult.OK && string.IsNullOrWhiteSpace(_nameTextBox.Text))
            {
                MessageBox.Show(Resources.CopyAreaDialog_Name_empty_error_text, Resources.CopyAreaDialog_Name_empty_error_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }
    }
}
