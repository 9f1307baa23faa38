/*
 * Collects the inputs for a shapefile import and reports the result. The constructor fills the
 * area list from the analysis area. Choosing a file opens it once to list its attribute fields in
 * the checked list. OK checks that a file, an area and at least one field are chosen. It then
 * builds DBaseProperty keys from the checked names and passes them to a ShapeImporter, which opens
 * the file again. The number of outlines written and any unmatched keys are shown in a message
 * box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Data;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.DBase;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI
{
    /// <summary>
    /// Imports the polygons of a shapefile as the outlines of the treatment units of one area of the
    /// active analysis area (ShapeImporter). The user picks the area and the attribute fields whose
    /// values, in the order picked, make the key that names a treatment unit.
    /// </summary>
    public class ImportFromShapeDialog : HeurekaForm
    {
        private readonly AnalysisArea _analysisArea;

        private Label _fileLabel;
        private TextBox _pathTextBox;
        private Button _selectFileButton;
        private Label _areaLabel;
        private ComboBox _areaComboBox;
        private Label _keyFieldsLabel;
        private CheckedListBox _keyFieldsListBox;
        private CheckBox _spaceBetweenFieldsCheckBox;
        private Button _okButton;
        private Button _cancelButton;
        private OpenFileDialog openFileDialog1;

        /// <summary>
        /// Throws when the active project has no analysis area with a forest database.
        /// </summary>
        public ImportFromShapeDialog()
        {
            InitializeComponent();

            // As in the other shape dialogs, a missing analysis area or forest database stops
            // construction, so the handlers below need no checks.
            _analysisArea = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
            if (_analysisArea == null || _analysisArea.ForestDb == null)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }

            foreach (Area area in _analysisArea.Areas)
            {
                _areaComboBox.Items.Add(area);
            }
            // The list shows each area by its Description, while SelectedItem stays the Area
            // object that the OK handler casts back.
            _areaComboBox.DisplayMember = "Description";
            // With no areas nothing is selected, and OK then refuses to run.
            if (_areaComboBox.Items.Count > 0)
            {
                _areaComboBox.SelectedIndex = 0;
            }
        }

        private void _selectFileButton_Click(object sender, EventArgs e)
        {
            // Cancelling keeps the previous path and field list unchanged.
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            _pathTextBox.Text = openFileDialog1.FileName;

            // The attribute table names the fields a key can be built from.
            _keyFieldsListBox.Items.Clear();
            // The file is closed in the finally block even when reading the attributes throws.
            var featureSet = FeatureSet.OpenFile(_pathTextBox.Text);
            try
            {
                var reader = new DBaseReader();
                // The returned keys are discarded. Only the reader's GetAttributeList is read
                // after the call, so an empty key list is passed.
                reader.GetData(featureSet, new List<DBaseProperty>(), false);
                foreach (DBaseProperty field in reader.GetAttributeList)
                {
                    _keyFieldsListBox.Items.Add(field.FieldName);
                }
            }
            finally
            {
                featureSet.Close();
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // The path box is read-only, so it stays empty until a file has been chosen.
            if (_pathTextBox.Text.Length == 0 || _areaComboBox.SelectedItem == null || _keyFieldsListBox.CheckedItems.Count == 0)
            {
                MessageBox.Show(this, "Select a shape file, an area and the fields that name the stands.", Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // CheckedItems yields the checked names in list order. Only FieldName is set on each
            // DBaseProperty.
            var keyFields = _keyFieldsListBox.CheckedItems.Cast<string>()
                .Select(name => new DBaseProperty() { FieldName = name }).ToList();
            try
            {
                // The cursor is reset after the import and again in finally, so a throwing import
                // also restores it.
                Cursor = Cursors.WaitCursor;
                var importer = new ShapeImporter((Area)_areaComboBox.SelectedItem, _pathTextBox.Text, _analysisArea.ForestDb);
                int written = importer.Import(keyFields, _spaceBetweenFieldsCheckBox.Checked);
                Cursor = Cursors.Default;

                string message = string.Format("{0} polygons imported.", written);
                if (importer.NotMatched.Count > 0)
                {
                    // At most 20 keys are listed, while the count covers all of them. For example,
                    // 35 misses show "35 polygons match no stand:" followed by the first 20 keys.
                    message += Environment.NewLine + string.Format("{0} polygons match no stand: {1}", importer.NotMatched.Count,
                        string.Join(", ", importer.NotMatched.Take(20)));
                }
                MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Any failure, from opening the file to saving the outlines, is shown here. The
                // dialog stays open and DialogResult is left unchanged.
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The read-only path box means a path can only come from the file dialog. DropDownList
        /// allows only the listed areas, and CheckOnClick toggles a field with one click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportFromShapeDialog));
            this._fileLabel = new System.Windows.Forms.Label();
            this._pathTextBox = new System.Windows.Forms.TextBox();
            this._selectFileButton = new System.Windows.Forms.Button();
            this._areaLabel = new System.Windows.Forms.Label();
            this._areaComboBox = new System.Windows.Forms.ComboBox();
            this._keyFieldsLabel = new System.Windows.Forms.Label();
            this._keyFieldsListBox = new System.Windows.Forms.CheckedListBox();
            this._spaceBetweenFieldsCheckBox = new System.Windows.Forms.CheckBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // _fileLabel
            // 
            resources.ApplyResources(this._fileLabel, "_fileLabel");
            this._fileLabel.Name = "_fileLabel";
            // 
            // _pathTextBox
            // 
            resources.ApplyResources(this._pathTextBox, "_pathTextBox");
            this._pathTextBox.Name = "_pathTextBox";
            this._pathTextBox.ReadOnly = true;
            // 
            // _selectFileButton
            // 
            resources.ApplyResources(this._selectFileButton, "_selectFileButton");
            this._selectFileButton.Name = "_selectFileButton";
            this._selectFileButton.UseVisualStyleBackColor = true;
            this._selectFileButton.Click += new System.EventHandler(this._selectFileButton_Click);
            // 
            // _areaLabel
            // 
            resources.ApplyResources(this._areaLabel, "_areaLabel");
            this._areaLabel.Name = "_areaLabel";
            // 
            // _areaComboBox
            // 
            resources.ApplyResources(this._areaComboBox, "_areaComboBox");
            this._areaComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._areaComboBox.Name = "_areaComboBox";
            // 
            // _keyFieldsLabel
            // 
            resources.ApplyResources(this._keyFieldsLabel, "_keyFieldsLabel");
            this._keyFieldsLabel.Name = "_keyFieldsLabel";
            // 
            // _keyFieldsListBox
            // 
            resources.ApplyResources(this._keyFieldsListBox, "_keyFieldsListBox");
            this._keyFieldsListBox.CheckOnClick = true;
            this._keyFieldsListBox.Name = "_keyFieldsListBox";
            // 
            // _spaceBetweenFieldsCheckBox
            // 
            resources.ApplyResources(this._spaceBetweenFieldsCheckBox, "_spaceBetweenFieldsCheckBox");
            this._spaceBetweenFieldsCheckBox.Name = "_spaceBetweenFieldsCheckBox";
            this._spaceBetweenFieldsCheckBox.UseVisualStyleBackColor = true;
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // openFileDialog1
            // 
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // ImportFromShapeDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._fileLabel);
            this.Controls.Add(this._pathTextBox);
            this.Controls.Add(this._selectFileButton);
            this.Controls.Add(this._areaLabel);
            this.Controls.Add(this._areaComboBox);
            this.Controls.Add(this._keyFieldsLabel);
            this.Controls.Add(this._keyFieldsListBox);
            this.Controls.Add(this._spaceBetweenFieldsCheckBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportFromShapeDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
