/*
 * Offers the loaded plugins of type T, minus those whose class carries HiddenPluginAttribute, as
 * the closed list of allowed values for a property. String properties get the plugin names,
 * IPlugin-typed properties get the plugin objects themselves. Converting a plugin to string yields
 * its Name. Plugins are fetched from PluginLoader again on every GetStandardValues call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.PluginHandling;

namespace Teldevex.Heureka.DomainLayer.PluginHandling
{
    public class PluginTypeConverter<T> : TypeConverter where T : class, IPlugin
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (context.PropertyDescriptor!=null)
            {
                var type = context.PropertyDescriptor.PropertyType;
                IList<T> plugins = PluginLoader.GetPlugins<T>(allowExceptions: false).ToList();
                // Walking backwards keeps RemoveAt from shifting entries not yet checked: removing
                // index 2 of 4 leaves indexes 0 and 1 where they were.
                for (var idx = plugins.Count-1; idx >= 0; idx--)
                {
                    if (plugins[idx].GetType().GetCustomAttribute(typeof(HiddenPluginAttribute))!=null)
                        plugins.RemoveAt(idx);                                                               
                }
                if (type == typeof(string))
                    return new StandardValuesCollection(plugins.Select(p=>p.Name).ToList());
                else if (typeof(IPlugin).IsAssignableFrom(type))
                    return new StandardValuesCollection((System.Collections.ICollection)plugins);
            }

            // Reached when there is no property descriptor or the property type is neither string
            // nor IPlugin.
            return new StandardValuesCollection(new object[0]);
        }



        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// True restricts the property to the listed values only.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any other value or destination type falls through to the base converter.
            if (destinationType == typeof(string) && value is IPlugin)
                return ((IPlugin)value).Name;

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
