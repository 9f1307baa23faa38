using System;
using System.Globalization;

namespace Teldevex.Heureka.BaseLayer.Utilities;

/// <summary>
/// An attribute meant for storing build time into the assembly
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public class BuiltAtAttribute : Attribute
{
    /// <summary>
    /// Initializes an instance of the attribute
    /// </summary>
    public BuiltAtAttribute(string value)
    {
        DateTime = DateTime.ParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None);
    }

    /// <summary>
    /// Converted build time
    /// </summary>
    public DateTime DateTime { get; }
}
