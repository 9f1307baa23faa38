/*
 * Dialog showing the errors from importing one file. The constructor fills a heading and the
 * caption from the summary's file name and error count, and puts the summary text into a read-only
 * box. The designer sets IDE2005, which HeurekaForm's load step may replace with the style of
 * another open form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ImporterErrorDialog : HeurekaForm
    {
        private System.ComponentModel.IContainer components;
        #region Private Variables
        private Button _closeButton;
        private TextBox textBox1;
        private Label _errorLabel;
        #endregion

        public ImporterErrorDialog(ErrorSummary errorSummary)
        {
            InitializeComponent();
            initErrorText(Path.GetFileName(errorSummary.Filename), errorSummary.Count);
            initErrorBox(errorSummary);
            disableEditInTextBox();
        }

        private void initErrorText(string file, int count)
        {
            // Only the file name, without its folder, is shown. A count of 1 gives "1 error", 3
            // gives "3 errors" and 0 gives "0 error".
            _errorLabel.Text = file + " - " + count.ToString() + " error" + (count > 1 ? "s" : "");
            Text += " - " + file;
        }

        private void initErrorBox(ErrorSummary errorSummary)
        {
            textBox1.Text = errorSummary.ToString();
        }

        private void disableEditInTextBox()
        {        
            textBox1.ReadOnly = true;
            // A read-only TextBox is normally drawn with the control colour; these lines keep it
            // looking like an ordinary text area.
            textBox1.BackColor = SystemColors.Window;
            textBox1.ForeColor = SystemColors.ControlText;
        }

        private void _closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._closeButton = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this._errorLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _closeButton
            // 
            this._closeButton.Anchor = (AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._closeButton.Location = new System.Drawing.Point(506, 223);
            this._closeButton.Name = "_closeButton";
            this._closeButton.Size = new System.Drawing.Size(75, 23);
            this._closeButton.TabIndex = 0;
            this._closeButton.Text = "Close";
            this._closeButton.UseVisualStyleBackColor = true;
            this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
            // 
            // textBox1
            // 
            this.textBox1.Anchor = (AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.textBox1.Location = new System.Drawing.Point(13, 31);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(568, 186);
            this.textBox1.TabIndex = 1;
            // 
            // _errorLabel
            // 
            this._errorLabel.AutoSize = true;
            this._errorLabel.Location = new System.Drawing.Point(13, 9);
            this._errorLabel.Name = "_errorLabel";
            this._errorLabel.Size = new System.Drawing.Size(48, 13);
            this._errorLabel.TabIndex = 2;
            this._errorLabel.Text = "0 error(s)";
            // 
            // ImporterErrorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(593, 258);
            this.Controls.Add(this._errorLabel);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this._closeButton);
            this.Name = "ImporterErrorDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.Text = "Importer Error";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
