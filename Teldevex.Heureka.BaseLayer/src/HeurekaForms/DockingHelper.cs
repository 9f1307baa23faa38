/*
 * Creates or reuses named docking contents, searches tabbed-group trees for tab pages, and saves
 * and restores window layouts. DotNetMagic serialises a layout into UTF-8 text, which is kept in
 * the configuration store named "Docking " plus the truncated product name, under "DockingManager"
 * or "TabbedGroups". Each Load reads only the key that its matching Save writes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Docking;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.UICommands;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	public static class DockingHelper
	{
		#region Content (handled controls)
		
		/// <summary>
		/// Wraps the fixed control in a delegate and passes no closeControl, so if an existing
		/// content holds a different control, that control is disposed and replaced.
		/// </summary>
		public static Content GetContent(string contentName, Control control, DockingManager dockingManager)
		{
			return GetContent(contentName, delegate { return control; }, dockingManager, null);
		}

		public static Content GetContent(string contentName, GetControl getControl, DockingManager dockingManager, CloseControl closeControl)
		{
			// Contents are looked up by name, so each name maps to one content however often this
			// is called; getControl still runs on every call.
			if (dockingManager.Contents[contentName] != null) // Create content only once
			{
				Content content = dockingManager.Contents[contentName];

				Control control = getControl();
				if (content.Control == null)
					content.Control = control;
				else if (content.Control != control)
				{
					// With a callback, the old control is handed to it instead of being disposed,
					// and is then replaced by the new control.
					if (closeControl != null)
					{
						closeControl.Invoke(content.Control);
						content.Control = control;
					}
					else
					{
						content.Control.Dispose();
						content.Control = control;
					}
				}

				return content;
			}
			else
			{
					Control control = getControl();
					Content content;

					// Controls implementing IContentImage supply the tab icon from their own image
					// list.
					IContentImage contentImage = control as IContentImage;

					if (contentImage != null)
						content = dockingManager.Contents.Add(control, contentName, contentImage.ImageList, contentImage.ImageIndex);
					else
						content = dockingManager.Contents.Add(control, contentName);

					// The caption bar and close button are set only when the content is first
					// created.
					content.CaptionBar = true;
					content.CloseButton = true;
				return content;
			}
		}
		#endregion
		
		#region TabPage/TabGroupLeaf (unhandled controls)

		/// <summary>
		/// Finds the leaf first, then rescans its pages for the same control; returns null when no
		/// leaf holds it.
		/// </summary>
		public static TabPage FindTabPage(TabbedGroups tabbedGroups, Control control)
		{
			TabGroupLeaf lf = FindTabGroupLeaf(tabbedGroups, control);

			if (lf == null)
				return null;

			for (int i = 0; i < lf.TabPages.Count; i++)
				if (lf.TabPages[i].Control == control)
					return lf.TabPages[i];

			return null;
		}

		/// <summary>
		/// Titles must match exactly, case included; if titles repeat, the first page in
		/// depth-first order wins.
		/// </summary>
		public static TabPage FindTabPage(TabbedGroups tabbedGroups, String tabTitle)
		{
			TabGroupLeaf lf = FindTabGroupLeaf(tabbedGroups, tabTitle);

			if (lf == null)
				return null;

			for (int i = 0; i < lf.TabPages.Count; i++)
				if (lf.TabPages[i].Title == tabTitle)
					return lf.TabPages[i];

			return null;
		}

		/// <summary>
		/// Follows the first child down each nested sequence, so every sequence on that path must
		/// have at least one child. Returns null if the first item that is not a sequence is not a
		/// leaf either.
		/// </summary>
		public static TabGroupLeaf FindFirstTabGroupLeaf(TabbedGroups tabbedGroups)
		{
			TabGroupSequence s = tabbedGroups.RootSequence;
			while (s[0].IsSequence)
			{
				s = s[0] as TabGroupSequence;
			}
			return (s[0] as TabGroupLeaf);
		}
		public static TabGroupLeaf FindTabGroupLeaf(TabbedGroups tabbedGroups, Control control)
		{
			return findTabGroupLeaf(tabbedGroups.RootSequence, control);
		}

		/// <summary>
		/// Depth-first search: the items of a sequence are checked in order, and a nested sequence
		/// is searched fully before its later siblings.
		/// </summary>
		private static TabGroupLeaf findTabGroupLeaf(TabGroupSequence sequence, Control control)
		{
			for (int s = 0; s < sequence.Count; s++)
			{
				TabGroupBase tbg = sequence[s];

				if (tbg.IsLeaf)
				{
					TabGroupLeaf lf = tbg as TabGroupLeaf;

					for (int i = 0; i < lf.TabPages.Count; i++)
						if (lf.TabPages[i].Control == control)
							return lf;
				}
				else if (tbg.IsSequence)
				{
					TabGroupLeaf foundLeaf = findTabGroupLeaf(tbg as TabGroupSequence, control);
					if (foundLeaf != null)
						return foundLeaf;
				}
			}

			return null;
		}

		public static TabGroupLeaf FindTabGroupLeaf(TabbedGroups tabbedGroups, String tabTitle)
		{
			return findTabGroupLeaf(tabbedGroups.RootSequence, tabTitle);
		}

		private static TabGroupLeaf findTabGroupLeaf(TabGroupSequence sequence, String tabTitle)
		{
			for (int s = 0; s < sequence.Count; s++)
			{
				TabGroupBase tbg = sequence[s];

				if (tbg.IsLeaf)
				{
					TabGroupLeaf lf = tbg as TabGroupLeaf;

					for (int i = 0; i < lf.TabPages.Count; i++)
						if (lf.TabPages[i].Title == tabTitle)
							return lf;
				}
				else if (tbg.IsSequence)
				{
					TabGroupLeaf foundLeaf = findTabGroupLeaf(tbg as TabGroupSequence, tabTitle);
					if (foundLeaf != null)
						return foundLeaf;
				}
			}

			return null;
		}

		#endregion

		#region Docking configuration save/load

		public static void SaveDocking(DockingManager dockingManager)
		{
			if (dockingManager == null)
				return;

			// Any exception while saving is caught and ignored, so a failed save never reaches the
			// caller.
			try
			{
				// The layout is written to memory and decoded as UTF-8 so it can be stored as
				// CDATA text.
				MemoryStream ms = new MemoryStream();
				dockingManager.SaveConfigToStream(ms, System.Text.Encoding.UTF8);
				String dockings = System.Text.Encoding.UTF8.GetString(ms.ToArray());

				Configuration.Instance.GetStore("Docking " + ApplicationHelper.TruncProductName).SetCdataString("DockingManager", dockings);
			}
			catch (Exception)
			{
			}
		}

		public static void SaveDocking(TabbedGroups tabbedGroups)
		{
			if (tabbedGroups == null)
				return;

			try
			{
				MemoryStream ms = new MemoryStream();
				tabbedGroups.SaveConfigToStream(ms, System.Text.Encoding.UTF8);
				String dockings = System.Text.Encoding.UTF8.GetString(ms.ToArray());

				Configuration.Instance.GetStore("Docking " + ApplicationHelper.TruncProductName).SetCdataString("TabbedGroups", dockings);
			}
			catch (Exception)
			{
			}
		}

		public static void LoadDocking(System.Windows.Forms.Form form, DockingManager dockingManager)
		{
			if (dockingManager == null)
				return;

			try
			{
				// Layout is suspended while the configuration is applied; the finally block
				// resumes it, even after the early return for an empty entry.
				form.SuspendLayout();

				String dockings = Configuration.Instance.GetStore("Docking " + ApplicationHelper.TruncProductName).GetCDataString("DockingManager", "");
				// An empty string means nothing has been saved yet, so the current layout stays.
				if (dockings.Length == 0) return;

				MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(dockings));

				dockingManager.LoadConfigFromStream(ms);
			}
			catch (Exception)
			{
			}

			finally
			{
				form.ResumeLayout();
			}
		}

		public static void LoadDocking(System.Windows.Forms.Form form, TabbedGroups tabbedGroups)
		{
			if (tabbedGroups == null)
				return;

			try
			{
				form.SuspendLayout();

				String dockings = Configuration.Instance.GetStore("Docking " + ApplicationHelper.TruncProductName).GetCDataString("TabbedGroups", "");
				if (dockings.Length == 0) return;

				MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(dockings));

				tabbedGroups.LoadConfigFromStream(ms);
			}
			catch (Exception)
			{
			}

			finally
			{
				form.ResumeLayout();
			}
		}
		#endregion
	}
}
