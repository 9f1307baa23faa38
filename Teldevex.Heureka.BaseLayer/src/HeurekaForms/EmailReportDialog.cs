/*
 * Lets the user send an error report from ErrorDialog: name, e-mail and a short description are
 * asked for, and ErrorReportMailer posts them with the error's technical details. A report with a
 * detail missing is not sent; the missing fields are marked.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Properties;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class EmailReportDialog : HeurekaForm
    {
        /// <summary>
        /// Handed unchanged to ErrorReportMailer.SendData along with the three typed fields; the
        /// dialog never shows it.
        /// </summary>
        private readonly string _technicalDetails;
        private Label _nameLabel;
        private TextBox _nameTextBox;
        private Label _emailLabel;
        private TextBox _emailTextBox;
        private Label _descriptionLabel;
        private TextBox _descriptionTextBox;
        private Button _sendButton;
        private Button _cancelButton;
        private ErrorProvider _errorProvider;

        public EmailReportDialog(string technicalDetails)
        {
            InitializeComponent();
            _technicalDetails = technicalDetails;
        }

        /// <summary>
        /// Marks each empty field; true when none is.
        /// </summary>
        private bool validateDetails()
        {
            bool valid = true;
            // Using &= rather than && checks and marks every field, not just the first empty one:
            // if name and description are both blank, both get an error icon and valid ends false.
            valid &= mark(_nameTextBox, Resources.NoNameEntered);
            valid &= mark(_emailTextBox, Resources.EmailIsRequiredForCommunication);
            valid &= mark(_descriptionTextBox, Resources.PleaseProvideAShortDescription);
            return valid;
        }

        private bool mark(TextBox textBox, string message)
        {
            // Trimming makes a field holding only spaces count as empty. An empty message clears
            // an earlier error mark, so a field filled in since the last click loses its icon.
            bool filled = textBox.Text.Trim().Length > 0;
            _errorProvider.SetError(textBox, filled ? string.Empty : message);
            return filled;
        }

        private void _sendButton_Click(object sender, EventArgs e)
        {
            if (!validateDetails())
            {
                // The dialog stays open with the typed text, so the user can complete the marked
                // fields and press Send again.
                MessageBox.Show(this, Resources.ReportCouldNotBeSentBecauseThereWereMissingDetails, Resources.UnableToSendReport,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                Cursor = Cursors.WaitCursor;
                var response = ErrorReportMailer.SendData(_nameTextBox.Text, _emailTextBox.Text, _descriptionTextBox.Text, _technicalDetails);
                // A reply other than 200 OK shows its reason phrase and returns before
                // DialogResult is set, so the dialog stays open.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    MessageBox.Show(this, response.ReasonPhrase, Resources.UnableToSendReport, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            catch (Exception ex)
            {
                // No connection or no server: the report stays in the dialog to try again.
                MessageBox.Show(this, ex.GetBaseException().Message, Resources.UnableToSendReport, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                // Runs on every exit from the try, the early returns included, so the wait cursor
                // never outlives the request.
                Cursor = Cursors.Default;
            }

            MessageBox.Show(this, Resources.YourReportWasSubmittedSuccessfully, Resources.ReportSent, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Reached only after a 200 reply; setting DialogResult closes the dialog when it was
            // shown modally, and the caller sees OK.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this._nameLabel = new Label();
            this._nameTextBox = new TextBox();
            this._emailLabel = new Label();
            this._emailTextBox = new TextBox();
            this._descriptionLabel = new Label();
            this._descriptionTextBox = new TextBox();
            this._sendButton = new Button();
            this._cancelButton = new Button();
            this._errorProvider = new ErrorProvider();
            this.SuspendLayout();
            // 
            // _nameLabel
            // 
            this._nameLabel.AutoSize = true;
            this._nameLabel.Location = new Point(12, 15);
            this._nameLabel.Text = "Name:";
            // 
            // _nameTextBox
            // 
            this._nameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._nameTextBox.Location = new Point(90, 12);
            this._nameTextBox.Name = "_nameTextBox";
            this._nameTextBox.Size = new Size(270, 20);
            this._nameTextBox.TabIndex = 0;
            // 
            // _emailLabel
            // 
            this._emailLabel.AutoSize = true;
            this._emailLabel.Location = new Point(12, 41);
            this._emailLabel.Text = "E-mail:";
            // 
            // _emailTextBox
            // 
            this._emailTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._emailTextBox.Location = new Point(90, 38);
            this._emailTextBox.Name = "_emailTextBox";
            this._emailTextBox.Size = new Size(270, 20);
            this._emailTextBox.TabIndex = 1;
            // 
            // _descriptionLabel
            // 
            this._descriptionLabel.AutoSize = true;
            this._descriptionLabel.Location = new Point(12, 67);
            this._descriptionLabel.Text = "Description:";
            // 
            // _descriptionTextBox
            // 
            this._descriptionTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._descriptionTextBox.Location = new Point(90, 64);
            this._descriptionTextBox.Multiline = true;
            this._descriptionTextBox.Name = "_descriptionTextBox";
            this._descriptionTextBox.ScrollBars = ScrollBars.Vertical;
            this._descriptionTextBox.Size = new Size(270, 110);
            this._descriptionTextBox.TabIndex = 2;
            // 
            // _sendButton
            // 
            this._sendButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._sendButton.Location = new Point(204, 186);
            this._sendButton.Name = "_sendButton";
            this._sendButton.Size = new Size(75, 23);
            this._sendButton.TabIndex = 3;
            this._sendButton.Text = "Send";
            this._sendButton.Click += new EventHandler(this._sendButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Location = new Point(285, 186);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new Size(75, 23);
            this._cancelButton.TabIndex = 4;
            this._cancelButton.Text = "Cancel";
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // EmailReportDialog
            // 
            this.AcceptButton = this._sendButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new Size(384, 221);
            this.Controls.Add(this._nameLabel);
            this.Controls.Add(this._nameTextBox);
            this.Controls.Add(this._emailLabel);
            this.Controls.Add(this._emailTextBox);
            this.Controls.Add(this._descriptionLabel);
            this.Controls.Add(this._descriptionTextBox);
            this.Controls.Add(this._sendButton);
            this.Controls.Add(this._cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EmailReportDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Report error";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
