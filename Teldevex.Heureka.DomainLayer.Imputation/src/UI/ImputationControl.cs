using System;
using System.Data;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.Imputation.UI
{
    /// <summary>
    /// The imputation page: pick a stand register, impute its stand objects and see or remove the
    /// stored results.
    /// </summary>
    public class ImputationControl : UserControl
    {
        private readonly DBInfo _referenceDb;
        private readonly DatabaseManager _databaseManager;

        private Label _standRegisterLabel;
        private ComboBox _standRegisterComboBox;
        private Button _imputeButton;
        private Button _deleteButton;
        private DataGridView _resultGridView;

        public ImputationControl(DBInfo referenceDb, DBInfo standRegisterDb)
        {
            InitializeComponent();
            _referenceDb = referenceDb;
            _databaseManager = new DatabaseManager(standRegisterDb);

            _standRegisterComboBox.DisplayMember = "Description";
            _standRegisterComboBox.ValueMember = "StandRegisterId";
            _standRegisterComboBox.DataSource = _databaseManager.GetStandRegisters();
            showResults();
        }

        private void showResults()
        {
            _resultGridView.DataSource = _databaseManager.LoadImputationDataset().StandObjectCell;
        }

        private void _imputeButton_Click(object sender, EventArgs e)
        {
            if (_standRegisterComboBox.SelectedValue == null)
            {
                return;
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                var standObjects = _databaseManager.GetStandRegisterData((int)_standRegisterComboBox.SelectedValue);
                var imputer = new StandObjectImputer(_referenceDb);
                int saved = _databaseManager.SaveResults(imputer.Impute(standObjects));
                showResults();
                Cursor = Cursors.Default;
                MessageBox.Show(this, string.Format("{0} of {1} stand objects imputed from {2} reference units.", saved,
                    standObjects.Count, imputer.NumberOfReferenceUnits), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void _deleteButton_Click(object sender, EventArgs e)
        {
            try
            {
                _databaseManager.DeleteAllResults();
                showResults();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImputationControl));
            this._standRegisterLabel = new System.Windows.Forms.Label();
            this._standRegisterComboBox = new System.Windows.Forms.ComboBox();
            this._imputeButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this._resultGridView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this._resultGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // _standRegisterLabel
            // 
            resources.ApplyResources(this._standRegisterLabel, "_standRegisterLabel");
            this._standRegisterLabel.Name = "_standRegisterLabel";
            // 
            // _standRegisterComboBox
            // 
            resources.ApplyResources(this._standRegisterComboBox, "_standRegisterComboBox");
            this._standRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._standRegisterComboBox.Name = "_standRegisterComboBox";
            // 
            // _imputeButton
            // 
            resources.ApplyResources(this._imputeButton, "_imputeButton");
            this._imputeButton.Name = "_imputeButton";
            this._imputeButton.UseVisualStyleBackColor = true;
            this._imputeButton.Click += new System.EventHandler(this._imputeButton_Click);
            // 
            // _deleteButton
            // 
            resources.ApplyResources(this._deleteButton, "_deleteButton");
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.UseVisualStyleBackColor = true;
            this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
            // 
            // _resultGridView
            // 
            resources.ApplyResources(this._resultGridView, "_resultGridView");
            this._resultGridView.AllowUserToAddRows = false;
            this._resultGridView.AllowUserToDeleteRows = false;
            this._resultGridView.Name = "_resultGridView";
            this._resultGridView.ReadOnly = true;
            // 
            // ImputationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._standRegisterLabel);
            this.Controls.Add(this._standRegisterComboBox);
            this.Controls.Add(this._imputeButton);
            this.Controls.Add(this._deleteButton);
            this.Controls.Add(this._resultGridView);
            this.Name = "ImputationControl";
            ((System.ComponentModel.ISupportInitialize)(this._resultGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
