/*
 * Modal Windows Forms dialog for editing a list of storm setting rows of type T in a numeric grid,
 * plus a property-grid editor that opens it. The dialog works on a clone of the settings, binds
 * the grid to the clone's data list and hands the clone back through Settings. StormEditor returns
 * that clone only when the dialog closes with OK and otherwise returns the original value. Rows
 * can be reset to the settings' defaults after confirmation, or replaced from a delimited text
 * file whose fields follow the grid's column order.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

using Teldevex.Heureka.DomainLayer.Properties;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Drawing;
using Crownwood.DotNetMagic.Common;



namespace Teldevex.Heureka.DomainLayer.ProductionModel.Storm
{
	public class StormDialog<T> : HeurekaForm
	{
        private readonly IStormSettings<T> _settings;
        private System.ComponentModel.IContainer components;
        private Button _resetButton;
        private HeurekaNumericEditingDataGridView dataGridView1;
        private Button _cancelButton;
        private Button _okButton;
        private Button buttonLoad;

        /// <summary>
        /// InitializeComponent sets PositiveDouble; assigning Double afterwards overrides it, so
        /// the grid accepts negative values.
        /// </summary>
        public StormDialog()
		{
			InitializeComponent();            
            dataGridView1.NumEditType = NumEditType.Double;
		}

        public StormDialog(IStormSettings<T> settings, string header) : this()
		{
            // Edits, resets and loads touch only this copy, so cancelling leaves the caller's
            // settings unchanged.
            _settings = (IStormSettings<T>)(settings.Clone());
			Text = header;

            // The grid shows the list from GetData; reset and load later clear and refill the list
            // that GetData returns.
            dataGridView1.DataSource = _settings.GetData();
            dataGridView1.AutoGenerateColumns = true;

		}
		private void _okButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void _cancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void _resetButton_Click(object sender, EventArgs e)
		{
			resetToDefault();
		}

        private void _loadButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                loadStormData(dlg.FileName);
        }
		private void resetToDefault()
		{
			// Nothing changes unless the user confirms with OK.
			if (MessageBox.Show(Resources.StormDialog_Reset_text, Resources.StormDialog_Reset_title, MessageBoxButtons.OKCancel) ==
				DialogResult.OK)
			{
				_settings.GetData().Clear();
				foreach (T value in _settings.GetDefaultData())
				{
					_settings.GetData().Add(value);
				}
			}
		}
        
		public IStormSettings<T> Settings
		{
			get { return _settings; }
		}

        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // A cell cleared to an empty string is stored as 0 rather than left blank.
            if (e.FormattedValue.Equals(String.Empty))
            {
                ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = 0;
            }
        }

        /// <summary>
        /// Attaching a DataError handler stops the grid from showing its default error message box,
        /// so the error is ignored.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }
        
        private void loadStormData(string path)
        {            
            // A missing file returns before the list is cleared, so the existing rows stay.
            if (!File.Exists(path)) return;
            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    // The list is cleared before parsing, so a file that fails partway leaves only
                    // the rows read before the error.
                    BindingList<T> newData = _settings.GetData();
                    newData.Clear();
                    // The first line is read and discarded as a header.
                    string line = sr.ReadLine();
                    int nbrColumn = dataGridView1.Columns.Count;

                    while ((line = sr.ReadLine()) != null)
                    {
                        T newRow = newData.AddNew();

                        // Semicolon-separated lines may use comma decimals, which the Replace
                        // below turns into points: "12;3,5" gives "12" and "3.5". Other lines
                        // split on commas, so "12,3.5" yields the same values.
                        string[] splitData = line.Contains(";") ? line.Split(';') : line.Split(',');
                        
                        // Fields are matched to grid columns by position; fields beyond the column
                        // count are ignored, and missing ones leave the new row's defaults.
                        for (int i = 0; i < Math.Min(splitData.Length, nbrColumn); i++)
                        {
                            splitData[i] = splitData[i].Replace(",", ".");
                            DataGridViewColumn col = dataGridView1.Columns[i];
                            PropertyInfo pi = typeof(T).GetProperty(col.DataPropertyName);
                            // Only double and int properties are set; columns of any other type
                            // are skipped.
                            if (pi.PropertyType == typeof(double))
                            {
                                pi.SetValue(newRow, Double.Parse(splitData[i], CultureInfo.InvariantCulture), null);
                            }
                            else if (pi.PropertyType == typeof(int))
                            {
                                pi.SetValue(newRow, Int32.Parse(splitData[i], CultureInfo.InvariantCulture), null);
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Any parse or IO error ends the load and is shown in an error dialog.
                new ErrorDialog(ex, true).ShowDialog();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout; resources load through CustomComponentResourceManager under the
        /// fixed name StormDialog, so they resolve for every T.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            CustomComponentResourceManager resources = new CustomComponentResourceManager(typeof(StormDialog<>), "StormDialog");
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            this._resetButton = new Button();
            this.dataGridView1 = new HeurekaNumericEditingDataGridView();
            this._cancelButton = new Button();
            this._okButton = new Button();
            this.buttonLoad = new Button();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // _resetButton
            // 
            resources.ApplyResources(this._resetButton, "_resetButton");
            this._resetButton.Name = "_resetButton";
            this._resetButton.UseVisualStyleBackColor = true;
            this._resetButton.Click += new EventHandler(this._resetButton_Click);
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AddAutomaticallyOnPaste = true;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.BackgroundColor = SystemColors.Control;
            this.dataGridView1.BorderStyle = BorderStyle.None;
            this.dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.DataGridViewPaster = null;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            cellStyle.BackColor = SystemColors.Window;
            cellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cellStyle.ForeColor = SystemColors.ControlText;
            cellStyle.SelectionBackColor = SystemColors.Highlight;
            cellStyle.SelectionForeColor = SystemColors.HighlightText;
            cellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = cellStyle;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.NumEditType = NumEditType.PositiveDouble;
            this.dataGridView1.CellValidating += new DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new EventHandler(this._cancelButton_Click);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new EventHandler(this._okButton_Click);
            // 
            // buttonLoad
            // 
            resources.ApplyResources(this.buttonLoad, "buttonLoad");
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new EventHandler(this._loadButton_Click);
            // 
            // StormDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this._resetButton);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Name = "StormDialog";
            this.Style = VisualStyle.Office2007Black;
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Sets BaseNameField so that lookup uses the given resource name instead of one derived
        /// from the generic type, whose name carries a backtick suffix.
        /// </summary>
        internal class CustomComponentResourceManager : ComponentResourceManager
        {
            public CustomComponentResourceManager(Type type, string resourceName) : base(type)
            {
                this.BaseNameField = resourceName;
            }
        }
	}

    class StormEditor<T, U> : System.Drawing.Design.UITypeEditor where T : IStormSettings<U>
	{
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			string header = context.PropertyDescriptor.DisplayName;
            // Values that are not T come back unchanged without showing the dialog.
            if (!(value is T)) return value;

			using (StormDialog<U> dialog = new StormDialog<U> ((IStormSettings<U>)value, header))
			{
				// Cancel or close returns the original object, so the property keeps its old
				// value.
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return value;
				}
				return dialog.Settings;
			}
		}

	}
}
