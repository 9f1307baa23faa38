namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
    partial class EvaluatedResultsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Komponentdesigner-genererad kod

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EvaluatedResultsControl));
            this.btnUpdateResults = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this._exportDataButton = new System.Windows.Forms.Button();
            this.ChartRadioButton = new System.Windows.Forms.RadioButton();
            this.TableRadioButton = new System.Windows.Forms.RadioButton();
            this.cmbStakeholder = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exportTableToCsvToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportValueFunctionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.evaluatedResultsChartUserControl = new Teldevex.Heureka.DomainLayer.Mcda.UI.EvaluatedResultsChartControl();
            this.evaluatedResultsTableUserControl = new Teldevex.Heureka.DomainLayer.Mcda.UI.EvaluatedResultsTableControl();
            this.panel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnUpdateResults
            // 
            resources.ApplyResources(this.btnUpdateResults, "btnUpdateResults");
            this.btnUpdateResults.Name = "btnUpdateResults";
            this.btnUpdateResults.UseVisualStyleBackColor = true;
            this.btnUpdateResults.Click += new System.EventHandler(this.btnUpdateResults_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this._exportDataButton);
            this.panel1.Controls.Add(this.ChartRadioButton);
            this.panel1.Controls.Add(this.TableRadioButton);
            this.panel1.Controls.Add(this.cmbStakeholder);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnUpdateResults);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _exportDataButton
            // 
            resources.ApplyResources(this._exportDataButton, "_exportDataButton");
            this._exportDataButton.Name = "_exportDataButton";
            this._exportDataButton.UseVisualStyleBackColor = true;
            this._exportDataButton.Click += new System.EventHandler(this._exportDataButton_Click);
            // 
            // ChartRadioButton
            // 
            resources.ApplyResources(this.ChartRadioButton, "ChartRadioButton");
            this.ChartRadioButton.Name = "ChartRadioButton";
            this.ChartRadioButton.UseVisualStyleBackColor = true;
            this.ChartRadioButton.CheckedChanged += new System.EventHandler(this.TableChartRadioButton_CheckedChanged);
            // 
            // TableRadioButton
            // 
            resources.ApplyResources(this.TableRadioButton, "TableRadioButton");
            this.TableRadioButton.Checked = true;
            this.TableRadioButton.Name = "TableRadioButton";
            this.TableRadioButton.TabStop = true;
            this.TableRadioButton.UseVisualStyleBackColor = true;
            this.TableRadioButton.CheckedChanged += new System.EventHandler(this.TableChartRadioButton_CheckedChanged);
            // 
            // cmbStakeholder
            // 
            this.cmbStakeholder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStakeholder.FormattingEnabled = true;
            resources.ApplyResources(this.cmbStakeholder, "cmbStakeholder");
            this.cmbStakeholder.Name = "cmbStakeholder";
            this.cmbStakeholder.SelectedIndexChanged += new System.EventHandler(this.cmbStakeholder_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "form_blue.png");
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportTableToCsvToolStripMenuItem,
            this.exportValueFunctionsToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // exportTableToCsvToolStripMenuItem
            // 
            this.exportTableToCsvToolStripMenuItem.Name = "exportTableToCsvToolStripMenuItem";
            resources.ApplyResources(this.exportTableToCsvToolStripMenuItem, "exportTableToCsvToolStripMenuItem");
            this.exportTableToCsvToolStripMenuItem.Click += new System.EventHandler(this.exportTableToCsvToolStripMenuItem_Click);
            // 
            // exportValueFunctionsToolStripMenuItem
            // 
            this.exportValueFunctionsToolStripMenuItem.Name = "exportValueFunctionsToolStripMenuItem";
            resources.ApplyResources(this.exportValueFunctionsToolStripMenuItem, "exportValueFunctionsToolStripMenuItem");
            this.exportValueFunctionsToolStripMenuItem.Click += new System.EventHandler(this.exportValueFunctionsToolStripMenuItem_Click);
            // 
            // evaluatedResultsChartUserControl
            // 
            this.evaluatedResultsChartUserControl.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.evaluatedResultsChartUserControl, "evaluatedResultsChartUserControl");
            this.evaluatedResultsChartUserControl.EvaluatedResultsControl = null;
            this.evaluatedResultsChartUserControl.Name = "evaluatedResultsChartUserControl";
            // 
            // evaluatedResultsTableUserControl
            // 
            this.evaluatedResultsTableUserControl.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.evaluatedResultsTableUserControl, "evaluatedResultsTableUserControl");
            this.evaluatedResultsTableUserControl.EvaluatedResultsControl = null;
            this.evaluatedResultsTableUserControl.Name = "evaluatedResultsTableUserControl";
            // 
            // EvaluatedResultsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.evaluatedResultsChartUserControl);
            this.Controls.Add(this.evaluatedResultsTableUserControl);
            this.Controls.Add(this.panel1);
            this.Name = "EvaluatedResultsControl";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnUpdateResults;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ComboBox cmbStakeholder;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton TableRadioButton;
        private System.Windows.Forms.RadioButton ChartRadioButton;
        private EvaluatedResultsTableControl evaluatedResultsTableUserControl;
        private EvaluatedResultsChartControl evaluatedResultsChartUserControl;
        private System.Windows.Forms.Button _exportDataButton;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem exportTableToCsvToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportValueFunctionsToolStripMenuItem;
    }
}
