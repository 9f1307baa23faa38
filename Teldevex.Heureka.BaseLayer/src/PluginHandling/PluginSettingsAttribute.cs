/*
 * Empty attribute for properties that holds no data, so readers can only test whether it is
 * present.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.PluginHandling;
[AttributeUsage(AttributeTargets.Property)]
public class PluginSettingsAttribute : System.Attribute
{
    #region Constructors (1)

    // Public Constructors (1)

    public PluginSettingsAttribute()
    {
    }

    #endregion Constructors
}
