/*
 * Base panel for editing one settings property reached through reflection. Subclasses read and
 * write the editor's value as object, report validity, and may override GetError, whose default is
 * empty.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	public abstract class PropertySettingsPanel : Panel
	{
		public PropertyInfo Property { get; private set; }
		public abstract object GetValue();

		public abstract void SetValue(object value);

		public abstract bool IsValid();

		protected PropertySettingsPanel(PropertyInfo pInfo)
		{
			Property = pInfo;
		}

		public virtual string GetError()
		{
			return string.Empty;
		}

		/// <summary>
		/// Uses the DisplayNameAttribute text when present, otherwise the property's code name.
		/// </summary>
		protected string PropertyName
		{
			get
			{
				var name = Property.GetAttribute<System.ComponentModel.DisplayNameAttribute>();
				if (name != null)
					return name.DisplayName;
				else
					return Property.Name;
			}
		}

		protected Type PropertyType { get { return Property.PropertyType; } }

	}
}
