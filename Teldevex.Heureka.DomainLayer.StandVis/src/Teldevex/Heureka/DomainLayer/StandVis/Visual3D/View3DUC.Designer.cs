namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    partial class View3DUC
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View3DUC));
            this.view3DUC1 = new Viewport3DUC();
            this.pnlControls = new System.Windows.Forms.Panel();
            this.heightMapButton = new System.Windows.Forms.Button();
            this.btnPanUp = new System.Windows.Forms.Button();
            this.btnPanDown = new System.Windows.Forms.Button();
            this.btnPanRight = new System.Windows.Forms.Button();
            this.btnPanLeft = new System.Windows.Forms.Button();
            this.btnZoomIn = new System.Windows.Forms.Button();
            this.btnZoomOut = new System.Windows.Forms.Button();
            this.brnRotateUp = new System.Windows.Forms.Button();
            this.btnRotateDown = new System.Windows.Forms.Button();
            this.btnRotateRight = new System.Windows.Forms.Button();
            this.btnRotateLeft = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pnlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // view3DUC1
            // 
            this.view3DUC1.BackColor = System.Drawing.Color.LightGray;
            this.view3DUC1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.view3DUC1.Location = new System.Drawing.Point(0, 41);
            this.view3DUC1.Name = "view3DUC1";
            this.view3DUC1.Pause = false;
            this.view3DUC1.Size = new System.Drawing.Size(329, 287);
            this.view3DUC1.TabIndex = 1;
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.heightMapButton);
            this.pnlControls.Controls.Add(this.btnPanUp);
            this.pnlControls.Controls.Add(this.btnPanDown);
            this.pnlControls.Controls.Add(this.btnPanRight);
            this.pnlControls.Controls.Add(this.btnPanLeft);
            this.pnlControls.Controls.Add(this.btnZoomIn);
            this.pnlControls.Controls.Add(this.btnZoomOut);
            this.pnlControls.Controls.Add(this.brnRotateUp);
            this.pnlControls.Controls.Add(this.btnRotateDown);
            this.pnlControls.Controls.Add(this.btnRotateRight);
            this.pnlControls.Controls.Add(this.btnRotateLeft);
            this.pnlControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlControls.Location = new System.Drawing.Point(0, 0);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(329, 41);
            this.pnlControls.TabIndex = 0;
            // 
            // heightMapButton
            // 
            this.heightMapButton.BackColor = System.Drawing.Color.White;
            this.heightMapButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("heightMapButton.BackgroundImage")));
            this.heightMapButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.heightMapButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.heightMapButton.Location = new System.Drawing.Point(249, 10);
            this.heightMapButton.Name = "heightMapButton";
            this.heightMapButton.Size = new System.Drawing.Size(18, 18);
            this.heightMapButton.TabIndex = 10;
            this.toolTip1.SetToolTip(this.heightMapButton, "Load heightmap from image");
            this.heightMapButton.UseVisualStyleBackColor = false;
            this.heightMapButton.Click += new System.EventHandler(this.heightMapButton_Click);
            // 
            // btnPanUp
            // 
            this.btnPanUp.BackColor = System.Drawing.Color.White;
            this.btnPanUp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnPanUp.BackgroundImage")));
            this.btnPanUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnPanUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPanUp.Location = new System.Drawing.Point(192, 2);
            this.btnPanUp.Name = "btnPanUp";
            this.btnPanUp.Size = new System.Drawing.Size(16, 16);
            this.btnPanUp.TabIndex = 9;
            this.btnPanUp.UseVisualStyleBackColor = false;
            this.btnPanUp.Click += new System.EventHandler(this.btnPanUp_Click);
            // 
            // btnPanDown
            // 
            this.btnPanDown.BackColor = System.Drawing.Color.White;
            this.btnPanDown.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnPanDown.BackgroundImage")));
            this.btnPanDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnPanDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPanDown.Location = new System.Drawing.Point(192, 24);
            this.btnPanDown.Name = "btnPanDown";
            this.btnPanDown.Size = new System.Drawing.Size(16, 16);
            this.btnPanDown.TabIndex = 8;
            this.btnPanDown.UseVisualStyleBackColor = false;
            this.btnPanDown.Click += new System.EventHandler(this.btnPanDown_Click);
            // 
            // btnPanRight
            // 
            this.btnPanRight.BackColor = System.Drawing.Color.White;
            this.btnPanRight.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnPanRight.BackgroundImage")));
            this.btnPanRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnPanRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPanRight.Location = new System.Drawing.Point(214, 12);
            this.btnPanRight.Name = "btnPanRight";
            this.btnPanRight.Size = new System.Drawing.Size(16, 16);
            this.btnPanRight.TabIndex = 7;
            this.btnPanRight.UseVisualStyleBackColor = false;
            this.btnPanRight.Click += new System.EventHandler(this.btnPanRight_Click);
            // 
            // btnPanLeft
            // 
            this.btnPanLeft.BackColor = System.Drawing.Color.White;
            this.btnPanLeft.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnPanLeft.BackgroundImage")));
            this.btnPanLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnPanLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPanLeft.Location = new System.Drawing.Point(170, 12);
            this.btnPanLeft.Name = "btnPanLeft";
            this.btnPanLeft.Size = new System.Drawing.Size(16, 16);
            this.btnPanLeft.TabIndex = 6;
            this.btnPanLeft.UseVisualStyleBackColor = false;
            this.btnPanLeft.Click += new System.EventHandler(this.btnPanLeft_Click);
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.BackColor = System.Drawing.Color.White;
            this.btnZoomIn.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnZoomIn.BackgroundImage")));
            this.btnZoomIn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnZoomIn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnZoomIn.Location = new System.Drawing.Point(126, 12);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.Size = new System.Drawing.Size(16, 16);
            this.btnZoomIn.TabIndex = 5;
            this.btnZoomIn.UseVisualStyleBackColor = false;
            this.btnZoomIn.Click += new System.EventHandler(this.btnZoomIn_Click);
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.BackColor = System.Drawing.Color.White;
            this.btnZoomOut.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnZoomOut.BackgroundImage")));
            this.btnZoomOut.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnZoomOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnZoomOut.Location = new System.Drawing.Point(104, 12);
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Size = new System.Drawing.Size(16, 16);
            this.btnZoomOut.TabIndex = 4;
            this.btnZoomOut.UseVisualStyleBackColor = false;
            this.btnZoomOut.Click += new System.EventHandler(this.btnZoomOut_Click);
            // 
            // brnRotateUp
            // 
            this.brnRotateUp.BackColor = System.Drawing.Color.White;
            this.brnRotateUp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("brnRotateUp.BackgroundImage")));
            this.brnRotateUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.brnRotateUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.brnRotateUp.Location = new System.Drawing.Point(37, 2);
            this.brnRotateUp.Name = "brnRotateUp";
            this.brnRotateUp.Size = new System.Drawing.Size(16, 16);
            this.brnRotateUp.TabIndex = 3;
            this.brnRotateUp.UseVisualStyleBackColor = false;
            this.brnRotateUp.Click += new System.EventHandler(this.brnRotateUp_Click);
            // 
            // btnRotateDown
            // 
            this.btnRotateDown.BackColor = System.Drawing.Color.White;
            this.btnRotateDown.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRotateDown.BackgroundImage")));
            this.btnRotateDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnRotateDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRotateDown.Location = new System.Drawing.Point(37, 24);
            this.btnRotateDown.Name = "btnRotateDown";
            this.btnRotateDown.Size = new System.Drawing.Size(16, 16);
            this.btnRotateDown.TabIndex = 2;
            this.btnRotateDown.UseVisualStyleBackColor = false;
            this.btnRotateDown.Click += new System.EventHandler(this.btnRotateDown_Click);
            // 
            // btnRotateRight
            // 
            this.btnRotateRight.BackColor = System.Drawing.Color.White;
            this.btnRotateRight.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRotateRight.BackgroundImage")));
            this.btnRotateRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnRotateRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRotateRight.Location = new System.Drawing.Point(59, 12);
            this.btnRotateRight.Name = "btnRotateRight";
            this.btnRotateRight.Size = new System.Drawing.Size(16, 16);
            this.btnRotateRight.TabIndex = 1;
            this.btnRotateRight.UseVisualStyleBackColor = false;
            this.btnRotateRight.Click += new System.EventHandler(this.btnRotateRight_Click);
            // 
            // btnRotateLeft
            // 
            this.btnRotateLeft.BackColor = System.Drawing.Color.White;
            this.btnRotateLeft.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRotateLeft.BackgroundImage")));
            this.btnRotateLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnRotateLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRotateLeft.Location = new System.Drawing.Point(15, 12);
            this.btnRotateLeft.Name = "btnRotateLeft";
            this.btnRotateLeft.Size = new System.Drawing.Size(16, 16);
            this.btnRotateLeft.TabIndex = 0;
            this.btnRotateLeft.UseVisualStyleBackColor = false;
            this.btnRotateLeft.Click += new System.EventHandler(this.btnRotateLeft_Click);
            // 
            // View3DUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.view3DUC1);
            this.Controls.Add(this.pnlControls);
            this.Name = "View3DUC";
            this.Size = new System.Drawing.Size(329, 328);
            this.pnlControls.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlControls;
        private Viewport3DUC view3DUC1;
        private System.Windows.Forms.Button btnRotateLeft;
        private System.Windows.Forms.Button btnRotateRight;
        private System.Windows.Forms.Button brnRotateUp;
        private System.Windows.Forms.Button btnRotateDown;
        private System.Windows.Forms.Button btnZoomOut;
        private System.Windows.Forms.Button btnZoomIn;
        private System.Windows.Forms.Button btnPanUp;
        private System.Windows.Forms.Button btnPanDown;
        private System.Windows.Forms.Button btnPanRight;
        private System.Windows.Forms.Button btnPanLeft;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Button heightMapButton;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
