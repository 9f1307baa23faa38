/*
 * Empty attribute for classes that holds no data, so only its presence can carry meaning.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.PluginHandling;
[AttributeUsage(AttributeTargets.Class)]
   public class HiddenPluginAttribute :  System.Attribute
   {
    #region Constructors (1)

    // Public Constructors (1)

    public HiddenPluginAttribute()
     {
     }

    #endregion Constructors
}
