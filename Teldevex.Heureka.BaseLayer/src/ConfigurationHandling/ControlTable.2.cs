/*
 * Base for control tables shown in the extended property grid, which stores per-plugin settings
 * beside the table's own properties. A property counts as a plugin selector when its type
 * converter is a generic type with one type argument whose name contains "PluginTypeConverter";
 * that argument is the plugin base type and the property's string value names the chosen plugin.
 * GetProperties adds a descriptor for each PluginSettings-tagged property of the chosen plugin
 * right after its selector. Values live in PluginSettingsDictionary under "property_plugin_sub"
 * keys, filled on first read from the plugin's DefaultValue or current value, and
 * ConstructPluginInstance copies them into new plugin objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{

    /// <summary>
    /// The base class used when handling control tables. This class is mostly used for
    /// extended property grid functionality
    /// </summary>
    public abstract class ControlTable : UndoablePropertyChangedBase
    {
        const string CATEGORY = "0. File Information";
        /// <summary>
        /// A fresh Guid per in-memory object; a clone gets its own, so two copies never share one.
        /// </summary>
        [Browsable(false)]
        public Guid RuntimeGuid { get; private set; } = Guid.NewGuid();


        /// <summary>
        /// The the latest version of the control table. Used as an indication if
        /// control table needs to be updated
        /// </summary>
        /// <returns></returns>
        public abstract int GetLatestVersion();


        /// <summary>
        /// Keys are built by getPropertySettingsKey, so the same sub-setting is stored separately
        /// for each plugin a selector can choose.
        /// </summary>
        [Browsable(false)]
        [SerializableProperty(true)]
        public PluginDictionarySerializable<string, Object> PluginSettingsDictionary { get;
            set;
        }

        /// <summary>
        /// Clones the control table
        /// </summary>
        /// <returns></returns>
        public object MemberwiseClone()
        {
            // The shallow copy would share the settings dictionary object, so the clone is given
            // the result of its Clone call and a new RuntimeGuid.
            var clone = (ControlTable)base.MemberwiseClone();
            clone.PluginSettingsDictionary = PluginSettingsDictionary.Clone();
            clone.RuntimeGuid = Guid.NewGuid();
            return clone;
        }

        public ControlTable()
        {
            PluginSettingsDictionary = new PluginDictionarySerializable<string, object>();
        }

        public object GetPluginSettingForProperty(string propertyName, string subPropertyName)
        {
            var key = getPropertySettingsKey(propertyName, subPropertyName);
            // Null when the selector property does not exist or its value is null, meaning no
            // plugin is chosen.
            if (key == null) return null;

            object value;
            // A stored value wins, so once read or set, the plugin's own default is not consulted
            // again for this key.
            if (PluginSettingsDictionary.TryGetValue(key, out value))
            {
                return value;
            }

            var plugin = getPluginFromProperty(propertyName);
            if (plugin == null) return null;

            var propInfo = plugin.GetType().GetProperty(subPropertyName);
            // A selector that resolves to a plugin lacking the named sub-property is treated as an
            // error, not as a missing value.
            if (propInfo == null) throw new Exception($"Property with name {subPropertyName} was not found in type {plugin.Name}");
            var defaultValueAttribute = propInfo.GetCustomAttribute<DefaultValueAttribute>();
            if (defaultValueAttribute != null)
            {
                // The DefaultValue is used only when it is null or already an instance of the
                // property type; a mismatched value such as a string on an int property falls back
                // to the plugin's current value.
                if (defaultValueAttribute.Value == null || propInfo.PropertyType.IsInstanceOfType(defaultValueAttribute.Value))
                {
                    value = defaultValueAttribute.Value;
                }
                else value = propInfo.GetValue(plugin);
            }
            else value = propInfo.GetValue(plugin);
            // Caches the resolved default so later reads and serialization see a concrete entry.
            PluginSettingsDictionary[key] = value;

            return value;
        }

        public void SetPluginSettingForProperty(string propertyName, string subPropertyName, object value)
        {
            var key = getPropertySettingsKey(propertyName, subPropertyName);
            // Uses the same key as the getter, so the next read returns this value directly.
            PluginSettingsDictionary[key] = value;
        }

        private string getPropertySettingsKey(string propertyName, string subPropertyName)
        {
            var selectedPlugin = getPluginNameFromProperty(propertyName);

            if (selectedPlugin == null) return null;

            // Example: selector "Model" holding "Growth" with sub-property "Iterations" gives
            // "Model_Growth_Iterations".
            return string.Join("_", new string[] { propertyName, selectedPlugin, subPropertyName});
        }

        protected T ConstructPluginInstance<T>(Type type, object[][] constructorParameters, string propertyName)
        {
            // The instance is built first, then every PluginSettings-tagged property is filled
            // from this table's stored or default values for the selector named by propertyName.
            var ret = PluginHandling.PluginLoader.ConstructInstance<T>(type, constructorParameters);

            foreach (var p in type.GetProperties().Where(p => p.GetAttribute<PluginSettingsAttribute>() != null))
            {
                p.SetValue(ret, GetPluginSettingForProperty(propertyName, p.Name));
            }

            return ret;
        }

        protected object[][] GetParameterPermutations(params object[] items)
        {
            return PermutationHelper.GetPermutations(items);
        }

        #region FileInfo

        [Category(CATEGORY)]
        [Description("File that this control table was imported from")]
        [DisplayName("Filename")]
        [PropertyOrder(0)]
        [ReadOnly(true)]
        public string Filename
        {
            // Derived from Path; null while Path is null.
            get { return System.IO.Path.GetFileName(Path); }
        }

        [Category(CATEGORY)]
        [Description("Full path to the file that this control table was imported from")]
        [DisplayName("Path")]
        [PropertyOrder(1)]
        [ReadOnly(true)]
        public string Path { get; set; }

        [SerializableProperty(false)]
        [Browsable(false)]
        public bool WasOldVersionUponDeserializaton { get; set; }
        [SerializableProperty(false)]
        [Browsable(false)]
        public bool WasFutureVersionUpDeserialization { get; set; }
        #endregion

        protected override IList<string> GetPropertyNamesToHide()
        {
            List<string> ret = new List<string>();
            // An empty Path also empties Filename, so both hide together; a Path ending in a
            // separator hides only Filename.
            if (String.IsNullOrEmpty(Filename))
            {
                ret.Add("Filename");
            }
            if (String.IsNullOrEmpty(Path))
            {
                ret.Add("Path");
            }
            return ret;
        }

        protected bool IsDeserializing()
        {
            StackTrace s = new StackTrace();
            // Starting at frame 1 skips this method; true when any caller on the current stack is
            // declared in SerializationReader. A full stack trace is captured on every call.
            for (int i = 1; i < s.FrameCount; i++)
            {
                if (s.GetFrame(i).GetMethod().DeclaringType == typeof(SerializationReader))
                {
                    return true;
                }
            }
            return false;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            var ret = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in base.GetProperties())
            {
                ret.Add(property);
                // The selector's descriptor is added first so its plugin sub-settings follow it in
                // the list.
                var plugin = getPluginFromProperty(property);
                if (plugin != null)
                {
                    foreach (var subProp in plugin.GetType().GetProperties()
                        .Where(p => p.GetCustomAttribute(typeof(PluginSettingsAttribute)) != null))
                    {
                        var attributes = subProp.GetCustomAttributes().ToList();

                        // Sub-settings get the selector's order plus one, so PropertySorter places
                        // them just after it and orders them by name among themselves.
                        var orderAttribute = property.Attributes[typeof(PropertyOrderAttribute)];

                        if (orderAttribute != null)
                        {
                            attributes.Add(
                                new PropertyOrderAttribute(((PropertyOrderAttribute) orderAttribute).Order + 1));
                        }

                        // Copying the selector's category keeps the sub-settings in the same grid
                        // group.
                        var categoryAttribute = property.Attributes[typeof(CategoryAttribute)];
                        if (categoryAttribute != null)
                        {
                            attributes.Add(categoryAttribute);
                        }

                        // NotifyPropertyChanged is passed so edits through these descriptors raise
                        // change notification on the table.
                        ret.Add(new PluginSettingsPropertyDescriptor(property.Name, subProp, attributes.ToArray(),
                            NotifyPropertyChanged));
                    }
                }
            }
            return new PropertyDescriptorCollection(ret.ToArray());
        }

        IPlugin getPluginFromProperty(PropertyDescriptor property)
        {
            string selectedPluginName;
            var pluginType = getPluginBaseTypeFromProperty(property, out selectedPluginName);
            if (pluginType != null)
            {
                return PluginLoader.GetPlugin(pluginType, selectedPluginName, false);
            }
            return null;
        }

        IPlugin getPluginFromProperty(string propertyName)
        {
            string selectedPluginName;
            var pluginType = getPluginBaseTypeFromProperty(propertyName, out selectedPluginName);
            if (pluginType != null)
            {
                return PluginLoader.GetPlugin(pluginType, selectedPluginName, false);
            }
            return null;
        }

        Type getPluginBaseTypeFromProperty(PropertyDescriptor property, out string selectedPluginName)
        {
            var converter = property.Converter;
            if (converter != null && converter.GetType().Name.Contains("PluginTypeConverter") &&
                converter.GetType().IsGenericType)
            {
                // The selected name is assigned before the generic-argument check but reset to
                // null below when the argument count is not one.
                selectedPluginName = property.GetValue(this)?.ToString();
                var genericArgs = converter.GetType().GetGenericArguments();
                if (genericArgs.Length == 1)
                {
                    return genericArgs[0];
                }
            }
            selectedPluginName = null;
            return null;
        }

        Type getPluginBaseTypeFromProperty(string propertyName, out string selectedPluginName)
        {
            // Uses the base list, so only the table's own properties match, not the added plugin
            // sub-setting entries.
            var pd = base.GetProperties();
            var prop = pd[propertyName];
            if (prop != null)
            {
                return getPluginBaseTypeFromProperty(prop, out selectedPluginName);
            }
            selectedPluginName = null;
            return null;
        }

        string getPluginNameFromProperty(string propertyName)
        {
            // Reads the selector by reflection rather than through its descriptor; null when the
            // property is missing or its value is null.
            return GetType().GetProperty(propertyName)?.GetValue(this)?.ToString();
        }
    }
}
