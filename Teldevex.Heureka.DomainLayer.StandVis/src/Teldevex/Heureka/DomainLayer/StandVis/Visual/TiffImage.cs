/*
 * Holds a decoded pixel array alongside its TIFF directory, taking width and height from the
 * directory's image-width and image-length tags so pixels can be addressed by coordinates.
 */
using System.Drawing;
using BitMiracle.LibTiff.Classic;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual {
	/// <summary>
	/// A TIFF image class.
	/// </summary>
	public class TiffImage {
		Color[] _pixels;
		TiffDirectory _imagefileDirectory;

		int _width;
		int _height;

		public TiffImage(Color [] pixels, TiffDirectory imagefileDirectory ) {
			_pixels = pixels;
			_imagefileDirectory = imagefileDirectory;

			// A missing tag leaves that dimension at zero, and only the first value stored under
			// the tag is used.
			DirectoryEntry? widthDirEntry = _imagefileDirectory.GetDirectory((int)TiffTag.IMAGEWIDTH);
			if (widthDirEntry.HasValue)
				_width = (int)widthDirEntry.Value.Values[0];
			DirectoryEntry? heightDirEntry = _imagefileDirectory.GetDirectory((int)TiffTag.IMAGELENGTH);
			if (heightDirEntry.HasValue)
				_height = (int)heightDirEntry.Value.Values[0];
		}


		public Color[] Pixels {
			get { return _pixels;}
		}


		public Color GetPixel(int x, int y) {
			// Pixels are stored row by row, so for width 4 the pixel at (1,2) is index 2*4+1 = 9.
			return _pixels[y*_width+x];
		}

		public bool HasPixelData {
			get { return _pixels != null;}
		}

		public DirectoryEntry? GetDirectory (int tag) {
			return _imagefileDirectory.GetDirectory(tag);
		}

		public int Width {
			get { return _width; }
		}

		public int Height {
			get { return _height; }
		}
	}
}
