/*
 * Base for editable tables whose property grid also shows the settings of plugins chosen in some
 * of their properties. A property counts as a plugin selector when its TypeConverter is a generic
 * type whose name contains PluginTypeConverter. That converter's single type argument is the
 * plugin base type, and the selector's current value, as text, names the chosen plugin.
 * GetProperties inserts each PluginSettings-marked property of the chosen plugin right after its
 * selector. Setting values live in PluginSettingsDictionary under keys joined from the selector,
 * plugin and setting names, and are filled lazily from plugin defaults. ConstructPluginInstance
 * copies the stored values onto a newly built plugin.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.Reflection;
using System.Linq;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling;

public abstract class ControlTable : UndoablePropertyChangedBase
{
    private const string CATEGORY = "0. File Information";

    [Browsable(false)]
    public Guid RuntimeGuid { get; private set; } = Guid.NewGuid();

    [Browsable(false)]
    [SerializableProperty(serializable: true)]
    public PluginDictionarySerializable<string, object> PluginSettingsDictionary { get; set; }

    public abstract int GetLatestVersion();

    /// <summary>
    /// The copy is shallow, except that the dictionary is replaced by its Clone() and the copy gets
    /// a fresh RuntimeGuid. Other reference-typed properties are shared with the original.
    /// </summary>
    public object MemberwiseClone()
    {
        var clonedControlTable = (ControlTable)base.MemberwiseClone();
        clonedControlTable.PluginSettingsDictionary = PluginSettingsDictionary.Clone();
        clonedControlTable.RuntimeGuid = Guid.NewGuid();
        return clonedControlTable;
    }

    public ControlTable()
    {
        PluginSettingsDictionary = new PluginDictionarySerializable<string, object>();
    }

    /// <summary>
    /// Returns null when the selector has no value or no plugin is found. A stored value wins.
    /// Otherwise the setting's DefaultValue is used when it is null or fits the property type, and
    /// failing that the plugin instance's current value. The result is cached, for example selector
    /// "Solver" set to "Fast" with setting "Tolerance" is stored under "Solver_Fast_Tolerance".
    /// </summary>
    public object GetPluginSettingForProperty(string propertyName, string subPropertyName)
    {
        var settingKey = getPropertySettingsKey(propertyName, subPropertyName);
        if (settingKey == null)
        {
            return null;
        }

        if (PluginSettingsDictionary.TryGetValue(settingKey, out var value))
        {
            return value;
        }

        var plugin = getPluginFromProperty(propertyName);
        if (plugin == null)
        {
            return null;
        }

        PropertyInfo? pInfo = plugin.GetType().GetProperty(subPropertyName);

        if (pInfo == null)
        {
            throw new Exception($"Property with name {propertyName} was not found in type {plugin.Name}");
        }

        var defaultValueAttribute = pInfo.GetCustomAttribute<DefaultValueAttribute>();
        // The default must fit the property type: for example, [DefaultValue(1)] on a double
        // property is a boxed Int32, not a Double, so the plugin's current value is used instead.
        if (defaultValueAttribute != null && (defaultValueAttribute.Value == null || pInfo.PropertyType.IsInstanceOfType(defaultValueAttribute.Value)))
        {
            value = defaultValueAttribute.Value;
        }
        else
        {
            value = pInfo.GetValue(plugin);
        }

        PluginSettingsDictionary[settingKey] = value;
        return value;
    }

    /// <summary>
    /// The key includes the currently selected plugin, so values stored under another plugin stay
    /// in place and come back when that plugin is selected again.
    /// </summary>
    public void SetPluginSettingForProperty(string propertyName, string subPropertyName, object value)
    {
        var settingKey = getPropertySettingsKey(propertyName, subPropertyName);
        PluginSettingsDictionary[settingKey] = value;
    }

    private string? getPropertySettingsKey(string propertyName, string subPropertyName)
    {
        var pluginName = getPluginNameFromProperty(propertyName);
        if (pluginName == null)
        {
            return null;
        }

        // Any part that is null is joined as an empty string; the plugin name, though, returns
        // null before this point.
        return string.Join("_", propertyName, pluginName, subPropertyName);
    }

    /// <summary>
    /// Builds the plugin through PluginLoader, then assigns every public PluginSettings-marked
    /// property from the stored or default value. This also caches any defaults read into
    /// PluginSettingsDictionary.
    /// </summary>
    protected T ConstructPluginInstance<T>(Type type, object[][] constructorParameters, string propertyName)
    {
        var plugin = PluginLoader.ConstructInstance<T>(type, constructorParameters);

        var pluginSettingsProperties = type.GetProperties()
            .Where(p => p.GetAttribute<PluginSettingsAttribute>() != null);

        var properties = pluginSettingsProperties as PropertyInfo[] ?? pluginSettingsProperties.ToArray();
        foreach (var ps in properties)
        {
            ps.SetValue(plugin, GetPluginSettingForProperty(propertyName, ps.Name));
        }

        return plugin;
    }

    protected object[][] GetParameterPermutations(params object[] items)
    {
        return PermutationHelper.GetPermutations(items);
    }

    [Category(CATEGORY)]
    [Description("File that this control table was imported from")]
    [DisplayName("Filename")]
    [PropertyOrder(0)]
    [ReadOnly(true)]
    public string Filename => System.IO.Path.GetFileName(Path);

    [Category(CATEGORY)]
    [Description("Full path to the file that this control table was imported from")]
    [DisplayName("Path")]
    [PropertyOrder(1)]
    [ReadOnly(true)]
    public string Path { get; set; }

    [Browsable(false)]
    [SerializableProperty(false)]
    public bool WasOldVersionUponDeserializaton { get; set; }

    [Browsable(false)]
    [SerializableProperty(false)]
    public bool WasFutureVersionUpDeserialization { get; set; }

    /// <summary>
    /// A table with no Path, for example one created in memory, hides both file rows.
    /// </summary>
    protected override IList<string> GetPropertyNamesToHide()
    {
        List<string> result = new List<string>();
        if (string.IsNullOrEmpty(Filename))
        {
            result.Add("Filename");
        }

        if (string.IsNullOrEmpty(Path))
        {
            result.Add("Path");
        }

        return result;
    }

    /// <summary>
    /// Captures the whole call stack and walks it from frame 1, skipping this method, and returns
    /// true if any frame belongs to SerializationReader. The cost grows with stack depth on every
    /// call.
    /// </summary>
    protected bool IsDeserializing()
    {
        var stackTrace = new StackTrace();
        for (var frameIndex = 1; frameIndex < stackTrace.FrameCount; frameIndex++)
        {
            if (stackTrace.GetFrame(frameIndex).GetMethod().DeclaringType == typeof(SerializationReader))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each setting descriptor is named after its selector, inherits the selector's category and
    /// gets the selector's order plus one. With PropertySorter, a selector at order 3 therefore has
    /// its settings at 4, where ties are broken by name. Edits are reported through
    /// NotifyPropertyChanged.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties()
    {
        var originalPropertyDescriptors = base.GetProperties();

        var extendedProperties = new List<PropertyDescriptor>();
        foreach (PropertyDescriptor originalProperty in originalPropertyDescriptors)
        {
            extendedProperties.Add(originalProperty);

            var plugin = getPluginFromProperty(originalProperty);
            if (plugin == null)
            {
                continue;
            }

            var properties = plugin.GetType().GetProperties()
                .Where(p => p.GetCustomAttribute(typeof(PluginSettingsAttribute)) != null);

            foreach (var property in properties)
            {
                var attributes = property.GetCustomAttributes().ToList();

                var originalOrderAttribute = originalProperty.Attributes[typeof(PropertyOrderAttribute)];
                if (originalOrderAttribute != null)
                {
                    attributes.Add(new PropertyOrderAttribute(((PropertyOrderAttribute)originalOrderAttribute).Order + 1));
                }

                var originalCategoryAttribute = originalProperty.Attributes[typeof(CategoryAttribute)];
                if (originalCategoryAttribute != null)
                {
                    attributes.Add(originalCategoryAttribute);
                }

                extendedProperties.Add(new PluginSettingsPropertyDescriptor(originalProperty.Name, property, attributes.ToArray(), NotifyPropertyChanged));
            }
        }

        return new PropertyDescriptorCollection(extendedProperties.ToArray());
    }

    private IPlugin getPluginFromProperty(PropertyDescriptor property)
    {
        Type pluginBaseType = getPluginBaseTypeFromProperty(property, out string selectedPluginName);
        if (pluginBaseType != null)
        {
            return PluginLoader.GetPlugin(pluginBaseType, selectedPluginName, false);
        }

        return null;
    }

    private IPlugin getPluginFromProperty(string propertyName)
    {
        Type pluginBaseType = getPluginBaseTypeFromProperty(propertyName, out string selectedPluginName);
        if (pluginBaseType != null)
        {
            return PluginLoader.GetPlugin(pluginBaseType, selectedPluginName, false);
        }

        return null;
    }

    /// <summary>
    /// tries to determine pluginbasetype and selected plugin name via pluginconverter
    /// </summary>
    private Type? getPluginBaseTypeFromProperty(PropertyDescriptor property, out string? selectedPluginName)
    {
        TypeConverter converter = property.Converter;
        // The converter is recognised by a substring of its type name and must have exactly one
        // generic argument; anything else means the property is not a selector.
        if (converter != null && converter.GetType().Name.Contains("PluginTypeConverter") && converter.GetType().IsGenericType)
        {
            // Null when the selector is unset, which later makes GetPlugin's lookup name null.
            selectedPluginName = property.GetValue(this)?.ToString();

            var converterGenericArguments = converter.GetType().GetGenericArguments();
            if (converterGenericArguments.Length == 1)
            {
                return converterGenericArguments[0];
            }
        }

        selectedPluginName = null;
        return null;
    }

    private Type? getPluginBaseTypeFromProperty(string propertyName, out string? selectedPluginName)
    {
        // Uses base.GetProperties so that this lookup does not recurse into the extended list
        // built above.
        var property = base.GetProperties()[propertyName];
        if (property != null)
        {
            return getPluginBaseTypeFromProperty(property, out selectedPluginName);
        }

        selectedPluginName = null;
        return null;
    }

    private string? getPluginNameFromProperty(string propertyName)
    {
        // Reads through reflection on the runtime type, so only real public properties can act as
        // selectors here.
        return GetType().GetProperty(propertyName)?.GetValue(this)?.ToString();
    }
}
