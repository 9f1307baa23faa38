/*
 * One page of a wizard driven by WizardHelper. A state names its page, the state before it and the
 * state after it; Next and Back hand the helper on to those states, and Update shows the current
 * state's page and enables Back, Next and Finish by the state's own rules.
 */
using System;
using Crownwood.DotNetMagic.Controls;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public abstract class PageStateBase
    {
        private readonly WizardHelper _helper;
        private readonly PageStateBase _prevState;
        private PageStateBase _nextState;

        protected PageStateBase(WizardHelper helper, PageStateBase prevState)
        {
            if (helper == null)
                throw new ArgumentNullException("helper");

            _helper = helper;
            _prevState = prevState;
        }

        /// <summary>
        /// The wizard page this state shows.
        /// </summary>
        public abstract WizardPage Page { get; }

        /// <summary>
        /// The help topic of the page; none unless the state names one.
        /// </summary>
        public virtual string HelpLink
        {
            get { return null; }
        }

        protected WizardHelper Helper
        {
            get { return _helper; }
        }

        protected PageStateBase PrevState
        {
            get { return _prevState; }
        }

        /// <summary>
        /// The state Next moves to; a state may set it in its constructor or just before Next.
        /// </summary>
        protected PageStateBase NextState
        {
            get { return _nextState; }
            set { _nextState = value; }
        }

        /// <summary>
        /// Selects this state's page and sets the buttons from IsBackAllowed, IsNextAllowed and
        /// IsFinishAllowed.
        /// </summary>
        public void Update()
        {
            WizardControl wizardControl = _helper.WizardControl;
            wizardControl.SelectedIndex = wizardControl.WizardPages.IndexOf(Page);
            updateBackStatus();
            updateNextStatus();
            updateFinishStatus();
        }

        /// <summary>
        /// Moves on when Next is allowed here; DoNext decides how.
        /// </summary>
        public void Next()
        {
            if (IsNextAllowed())
                DoNext();
        }

        public void Back()
        {
            if (IsBackAllowed())
                DoBack();
        }

        /// <summary>
        /// True when the wizard is done; a refused Finish returns false.
        /// </summary>
        public bool Finish()
        {
            return IsFinishAllowed() && DoFinish();
        }

        protected virtual bool IsNextAllowed()
        {
            return _nextState != null;
        }

        protected virtual bool IsBackAllowed()
        {
            return _prevState != null;
        }

        /// <summary>
        /// Finish is allowed only on the pages that say so.
        /// </summary>
        protected virtual bool IsFinishAllowed()
        {
            return false;
        }

        protected virtual void DoNext()
        {
            _helper.State = _nextState;
        }

        protected virtual void DoBack()
        {
            _helper.State = _prevState;
        }

        protected virtual bool DoFinish()
        {
            return true;
        }

        // The buttons belong to the current page: a state that is not shown leaves them alone.
        protected void updateNextStatus()
        {
            if (_helper.State == this)
                _helper.WizardControl.EnableNextButton = IsNextAllowed() ? Status.Yes : Status.No;
        }

        protected void updateBackStatus()
        {
            if (_helper.State == this)
                _helper.WizardControl.EnableBackButton = IsBackAllowed() ? Status.Yes : Status.No;
        }

        protected void updateFinishStatus()
        {
            if (_helper.State == this)
                _helper.WizardControl.EnableFinishButton = IsFinishAllowed() ? Status.Yes : Status.No;
        }
    }

    /// <summary>
    /// A page state that reaches the wizard's dialog as Dialog.
    /// </summary>
    public abstract class PageStateBase<T> : PageStateBase
    {
        private readonly T _dialog;

        protected PageStateBase(T dialog, WizardHelper helper, PageStateBase<T> prevState)
            : base(helper, prevState)
        {
            _dialog = dialog;
        }

        protected T Dialog
        {
            get { return _dialog; }
        }
    }
}
