/*
 * Paints a banner: a background picture chosen at random from the .jpg files in a Banners folder
 * beside the executable. A translucent white strip on the left fades out to the right and carries
 * a vertically centred logo. The context menu steps to the next picture in listing order, using
 * the stored path of the current picture to find its place.
 */
namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI;

public class BannerPanel : Teldevex.Heureka.BaseLayer.HeurekaForms.ImagePanel
{
    private System.Drawing.Image _logo;
    private string _currentPath;

    public BannerPanel()
    {
        InitializeComponent();
        _logo = Teldevex.Heureka.DomainLayer.Properties.Resources.heureka_small;
        setRandomBanner();
    }

    private string[] getAvailableBanners()
    {
        string directory = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Banners");
        try
        {
            // A missing folder raises DirectoryNotFoundException, which is an IOException, so the
            // result is then an empty list.
            return System.IO.Directory.GetFiles(directory, "*.jpg");
        }
        catch (System.IO.IOException)
        {
            return new string[0];
        }
    }

    private void setRandomBanner()
    {
        string[] banners = getAvailableBanners();
        // With no files, the current Image stays as it is.
        if (banners.Length > 0)
        {
            System.Random rng = new System.Random();
            setBanner(banners[rng.Next(banners.Length)]);
        }
    }

    private void setBanner(string path)
    {
        try
        {
            System.Drawing.Image image = System.Drawing.Image.FromFile(path);
            Image = image;
            // Recorded only after a successful load, so nextBanner keeps its position when a file
            // fails to open.
            _currentPath = path;
        }
        catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.OutOfMemoryException)
        {
        }
    }

    private void nextBanner()
    {
        string[] banners = getAvailableBanners();
        for (int i = 0; i < banners.Length; ++i)
        {
            if (banners[i] == _currentPath)
            {
                // Wraps around: with three files and the current one at index 2, (2 + 1) % 3
                // selects index 0.
                setBanner(banners[(i + 1) % banners.Length]);
                return;
            }
        }
        // Reached when the current path is gone from the listing or was never set; the first file
        // is then taken.
        if (banners.Length > 0)
        {
            setBanner(banners[0]);
        }
    }

    private void BannerPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
        System.Drawing.Graphics g = e.Graphics;
        System.Drawing.Color color = System.Drawing.Color.FromArgb(200, System.Drawing.Color.White);

        // For a logo 100 wide and 60 high on an 80-pixel panel, the solid strip covers 0–140, the
        // fade covers 140–160, and the logo is drawn at (20, 10).
        int x = _logo.Width + 40;
        using System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(color);
        using System.Drawing.Drawing2D.LinearGradientBrush fadeBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(x, 0), new System.Drawing.Point(x + 20, 0), color, System.Drawing.Color.Transparent);
        g.FillRectangle(solidBrush, 0, 0, x, Height);
        g.FillRectangle(fadeBrush, x, 0, 20, Height);
        g.DrawImage(_logo, 20, (Height - _logo.Height) / 2, _logo.Width, _logo.Height);
    }

    private void nextBackgroundToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
        nextBanner();
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Teldevex.Heureka.DomainLayer.ProjectHandling.UI.BannerPanel));
        contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
        nextBackgroundToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        contextMenuStrip1.SuspendLayout();
        SuspendLayout();
        //
        // contextMenuStrip1
        //
        resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
        contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            nextBackgroundToolStripMenuItem});
        contextMenuStrip1.Name = "contextMenuStrip1";
        //
        // nextBackgroundToolStripMenuItem
        //
        resources.ApplyResources(nextBackgroundToolStripMenuItem, "nextBackgroundToolStripMenuItem");
        nextBackgroundToolStripMenuItem.Name = "nextBackgroundToolStripMenuItem";
        nextBackgroundToolStripMenuItem.Click += new System.EventHandler(nextBackgroundToolStripMenuItem_Click);
        //
        // BannerPanel
        //
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ContextMenuStrip = contextMenuStrip1;
        Name = "BannerPanel";
        Paint += BannerPanel_Paint;
        contextMenuStrip1.ResumeLayout(false);
        ResumeLayout(false);

    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem nextBackgroundToolStripMenuItem;
}
