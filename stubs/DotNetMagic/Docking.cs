// Replacement for the Crownwood DotNetMagic docking manager, written from the program's calls (not
// the library's code): it shows each content as a page of a window docked at one side of the host,
// with a caption and a close button, hides and shows contents again, and saves and loads where
// they stand.
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Common;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;
using TabControl = Crownwood.DotNetMagic.Controls.TabControl;

namespace Crownwood.DotNetMagic.Docking
{
    public enum State
    {
        DockBottom,
        DockRight
    }

    /// <summary>A control that the docking manager shows under a title.</summary>
    public class Content
    {
        private Control _control;
        private bool _captionBar;
        private bool _closeButton;
        internal readonly string Title;
        internal readonly ImageList ImageList;
        internal readonly int ImageIndex;
        internal WindowContent Window;
        internal TabPage Page;
        internal State? LastState;

        internal Content(Control control, string title, ImageList imageList, int imageIndex)
        {
            _control = control;
            Title = title;
            ImageList = imageList;
            ImageIndex = imageIndex;
        }

        public Control Control
        {
            get { return _control; }
            set { _control = value; Window?.Replace(this); }
        }

        public bool CaptionBar
        {
            get { return _captionBar; }
            set { _captionBar = value; Window?.UpdateCaption(); }
        }

        public bool CloseButton
        {
            get { return _closeButton; }
            set { _closeButton = value; Window?.UpdateCaption(); }
        }

        public bool IsDocked => Window != null;

        /// <summary>The replacement docks contents and never hides them automatically.</summary>
        public bool IsAutoHidden => false;

        /// <summary>Selects the content's page in its window.</summary>
        public void BringToFront()
        {
            if (Page != null)
                Page.Selected = true;
        }
    }

    public class ContentCollection : Collection<Content>
    {
        private readonly DockingManager _manager;

        internal ContentCollection(DockingManager manager)
        {
            _manager = manager;
        }

        /// <summary>The content with this title, or null.</summary>
        public Content this[string title] => this.FirstOrDefault(c => c.Title == title);

        public Content Add(Control control, string title)
        {
            return Add(control, title, null, -1);
        }

        public Content Add(Control control, string title, ImageList imageList, int imageIndex)
        {
            var content = new Content(control, title, imageList, imageIndex);
            Add(content);
            return content;
        }

        protected override void RemoveItem(int index)
        {
            _manager.Hide(this[index]);
            base.RemoveItem(index);
        }
    }

    /// <summary>A window that the docking manager docks at a side of its host.</summary>
    public class Window : Panel
    {
    }

    /// <summary>Shows its contents as pages, with the selected one's title in a caption bar.</summary>
    public class WindowContent : Window
    {
        private readonly Panel _captionBar = new Panel { Dock = DockStyle.Top, BackColor = SystemColors.ActiveCaption };
        private readonly Label _caption = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ForeColor = SystemColors.ActiveCaptionText };
        private readonly Label _close = new Label { Dock = DockStyle.Right, Width = 22, Text = "X", TextAlign = ContentAlignment.MiddleCenter, ForeColor = SystemColors.ActiveCaptionText };
        internal readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill, PositionTop = false };
        internal readonly Splitter Splitter = new Splitter();
        internal readonly State State;

        internal WindowContent(DockingManager manager, State state)
        {
            State = state;
            Dock = Splitter.Dock = state == State.DockBottom ? DockStyle.Bottom : DockStyle.Right;
            _captionBar.Height = Font.Height + 6;
            _captionBar.Controls.Add(_caption);
            _captionBar.Controls.Add(_close);
            Controls.Add(Tabs);
            Controls.Add(_captionBar);
            Tabs.SelectionChanged = UpdateCaption;
            _close.Click += (s, e) => manager.Hide(selectedContent);
            Enter += (s, e) => manager.OnWindowActivated(this);
        }

        private Content selectedContent => (Content)Tabs.SelectedTab?.Tag;

        internal void Add(Content content)
        {
            content.Window = this;
            content.Page = new TabPage(content.Title, content.Control, content.ImageList, content.ImageIndex) { Tag = content };
            Tabs.TabPages.Add(content.Page);
            content.Page.Selected = true;
        }

        internal void Remove(Content content)
        {
            Tabs.TabPages.Remove(content.Page);
            content.Page = null;
            content.Window = null;
        }

        internal void Replace(Content content)
        {
            int index = Tabs.TabPages.IndexOf(content.Page);
            bool selected = content.Page.Selected;
            Tabs.TabPages.RemoveAt(index);
            content.Page = new TabPage(content.Title, content.Control, content.ImageList, content.ImageIndex) { Tag = content };
            Tabs.TabPages.Insert(index, content.Page);
            content.Page.Selected = selected;
        }

        internal void UpdateCaption()
        {
            Content content = selectedContent;
            _captionBar.Visible = content != null && content.CaptionBar;
            _close.Visible = content != null && content.CloseButton;
            _caption.Text = content?.Title;
        }
    }

    /// <summary>
    /// Docks contents around the inner control of a host: one window a side, each content a page
    /// of it. A content that is closed or hidden remembers its side for ShowAllContents.
    /// </summary>
    public class DockingManager
    {
        public delegate void WindowActivatedHandler(DockingManager dm, Window wd);

        public event WindowActivatedHandler WindowActivated;

        private readonly Control _host;
        private readonly Dictionary<State, WindowContent> _windows = new Dictionary<State, WindowContent>();

        public DockingManager(Control hostControl, VisualStyle visualStyle)
        {
            _host = hostControl;
            Style = visualStyle;
            Contents = new ContentCollection(this);
        }

        public ContentCollection Contents { get; }

        /// <summary>The control that fills the host inside the docked windows.</summary>
        public Control InnerControl { get; set; }

        public VisualStyle Style { get; set; }

        public WindowContent AddContentWithState(Content content, State state)
        {
            if (content.Window?.State == state)
            {
                content.BringToFront();
                return content.Window;
            }
            Hide(content);
            if (!_windows.TryGetValue(state, out WindowContent window))
            {
                window = new WindowContent(this, state) { Size = new Size(Math.Max(200, _host.Width / 4), Math.Max(150, _host.Height / 4)) };
                _windows[state] = window;
                // Docking runs from the last child to the first: the window takes the edge, the
                // splitter lies inside it, and the inner control fills what is left.
                _host.Controls.Add(window.Splitter);
                _host.Controls.Add(window);
                InnerControl?.BringToFront();
            }
            window.Add(content);
            content.LastState = state;
            return window;
        }

        public void HideAllContents()
        {
            foreach (Content content in Contents)
                Hide(content);
        }

        public void ShowAllContents()
        {
            foreach (Content content in Contents)
                if (!content.IsDocked && content.LastState.HasValue)
                    AddContentWithState(content, content.LastState.Value);
        }

        internal void Hide(Content content)
        {
            WindowContent window = content?.Window;
            if (window == null)
                return;
            window.Remove(content);
            if (window.Tabs.TabPages.Count > 0)
                return;
            _host.Controls.Remove(window);
            _host.Controls.Remove(window.Splitter);
            _windows.Remove(window.State);
        }

        internal void OnWindowActivated(Window window)
        {
            WindowActivated?.Invoke(this, window);
        }

        /// <summary>Writes each content's title, side, whether it is shown and its window's size.</summary>
        public void SaveConfigToStream(Stream stream, Encoding encoding)
        {
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = encoding, CloseOutput = false }))
            {
                writer.WriteStartElement("DockingConfig");
                foreach (Content content in Contents)
                {
                    if (!content.LastState.HasValue)
                        continue;
                    writer.WriteStartElement("Content");
                    writer.WriteAttributeString("Title", content.Title);
                    writer.WriteAttributeString("State", content.LastState.Value.ToString());
                    writer.WriteAttributeString("Docked", XmlConvert.ToString(content.IsDocked));
                    if (content.IsDocked)
                        writer.WriteAttributeString("Size", XmlConvert.ToString(content.Window.Dock == DockStyle.Bottom ? content.Window.Height : content.Window.Width));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>Puts each saved content that exists now back where it stood.</summary>
        public void LoadConfigFromStream(Stream stream)
        {
            var document = new XmlDocument();
            document.Load(stream);
            foreach (XmlElement element in document.DocumentElement.SelectNodes("Content"))
            {
                Content content = Contents[element.GetAttribute("Title")];
                if (content == null)
                    continue;
                var state = (State)Enum.Parse(typeof(State), element.GetAttribute("State"));
                if (!XmlConvert.ToBoolean(element.GetAttribute("Docked")))
                {
                    Hide(content);
                    content.LastState = state;
                    continue;
                }
                WindowContent window = AddContentWithState(content, state);
                int size = XmlConvert.ToInt32(element.GetAttribute("Size"));
                if (window.Dock == DockStyle.Bottom)
                    window.Height = size;
                else
                    window.Width = size;
            }
        }
    }
}
