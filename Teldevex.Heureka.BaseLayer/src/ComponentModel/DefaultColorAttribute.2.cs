using System;
using System.ComponentModel;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
    /// <summary>
    /// Attribute that enables the possibility 
    /// to define default colors for instances of types bound to a property grid.
    /// </summary>
    [CLSCompliant(false)]
    public class DefaultColorAttribute : DefaultValueAttribute
    {
        /// <summary>Initializes a new instance of the 
        /// <see cref="DefaultColorAttribute"/> class.</summary>
        /// <param name="r">Red component of system color.</param>
        /// <param name="g">Green component of system color.</param>
        /// <param name="b">Blue component of system color.</param>
        public DefaultColorAttribute(int r, int g, int b) : base((string)null)
        {
            // The base is built with a null string and the real value is then set to a Color,
            // because a Color cannot be passed as an attribute argument; each component must be in
            // 0 to 255 or FromArgb throws.
            this.SetValue(Color.FromArgb(r, g, b));
        }
    }    
}
