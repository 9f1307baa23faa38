/*
 * Stores four integer side values as a mutable value type, with designer-annotated properties
 * defaulting to zero and a shared all-zero Empty instance.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using Crownwood.DotNetMagic.Common;
using System.Drawing.Imaging;
using SD=System.Drawing;

namespace Crownwood.DotNetMagic.Common
{
    /// <summary>
    /// As a struct, assignment copies all four sides, so setting a property on a copy leaves the
    /// source unchanged.
    /// </summary>
    public struct Edges
    {
        // Fields
		private int _left;
		private int _top;
		private int _right;
		private int _bottom;

		// Constructor
		public Edges(int left, int top, int right, int bottom)
		{
            this._left = left;
            this._top = top;
            this._right = right;
            this._bottom = bottom;
        }

		/// <summary>
		/// DefaultValue(0) lets the designer treat zero as unchanged and offer a reset to it.
		/// </summary>
		[Description("left edge.")]
		[DefaultValue(0)]		
		public int Left
		{
			set {_left = value;}
			get {return _left;}
		}

		[Description("Top edge.")]
		[DefaultValue(0)]		
		public int Top
		{
			set {_top = value;}
			get {return _top;}
		}

		[Description("Right edge.")]
		[DefaultValue(0)]		
		public int Right
		{
			set {_right = value;}
			get {return _right;}
		}

		[Description("Bottom edge.")]
		[DefaultValue(0)]		
		public int Bottom
		{
			set {_bottom = value;}
			get {return _bottom;}
		}

		// Global constant
		public static readonly Edges Empty = new Edges(0, 0, 0, 0);
    }
}
