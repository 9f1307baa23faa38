/*
 * Zips the current project into a file in the temp folder and mails it as an attachment. The first
 * page's radio buttons set _provider, and every radio, text or page change goes through
 * updateButtons, which enables Next and Finish from the page index, the provider and
 * _mailSuccessfullySent. For Outlook, FinishClick calls sendMail on the UI thread. For Gmail and
 * Hotmail, entering the sending page starts a BackgroundWorker that runs the same sendMail, passes
 * any exception back through ReportProgress, and re-enables the buttons when it completes.
 * sendMail builds the zip, hands it to MailHandler, sets the success flag only once the send has
 * returned, and deletes the zip in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    /// <summary>
    /// Wizard that zips the current project into the temp folder and mails it through the local
    /// Outlook client or a Gmail or Hotmail account. Page order (service, credentials, recipient,
    /// sending) is relied on by the SelectedIndex checks below.
    /// </summary>
    public class MailWizard : HeurekaForm
    {
        /// <summary>
        /// Each value selects one radio button on the first page and one MailHandler call in the
        /// switch in sendMail.
        /// </summary>
        public enum ServiceProvider
        {
            Outlook, Gmail, Hotmail
        }

        /// <summary>
        /// Read for its FileName, which gives the zip name and the default subject, and cast to
        /// Project when zipping.
        /// </summary>
        private IProject _project;
        /// <summary>
        /// Non-null only from the moment the sending page starts a send until
        /// worker_workerCompleted clears it; WizardPageEnter uses it to tell whether a send is
        /// already running.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Written by sendMail, which may run on the worker thread, and read on the UI thread by
        /// enableFinishButton and worker_workerCompleted to decide whether Finish is allowed.
        /// </summary>
        private bool _mailSuccessfullySent;
        /// <summary>
        /// Holds the enum default, Outlook, until the constructor checks the Outlook radio; after
        /// that, checked_Changed and NextClick keep it in step with the radios.
        /// </summary>
        private ServiceProvider _provider;
        /// <summary>
        /// Only updated by the radio buttons and NextClick, so it reflects the last choice made on
        /// the first page.
        /// </summary>
        public ServiceProvider SelectedProvider
        {
            get { return _provider; }
        }
        #region ASPICT generated code
        private WizardControl _wizardControl1;
        private WizardPage _credentialsPage;
        private WizardPage _recipientPage;
        private WizardPage _mailServicePage;
        private System.ComponentModel.IContainer components;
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

        #endregion

        #region Constructor and destructor

        /// <summary>
        /// Creates a new <b>MailWizard</b>.
        /// </summary>
        public MailWizard(IProject project)
        {
            // Must run first, because the lines below use the radios and text boxes it creates and
            // rely on the CheckedChanged handlers it attaches.
            InitializeComponent();

            _project = project;
            _mailSuccessfullySent = false;

            // Checking this raises checked_Changed, so _provider starts as Outlook and the button
            // state is set before the form is shown.
            _outlookRadio.Checked = true;

            if ( string.IsNullOrEmpty(_subjectTextBox.Text) )
            {
                // Subject defaults to the attachment name, e.g. project file "Plan.hpr" gives
                // "Plan.zip".
                _subjectTextBox.Text = Path.GetFileNameWithoutExtension(_project.FileName) + ".zip";
            }

            if (string.IsNullOrEmpty(_bodyTextBox.Text))
            {
                // The default body is a resource prefix followed by the product name of the
                // running application; a body already set by the designer resources is kept.
                _bodyTextBox.Text = Properties.Resources.MailWizard_Project_files + Application.ProductName;
            }
        }

        #endregion
        #region GUI

        /// <summary>
        /// e.Cancel is never set, so Next always moves on to the following page once the button is
        /// enabled.
        /// </summary>
        private void _wizardControl1_NextClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs only when leaving the service page; it copies the chosen radio's icon and text
            // onto the credentials page header.
            if (_wizardControl1.SelectedIndex == 0)
            {
                RadioButton rb = null;
                if (_outlookRadio.Checked)
                {
                    _provider = ServiceProvider.Outlook;
                    rb = _outlookRadio;
                }

                // Separate ifs rather than else-if: at most one radio is checked, so the last
                // match wins without conflict.
                if ( _gmailRadio.Checked )
                {
                    _provider = ServiceProvider.Gmail;
                    rb = _gmailRadio;
                }

                if ( _hotmailRadio.Checked )
                {
                    _provider = ServiceProvider.Hotmail;
                    rb = _hotmailRadio;
                }

                if ( rb != null )
                {
                    _providerIcon.Image = rb.Image;
                    _providerLabel.Text = Properties.Resources.MailWizard_wizardControl1_Login_to + rb.Text;
                }
            }
        }

        /// <summary>
        /// The page index has not changed yet when this runs; WizardPageEnter refreshes the buttons
        /// again once the previous page is shown.
        /// </summary>
        private void _wizardControl1_BackClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            updateButtons();
        }

        private void _wizardControl1_FinishClick(object sender, EventArgs e)
        {
            // Outlook skips the credentials and sending pages, so the mail is sent here on the UI
            // thread. Webmail was already sent on the sending page, and Finish only closes the
            // form.
            if (_provider == ServiceProvider.Outlook)
            {
                try
                {
                    sendMail();
                }
                catch (Exception ex)
                {
                    // The error dialog is modal; after it closes, the method returns without
                    // setting DialogResult, so the wizard stays open and the user can retry or
                    // cancel.
                    using (ErrorDialog ed = new ErrorDialog(ex, true))
                        ed.ShowDialog(this);
                    return;
                }
            }
            // OK is returned only after sendMail succeeded; a failed Outlook send returns above
            // before reaching these lines.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Sets only Next and Finish. Back and Cancel are switched off and on again only by the
        /// sending-page code in WizardPageEnter and worker_workerCompleted.
        /// </summary>
        private void updateButtons()
        {
            enableNextButton();
            enableFinishButton();
        }

        private void enableFinishButton()
        {
            // Index 3 is the sending page. Webmail can finish only after a successful send;
            // Outlook can finish from any page.
            bool enable = (_provider == ServiceProvider.Outlook) || (_wizardControl1.SelectedIndex == 3 && _mailSuccessfullySent);

            _wizardControl1.EnableFinishButton = enable ? Crownwood.DotNetMagic.Controls.Status.Yes : Crownwood.DotNetMagic.Controls.Status.No;
        }

        private void enableNextButton()
        {
            // No branch handles the sending page (index 3), which is the last page, so enable
            // stays false and Next is disabled there.
            bool enable = false;
            if (_wizardControl1.SelectedIndex == 0)
            {
                // Outlook needs no credentials or recipient page, so Next is disabled and Finish
                // is used instead.
                enable = _provider != ServiceProvider.Outlook;
            }

            if (_wizardControl1.SelectedIndex == 1)
            {
                // Pages 1 and 2 require non-empty fields; only the length is checked, not the
                // format.
                enable = _usernameTextBox.Text.Length > 0 && _passwordTextBox.Text.Length > 0;
            }

            if (_wizardControl1.SelectedIndex == 2)
            {
                enable = _recipientEmailTextBox.Text.Length > 0;
            }

            _wizardControl1.EnableNextButton = enable ? Crownwood.DotNetMagic.Controls.Status.Yes : Crownwood.DotNetMagic.Controls.Status.No;
        }

        /// <summary>
        /// CheckedChanged fires both for the radio that is being cleared and for the one being
        /// checked; testing Checked keeps the cleared radio from overwriting _provider.
        /// </summary>
        private void checked_Changed(object sender, System.EventArgs e)
        {
            if (sender == _outlookRadio && _outlookRadio.Checked)
            {
                _provider = ServiceProvider.Outlook;
            }

            if (sender == _gmailRadio && _gmailRadio.Checked)
            {
                _provider = ServiceProvider.Gmail;
            }

            if (sender == _hotmailRadio && _hotmailRadio.Checked)
            {
                _provider = ServiceProvider.Hotmail;
            }

            updateButtons();
        }

        /// <summary>
        /// Attached only to the username, password and recipient boxes, the only text boxes
        /// enableNextButton checks, so edits to subject or body do not refresh the buttons.
        /// </summary>
        private void _textbox_TextChanged(object sender, System.EventArgs e)
        {
            updateButtons();
        }

        /// <summary>
        /// Attached to the Enter events of the password and subject boxes; the type test guards the
        /// cast in case another kind of control is ever wired to it.
        /// </summary>
        private void _textBox_Enter_SelectAll(object sender, System.EventArgs e)
        {
            if (sender is TextBox)
            {
                ((TextBox)sender).SelectAll();
            }
        }

        private void _wizardControl1_WizardPageEnter(WizardPage wp, WizardControl wc)
        {
            // Runs before the sending-page block below. On the sending page, the Finish state set
            // here is overridden to No while a new send starts, because an earlier success flag
            // has not been reset yet at this point.
            updateButtons();

            if ( wp == _credentialsPage )
            {
                _usernameTextBox.Focus();
            }

            if ( wp == _recipientPage )
            {
                _recipientEmailTextBox.Focus();
            }

            // The _worker null check stops a second send while one is running. Back, Cancel and
            // Finish stay disabled until worker_workerCompleted enables them again.
            if ( wp == _sendingMailPage )
            {
                if ( _worker == null )
                {
                    _wizardControl1.EnableBackButton = Crownwood.DotNetMagic.Controls.Status.No;
                    _wizardControl1.EnableCancelButton = Crownwood.DotNetMagic.Controls.Status.No;
                    _wizardControl1.EnableFinishButton = Crownwood.DotNetMagic.Controls.Status.No;
                    setSendLabelSending();
                    _worker = createBackgroundWorker();
                    // RunWorkerAsync returns at once, so the page stays responsive; the send
                    // itself runs in worker_sendMail, and worker_workerCompleted restores the
                    // buttons.
                    _worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Each of these three helpers sets the colour and the text together. They are called only
        /// from handlers that already run on the UI thread or have marshalled to it.
        /// </summary>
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

        /// <summary>
        /// Returns Cancel even after a successful webmail send, since FinishClick is the only path
        /// that sets OK.
        /// </summary>
        private void _wizardControl1_CancelClick(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion

        private BackgroundWorker createBackgroundWorker()
        {
            BackgroundWorker worker = new BackgroundWorker();
            // Must be true, or the ReportProgress call in worker_sendMail would throw
            // InvalidOperationException instead of delivering the error.
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;

                worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_sendMail);
            worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(worker_progressChanged);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_workerCompleted);
            return worker;
        }

        /// <summary>
        /// Runs on a worker thread. Exceptions are caught here and sent to the UI through
        /// ReportProgress, so e.Error stays null in the completed handler.
        /// </summary>
        private void worker_sendMail(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                sendMail();
            }
            catch ( Exception ex )
            {
                if (_worker != null)
                {
                    // The progress value 0 has no meaning here; only UserState carries the
                    // exception to worker_progressChanged. _worker is still set at this point,
                    // because it is cleared only in the completed handler, after DoWork ends.
                    _worker.ReportProgress(0, ex);
                }
            }
        }

        private void worker_progressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs progressChangedEventArgs)
        {
            // ProgressChanged is normally raised on the UI thread. The InvokeRequired branch
            // covers a call from any other thread.
            if (progressChangedEventArgs.UserState is Exception)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(
                        new System.ComponentModel.ProgressChangedEventHandler(worker_progressChanged),
                        new object[] { progressChangedEventArgs });
                    return;
                }

                setSendLabelFailed();

                using (ErrorDialog ed = new ErrorDialog((Exception)progressChangedEventArgs.UserState, true))
                    ed.ShowDialog(this);
            }
        }

        private void worker_workerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(
                    new System.ComponentModel.RunWorkerCompletedEventHandler(worker_workerCompleted),
                    new object[] { e });
                return;
            }

            // On failure the label keeps the failed text set by worker_progressChanged.
            if (_mailSuccessfullySent)
            {
                setSendLabelCompleted();
            }

            // Clearing the worker lets a later visit to the sending page start a new send, for
            // example after going Back to correct the recipient.
            _worker = null;

            // Enabling Finish only after success matches the rule in enableFinishButton for
            // webmail on the sending page.
            _wizardControl1.EnableFinishButton = _mailSuccessfullySent ? Crownwood.DotNetMagic.Controls.Status.Yes : Crownwood.DotNetMagic.Controls.Status.No;
            _wizardControl1.EnableBackButton = Crownwood.DotNetMagic.Controls.Status.Yes;
            _wizardControl1.EnableCancelButton = Crownwood.DotNetMagic.Controls.Status.Yes;
        }

        private void sendMail()
        {
            // Reset first so that a failed retry does not leave an earlier success flag set.
            _mailSuccessfullySent = false;
            // Declared outside the try so that the finally block can see it and delete whatever
            // file path was built.
            string zipFile = null;
            try
            {
                // sendMail runs on both the UI thread and the worker thread, so the cursor is
                // changed through Invoke.
                changeMouseCursor(Cursors.WaitCursor);

                // Temp path plus project name, e.g. "C:\Temp\" and "Plan.hpr" give
                // "C:\Temp\Plan.zip". An earlier zip with the same name is reused by this path.
                zipFile = Path.GetTempPath() + Path.GetFileNameWithoutExtension(_project.FileName) + ".zip";
                // The cast assumes the concrete Project type; any other IProject implementation
                // throws InvalidCastException here.
                var pz = new ProjectZipper((Project)_project, zipFile);

                // If zipping throws, no MailHandler call runs, the finally block still runs, and
                // the exception reaches the caller: FinishClick for Outlook, worker_sendMail for
                // webmail.
                pz.ZipProject();

                // Outlook is given only the recipient, subject and attachment. The body and the
                // username and password are passed only to the Gmail and Hotmail calls.
                switch (_provider)
                {
                    case ServiceProvider.Outlook:
                        MailHandler.sendMailThroughOutlook(_recipientEmailTextBox.Text, _subjectTextBox.Text, zipFile);
                        break;
                    case ServiceProvider.Gmail:
                        MailHandler.sendMailThroughGmail(_usernameTextBox.Text, _passwordTextBox.Text, _recipientEmailTextBox.Text, zipFile, _subjectTextBox.Text, _bodyTextBox.Text);
                        break;
                    case ServiceProvider.Hotmail:
                        MailHandler.sendMailThroughHotmail(_usernameTextBox.Text, _passwordTextBox.Text, _recipientEmailTextBox.Text, zipFile, _subjectTextBox.Text, _bodyTextBox.Text);
                        break;
                }

                // Reached only when both zipping and the MailHandler call returned without
                // throwing.
                _mailSuccessfullySent = true;
            }
            finally
            {
                changeMouseCursor(Cursors.Default);

                // The zip is deleted whether or not sending succeeded. It stays null only if the
                // path could not be built.
                if (zipFile != null)
                {
                    // Under the language rules, an exception thrown by this delete replaces any
                    // exception from the send and leaves the finally block in its place.
                    File.Delete(zipFile);
                }
            }
        }

        private void changeMouseCursor(Cursor c)
        {
            Action a = () => { this.Cursor = c; };
            // Invoke blocks until the UI thread runs the lambda. This is also safe when the call
            // is already on the UI thread.
            this.Invoke(a);
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components holds designer-created non-control components. The wizard and its
                // child controls are disposed through base.Dispose, because they belong to the
                // form's Controls collection.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            this._wizardControl1.Picture = global::Teldevex.Heureka.DomainLayer.Properties.Resources.email_icon;
            this._wizardControl1.SelectedIndex = 0;
            this._wizardControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2003;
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
            this._hotmailRadio.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.hotmail_icon;
            this._hotmailRadio.Name = "_hotmailRadio";
            this._hotmailRadio.TabStop = true;
            this._hotmailRadio.UseVisualStyleBackColor = true;
            this._hotmailRadio.CheckedChanged += new System.EventHandler(this.checked_Changed);
            // 
            // _gmailRadio
            // 
            resources.ApplyResources(this._gmailRadio, "_gmailRadio");
            this._gmailRadio.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.gmail_icon;
            this._gmailRadio.Name = "_gmailRadio";
            this._gmailRadio.TabStop = true;
            this._gmailRadio.UseVisualStyleBackColor = true;
            this._gmailRadio.CheckedChanged += new System.EventHandler(this.checked_Changed);
            // 
            // _outlookRadio
            // 
            resources.ApplyResources(this._outlookRadio, "_outlookRadio");
            this._outlookRadio.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.outlook_icon;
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
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._wizardControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MailWizard";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2003;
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
        #endregion
    }
}
