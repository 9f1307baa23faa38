// Replacement for DotSpatial.Controls' header, status and docking contracts, written from the
// program's calls: the interfaces its own hosts implement and the items they pass.
using System.Windows.Forms;
using DotSpatial.Data;

namespace DotSpatial.Controls.Header
{
    public class HeaderItem
    {
        public HeaderItem(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    public class RootItemEventArgs : EventArgs
    {
        public RootItemEventArgs(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    public interface IHeaderControl
    {
        object Add(HeaderItem item);
        void Remove(string key);
        void RemoveAll();
        void SelectRoot(string key);
        event EventHandler<RootItemEventArgs> RootItemSelected;
    }

    public class StatusPanel
    {
        public string Caption { get; set; }
        public int Percent { get; set; }
    }

    public interface IStatusControl : IProgressHandler
    {
        void Add(StatusPanel panel);
        void Remove(StatusPanel panel);
    }
}

namespace DotSpatial.Controls.Docking
{
    public class DockablePanel
    {
        public DockablePanel(string key, string caption, Control innerControl, DockStyle dock)
        {
            Key = key;
            Caption = caption;
            InnerControl = innerControl;
            Dock = dock;
        }

        public string Key { get; }
        public string Caption { get; set; }
        public Control InnerControl { get; }
        public DockStyle Dock { get; set; }
    }

    public class DockablePanelEventArgs : EventArgs
    {
        public DockablePanelEventArgs(string activePanelKey)
        {
            ActivePanelKey = activePanelKey;
        }

        public string ActivePanelKey { get; }
    }

    public interface IDockManager
    {
        void Add(DockablePanel panel);
        void Remove(string key);
        void ResetLayout();
        void SelectPanel(string key);
        void HidePanel(string key);
        void ShowPanel(string key);
        event EventHandler<DockablePanelEventArgs> ActivePanelChanged;
        event EventHandler<DockablePanelEventArgs> PanelClosed;
        event EventHandler<DockablePanelEventArgs> PanelAdded;
        event EventHandler<DockablePanelEventArgs> PanelRemoved;
        event EventHandler<DockablePanelEventArgs> PanelHidden;
    }
}
