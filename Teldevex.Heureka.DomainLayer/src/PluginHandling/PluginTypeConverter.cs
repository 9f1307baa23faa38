/*
 * Supplies property editors with the visible plugins of type T as the only allowed choices, and
 * shows a plugin as its Name. GetStandardValues loads the plugins and drops those marked with
 * HiddenPluginAttribute. It then returns either their names or the plugin objects, depending on
 * the edited property's type. The supported and exclusive overrides make an editor treat that list
 * as a closed drop-down.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.PluginHandling
{
    /// <summary>
    /// This class is used to convert between a specified plugin type and a string.
    /// </summary>
    /// <typeparam name="T">The type of plugin (i.e. a child interface of IPlugin).</typeparam>
    public class PluginTypeConverter<T> : TypeConverter where T : class, IPlugin
    {
        /// <summary>
        /// Get a standard list of the possible plugin values.
        /// </summary>
        public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
        {
            // Without a property descriptor the edited type is unknown, so the method falls
            // through to the empty list at the end.
            if (context?.PropertyDescriptor != null)
            {
                Type variableType = context.PropertyDescriptor.PropertyType;
                IList<T> plugins = PluginLoader.GetPlugins<T>(false);

                // remove plugins that should be possible to hide/ignore
                for (int i = plugins.Count - 1; i >= 0; i--)
                {
                    // The loop walks backwards so RemoveAt never shifts entries still to be
                    // visited; for [A, H, B] with H hidden, i=2 keeps B, i=1 removes H and i=0
                    // keeps A.
                    if (plugins[i].GetType().GetCustomAttribute(typeof(HiddenPluginAttribute)) != null)
                        plugins.RemoveAt(i);
                }

                // A string property gets the plugin names and a property typed as some IPlugin
                // gets the instances; any other property type gets the empty list below.
                if (variableType == typeof(string))
                    return new StandardValuesCollection(plugins.Select(p => p.Name).ToList());
                if (typeof(IPlugin).IsAssignableFrom(variableType))
                    return new StandardValuesCollection((System.Collections.ICollection)plugins);
            }

            return new StandardValuesCollection(new object[] { });
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
        {
            // Exclusive means the editor offers only these values, so the user cannot enter a name
            // that is not in the list.
            return true;
        }

        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
        {
            if (destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object? ConvertTo(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value, Type? destinationType)
        {
            // Only plugin values are turned into their Name; anything else, including null, goes
            // to the base converter.
            if (destinationType == typeof(string) && value is IPlugin)
            {
                return ((IPlugin)value).Name;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
