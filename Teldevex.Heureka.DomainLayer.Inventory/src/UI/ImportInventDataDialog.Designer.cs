namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
    partial class ImportInventDataDialog
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportInventDataDialog));
            this._inventoryFileTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this._inventoryFileBrowseButton = new System.Windows.Forms.Button();
            this._rutdrFileBrowseButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this._rutdrFileTextBox = new System.Windows.Forms.TextBox();
            this._closeButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // _inventoryFileTextBox
            // 
            resources.ApplyResources(this._inventoryFileTextBox, "_inventoryFileTextBox");
            this.errorProvider1.SetError(this._inventoryFileTextBox, resources.GetString("_inventoryFileTextBox.Error"));
            this.errorProvider1.SetIconAlignment(this._inventoryFileTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_inventoryFileTextBox.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this._inventoryFileTextBox, ((int)(resources.GetObject("_inventoryFileTextBox.IconPadding"))));
            this._inventoryFileTextBox.Name = "_inventoryFileTextBox";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.errorProvider1.SetError(this.label1, resources.GetString("label1.Error"));
            this.errorProvider1.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
            this.label1.Name = "label1";
            // 
            // _inventoryFileBrowseButton
            // 
            resources.ApplyResources(this._inventoryFileBrowseButton, "_inventoryFileBrowseButton");
            this.errorProvider1.SetError(this._inventoryFileBrowseButton, resources.GetString("_inventoryFileBrowseButton.Error"));
            this.errorProvider1.SetIconAlignment(this._inventoryFileBrowseButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_inventoryFileBrowseButton.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this._inventoryFileBrowseButton, ((int)(resources.GetObject("_inventoryFileBrowseButton.IconPadding"))));
            this._inventoryFileBrowseButton.Image = global::Teldevex.Heureka.DomainLayer.Inventory.Properties.Resources.browse;
            this._inventoryFileBrowseButton.Name = "_inventoryFileBrowseButton";
            this._inventoryFileBrowseButton.UseVisualStyleBackColor = true;
            this._inventoryFileBrowseButton.Click += new System.EventHandler(this._inventoryFileBrowseButton_Click);
            // 
            // _rutdrFileBrowseButton
            // 
            resources.ApplyResources(this._rutdrFileBrowseButton, "_rutdrFileBrowseButton");
            this.errorProvider1.SetError(this._rutdrFileBrowseButton, resources.GetString("_rutdrFileBrowseButton.Error"));
            this.errorProvider1.SetIconAlignment(this._rutdrFileBrowseButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_rutdrFileBrowseButton.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this._rutdrFileBrowseButton, ((int)(resources.GetObject("_rutdrFileBrowseButton.IconPadding"))));
            this._rutdrFileBrowseButton.Image = global::Teldevex.Heureka.DomainLayer.Inventory.Properties.Resources.browse;
            this._rutdrFileBrowseButton.Name = "_rutdrFileBrowseButton";
            this._rutdrFileBrowseButton.UseVisualStyleBackColor = true;
            this._rutdrFileBrowseButton.Click += new System.EventHandler(this._rutdrFileBrowseButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.errorProvider1.SetError(this.label2, resources.GetString("label2.Error"));
            this.errorProvider1.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding"))));
            this.label2.Name = "label2";
            // 
            // _rutdrFileTextBox
            // 
            resources.ApplyResources(this._rutdrFileTextBox, "_rutdrFileTextBox");
            this.errorProvider1.SetError(this._rutdrFileTextBox, resources.GetString("_rutdrFileTextBox.Error"));
            this.errorProvider1.SetIconAlignment(this._rutdrFileTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_rutdrFileTextBox.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this._rutdrFileTextBox, ((int)(resources.GetObject("_rutdrFileTextBox.IconPadding"))));
            this._rutdrFileTextBox.Name = "_rutdrFileTextBox";
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.errorProvider1.SetError(this._closeButton, resources.GetString("_closeButton.Error"));
            this.errorProvider1.SetIconAlignment(this._closeButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_closeButton.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this._closeButton, ((int)(resources.GetObject("_closeButton.IconPadding"))));
            this._closeButton.Name = "_closeButton";
            this._closeButton.UseVisualStyleBackColor = true;
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this.errorProvider1.SetError(this._okButton, resources.GetString("_okButton.Error"));
            this.errorProvider1.SetIconAlignment(this._okButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_okButton.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this._okButton, ((int)(resources.GetObject("_okButton.IconPadding"))));
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // ImportInventDataDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._closeButton;
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._closeButton);
            this.Controls.Add(this._rutdrFileBrowseButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._rutdrFileTextBox);
            this.Controls.Add(this._inventoryFileBrowseButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._inventoryFileTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportInventDataDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.Load += new System.EventHandler(this.ImportInventDataDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TextBox _inventoryFileTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _inventoryFileBrowseButton;
        private System.Windows.Forms.Button _rutdrFileBrowseButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox _rutdrFileTextBox;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
