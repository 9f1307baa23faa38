// Replacement for the Crownwood DotNetMagic wizard, written from the program's calls (not the
// library's code): a header with the page's title, the page, and Back, Next, Finish and Cancel
// buttons that raise their events and step through the pages.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>Yes and True enable a wizard button, No and False disable it; Default leaves it to the page's place.</summary>
    public enum Status
    {
        Default,
        Yes,
        No,
        True = Yes,
        False = No
    }

    [ToolboxItem(false)]
    public class WizardPage : TabPage
    {
        /// <summary>A full page hides the header.</summary>
        public bool FullPage { get; set; }
        public string SubTitle { get; set; }
    }

    public class WizardPageCollection : Collection<WizardPage>
    {
        private readonly TabPageCollection _pages;
        private readonly Action _changed;

        internal WizardPageCollection(TabPageCollection pages, Action changed)
        {
            _pages = pages;
            _changed = changed;
        }

        public void AddRange(WizardPage[] pages)
        {
            foreach (WizardPage page in pages)
                Add(page);
        }

        protected override void InsertItem(int index, WizardPage item)
        {
            base.InsertItem(index, item);
            _pages.Insert(index, item);
            _changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _pages.RemoveAt(index);
            _changed();
        }

        protected override void SetItem(int index, WizardPage item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveAt(Count - 1);
        }
    }

    /// <summary>
    /// Back and Next raise BackClick and NextClick and, unless a handler cancels, move one page
    /// from where the click found the wizard; every change of page raises WizardPageEnter. By
    /// default Back is enabled after the first page, Next before the last and Finish on it.
    /// </summary>
    public class WizardControl : UserControl
    {
        public delegate void WizardPageHandler(WizardPage wp, WizardControl wc);

        public event WizardPageHandler WizardPageEnter;
        public event CancelEventHandler BackClick;
        public event CancelEventHandler NextClick;
        public event EventHandler FinishClick;
        public event EventHandler CancelClick;

        private readonly TabControl _pages = new TabControl(true) { Dock = DockStyle.Fill };
        private readonly Label _title = new Label { Dock = DockStyle.Top, Height = 24, Padding = new Padding(8, 6, 0, 0) };
        private readonly Label _subTitle = new Label { Dock = DockStyle.Fill, Padding = new Padding(16, 2, 0, 0) };
        private readonly PictureBox _picture = new PictureBox { Dock = DockStyle.Right, Width = 64, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Button _back = new Button { Text = "< Back" };
        private readonly Button _next = new Button { Text = "Next >" };
        private readonly Button _finish = new Button { Text = "Finish" };
        private readonly Button _cancel = new Button { Text = "Cancel" };
        private Status _enableBack, _enableNext, _enableFinish, _enableCancel;
        private bool _assignDefaultButton;

        public WizardControl()
        {
            HeaderPanel = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = SystemColors.Window };
            TrailerPanel = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            _title.Font = new Font(Font, FontStyle.Bold);
            HeaderPanel.Controls.Add(_subTitle);
            HeaderPanel.Controls.Add(_title);
            HeaderPanel.Controls.Add(_picture);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            buttons.Controls.AddRange(new Control[] { _cancel, _finish, _next, _back });
            TrailerPanel.Controls.Add(buttons);
            Controls.Add(_pages);
            Controls.Add(TrailerPanel);
            Controls.Add(HeaderPanel);
            WizardPages = new WizardPageCollection(_pages.TabPages, updateButtons);
            _pages.SelectionChanged = pageEntered;
            _back.Click += (s, e) => step(BackClick, -1);
            _next.Click += (s, e) => step(NextClick, 1);
            _finish.Click += (s, e) => FinishClick?.Invoke(this, EventArgs.Empty);
            _cancel.Click += (s, e) => CancelClick?.Invoke(this, EventArgs.Empty);
        }

        public Panel HeaderPanel { get; }
        public Panel TrailerPanel { get; }
        public WizardPageCollection WizardPages { get; }
        /// <summary>
        /// Style is only stored in this stub and nothing here reads it, unlike DotNetMagic, where
        /// the visual style sets how the wizard is drawn.
        /// </summary>
        public VisualStyle Style { get; set; }

        public Image Picture
        {
            get { return _picture.Image; }
            set { _picture.Image = value; }
        }

        /// <summary>Makes Next, or Finish when Next is disabled, the form's accept button.</summary>
        public bool AssignDefaultButton
        {
            get { return _assignDefaultButton; }
            set { _assignDefaultButton = value; updateButtons(); }
        }

        /// <summary>A page index outside the pages is ignored.</summary>
        public int SelectedIndex
        {
            get { return _pages.SelectedIndex; }
            set
            {
                if (value >= 0 && value < WizardPages.Count)
                    _pages.SelectedIndex = value;
            }
        }

        public Status EnableBackButton
        {
            get { return _enableBack; }
            set { _enableBack = value; updateButtons(); }
        }

        public Status EnableNextButton
        {
            get { return _enableNext; }
            set { _enableNext = value; updateButtons(); }
        }

        public Status EnableFinishButton
        {
            get { return _enableFinish; }
            set { _enableFinish = value; updateButtons(); }
        }

        public Status EnableCancelButton
        {
            get { return _enableCancel; }
            set { _enableCancel = value; updateButtons(); }
        }

        private void step(CancelEventHandler handler, int by)
        {
            int from = SelectedIndex;
            var e = new CancelEventArgs();
            handler?.Invoke(this, e);
            if (!e.Cancel)
                SelectedIndex = from + by;
        }

        private void pageEntered()
        {
            var page = (WizardPage)_pages.SelectedTab;
            HeaderPanel.Visible = page != null && !page.FullPage;
            _title.Text = page?.Title;
            _subTitle.Text = page?.SubTitle;
            updateButtons();
            if (page != null)
                WizardPageEnter?.Invoke(page, this);
        }

        private static bool enabled(Status status, bool byPlace) => status == Status.Default ? byPlace : status == Status.Yes;

        private void updateButtons()
        {
            int last = WizardPages.Count - 1;
            _back.Enabled = enabled(_enableBack, SelectedIndex > 0);
            _next.Enabled = enabled(_enableNext, SelectedIndex >= 0 && SelectedIndex < last);
            _finish.Enabled = enabled(_enableFinish, SelectedIndex >= 0 && SelectedIndex == last);
            _cancel.Enabled = enabled(_enableCancel, true);
            if (_assignDefaultButton && FindForm() is Form form)
                form.AcceptButton = _next.Enabled ? _next : _finish;
        }
    }
}
