using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	
	internal static class MapPropertyUIHelper
	{
		//Method for creating a fixed size (16x16 pixels) image with a certain color
		//Adds the image to the provided image list
		//Returns the index of the created image in the provided image list
		public static int CreateColorImage(Dictionary<Color, int> colorMap, Color col, ImageList imageList)
		{
			//Check to see if color already exists in imageList and retrieve index in that case
			if (colorMap.ContainsKey(col))
			{
				return colorMap[col];
			}

			int size = 16;
			var bitmap = new Bitmap(size, size);
			using (var graph = Graphics.FromImage(bitmap))
			using (var brush = new SolidBrush(col))
			using (var whiteBrush = new SolidBrush(Color.White))
			using (var pen = new Pen(Color.Black))
			{
				graph.FillRectangle(whiteBrush, 0, 0, size, size);
				// Fill is one pixel shorter than the border, leaving a white gap along the bottom.
				graph.FillRectangle(brush, 1, 1, size - 2, size - 3);
				graph.DrawRectangle(pen, 1, 1, (size - 2), (size - 2));
			}

			int i = imageList.Images.Count;
			imageList.Images.Add(bitmap);
			// Recording the index lets a repeated colour reuse this swatch.
			colorMap.Add(col, i);
			return i;
		}
		public static Color GetGradientColor(Bitmap gradientImage, int currentInterval, int maxIntervals)
		{
			int x;
			if (maxIntervals <= 1)
			{
				x = 0;
			}
			else
			{
				// Interval 0 maps to the left edge and interval maxIntervals-1 to Width, e.g. 2 of
				// 5 on a 100-wide image gives 50.
				x = (int)((Convert.ToDouble(currentInterval) / Convert.ToDouble(maxIntervals - 1)) * gradientImage.Width);
			}
			// The last interval lands exactly on Width, so it is pulled back to the final column.
			if (x >= gradientImage.Width)
			{
				x = gradientImage.Width - 1;
			}
			// Row 1 is read, so the gradient image must be at least 2 pixels high.
			return gradientImage.GetPixel(x, 1);
		}

		public static Bitmap CreateGradientImage(int width, int height, Color minColor, Color maxColor)
		{
			var bitmap = new Bitmap(width, height);
			Rectangle rect = new Rectangle(0, 0, width,height);
			using (Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, minColor, maxColor, System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.FillRectangle(brush, rect);
			}
			return bitmap;

		}

	}
}
