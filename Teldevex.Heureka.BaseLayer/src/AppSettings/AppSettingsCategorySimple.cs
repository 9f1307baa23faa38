/*
 * Turns a category's public read-write properties into its settings. On construction each property
 * is loaded from a configuration store named after the runtime type, falling back to its
 * DefaultValue or to the type's zero value. getControl builds the editing UI: it groups browsable
 * properties by Category into group boxes, each holding one typed editor panel per supported
 * property, stacked vertically by CascadePanel. The editors it creates are kept in
 * _settingsPanels, which IsValid, Save and GetPropertySettingsControl read, so those only see
 * editors after getControl has run. Save first copies valid editor values back into the
 * properties, then writes every property to the store and persists it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings.UI;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.AppSettings
{
    [TypeConverter(typeof(ConfigurationHandling.PropertySorter))]
    public abstract class AppSettingsCategorySimple : AppSettingsCategory, INotifyPropertyChanged
    {
        /// <summary>
        /// Editor panels from the latest getControl call, in the order they were built; cleared and
        /// refilled on each call.
        /// </summary>
        private readonly IList<PropertySettingsPanel> _settingsPanels = new List<PropertySettingsPanel>();

        /// <summary>
        /// Stacks its children vertically and sizes itself to fit them: the height starts at 5 and
        /// grows by each child's height plus padding, e.g. two 30-pixel children with padding 10
        /// give 5 + 40 + 40 = 85.
        /// </summary>
        private class CascadePanel : Panel
        {
            private int _totalHeight;
            private readonly int _padding;

            private const int DefaultHeight = 5;

            public CascadePanel(int padding = 0)
            {
                ControlAdded += OnControlsChanged;
                ControlRemoved += OnControlsChanged;
                _totalHeight = DefaultHeight;
                _padding = padding;
            }

            /// <summary>
            /// Recomputes the whole height from scratch on every add or remove, so removing a child
            /// shrinks the panel too.
            /// </summary>
            private void OnControlsChanged(object sender, ControlEventArgs controlEventArgs)
            {
                _totalHeight = DefaultHeight;

                foreach (var control in Controls)
                {
                    _totalHeight += ((Control)control).Height + _padding;
                }
                Height = _totalHeight;
            }

            /// <summary>
            /// The position comes from the running height before the child is added, so it lands
            /// below the existing children; adding then fires OnControlsChanged, which moves the
            /// total past it. The left offset reuses the same 5.
            /// </summary>
            public void AddControl(Control c)
            {
                c.Location = new Point(DefaultHeight, _totalHeight);
                Controls.Add(c);
            }
        }


        /// <summary>
        /// Resolved on first use through the ConfigurationStore property.
        /// </summary>
        private ConfigurationStore _store;
        /// <summary>
        /// Shows the per-editor error icons that IsValid sets or clears.
        /// </summary>
        private readonly ErrorProvider _error;


        /// <summary>
        /// Values are loaded here, so the virtual GetConfigStoreName is called before a derived
        /// constructor body has run.
        /// </summary>
        protected AppSettingsCategorySimple()
        {
            _error = new ErrorProvider();
            load();
        }

        /// <summary>
        /// Values from invalid editors are not copied, so such a property keeps its previous value,
        /// and that value is what gets stored.
        /// </summary>
        public override void Save()
        {
            saveValuesToProperties();
            foreach (PropertyInfo p in PublicProperties)
            {
                ConfigurationStore.Set(p.Name, p.GetValue(this, null));
            }
            ConfigurationStore.Save();
        }

        /// <summary>
        /// Checks every editor without stopping at the first failure, so each panel's error is set
        /// or cleared; an empty message clears the icon.
        /// </summary>
        public override bool IsValid()
        {
            var isValid = true;
            foreach (var p in _settingsPanels)
            {
                var panelValid = p.IsValid();
                isValid &= panelValid;
                _error.SetError(p, panelValid ? "" : p.GetError());
            }

            return isValid;
        }

        /// <summary>
        /// The category itself is the configuration object, which is what AppSettingsManager
        /// matches by type.
        /// </summary>
        public override object Configuration
        {
            get { return this; }
        }

        protected override Control getControl()
        {
            // Outer stack with 10 pixels between group boxes; it scrolls when the groups are
            // taller than the visible area.
            var cascadePanel = new CascadePanel(10) { Dock = DockStyle.Fill, AutoScroll = true };
            var tt = new ToolTip();

            // Rebuilding drops editors from earlier calls, so validation and saving follow only
            // the newest control.
            _settingsPanels.Clear();
            var categories = new Dictionary<string, List<PropertyInfo>>();
            foreach (PropertyInfo p in PublicProperties)
            {
                BrowsableAttribute browsable = p.GetAttribute<BrowsableAttribute>();
                // Properties with no Browsable attribute are shown; only Browsable(false) hides
                // one.
                if (browsable == null || browsable.Browsable == true)
                {
                    CategoryAttribute cat = p.GetAttribute<CategoryAttribute>();
                    // Properties without a Category, or with a null one, are grouped under this
                    // category's own name.
                    string category = cat == null || cat.Category == null ? GetCategoryName() : cat.Category;
                    if (!categories.ContainsKey(category))
                    {
                        categories[category] = new List<PropertyInfo>();
                    }
                    categories[category].Add(p);
                }
            }

            foreach (KeyValuePair<string, List<PropertyInfo>> kvp in categories)
            {
                GroupBox container = new GroupBox
                {
                    Text = kvp.Key,
                    Width = cascadePanel.Width - 15,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                };

                var panel = new CascadePanel(2) { Dock = DockStyle.Fill, Width = cascadePanel.Width };
                foreach (PropertyInfo p in kvp.Value)
                {
                    // Each editor starts from the property's current value; types without an
                    // editor yield null, and that property is left out of the UI, validation and
                    // editor copying.
                    var propPanel = getPropertySettingsControl(p, p.GetValue(this, null));
                    if (propPanel != null)
                    {
                        var description = p.GetAttribute<DescriptionAttribute>();
                        if (description != null)
                        {
                            // The description goes on every child of the editor, so hovering over
                            // any of its parts shows it.
                            foreach (Control control in propPanel.Controls)
                            {
                                tt.SetToolTip(control, description.Description);
                            }
                        }

                        propPanel.Anchor = propPanel.Anchor | AnchorStyles.Right;
                        panel.AddControl(propPanel);
                        _settingsPanels.Add(propPanel);
                    }
                }

                // The inner stack's height is final only after all its editors are added, so the
                // group box is sized afterwards, 20 pixels taller.
                container.Height = panel.Height + 20;
                container.Controls.Add(panel);
                cascadePanel.AddControl(container);
            }

            return cascadePanel;
        }

        /// <summary>
        /// Only changes the properties: open editors keep their values, and Save copies valid
        /// editor values over the properties before storing. Properties without DefaultValue keep
        /// their current values.
        /// </summary>
        public void ResetToDefaults()
        {
            foreach (PropertyInfo p in PublicProperties)
            {
                DefaultValueAttribute attr = p.GetAttribute<DefaultValueAttribute>();
                if (attr != null)
                {
                    p.SetValue(this, attr.Value, null);
                }
            }
        }

        /// <summary>
        /// Defaults to the runtime type's simple name, so two categories with the same class name
        /// share one store unless one overrides this.
        /// </summary>
        protected virtual string GetConfigStoreName()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Only instance properties with both a public getter and a public setter; these are the
        /// ones loaded, saved, reset and offered for editing.
        /// </summary>
        protected IEnumerable<PropertyInfo> PublicProperties
        {
            get
            {
                return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanWrite && p.CanRead && p.GetGetMethod(false) != null && p.GetSetMethod(false) != null);
            }
        }

        private void load()
        {
            foreach (PropertyInfo p in PublicProperties)
            {
                DefaultValueAttribute attr = p.GetAttribute<DefaultValueAttribute>();
                // The fallback for a missing store entry is the DefaultValue, else null for
                // reference types or the zero value, e.g. 0 for int and false for bool.
                object value = ConfigurationStore.Get<object>(p.Name, attr == null ? getDefaultValue(p.PropertyType) : attr.Value);
                p.SetValue(this, value, null);
            }
        }

        private ConfigurationStore ConfigurationStore
        {
            get { return _store ?? (_store = ConfigurationHandling.Configuration.Instance.GetStore(GetConfigStoreName())); }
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

        protected PropertySettingsPanel GetPropertySettingsControl(string propertyName)
        {
            // Null when no editor has that property name, including before getControl has run.
            return _settingsPanels.FirstOrDefault(panel => panel.Property.Name == propertyName);
        }

        private PropertySettingsPanel getPropertySettingsControl(PropertyInfo propertyInfo, object value)
        {
            // Checked in the order numeric, bool, string, enum, Color; e.g. an int? gets a
            // NumericPropertyPanel, while a DateTime gets null.
            var propType = propertyInfo.PropertyType;
            if (isNumericType(propType))
            {
                return new NumericPropertyPanel(propertyInfo, value);
            }
            else if (propType == typeof(bool))
            {
                return new BooleanPropertyPanel(propertyInfo, value);
            }
            else if (propType == typeof(string))
            {
                return new StringPropertyPanel(propertyInfo, value);
            }
            else if (propType.IsEnum)
            {
                return new EnumPropertyPanel(propertyInfo, value);
            }
            else if (propType == typeof(Color))
            {
                return new ColorPropertyPanel(propertyInfo, value);
            }
            else
            {
                return null;
            }

        }

        private bool isNumericType(Type type)
        {
            // Enums are rejected first because Type.GetTypeCode reports the code of their
            // underlying integer type.
            if (type == null || type.IsEnum)
            {
                return false;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.SByte:
                    return true;
                case TypeCode.Object:
                    // Nullable types count as numeric when their underlying type does, e.g.
                    // double? is checked as double.
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        return isNumericType(Nullable.GetUnderlyingType(type));
                    }
                    return false;
            }
            return false;
        }

        private object getDefaultValue(Type type)
        {
            // Reference types default to null, value types to a new zero-initialized instance.
            if (!type.IsValueType)
            {
                return null;
            }
            return Activator.CreateInstance(type);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only when a derived class calls this; the shown members never call it.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
