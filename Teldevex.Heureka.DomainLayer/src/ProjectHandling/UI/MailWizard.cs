/*
 * Runs a four-page wizard that chooses a mail route, collects login details and a recipient, then
 * zips the project into the temp folder and sends it. When Outlook is chosen, Finish sends at once
 * on the UI thread. Gmail and Hotmail go through the login and recipient pages to a sending page,
 * and entering that page starts a BackgroundWorker that runs the same sendMail. The handlers share
 * _provider, _worker and _mailSuccessfullySent. After every page change, radio change and text
 * edit, updateButtons recomputes Next and Finish from those fields and the current page index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Timers;
using Teldevex.Heureka.BaseLayer.Projects;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class MailWizard : HeurekaForm
    {
        /// <summary>
        /// Outlook is the first member, so an unset _provider already means Outlook.
        /// </summary>
        public enum ServiceProvider { Outlook, Gmail, Hotmail }

        private IProject _project;
        private ServiceProvider _provider;
        /// <summary>
        /// Holds the running sender; a non-null value also tells WizardPageEnter that a send is
        /// already in progress.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Set only by sendMail, after the provider call returns without throwing. It is read when
        /// deciding whether Finish may be enabled and whether to show the completed label.
        /// </summary>
        private bool _mailSuccessfullySent;

        private System.ComponentModel.IContainer components = null;
        private WizardControl _wizardControl1;
        private WizardPage _credentialsPage;
        private WizardPage _recipientPage;
        private WizardPage _mailServicePage;
        private RadioButton _outlookRadio;
        private RadioButton _gmailRadio;
        private RadioButton _hotmailRadio;
        private TextBox _passwordTextBox;
        private TextBox _usernameTextBox;
        private Label label2;
        private Label label1;
        private Label _providerLabel;
        private PictureBox _providerIcon;
        private Label label5;
        private TextBox _bodyTextBox;
        private TextBox _subjectTextBox;
        private Label label4;
        private TextBox _recipientEmailTextBox;
        private Label label3;
        private Label label8;
        private Label label7;
        private Label label6;
        private WizardPage _sendingMailPage;
        private Label _sendingLabel;

        public ServiceProvider SelectedProvider
        {
            get { return _provider; }
        }

        public MailWizard(IProject project)
        {
            InitializeComponent();

            _project = project;
            _mailSuccessfullySent = false;
            // Setting Checked raises checked_Changed, so _provider becomes Outlook and the buttons
            // are computed before the form is shown: Next is off on page 0 and Finish is on.
            _outlookRadio.Checked = true;

            // Defaults apply only when the designer resources left the boxes empty; a project file
            // "Alpha.hpj" gives the subject "Alpha.zip".
            if (string.IsNullOrEmpty(_subjectTextBox.Text))
                _subjectTextBox.Text = Path.GetFileNameWithoutExtension(_project.FileName) + ".zip";

            if(string.IsNullOrEmpty(_bodyTextBox.Text))
                _bodyTextBox.Text = Properties.Resources.MailWizard_Project_files + Application.ProductName;
        }

        private void _wizardControl1_NextClick(object sender, CancelEventArgs e)
        {
            // Index 0 is the first page added to WizardPages in InitializeComponent; the indices 1
            // to 3 used below follow the same order.
            if (_wizardControl1.SelectedIndex == 0) //mail service page
            {
                //setting provider
                RadioButton checkedBtn = null;
                if (_outlookRadio.Checked)
                {
                    _provider = ServiceProvider.Outlook;
                    checkedBtn = _outlookRadio;
                }
                if (_gmailRadio.Checked)
                {
                    _provider = ServiceProvider.Gmail;
                    checkedBtn = _gmailRadio;
                }
                if (_hotmailRadio.Checked)
                {
                    _provider = ServiceProvider.Hotmail;
                    checkedBtn = _hotmailRadio;
                }
                // The chosen radio's image and text are copied into the header of the credentials
                // page, which is the next page shown.
                if (checkedBtn != null)
                {
                    _providerIcon.Image = checkedBtn.Image;
                    _providerLabel.Text = Properties.Resources.MailWizard_wizardControl1_Login_to + checkedBtn.Text;
                }
            }
        }

        private void _wizardControl1_BackClick(object sender, CancelEventArgs e)
        {
            // WizardPageEnter also calls updateButtons once the new page is shown.
            updateButtons();
        }

        private void _wizardControl1_FinishClick(object sender, EventArgs e)
        {
            // Only Outlook sends from here, synchronously and on the UI thread; the web providers
            // have already sent from the sending page, so Finish just closes with OK.
            if (_provider == ServiceProvider.Outlook)
            {
                try
                {
                    sendMail();
                }
                catch (Exception ex)
                {
                    // A failed Outlook send shows the error and leaves the wizard open.
                    using (var errorDialog = new ErrorDialog(ex, true))
                        errorDialog.ShowDialog(this);
                    return;
                }
            }

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void updateButtons()
        {
            enableNextButton();
            enableFinishButton();
        }

        private void enableFinishButton()
        {
            // Outlook may finish from any page. Gmail or Hotmail may finish only on the sending
            // page, index 3, after a successful send.
            bool enable = (_provider == ServiceProvider.Outlook ||
                     (_wizardControl1.SelectedIndex == 3 && _mailSuccessfullySent));

            _wizardControl1.EnableFinishButton = enable ? Status.Yes : Status.No;
        }

        private void enableNextButton()
        {
            // Any index not listed, such as 3 for the sending page, leaves Next disabled.
            bool enable = false;
            if (_wizardControl1.SelectedIndex == 0)
            {//mail service page
                // With Outlook, Next stays off on page 0 and the user is led straight to Finish.
                enable = (_provider != ServiceProvider.Outlook);
            }
            if (_wizardControl1.SelectedIndex == 1)
            {//login page
                enable = _usernameTextBox.Text.Length > 0 &&
                         _passwordTextBox.Text.Length > 0;
            }
            if (_wizardControl1.SelectedIndex == 2)
            {//recipient page
                enable = _recipientEmailTextBox.Text.Length > 0;
            }
            _wizardControl1.EnableNextButton = enable ? Status.Yes : Status.No;
        }

        private void checked_Changed(object sender, EventArgs e)
        {
            // CheckedChanged fires on the radio being unchecked as well, so the Checked test keeps
            // the outgoing button from overwriting _provider.
            if (sender == _outlookRadio && _outlookRadio.Checked)
                _provider = ServiceProvider.Outlook;
            if (sender == _gmailRadio && _gmailRadio.Checked)
                _provider = ServiceProvider.Gmail;
            if (sender == _hotmailRadio && _hotmailRadio.Checked)
                _provider = ServiceProvider.Hotmail;
            updateButtons();
        }

        private void _textbox_TextChanged(object sender, EventArgs e)
        {
            updateButtons();
        }

        private void _textBox_Enter_SelectAll(object sender, EventArgs e)
        {
            var box = sender as TextBox;
            if (box != null)
                box.SelectAll();
        }

        private void _wizardControl1_WizardPageEnter(WizardPage wp, WizardControl wc)
        {
            // This runs first, so the explicit disables below override whatever it set on the
            // sending page.
            updateButtons();

            if (wp == _credentialsPage)
                _usernameTextBox.Focus();
            if (wp == _recipientPage)
                _recipientEmailTextBox.Focus();

            // Back, Cancel and Finish stay locked while sending; worker_workerCompleted unlocks
            // them and clears _worker, so a later visit to this page sends again.
            if (wp == _sendingMailPage && _worker == null)//make sure we only call once
            {
                _wizardControl1.EnableBackButton = Status.No;
                _wizardControl1.EnableCancelButton = Status.No;
                _wizardControl1.EnableFinishButton = Status.No;
                setSendLabelSending();

                _worker = createBackgroundWorker();
                _worker.RunWorkerAsync();
            }
        }

        private void setSendLabelSending()
        {
            _sendingLabel.ForeColor = System.Drawing.Color.DarkBlue;
            _sendingLabel.Text = Properties.Resources.MailWizard_Sending;
        }

        private void setSendLabelFailed()
        {
            _sendingLabel.ForeColor = System.Drawing.Color.DarkRed;
            _sendingLabel.Text = Properties.Resources.MailWizard_Send_failed;
        }

        private void setSendLabelCompleted()
        {
            _sendingLabel.ForeColor = System.Drawing.Color.ForestGreen;
            _sendingLabel.Text = Properties.Resources.MailWizard_Send_completed;
        }

        private void _wizardControl1_CancelClick(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private BackgroundWorker createBackgroundWorker()
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += worker_sendMail;
            worker.ProgressChanged += worker_progressChanged;
            worker.RunWorkerCompleted += worker_workerCompleted;
            return worker;
        }

        /// <summary>
        /// Runs on the worker thread. An exception is passed to the UI as the progress UserState,
        /// and it is the only progress ever reported; ReportProgress works because
        /// createBackgroundWorker enables WorkerReportsProgress.
        /// </summary>
        private void worker_sendMail(object sender, DoWorkEventArgs e)
        {
            try
            {
                sendMail();
            }
            catch (Exception ex)
            {
                if(_worker != null)
                    _worker.ReportProgress(0, ex);
            }
        }

        private void worker_progressChanged(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            if (progressChangedEventArgs.UserState is Exception)
            {
                // BackgroundWorker normally raises this on the UI thread; the check re-posts the
                // call there if it is not.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new ProgressChangedEventHandler(worker_progressChanged), new object[] { progressChangedEventArgs });
                    return;
                }

                // The failed label is set before the modal ErrorDialog, so it is already visible
                // while the dialog is open.
                setSendLabelFailed();
                using (var errorDialog = new ErrorDialog(progressChangedEventArgs.UserState as Exception, true))
                    errorDialog.ShowDialog(this);
            }
        }

        void worker_workerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new RunWorkerCompletedEventHandler(worker_workerCompleted), new object[] { e });
                return;
            }

            // After a failure the label keeps the failed text set in worker_progressChanged.
            if (_mailSuccessfullySent)
                setSendLabelCompleted();

            _worker = null;

            // Finish is enabled only after a successful send; after a failure, Back and Cancel
            // remain.
            _wizardControl1.EnableFinishButton = _mailSuccessfullySent ? Status.Yes : Status.No;
            _wizardControl1.EnableBackButton = Status.Yes;
            _wizardControl1.EnableCancelButton = Status.Yes;
        }

        private void sendMail()
        {
            // Reset first, so a repeated attempt that fails does not keep an earlier success.
            _mailSuccessfullySent = false;
            string zipPath = null;
            try
            {
                changeMouseCursor(Cursors.WaitCursor);

                //zip project
                zipPath = Path.GetTempPath() + Path.GetFileNameWithoutExtension(_project.FileName) + ".zip";
                var zipper = new ProjectZipper((Project)_project, zipPath);
                zipper.ZipProject();

                switch (_provider)
                {//send mail
                    case ServiceProvider.Outlook:
                        MailHandler.sendMailThroughOutlook(_recipientEmailTextBox.Text, _subjectTextBox.Text, zipPath);
                        break;
                    case ServiceProvider.Gmail:
                        MailHandler.sendMailThroughGmail(_usernameTextBox.Text, _passwordTextBox.Text, _recipientEmailTextBox.Text, zipPath, _subjectTextBox.Text, _bodyTextBox.Text);
                        break;
                    case ServiceProvider.Hotmail:
                        MailHandler.sendMailThroughHotmail(_usernameTextBox.Text, _passwordTextBox.Text, _recipientEmailTextBox.Text, zipPath, _subjectTextBox.Text, _bodyTextBox.Text);
                        break;
                }
                // This line is reached only if zipping and the provider call both succeeded; any
                // exception skips it and passes to the caller after the finally block.
                _mailSuccessfullySent = true;
            }
            finally
            {
                changeMouseCursor(Cursors.Default);
                // File.Delete does not throw for a missing file, so this also covers a zip that
                // failed before it was written.
                if (zipPath != null)
                    File.Delete(zipPath);
            }
        }

        private void changeMouseCursor(Cursor c)
        {
            var action = new Action(() => { this.Cursor = c; });
            // Invoke is synchronous: from the worker thread it blocks until the UI thread has set
            // the cursor, and on the UI thread it runs directly.
            this.Invoke(action);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the four pages in the order that sets their indices 0 to 3 and wires the wizard
        /// events. Text boxes that affect validation get _textbox_TextChanged; the body box has no
        /// handler, so it never gates Next.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailWizard));
            this._wizardControl1 = new Crownwood.DotNetMagic.Controls.WizardControl();
            this._mailServicePage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this._hotmailRadio = new System.Windows.Forms.RadioButton();
            this._gmailRadio = new System.Windows.Forms.RadioButton();
            this._outlookRadio = new System.Windows.Forms.RadioButton();
            this._credentialsPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this._passwordTextBox = new System.Windows.Forms.TextBox();
            this._usernameTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._providerLabel = new System.Windows.Forms.Label();
            this._providerIcon = new System.Windows.Forms.PictureBox();
            this._recipientPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.label5 = new System.Windows.Forms.Label();
            this._bodyTextBox = new System.Windows.Forms.TextBox();
            this._subjectTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this._recipientEmailTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this._sendingMailPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this._sendingLabel = new System.Windows.Forms.Label();
            this._mailServicePage.SuspendLayout();
            this._credentialsPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._providerIcon)).BeginInit();
            this._recipientPage.SuspendLayout();
            this._sendingMailPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // _wizardControl1
            // 
            resources.ApplyResources(this._wizardControl1, "_wizardControl1");
            this._wizardControl1.EnableFinishButton = Crownwood.DotNetMagic.Controls.Status.No;
            // 
            // 
            // 
            this._wizardControl1.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this._wizardControl1.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_wizardControl1.HeaderPanel.Dock")));
            this._wizardControl1.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("_wizardControl1.HeaderPanel.Location")));
            this._wizardControl1.HeaderPanel.Name = "_panelTop";
            this._wizardControl1.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("_wizardControl1.HeaderPanel.Size")));
            this._wizardControl1.HeaderPanel.TabIndex = ((int)(resources.GetObject("_wizardControl1.HeaderPanel.TabIndex")));
            this._wizardControl1.Name = "_wizardControl1";
            this._wizardControl1.Picture = Properties.Resources.email_icon;
            this._wizardControl1.SelectedIndex = 0;
            this._wizardControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            // 
            // 
            // 
            this._wizardControl1.TrailerPanel.BackColor = System.Drawing.SystemColors.Control;
            this._wizardControl1.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_wizardControl1.TrailerPanel.Dock")));
            this._wizardControl1.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("_wizardControl1.TrailerPanel.Location")));
            this._wizardControl1.TrailerPanel.Name = "_panelBottom";
            this._wizardControl1.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("_wizardControl1.TrailerPanel.Size")));
            this._wizardControl1.TrailerPanel.TabIndex = ((int)(resources.GetObject("_wizardControl1.TrailerPanel.TabIndex")));
            this._wizardControl1.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this._mailServicePage,
            this._credentialsPage,
            this._recipientPage,
            this._sendingMailPage});
            this._wizardControl1.WizardPageEnter += new Crownwood.DotNetMagic.Controls.WizardControl.WizardPageHandler(this._wizardControl1_WizardPageEnter);
            this._wizardControl1.CancelClick += new System.EventHandler(this._wizardControl1_CancelClick);
            this._wizardControl1.FinishClick += new System.EventHandler(this._wizardControl1_FinishClick);
            this._wizardControl1.NextClick += new System.ComponentModel.CancelEventHandler(this._wizardControl1_NextClick);
            this._wizardControl1.BackClick += new System.ComponentModel.CancelEventHandler(this._wizardControl1_BackClick);
            // 
            // _mailServicePage
            // 
            resources.ApplyResources(this._mailServicePage, "_mailServicePage");
            this._mailServicePage.Controls.Add(this.label8);
            this._mailServicePage.Controls.Add(this.label7);
            this._mailServicePage.Controls.Add(this.label6);
            this._mailServicePage.Controls.Add(this._hotmailRadio);
            this._mailServicePage.Controls.Add(this._gmailRadio);
            this._mailServicePage.Controls.Add(this._outlookRadio);
            this._mailServicePage.FullPage = false;
            this._mailServicePage.InactiveBackColor = System.Drawing.Color.Empty;
            this._mailServicePage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._mailServicePage.InactiveTextColor = System.Drawing.Color.Empty;
            this._mailServicePage.Name = "_mailServicePage";
            this._mailServicePage.SelectBackColor = System.Drawing.Color.Empty;
            this._mailServicePage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._mailServicePage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // _hotmailRadio
            // 
            resources.ApplyResources(this._hotmailRadio, "_hotmailRadio");
            this._hotmailRadio.Image = Properties.Resources.hotmail_icon;
            this._hotmailRadio.Name = "_hotmailRadio";
            this._hotmailRadio.TabStop = true;
            this._hotmailRadio.UseVisualStyleBackColor = true;
            this._hotmailRadio.CheckedChanged += new System.EventHandler(this.checked_Changed);
            // 
            // _gmailRadio
            // 
            resources.ApplyResources(this._gmailRadio, "_gmailRadio");
            this._gmailRadio.Image = Properties.Resources.gmail_icon;
            this._gmailRadio.Name = "_gmailRadio";
            this._gmailRadio.TabStop = true;
            this._gmailRadio.UseVisualStyleBackColor = true;
            this._gmailRadio.CheckedChanged += new System.EventHandler(this.checked_Changed);
            // 
            // _outlookRadio
            // 
            resources.ApplyResources(this._outlookRadio, "_outlookRadio");
            this._outlookRadio.Image = Properties.Resources.outlook_icon;
            this._outlookRadio.Name = "_outlookRadio";
            this._outlookRadio.TabStop = true;
            this._outlookRadio.UseVisualStyleBackColor = true;
            this._outlookRadio.CheckedChanged += new System.EventHandler(this.checked_Changed);
            // 
            // _credentialsPage
            // 
            resources.ApplyResources(this._credentialsPage, "_credentialsPage");
            this._credentialsPage.Controls.Add(this._passwordTextBox);
            this._credentialsPage.Controls.Add(this._usernameTextBox);
            this._credentialsPage.Controls.Add(this.label2);
            this._credentialsPage.Controls.Add(this.label1);
            this._credentialsPage.Controls.Add(this._providerLabel);
            this._credentialsPage.Controls.Add(this._providerIcon);
            this._credentialsPage.FullPage = false;
            this._credentialsPage.InactiveBackColor = System.Drawing.Color.Empty;
            this._credentialsPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._credentialsPage.InactiveTextColor = System.Drawing.Color.Empty;
            this._credentialsPage.Name = "_credentialsPage";
            this._credentialsPage.SelectBackColor = System.Drawing.Color.Empty;
            this._credentialsPage.Selected = false;
            this._credentialsPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._credentialsPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // _passwordTextBox
            // 
            resources.ApplyResources(this._passwordTextBox, "_passwordTextBox");
            this._passwordTextBox.Name = "_passwordTextBox";
            this._passwordTextBox.TextChanged += new System.EventHandler(this._textbox_TextChanged);
            this._passwordTextBox.Enter += new System.EventHandler(this._textBox_Enter_SelectAll);
            // 
            // _usernameTextBox
            // 
            resources.ApplyResources(this._usernameTextBox, "_usernameTextBox");
            this._usernameTextBox.Name = "_usernameTextBox";
            this._usernameTextBox.TextChanged += new System.EventHandler(this._textbox_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _providerLabel
            // 
            resources.ApplyResources(this._providerLabel, "_providerLabel");
            this._providerLabel.Name = "_providerLabel";
            // 
            // _providerIcon
            // 
            resources.ApplyResources(this._providerIcon, "_providerIcon");
            this._providerIcon.Name = "_providerIcon";
            this._providerIcon.TabStop = false;
            // 
            // _recipientPage
            // 
            resources.ApplyResources(this._recipientPage, "_recipientPage");
            this._recipientPage.Controls.Add(this.label5);
            this._recipientPage.Controls.Add(this._bodyTextBox);
            this._recipientPage.Controls.Add(this._subjectTextBox);
            this._recipientPage.Controls.Add(this.label4);
            this._recipientPage.Controls.Add(this._recipientEmailTextBox);
            this._recipientPage.Controls.Add(this.label3);
            this._recipientPage.FullPage = false;
            this._recipientPage.InactiveBackColor = System.Drawing.Color.Empty;
            this._recipientPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._recipientPage.InactiveTextColor = System.Drawing.Color.Empty;
            this._recipientPage.Name = "_recipientPage";
            this._recipientPage.SelectBackColor = System.Drawing.Color.Empty;
            this._recipientPage.Selected = false;
            this._recipientPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._recipientPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _bodyTextBox
            // 
            resources.ApplyResources(this._bodyTextBox, "_bodyTextBox");
            this._bodyTextBox.Name = "_bodyTextBox";
            // 
            // _subjectTextBox
            // 
            resources.ApplyResources(this._subjectTextBox, "_subjectTextBox");
            this._subjectTextBox.Name = "_subjectTextBox";
            this._subjectTextBox.Enter += new System.EventHandler(this._textBox_Enter_SelectAll);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _recipientEmailTextBox
            // 
            resources.ApplyResources(this._recipientEmailTextBox, "_recipientEmailTextBox");
            this._recipientEmailTextBox.Name = "_recipientEmailTextBox";
            this._recipientEmailTextBox.TextChanged += new System.EventHandler(this._textbox_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _sendingMailPage
            // 
            resources.ApplyResources(this._sendingMailPage, "_sendingMailPage");
            this._sendingMailPage.Controls.Add(this._sendingLabel);
            this._sendingMailPage.FullPage = false;
            this._sendingMailPage.InactiveBackColor = System.Drawing.Color.Empty;
            this._sendingMailPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._sendingMailPage.InactiveTextColor = System.Drawing.Color.Empty;
            this._sendingMailPage.Name = "_sendingMailPage";
            this._sendingMailPage.SelectBackColor = System.Drawing.Color.Empty;
            this._sendingMailPage.Selected = false;
            this._sendingMailPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._sendingMailPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // _sendingLabel
            // 
            resources.ApplyResources(this._sendingLabel, "_sendingLabel");
            this._sendingLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this._sendingLabel.Name = "_sendingLabel";
            // 
            // MailWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._wizardControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MailWizard";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this._mailServicePage.ResumeLayout(false);
            this._mailServicePage.PerformLayout();
            this._credentialsPage.ResumeLayout(false);
            this._credentialsPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._providerIcon)).EndInit();
            this._recipientPage.ResumeLayout(false);
            this._recipientPage.PerformLayout();
            this._sendingMailPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
