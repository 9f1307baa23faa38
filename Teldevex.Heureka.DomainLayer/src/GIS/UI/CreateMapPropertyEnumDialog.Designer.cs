using System.ComponentModel;
using System.Windows.Forms;


namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    partial class CreateMapPropertyEnumDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private Panel panel1;
        private Button gradientButton;
        private Button cancelButton;
        private Button okButton;
        private ToolTip toolTip1;
        private Panel panel2;
        private Label labelEnumName;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn EnumColumn;
        private DataGridViewTextBoxColumn ColorColumn;
        private Button removeButton;
        private Button addButton;
        private ComboBox AvailableEnumsComboBox;
        private Button _resetButton;
        private GroupBox groupBox1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMapPropertyEnumDialog));
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            panel1 = new Panel();
            cancelButton = new Button();
            okButton = new Button();
            gradientButton = new Button();
            toolTip1 = new ToolTip(components);
            removeButton = new Button();
            addButton = new Button();
            panel2 = new Panel();
            groupBox1 = new GroupBox();
            _resetButton = new Button();
            AvailableEnumsComboBox = new ComboBox();
            labelEnumName = new Label();
            dataGridView1 = new DataGridView();
            EnumColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ColorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(cancelButton);
            panel1.Controls.Add(okButton);
            panel1.Name = "panel1";
            toolTip1.SetToolTip(panel1, resources.GetString("panel1.ToolTip"));
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            toolTip1.SetToolTip(cancelButton, resources.GetString("cancelButton.ToolTip"));
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            toolTip1.SetToolTip(okButton, resources.GetString("okButton.ToolTip"));
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(okButton_Click);
            // 
            // gradientButton
            // 
            resources.ApplyResources(gradientButton, "gradientButton");
            gradientButton.Name = "gradientButton";
            toolTip1.SetToolTip(gradientButton, resources.GetString("gradientButton.ToolTip"));
            gradientButton.UseVisualStyleBackColor = true;
            gradientButton.Click += new System.EventHandler(gradientButton_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(removeButton, "removeButton");
            removeButton.Name = "removeButton";
            toolTip1.SetToolTip(removeButton, resources.GetString("removeButton.ToolTip"));
            removeButton.UseVisualStyleBackColor = true;
            removeButton.Click += new System.EventHandler(removeButton_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(addButton, "addButton");
            addButton.Name = "addButton";
            toolTip1.SetToolTip(addButton, resources.GetString("addButton.ToolTip"));
            addButton.UseVisualStyleBackColor = true;
            addButton.Click += new System.EventHandler(addButton_Click);
            // 
            // panel2
            // 
            resources.ApplyResources(panel2, "panel2");
            panel2.Controls.Add(groupBox1);
            panel2.Controls.Add(AvailableEnumsComboBox);
            panel2.Controls.Add(removeButton);
            panel2.Controls.Add(addButton);
            panel2.Controls.Add(labelEnumName);
            panel2.Controls.Add(dataGridView1);
            panel2.Name = "panel2";
            toolTip1.SetToolTip(panel2, resources.GetString("panel2.ToolTip"));
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(_resetButton);
            groupBox1.Controls.Add(gradientButton);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            toolTip1.SetToolTip(groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // _resetButton
            // 
            resources.ApplyResources(_resetButton, "_resetButton");
            _resetButton.Name = "_resetButton";
            toolTip1.SetToolTip(_resetButton, resources.GetString("_resetButton.ToolTip"));
            _resetButton.UseVisualStyleBackColor = true;
            _resetButton.Click += new System.EventHandler(_resetButton_Click);
            // 
            // AvailableEnumsComboBox
            //
            resources.ApplyResources(AvailableEnumsComboBox, "AvailableEnumsComboBox");
            AvailableEnumsComboBox.FormattingEnabled = true;
            AvailableEnumsComboBox.Name = "AvailableEnumsComboBox";
            toolTip1.SetToolTip(AvailableEnumsComboBox, resources.GetString("AvailableEnumsComboBox.ToolTip"));
            // 
            // labelEnumName
            // 
            resources.ApplyResources(labelEnumName, "labelEnumName");
            labelEnumName.Name = "labelEnumName";
            toolTip1.SetToolTip(labelEnumName, resources.GetString("labelEnumName.ToolTip"));
            // 
            // dataGridView1
            // 
            resources.ApplyResources(dataGridView1, "dataGridView1");
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeColumns = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.ColumnHeadersVisible = false;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            EnumColumn,
            ColorColumn});
            dataGridView1.Name = "dataGridView1";
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.ShowEditingIcon = false;
            toolTip1.SetToolTip(dataGridView1, resources.GetString("dataGridView1.ToolTip"));
            dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(dataGridView1_CellClick);
            // 
            // EnumColumn
            // 
            resources.ApplyResources(EnumColumn, "EnumColumn");
            EnumColumn.Name = "EnumColumn";
            EnumColumn.ReadOnly = true;
            // 
            // ColorColumn
            // 
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Transparent;
            ColorColumn.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(ColorColumn, "ColorColumn");
            ColorColumn.Name = "ColorColumn";
            ColorColumn.ReadOnly = true;
            ColorColumn.Resizable = DataGridViewTriState.True;
            ColorColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // CreateMapPropertyEnumDialog
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(panel2);
            Controls.Add(panel1);
            HelpButton = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CreateMapPropertyEnumDialog";
            Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            HelpButtonClicked += new CancelEventHandler(helpButtonClicked);
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);

        }

        #endregion
    }
}
