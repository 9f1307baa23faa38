/*
 * Marker attribute for properties with no data or members, so only its presence on a property can
 * carry meaning.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.PluginHandling {
    [AttributeUsage(AttributeTargets.Property)]
    public class PluginSettingsAttribute : Attribute {
        public PluginSettingsAttribute() { }
    }
}
