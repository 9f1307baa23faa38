/*
 * Drives a WizardControl through a PageStateBase object by subscribing to the control's Finish,
 * Back, Next and page-enter events and passing each click to the state. State must be set and Load
 * called to show the first page. After Back, Next or a Finish that returns false, the state's
 * Update refreshes the display. If a step throws, the error is shown in an ErrorDialog and the
 * state reference held before the click is restored and updated. Dispose detaches every handler.
 */
using System;
using Crownwood.DotNetMagic.Controls;
using System.Windows.Forms;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class WizardHelper : IDisposable
    {
        private WizardControl _wizardControl;
        /// <summary>
        /// The current page state, read by every button handler and by the page-enter handler.
        /// </summary>
        private PageStateBase _state;

        public event EventHandler Finished
        {
            add { _finished += value; }
            remove { _finished -= value; }
        }

        /// <summary>
        /// The handlers are attached at once, so State must be assigned before the first click,
        /// since they use it without a null check.
        /// </summary>
        public WizardHelper(WizardControl wizardControl)
        {
            if (wizardControl == null)
                throw new ArgumentNullException("wizardControl");

            _wizardControl = wizardControl;
            _wizardControl.FinishClick += new EventHandler(wizardControl1_FinishClick);
            _wizardControl.BackClick += new CancelEventHandler(wizardControl1_BackClick);
            _wizardControl.NextClick += new CancelEventHandler(wizardControl1_NextClick);
            _wizardControl.WizardPageEnter += new WizardControl.WizardPageHandler(wizardControl1_WizardPageEnter);
        }

        public PageStateBase State
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// Throws if State was never set; otherwise Update shows the state's current page.
        /// </summary>
        public void Load()
        {
            if (_state == null)
                throw new InvalidOperationException("No state is defined");
            _state.Update();
        }

        internal WizardControl WizardControl
        {
            get { return _wizardControl; }
        }

        #region Event handlers

        /// <summary>
        /// Invoked only when Finish returns true.
        /// </summary>
        private EventHandler _finished;
        private void wizardControl1_FinishClick(object sender, EventArgs e)
        {
            PageStateBase old = _state;
            try
            {
                // True ends the wizard by raising Finished. False keeps the wizard open, and the
                // page is refreshed.
                if (_state.Finish())
                {
                    if (_finished != null)
                        _finished(this, EventArgs.Empty);
                }
                else
                {
                    _state = old;
                    _state.Update();
                }
            }
            catch (Exception exc)
            {
                // The error is shown first, then the earlier state is put back and redrawn so the
                // wizard stays on a usable page.
                using (ErrorDialog dialog = new ErrorDialog(exc, true)) dialog.ShowDialog();
                _state = old;
                _state.Update();
            }
        }

        private void wizardControl1_BackClick(object sender, CancelEventArgs e)
        {
            PageStateBase old = _state;
            try
            {
                _state.Back();
                _state.Update();
            }
            catch (Exception exc)
            {
                using (ErrorDialog dialog = new ErrorDialog(exc, true)) dialog.ShowDialog();
                _state = old;
                _state.Update();
            }
        }

        private void wizardControl1_NextClick(object sender, CancelEventArgs e)
        {
            PageStateBase old = _state;
            try
            {
                _state.Next();
                _state.Update();
            }
            catch (Exception exc)
            {
                using (ErrorDialog dialog = new ErrorDialog(exc, true)) dialog.ShowDialog();
                _state = old;
                _state.Update();
            }
        }

        private void wizardControl1_WizardPageEnter(WizardPage wp, WizardControl wc)
        {
            // Whatever page the control is entering, the selection is forced to the state's page,
            // so the state object decides where navigation goes.
            wc.SelectedIndex = wc.WizardPages.IndexOf(_state.Page);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clearing the control reference makes a second call do nothing.
        /// </summary>
        public void Dispose()
        {
            // Must check since we don't remove references for some forms.
            if (_wizardControl != null)
            {
                _wizardControl.FinishClick -= wizardControl1_FinishClick;
                _wizardControl.BackClick -= wizardControl1_BackClick;
                _wizardControl.NextClick -= wizardControl1_NextClick;
                _wizardControl.WizardPageEnter -= wizardControl1_WizardPageEnter;
                _wizardControl = null;
            }
        }

        #endregion
    }
}
