/*
 * Marker attribute for classes with no data or members, so only its presence on a class can carry
 * meaning.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.PluginHandling {
    [AttributeUsage(AttributeTargets.Class)]
    public class HiddenPluginAttribute : Attribute {
        public HiddenPluginAttribute() { }
    }
}
