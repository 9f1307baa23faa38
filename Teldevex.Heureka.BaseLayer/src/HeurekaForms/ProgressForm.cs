/*
 * Modal dialog that runs a long running operation on a worker thread and shows its progress: the
 * upper bar counts the operation's big steps (one per StatusChanged), the lower bar the steps of
 * the current stage (one per ProgressChanged), and the label the current status. Cancel asks the
 * operation to stop through the Cancel flag of its next ProgressChanged or WorkChanged. The dialog
 * closes by itself when DoWork returns: OK when it finished, Cancel when it stopped on request (or
 * threw HeurekaCancelException or OperationCanceledException), and Abort when it failed, with the
 * exception in Error.
 * Without an operation, the caller drives the form itself with InitProgress, IncreaseProgress and
 * changeStatus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ErrorHandling;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ProgressForm : HeurekaForm
    {
        private readonly ILongRunningOperation _operation;
        private readonly Label _statusLabel;
        private readonly ProgressBar _totalProgressBar;
        private readonly ProgressBar _stepProgressBar;
        private readonly Button _cancelButton;
        private volatile bool _cancelRequested;
        private int _stagesStarted;

        /// <summary>
        /// The exception that made the operation fail; null unless the dialog closed with Abort.
        /// </summary>
        public Exception Error { get; private set; }

        public ProgressForm()
        {
            Text = Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 130);

            _statusLabel = new Label { Location = new Point(12, 12), Size = new Size(396, 20), AutoEllipsis = true };
            _totalProgressBar = new ProgressBar { Location = new Point(12, 36), Size = new Size(396, 18) };
            _stepProgressBar = new ProgressBar { Location = new Point(12, 60), Size = new Size(396, 18) };
            _cancelButton = new Button { Text = "Cancel", Location = new Point(333, 94), Size = new Size(75, 25) };
            _cancelButton.Click += (sender, e) =>
            {
                _cancelRequested = true;
                _cancelButton.Enabled = false;
            };
            Controls.AddRange(new Control[] { _statusLabel, _totalProgressBar, _stepProgressBar, _cancelButton });
        }

        public ProgressForm(ILongRunningOperation operation) : this()
        {
            _operation = operation;
            InitProgress(operation.NumberOfBigSteps);
        }

        /// <summary>
        /// Sets the number of big steps that the upper bar counts.
        /// </summary>
        public void InitProgress(int numberOfSteps)
        {
            _totalProgressBar.Maximum = Math.Max(1, numberOfSteps);
            _totalProgressBar.Value = 0;
        }

        /// <summary>
        /// One big step done.
        /// </summary>
        public void IncreaseProgress()
        {
            if (_totalProgressBar.Value < _totalProgressBar.Maximum)
                _totalProgressBar.Value++;
            Application.DoEvents();
        }

        public void changeStatus(string status)
        {
            _statusLabel.Text = status;
            Application.DoEvents();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (_operation == null || !Modal)
                return;
            _operation.StatusChanged += operation_StatusChanged;
            _operation.ProgressChanged += operation_ProgressChanged;
            _operation.WorkChanged += operation_WorkChanged;
            new Thread(run) { IsBackground = true, Name = "ProgressForm" }.Start();
        }

        private void run()
        {
            DialogResult result;
            try
            {
                _operation.DoWork();
                result = _cancelRequested ? DialogResult.Cancel : DialogResult.OK;
            }
            catch (HeurekaCancelException)
            {
                result = DialogResult.Cancel;
            }
            catch (OperationCanceledException)
            {
                result = DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                Error = ex;
                result = DialogResult.Abort;
            }
            BeginInvoke(new Action(() =>
            {
                _operation.StatusChanged -= operation_StatusChanged;
                _operation.ProgressChanged -= operation_ProgressChanged;
                _operation.WorkChanged -= operation_WorkChanged;
                DialogResult = result;
            }));
        }

        private void operation_StatusChanged(object sender, StatusEventArgs e)
        {
            BeginInvoke(new Action(() =>
            {
                // A new stage ends the one before it.
                if (_stagesStarted++ > 0 && _totalProgressBar.Value < _totalProgressBar.Maximum)
                    _totalProgressBar.Value++;
                _statusLabel.Text = e.Status;
                _stepProgressBar.Maximum = Math.Max(1, e.Steps);
                _stepProgressBar.Value = 0;
            }));
        }

        private void operation_ProgressChanged(object sender, CancelEventArgs e)
        {
            BeginInvoke(new Action(() =>
            {
                if (_stepProgressBar.Value < _stepProgressBar.Maximum)
                    _stepProgressBar.Value++;
            }));
            e.Cancel = _cancelRequested;
        }

        private void operation_WorkChanged(object sender, CancelEventArgs e)
        {
            e.Cancel = _cancelRequested;
        }
    }
}
