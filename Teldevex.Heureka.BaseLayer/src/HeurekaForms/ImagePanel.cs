/*
 * User control that fills its area with copies of an image, mirroring alternate tiles so
 * neighbouring edges match. Assigning Image repaints the control, and all drawing happens in the
 * Paint handler.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ImagePanel : System.Windows.Forms.UserControl
    {
        private Image _image;
        private System.ComponentModel.IContainer components;
        
        public ImagePanel()
        {
            InitializeComponent();
        }

        public ImagePanel(Image image)
        {
            InitializeComponent();
            Image = image;
        }

        /// <summary>
        /// Protected, so only derived controls and the constructor can set the picture. Each change
        /// invalidates the control to force a repaint.
        /// </summary>
        protected Image Image
        {
            get => _image;
            set
            {
                _image = value;
                Invalidate();
            }
        }

        private void ImagePanel_Paint(object sender, PaintEventArgs e)
        {
            if (Image == null)
                return;
            var graphics = e.Graphics;
            // Tiles start at the top left and continue while their left or top edge is still
            // inside the control, so the last ones may be clipped. A 100x50 image on a 250x120
            // panel gives 3 columns and 3 rows.
            for (var column = 0; column * Image.Width < Width; column++)
            {
                // rowOddNumber follows the column and columnOddNumber follows the row. Odd columns
                // flip horizontally, odd rows flip vertically, and tiles odd in both flip both
                // ways, so column 1, row 0 gets FlipX.
                var rowOddNumber = column % 2 == 1;
                for (var row = 0; row * Image.Height < Height; row++)
                {
                    var columnOddNumber = row % 2 == 1;
                    var rotateFlipType = RotateFlipType.RotateNoneFlipNone;
                    if (rowOddNumber && !columnOddNumber)
                        rotateFlipType = RotateFlipType.RotateNoneFlipX;
                    else if (columnOddNumber && !rowOddNumber)
                        rotateFlipType = RotateFlipType.RotateNoneFlipY;
                    else if (rowOddNumber & columnOddNumber)
                        rotateFlipType = RotateFlipType.RotateNoneFlipXY;
                    // RotateFlip changes the image it is called on, so a clone is flipped for each
                    // tile and disposed after drawing, leaving Image untouched.
                    using (var imageToDraw = (Image)Image.Clone())
                    {
                        imageToDraw.RotateFlip(rotateFlipType);
                        graphics.DrawImage(imageToDraw, column * imageToDraw.Width, row * imageToDraw.Height);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private new void InitializeComponent()
        {
            SuspendLayout();
            // 
            // ImagePanel
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "ImagePanel";
            Paint += new PaintEventHandler(ImagePanel_Paint);
            ResumeLayout(false);
        }
    }
}
