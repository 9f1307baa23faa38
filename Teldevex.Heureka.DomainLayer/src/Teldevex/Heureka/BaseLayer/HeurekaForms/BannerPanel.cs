/*
 * Shows a randomly chosen JPEG from the Banners folder in the application's startup directory and
 * paints the logo on the left over a translucent white strip that fades out to the right. The
 * context menu item moves to the next banner in the order of the current directory listing. When
 * an image cannot be loaded, the previous banner stays in place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	public class BannerPanel : ImagePanel
	{
		private Image _logo;
		private string _currentPath;

		private IContainer components;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem nextBackgroundToolStripMenuItem;

		public BannerPanel() 
		{
			InitializeComponent();
			_logo = Resources.heureka_small;
			setRandomBanner();
		}

		private string[] getAvailableBanners()
		{
			var bannerPath = Path.Combine(Application.StartupPath, "Banners");
			try
			{
				// DirectoryNotFoundException derives from IOException, so a missing Banners folder
				// yields an empty list and no banner.
				return Directory.GetFiles(bannerPath, "*.jpg");
			}
			catch (IOException)
			{
				return new string[0];
			}
		}

		private void setRandomBanner()
		{
			var bannerPaths = getAvailableBanners();
			if (bannerPaths.Length > 0)
			{
				var rnd = new Random();
				// Random.Next(n) returns an index from 0 to n - 1.
				setBanner(bannerPaths[rnd.Next(bannerPaths.Length)]);
			}
		}

		private void setBanner(string path)
		{
			// Image.FromFile throws OutOfMemoryException for a file that is not a valid image.
			// Both that case and IOException leave Image and _currentPath unchanged.
			try
			{
				var image = Image.FromFile(path);
				Image = image;
				_currentPath = path;
			}
			catch (Exception ex) when (ex is IOException || ex is OutOfMemoryException)
			{
				// file isn't available, doesn't exist or isn't a valid image, do nothing
			}
		}

		/// <summary>
		/// Finds the current banner in a fresh listing and steps to the next one, wrapping around
		/// at the end. With three files and the current one at index 2, the step goes to (2 + 1) %
		/// 3 = 0. If the current banner is not listed, the first file is used.
		/// </summary>
		private void nextBanner()
		{
			string[] bannerPaths = getAvailableBanners();
			for (int i = 0; i < bannerPaths.Length; i++)
			{
				if (bannerPaths[i] == _currentPath)
				{
					setBanner(bannerPaths[(i + 1) % bannerPaths.Length]);
					return;
				}
			}
			if (bannerPaths.Length > 0)
			{
				setBanner(bannerPaths[0]);
			}
		}

		private void BannerPanel_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// Alpha 200 out of 255 keeps the banner faintly visible behind the logo.
			var backCol = Color.FromArgb(200, Color.White);

			// The solid strip leaves a 20 px margin on each side of the logo, and the gradient
			// fades over the next 20 px. For a 100 px logo, the strip is solid from 0 to 140 and
			// fades from 140 to 160.
			int width = _logo.Width + 40;
			using (var solidBrush = new SolidBrush(backCol))
			using (var fadeBrush = new LinearGradientBrush(new Point(width, 0), new Point(width + 20, 0), backCol, Color.Transparent))
			{
				g.FillRectangle(solidBrush, 0, 0, width, Height);
				g.FillRectangle(fadeBrush, width, 0, 20, Height);
			}

			// The logo is drawn at x = 20 and centered vertically.
			g.DrawImage(_logo, 20, (Height - _logo.Height) / 2, _logo.Width, _logo.Height);
		}

		private void nextBackgroundToolStripMenuItem_Click(object sender, EventArgs e)
		{
			nextBanner();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BannerPanel));
			this.contextMenuStrip1 = new ContextMenuStrip(this.components);
			this.nextBackgroundToolStripMenuItem = new ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenuStrip1
			// 
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.nextBackgroundToolStripMenuItem });
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			// 
			// nextBackgroundToolStripMenuItem
			// 
			resources.ApplyResources(this.nextBackgroundToolStripMenuItem, "nextBackgroundToolStripMenuItem");
			this.nextBackgroundToolStripMenuItem.Name = "nextBackgroundToolStripMenuItem";
			this.nextBackgroundToolStripMenuItem.Click += new EventHandler(this.nextBackgroundToolStripMenuItem_Click);
			// 
			// BannerPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ContextMenuStrip = this.contextMenuStrip1;
			this.Name = "BannerPanel";
			this.Paint += new PaintEventHandler(this.BannerPanel_Paint);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
