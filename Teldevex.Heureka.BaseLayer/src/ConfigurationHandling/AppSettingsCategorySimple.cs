/*
 * Turns the public read/write properties of a subclass into persisted, editable settings. The
 * constructor loads each property from a configuration store named after the type, falling back to
 * a DefaultValueAttribute or the type's zero value when the store has none. getControl builds one
 * editor panel per supported property, grouped into boxes by CategoryAttribute, and remembers
 * those panels. IsValid checks the panels, and Save copies valid panel values back into the
 * properties before writing every property to the store and saving it. The store is fetched on
 * first use and kept for the object's lifetime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings.UI;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    [TypeConverter(typeof(PropertySorter))]
    public abstract class AppSettingsCategorySimple : AppSettingsCategory, INotifyPropertyChanged
    {
        private ConfigurationStore _store;
        private readonly IList<PropertySettingsPanel> _settingsPanels = new List<PropertySettingsPanel>();
        private ErrorProvider _error;

        protected AppSettingsCategorySimple()
        {
            _error = new ErrorProvider();
            // Runs inside the base constructor, before any subclass constructor body, so
            // properties already hold stored or default values when subclass constructor code
            // starts; a subclass override of GetConfigStoreName is also called at this point.
            load();
        }

        public override void Save()
        {
            // Panels that fail validation are skipped, so their properties keep the previous
            // value; if the control was never built the panel list is empty and only the current
            // property values are written.
            saveValuesToProperties();
            foreach (PropertyInfo p in PublicProperties)
            {                
                ConfigurationStore.Set(p.Name,p.GetValue(this,null));
            }
            // Every public read/write property is written, including ones without an editor panel,
            // and then the store is saved once.
            ConfigurationStore.Save();
        }

        public override bool IsValid()
        {
            var valid = true;

            foreach (PropertySettingsPanel p in _settingsPanels)
            {
                var panelValid = p.IsValid();
                // Uses &= instead of stopping at the first failure, so every panel is checked and
                // gets its error set or cleared; e.g. with three panels where only the second
                // fails, the result is false, the second shows its error and the other two are
                // cleared with an empty string.
                valid &= panelValid;
                _error.SetError(p, panelValid ? string.Empty : p.GetError());
            }
            return valid;
        }

        public override object Configuration
        {
            // Returns the category itself, so AppSettingsManager lookups by type match against the
            // concrete subclass.
            get { return this; }
        }

        protected override Control getControl()
        {
            var panel = new CascadePanel(10) {Dock = DockStyle.Fill, AutoScroll = true};
            ToolTip tip = new ToolTip();

            // Clearing keeps IsValid and Save tied to the panels of the most recently built
            // control only.
            _settingsPanels.Clear();

            var categories = new Dictionary<string, List<PropertyInfo>>();

            foreach (PropertyInfo p in PublicProperties)
            {
                var attr = p.GetAttribute<BrowsableAttribute>();
                // Properties without BrowsableAttribute are shown; [Browsable(false)] hides a
                // property from the editor, but it is still loaded and saved.
                if (attr == null || attr.Browsable)
                {
                    var category = p.GetAttribute<CategoryAttribute>();

                    // A property with no category, or a null category, goes into a group titled
                    // with this category's own name.
                    string key = category == null || category.Category == null ? GetCategoryName() : category.Category;
                        
                    if (!categories.ContainsKey(key))
                    {
                        categories[key] = new List<PropertyInfo>();
                    }

                    categories[key].Add(p);
                }
            }

            foreach (var c in categories)
            {
                // The width leaves a 15 pixel margin inside the outer panel, and the anchor lets
                // the box stretch with it.
                var groupBox = new GroupBox() { Text = c.Key, Width = panel.Width - 15, 
                    Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };

                var catPanel = new CascadePanel(2) { Dock = DockStyle.Fill, Width = panel.Width  };

                foreach (PropertyInfo p in c.Value)
                {
                    // Returns null for unsupported property types, which then get no editor.
                    PropertySettingsPanel control = getPropertySettingsControl(p, p.GetValue(this, null));

                    if (control != null)
                    {
                        var desc = p.GetAttribute<DescriptionAttribute>();
                        if (desc != null)
                        {
                            // The description is set on each child control of the panel, not on
                            // the panel itself.
                            foreach (Control childControl in control.Controls)
                            {
                                tip.SetToolTip(childControl, desc.Description);
                            }
                        }
                        control.Anchor |= AnchorStyles.Right;
                        catPanel.AddControl(control);
                        _settingsPanels.Add(control);
                    }
                }
                // Set after all editors are added, because catPanel resizes itself on each added
                // control; the box is 20 pixels taller than its contents.
                groupBox.Height = catPanel.Height + 20;
                groupBox.Controls.Add(catPanel);
                panel.AddControl(groupBox);
            }

            return panel;
        }

        public void ResetToDefaults()
        {
            foreach (PropertyInfo p in PublicProperties)
            {
                var attrDef = p.GetAttribute<DefaultValueAttribute>();
                if (attrDef != null)
                {
                    // Only properties carrying DefaultValueAttribute change; the store is
                    // untouched until Save.
                    p.SetValue(this, attrDef.Value, null);
                }
            }                      
        }

        protected virtual string GetConfigStoreName()
        {
            // The default is the runtime type's name, e.g. a subclass GeneralSettings uses the
            // store GeneralSettings; overriding this changes which stored values are loaded and
            // saved.
            return GetType().Name;
        }

        protected IEnumerable<PropertyInfo> PublicProperties
        {           
            get
            {
                // Inherited public properties count too; Configuration is excluded because it has
                // no setter, as is any property whose getter or setter is not public.
                return GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p =>
                                                                                                  p.CanWrite && p.CanRead 
                                                                                                  && p.GetGetMethod(false) != null 
                                                                                                  && p.GetSetMethod(false) != null);                                                    
            }
        }

        private void load()
        {
            foreach (PropertyInfo p in PublicProperties)
            {
                var attrDef = p.GetAttribute<DefaultValueAttribute>();                
                // Example: an int property without DefaultValueAttribute asks the store with
                // default 0, and a string property asks with default null.
                p.SetValue(this, ConfigurationStore.Get(p.Name, attrDef == null ? getDefaultValue(p.PropertyType) : attrDef.Value), null);
            }
        }

        private ConfigurationStore ConfigurationStore
        {
            get
            {
                // First resolved during load() in the constructor, so GetConfigStoreName must
                // already work then.
                return _store ?? (_store = ConfigurationHandling.Configuration.Instance.GetStore(GetConfigStoreName()));
            }
        }

        private void saveValuesToProperties()
        {
            foreach (PropertySettingsPanel p in _settingsPanels)
            {
                if (p.IsValid())
                {

                    p.Property.SetValue(this, p.GetValue(), null);
                }
            }
        }

        private PropertySettingsPanel getPropertySettingsControl(PropertyInfo propertyInfo, object value)
        {
            Type t = propertyInfo.PropertyType;

            if (isNumericType(t))
            {
                return new NumericPropertyPanel(propertyInfo, value);
            }

            if (t == typeof(bool))
            {
                return new BooleanPropertyPanel(propertyInfo, value);
            }

            if (t == typeof(string))
            {
                return new StringPropertyPanel(propertyInfo, value);
            }

            if (t.IsEnum)
            {
                return new EnumPropertyPanel(propertyInfo, value);
            }

            if (t == typeof(Color))
            {
                return new ColorPropertyPanel(propertyInfo, value);
            }

            // Other types, e.g. DateTime, bool? or a nullable enum, get no editor; nullable
            // numeric types do, through isNumericType.
            return null;
        }

        /// <summary>Returns if a type is numerc or not</summary>
        private bool isNumericType(Type type)
        {
            // Enums are rejected first because Type.GetTypeCode reports an enum's underlying
            // integer code, which would otherwise count it as numeric.
            if (type == null || type.IsEnum)
                return false;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                case TypeCode.Object:
                    // Nullable<T> reports TypeCode.Object, so its underlying type is checked
                    // instead; e.g. int? counts as numeric and bool? does not.
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                        return isNumericType(Nullable.GetUnderlyingType(type));
                    return false;
            }
            return false;
        }

        private object getDefaultValue(Type type)
        {
            if (!type.IsValueType)
            {
                return null;
            }

            // Value types get their zero value, e.g. 0 for int, false for bool and Color.Empty for
            // Color.
            return Activator.CreateInstance(type);
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // leave a null handler.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stacks its children vertically and keeps its own height equal to their total height plus
        /// padding.
        /// </summary>
        private class CascadePanel : Panel
        {
            private int _totalHeight;
            private int _padding;
            private const int DefaultHeight = 5;

            public CascadePanel(int padding = 0)
            {
                ControlAdded += OnControlsChanged;
                ControlRemoved += OnControlsChanged;
                _totalHeight = DefaultHeight;
                _padding = padding;
            }

            private void OnControlsChanged(object sender, ControlEventArgs controlEventArgs)
            {
                _totalHeight = DefaultHeight;
                foreach (Control c in Controls)
                {
                    // With padding 2, children of heights 30 and 20 give 5 + 32 + 22 = 59.
                    _totalHeight += c.Height + _padding;
                }
                Height = _totalHeight;
            }

            public void AddControl(Control c)
            {
                // Each control is placed below the current stack, with DefaultHeight also used as
                // the left inset. Controls.Add raises ControlAdded, which updates _totalHeight for
                // the next call; controls added straight to Controls are not positioned.
                c.Location = new Point(DefaultHeight, _totalHeight);               
                Controls.Add(c);
            }
        }
    }
}
