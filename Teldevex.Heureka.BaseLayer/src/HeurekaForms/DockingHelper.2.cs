/*
 * Finds or creates docking contents, searches the nested tab groups for a page by control or by
 * title, and saves and restores the layouts of the docking manager and the tabbed groups. Both
 * layouts are serialized as UTF-8 text into one configuration store named from the product name,
 * under the keys DockingManager and TabbedGroups. Save and load swallow every exception, so a
 * missing or unreadable layout never stops the caller. The tab searches walk sequences depth-first
 * and return the first match.
 */
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.BaseLayer.Utilities;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public static class DockingHelper
    {
        /// <summary>
        /// Wraps the ready-made control in a delegate and passes no close callback, so a different
        /// control already held under this name is disposed and replaced.
        /// </summary>
        public static Content GetContent(string contentName, Control control, DockingManager dockingManager)
        {
            return GetContent(contentName, delegate { return control; }, dockingManager, null);
        }

        /// <summary>
        /// Looks the content up by name. If it exists, its control is kept when it is the same
        /// reference that getControl returns, filled in when empty, and otherwise swapped after the
        /// old one goes to closeControl or, with no callback, is disposed. If the name is missing,
        /// a new content is created with a caption bar and a close button. getControl is called
        /// exactly once on every path.
        /// </summary>
        public static Content GetContent(string contentName, GetControl getControl, DockingManager dockingManager, CloseControl closeControl)
        {

            if (dockingManager.Contents[contentName] != null)
            {
                Content content = dockingManager.Contents[contentName];
                // getControl runs even when the existing control will be kept, so a factory that
                // builds a fresh control on each call makes the existing control be replaced every
                // time.
                Control requestedControl = getControl();

                // Existing control does not match requested
                if (content.Control == null)
                {
                    content.Control = requestedControl;
                }
                else if (content.Control != requestedControl)
                {
                    // With a callback, the old control is handed to it and is then replaced by the
                    // new control.
                    if (closeControl != null)
                    {
                        closeControl(content.Control);
                        content.Control = requestedControl;
                    }
                    else
                    {
                        // With no callback the old control is disposed before the swap; with a
                        // callback, the callback decides what happens to it.
                        content.Control.Dispose();
                        content.Control = requestedControl;
                    }
                }
                
                return content;
            }
            Control control = getControl();
            IContentImage contentImage = control as IContentImage;
            // Controls that implement IContentImage supply the image list and index shown for the
            // content; other controls are added without an image.
            Content newContent = contentImage != null ? dockingManager.Contents.Add(control, contentName, contentImage.ImageList, contentImage.ImageIndex) : dockingManager.Contents.Add(control, contentName);
            newContent.CaptionBar = true;
            newContent.CloseButton = true;
            return newContent;
        }

        /// <summary>
        /// Finds the leaf that holds the control, then the page in that leaf whose Control is the
        /// same reference. Returns null if no leaf holds it.
        /// </summary>
        public static TabPage FindTabPage(TabbedGroups tabbedGroups, Control control)
        {
            TabGroupLeaf tabGroupLeaf = FindTabGroupLeaf(tabbedGroups, control);
            if (tabGroupLeaf == null)
                return null;
            for (int i = 0; i < tabGroupLeaf.TabPages.Count; i++)
            {
                if (tabGroupLeaf.TabPages[i].Control == control)
                    return tabGroupLeaf.TabPages[i];
            }
            return null;
        }

        /// <summary>
        /// Titles are compared with ordinal string equality, so case and spacing must match
        /// exactly. With duplicate titles, the first page in depth-first order wins.
        /// </summary>
        public static TabPage FindTabPage(TabbedGroups tabbedGroups, string tabTitle)
        {
            TabGroupLeaf tabGroupLeaf = FindTabGroupLeaf(tabbedGroups, tabTitle);
            if (tabGroupLeaf == null)
                return null;
            for (int i = 0; i < tabGroupLeaf.TabPages.Count; i++)
            {
                if (tabGroupLeaf.TabPages[i].Title == tabTitle)
                    return tabGroupLeaf.TabPages[i];
            }
            return null;
        }

        /// <summary>
        /// Always takes the first child, going down through nested sequences until it reaches a
        /// child that is not a sequence. If that child is not a leaf, the as cast yields null.
        /// </summary>
        public static TabGroupLeaf FindFirstTabGroupLeaf(TabbedGroups tabbedGroups)
        {
            TabGroupSequence tabGroupSequence = tabbedGroups.RootSequence;
            while (tabGroupSequence[0].IsSequence)
                tabGroupSequence = tabGroupSequence[0] as TabGroupSequence;
            return tabGroupSequence[0] as TabGroupLeaf;
        }

        public static TabGroupLeaf FindTabGroupLeaf(TabbedGroups tabbedGroups, Control control)
        {
            return findTabGroupLeaf(tabbedGroups.RootSequence, control);
        }

        /// <summary>
        /// Depth-first walk. The children of a sequence are checked in order: a leaf by scanning
        /// its pages for the same control reference, a nested sequence by recursion. The first hit
        /// ends the whole search, and children that are neither leaf nor sequence are skipped.
        /// </summary>
        private static TabGroupLeaf findTabGroupLeaf(TabGroupSequence sequence, Control control)
        {
            for (int i = 0; i < sequence.Count; i++)
            {
                TabGroupBase groupBase = sequence[i];
                if (groupBase.IsLeaf)
                {
                    TabGroupLeaf tabGroupLeaf = groupBase as TabGroupLeaf;
                    for (int j = 0; j < tabGroupLeaf.TabPages.Count; j++)
                    {
                        if (tabGroupLeaf.TabPages[j].Control == control)
                            return tabGroupLeaf;
                    }
                }
                else if (groupBase.IsSequence)
                {
                    // Only a non-null result stops the loop; a null from a nested sequence lets
                    // the search go on with the next sibling.
                    TabGroupLeaf tabGroupLeaf = findTabGroupLeaf(groupBase as TabGroupSequence, control);
                    if (tabGroupLeaf != null)
                        return tabGroupLeaf;
                }
            }
            return null;
        }

        public static TabGroupLeaf FindTabGroupLeaf(TabbedGroups tabbedGroups, string tabTitle)
        {
            return findTabGroupLeaf(tabbedGroups.RootSequence, tabTitle);
        }

        /// <summary>
        /// Same walk as the control overload, but it matches page titles by ordinal equality.
        /// </summary>
        private static TabGroupLeaf findTabGroupLeaf(TabGroupSequence sequence, string tabTitle)
        {
            for (int i = 0; i < sequence.Count; i++)
            {
                TabGroupBase groupBase = sequence[i];
                if (groupBase.IsLeaf)
                {
                    TabGroupLeaf tabGroupLeaf = groupBase as TabGroupLeaf;
                    for (int j = 0; j < tabGroupLeaf.TabPages.Count; j++)
                    {
                        if (tabGroupLeaf.TabPages[j].Title == tabTitle)
                            return tabGroupLeaf;
                    }
                }
                else if (groupBase.IsSequence)
                {
                    TabGroupLeaf tabGroupLeaf = findTabGroupLeaf(groupBase as TabGroupSequence, tabTitle);
                    if (tabGroupLeaf != null)
                        return tabGroupLeaf;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing for a null manager. The store name is "Docking " plus
        /// ApplicationHelper.TruncProductName. The tabbed-groups layout shares this store and uses
        /// a different key.
        /// </summary>
        public static void SaveDocking(DockingManager dockingManager)
        {
            if (dockingManager != null)
            {
                try
                {
                    MemoryStream mem = new MemoryStream();
                    // The stream is written in UTF-8 and decoded with the same encoding, which
                    // matches the UTF-8 re-encoding done in LoadDocking.
                    dockingManager.SaveConfigToStream(mem, Encoding.UTF8);
                    string dockingManagerText = Encoding.UTF8.GetString(mem.ToArray());
                    // Stored as CDATA, so the serialized markup can sit in the configuration
                    // without escaping.
                    Configuration.Instance.GetStore("Docking " + ApplicationHelper.TruncProductName).SetCdataString("DockingManager", dockingManagerText);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Same steps as the docking-manager save, but written under the TabbedGroups key.
        /// </summary>
        public static void SaveDocking(TabbedGroups tabbedGroups)
        {
            if (tabbedGroups != null)
            {
                try
                {
                    MemoryStream mem = new MemoryStream();
                    tabbedGroups.SaveConfigToStream(mem, Encoding.UTF8);
                    string tabbedGroupsText = Encoding.UTF8.GetString(mem.ToArray());
                    Configuration.Instance.GetStore("Docking " + ApplicationHelper.TruncProductName).SetCdataString("TabbedGroups", tabbedGroupsText);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Layout is suspended while the stored configuration is applied. The finally block resumes
        /// it on every path, including the early return for no saved text and a swallowed
        /// exception.
        /// </summary>
        public static void LoadDocking(System.Windows.Forms.Form form, DockingManager dockingManager)
        {
            if (dockingManager != null)
            {
                try
                {
                    form.SuspendLayout();
                    
                    // A missing entry reads as the empty default, which counts as nothing saved
                    // and leaves the current docking untouched.
                    string dockingManagerText = Configuration.Instance.GetStore("Docking " + ApplicationHelper.TruncProductName).GetCDataString("DockingManager", string.Empty);
                    if (dockingManagerText.Length == 0)
                        return;
                    MemoryStream mem = new MemoryStream(Encoding.UTF8.GetBytes(dockingManagerText));
                    // Any exception from reading or applying the stored text falls into the empty
                    // catch, so a bad layout is ignored and the form keeps running.
                    dockingManager.LoadConfigFromStream(mem);
                }
                catch (Exception)
                {
                    // Something strange has happened to our file or we are incompatible with a prior release. We'll start from scratch...
                }
                finally
                {
                    form.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Mirror of the docking-manager load, for the TabbedGroups key.
        /// </summary>
        public static void LoadDocking(System.Windows.Forms.Form form, TabbedGroups tabbedGroups)
        {
            if (tabbedGroups != null)
            {
                try
                {
                    form.SuspendLayout();

                    string tabbedGroupsText = Configuration.Instance.GetStore("Docking " + ApplicationHelper.TruncProductName).GetCDataString("TabbedGroups", string.Empty);
                    if (tabbedGroupsText.Length == 0)
                        return;
                    MemoryStream mem = new MemoryStream(Encoding.UTF8.GetBytes(tabbedGroupsText));
                    tabbedGroups.LoadConfigFromStream(mem);
                }
                catch (Exception)
                {
                    // Something strange has happened to our file or we are incompatible with a prior release. We'll start from scratch...
                }
                finally
                {
                    form.ResumeLayout();
                }
            }
        }
    }
}
