/*
 * Base class for the editor panels of AppSettingsCategorySimple. Each panel wraps one property,
 * exposes its value through GetValue and SetValue, and reports whether the value is valid. The
 * category reads Property to write GetValue's result back into the right property.
 */
using System.Reflection;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.Utilities;
using System.ComponentModel;
using System;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	public abstract class PropertySettingsPanel : Panel
	{
		public PropertyInfo Property { get; private set; }

		protected PropertySettingsPanel(PropertyInfo pInfo)
		{
			Property = pInfo;
		}

		#region abstract methods

		public abstract object GetValue();
		public abstract void SetValue(object value);
		public abstract bool IsValid();

		/// <summary>
		/// The default suits panels whose IsValid is always true, since the category shows this
		/// text only when IsValid fails.
		/// </summary>
		public virtual string GetError()
		{
			return string.Empty;
		}

		#endregion

		#region property accessor shortcuts

		protected string PropertyName
		{
			get
			{
				DisplayNameAttribute displayName = Property.GetAttribute<DisplayNameAttribute>();
				// A DisplayNameAttribute replaces the raw property name as the label.
				return displayName != null ? displayName.DisplayName : Property.Name;
			}
		}

		protected Type PropertyType
		{
			get { return Property.PropertyType; }
		}

		#endregion
	}
}
