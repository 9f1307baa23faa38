namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    partial class MapControlSingle
    {
        private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapControlSingle));
            this.SuspendLayout();
            // 
            // MapControlSingle
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MapControlSingle";
            this.ResumeLayout(false);
        }
    }
}
