/*
 * Turns the public read/write properties of a derived settings class into a stored, editable
 * settings page. During construction, every such property is filled from a configuration store
 * named by GetConfigStoreName. getControl builds one editor panel per supported, browsable
 * property, groups the panels into boxes by CategoryAttribute and remembers them. IsValid checks
 * those panels and marks errors. Save first copies valid panel values into the properties, then
 * writes every property to the store and saves it, so before getControl has run, Save writes the
 * loaded values unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings.UI;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.AppSettings
{
	[TypeConverter(typeof(PropertySorter))]
	public abstract class AppSettingsCategorySimple : AppSettingsCategory, INotifyPropertyChanged
	{
		/// <summary>
		/// Null until first use; it is filled lazily through the ConfigurationStore property.
		/// </summary>
		private ConfigurationStore _store;
		/// <summary>
		/// Panels from the latest getControl call; IsValid, Save and GetPropertySettingsControl
		/// read this list, so it is empty until a control has been built.
		/// </summary>
		private readonly IList<PropertySettingsPanel> _settingsPanels = new List<PropertySettingsPanel>();
		/// <summary>
		/// Shows an error icon beside each invalid panel; IsValid sets and clears the icons.
		/// </summary>
		private ErrorProvider _error;

		protected AppSettingsCategorySimple()
		{
			_error = new ErrorProvider();
			load();
		}

		public override void Save()
		{
			// Panel values must reach the properties first, or the loop below would store the
			// values from before editing. Invalid panels are skipped, so their properties keep
			// their previous values.
			saveValuesToProperties();

			foreach (var pInfo in PublicProperties)
			{
				ConfigurationStore.Set(pInfo.Name, pInfo.GetValue(this, null));
			}
			ConfigurationStore.Save();
		}

		public override bool IsValid()
		{
			bool valid = true;
			foreach (PropertySettingsPanel panel in _settingsPanels)
			{
				bool panelValid = panel.IsValid();
				// Using &= instead of && keeps the loop going, so every panel has its error icon
				// set or cleared, not only the panels up to the first failure. Example: with three
				// panels and only the second invalid, all three are checked and only the second
				// shows an error.
				valid &= panelValid;
				_error.SetError(panel, panelValid ? string.Empty : panel.GetError());
			}

			return valid;
		}

		public override object Configuration
		{
			// Returning the category itself lets AppSettingsManager.Settings<T>() find it by the
			// derived class type.
			get { return this; }
		}

		protected override Control getControl()
		{
			CascadePanel panel = new CascadePanel(10) { Dock = DockStyle.Fill, AutoScroll = true};
			ToolTip toolTip = new ToolTip();

			// Panels from an earlier build are dropped, so validation and saving use only the
			// controls returned now.
			_settingsPanels.Clear();

			Dictionary<string, List<PropertyInfo>> categories = new Dictionary<string, List<PropertyInfo>>();
			foreach (PropertyInfo propInfo in PublicProperties)
			{
				BrowsableAttribute browsable = propInfo.GetAttribute<BrowsableAttribute>();
				// Only an explicit [Browsable(false)] hides a property; a hidden property is still
				// loaded and saved.
				if (browsable != null && !browsable.Browsable)
				{
					continue;
				}

				CategoryAttribute category = propInfo.GetAttribute<CategoryAttribute>();
				// Properties without a category name are grouped under the page's own category
				// name.
				string categoryName = category == null || category.Category == null ? GetCategoryName() : category.Category;

				if (!categories.ContainsKey(categoryName))
				{
					categories[categoryName] = new List<PropertyInfo>();
				}
				categories[categoryName].Add(propInfo);
			}

			foreach (KeyValuePair<string, List<PropertyInfo>> categoryPair in categories)
			{
				GroupBox container = new GroupBox() {Text = categoryPair.Key, Width = panel.Width - 15, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right};
				CascadePanel pan = new CascadePanel(2) {Dock = DockStyle.Fill, Width = panel.Width};
				foreach (PropertyInfo pInfo in categoryPair.Value)
				{
					// Unsupported property types get no panel and are left off the page, though
					// Save still writes them.
					PropertySettingsPanel pControl = getPropertySettingsControl(pInfo, pInfo.GetValue(this, null));
					if (pControl == null)
					{
						continue;
					}

					DescriptionAttribute descriptionAttribute = pInfo.GetAttribute<DescriptionAttribute>();
					if (descriptionAttribute != null)
					{
						foreach (Control child in pControl.Controls)
						{
							// The description goes on each child of the editor, so hovering any
							// part of it shows the tooltip.
							toolTip.SetToolTip(child, descriptionAttribute.Description);
						}
					}

					pControl.Anchor |= AnchorStyles.Right;
					pan.AddControl(pControl);
					_settingsPanels.Add(pControl);
				}

				// The extra 20 pixels give the group box room beyond the inner panel's height.
				container.Height = pan.Height + 20;
				container.Controls.Add(pan);
				panel.AddControl(container);
			}

			return panel;
		}

		/// <summary>
		/// Only properties that carry a DefaultValueAttribute are reset; the others keep their
		/// values. Neither the editor panels nor the store are updated here.
		/// </summary>
		public void ResetToDefaults()
		{
			foreach (PropertyInfo pInfo in PublicProperties)
			{
				DefaultValueAttribute attr = pInfo.GetAttribute<DefaultValueAttribute>();
				if (attr != null)
				{
					pInfo.SetValue(this, attr.Value, null);
				}
			}
		}

		#region protected methods

		/// <summary>
		/// The store is fetched during load in the base constructor, so an override must not depend
		/// on state set by the derived constructor body.
		/// </summary>
		protected virtual string GetConfigStoreName()
		{
			return GetType().Name;
		}

		protected IEnumerable<PropertyInfo> PublicProperties
		{
			get
			{
				// GetGetMethod(false) and GetSetMethod(false) return only public accessors, so a
				// property with a private or protected setter is excluded even though CanWrite is
				// true.
				return GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
					.Where(p => p.CanWrite && p.CanRead && p.GetGetMethod(false) != null && p.GetSetMethod(false) != null);
			}
		}

		#endregion

		#region private methods

		private void load()
		{
			foreach (PropertyInfo pInfo in PublicProperties)
			{
				var attr = pInfo.GetAttribute<DefaultValueAttribute>();
				// The second argument to Get is the DefaultValueAttribute value when one is
				// present, otherwise getDefaultValue's result: for example 0 for int, false for
				// bool and null for string.
				pInfo.SetValue(this, ConfigurationStore.Get(pInfo.Name, attr == null ? getDefaultValue(pInfo.PropertyType) : attr.Value), null);
			}
		}

		private ConfigurationStore ConfigurationStore
		{
			// Created on first access and reused for all later loads and saves.
			get { return _store ?? (_store = ConfigurationHandling.Configuration.Instance.GetStore(GetConfigStoreName())); }
		}

		private void saveValuesToProperties()
		{
			foreach (PropertySettingsPanel panel in _settingsPanels)
			{
				if (!panel.IsValid())
				{
					continue;
				}

				// Panel.Property names the property the panel edits, so each value goes back to
				// the right member whatever the list order.
				panel.Property.SetValue(this, panel.GetValue(), null);
			}
		}

		#endregion

		/// <summary>
		/// Stacks its children vertically and sets its own height to fit them. The constructor
		/// argument is the gap added after each child.
		/// </summary>
		private class CascadePanel : Panel
		{
			private int _totalHeight;
			private const int DefaultHeight = 5;
			private int _padding = 0;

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
					// Height is 5 plus each child's height and padding. Example: with padding 2,
					// two 25-pixel children give 5 + 27 + 27 = 59.
					_totalHeight += c.Height + _padding;
				}

				Height = _totalHeight;
			}

			public void AddControl(Control c)
			{
				// Location must be set before Controls.Add, because adding fires ControlAdded,
				// which grows _totalHeight. With padding 2, the first 25-pixel child lands at y =
				// 5 and the next at y = 32.
				c.Location = new System.Drawing.Point(5, _totalHeight);
				Controls.Add(c);
			}
		}

		protected PropertySettingsPanel GetPropertySettingsControl(string propertyName)
		{
			// Returns null when no panel edits that property, for example before getControl has
			// run, or for unsupported or hidden properties.
			return _settingsPanels.FirstOrDefault(panel => panel.Property.Name == propertyName);
		}

		private bool isNumericType(Type type)
		{
			// Enums are excluded because Type.GetTypeCode reports an enum by its underlying
			// integer code, which would otherwise match the integer cases below.
			if (type == null || type.IsEnum)
				return false;
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.Decimal:
				case TypeCode.Double:
				case TypeCode.Single:
					return true;
				case TypeCode.Object:
					// Nullable<T> reports TypeCode.Object, so its underlying type is checked
					// instead; int? counts as numeric and string does not.
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
						return isNumericType(Nullable.GetUnderlyingType(type));
					return false;
			}
			return false;
		}

		#region property panel keyword methods

		private PropertySettingsPanel getPropertySettingsControl(PropertyInfo propertyInfo, object value)
		{
			Type type = propertyInfo.PropertyType;

			if (isNumericType(type))
			{
				return new NumericPropertyPanel(propertyInfo, value);
			}

			if (type == typeof (bool))
			{
				return new BooleanPropertyPanel(propertyInfo, value);
			}

			if (type == typeof (string))
			{
				return new StringPropertyPanel(propertyInfo, value);
			}

			if (type.IsEnum)
			{
				return new EnumPropertyPanel(propertyInfo, value);
			}

			if (type == typeof (System.Drawing.Color))
			{
				return new ColorPropertyPanel(propertyInfo, value);
			}

			// Types with no matching editor, such as DateTime or custom classes, yield null, and
			// getControl skips them.
			return null;
		}

		#endregion

		private object getDefaultValue(Type type)
		{
			// Activator gives a value type its zero value, for example 0, false or Color.Empty;
			// reference types get null.
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		#region PropertyChanged event handling

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// raises PropertyChanged event
		/// </summary>
		/// <param name="propertyName">property name</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
