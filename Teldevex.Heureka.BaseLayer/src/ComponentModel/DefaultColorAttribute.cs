/*
 * Lets a Color property declare its default as red, green and blue components, so designers can
 * treat that colour as the property's default value.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	/// <summary>
	/// The class DefaultColorAttribute specifies the default color associated with a property.
	/// </summary>
	/// <example>[DefaultColor(200,100,130)]
	/// public Color Color 
	///	{
	///  get {;}
	///	 set {;}
	///	}</example>
	[CLSCompliant(false)]
	public class DefaultColorAttribute : DefaultValueAttribute
	{
		/// <summary>
		/// Constructor for the DefaultColorAttribute
		/// </summary>
		/// <param name="r">Red component of color</param>
		/// <param name="g">Green component of color</param>
		/// <param name="b">Blue component of color</param>
		public DefaultColorAttribute(int r, int g, int b) : base(null)
		{
			// The three-argument FromArgb makes an opaque colour and throws for a component
			// outside 0 to 255; the protected SetValue replaces the null passed to the base
			// constructor.
			SetValue(Color.FromArgb(r, g, b));
		}
	}
}
