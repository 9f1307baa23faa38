using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
	/// <summary>
	/// Creates a list of EnumNameValueItem of the type T (which should be an enum)
	/// Lets you add it as datasource to databound controls (combo box etc.)
	/// </summary>
	public class EnumNameValueItem<T> : IComparable<EnumNameValueItem<T>>
	{
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		public T Value { get; private set; }

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public String Name { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="EnumNameValueItem&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="name">The name.</param>
		public EnumNameValueItem(T value, string name)
		{
			Value = value;
			Name = name;
		}

		/// <summary>
		/// Sets up a combo box column with the enum type needed.
		/// </summary>
		/// <param name="column">The column.</param>
		public static void SetupComboBoxColumnWithType(DataGridViewComboBoxColumn column)
		{
			column.DataSource = GetNameValueItems();
			column.DisplayMember = "Name";
			column.ValueMember = "Value";
		}

		/// <summary>
		/// Sets up the combo box with the enum type needed.
		/// </summary>
		/// <param name="combo">The combo.</param>
		public static void SetupComboBoxColumnWithType(ComboBox combo)
		{
			combo.DataSource = GetNameValueItems();
			combo.DisplayMember = "Name";
			combo.ValueMember = "Value";
		}

		/// <summary>
		/// Gets the name value items.
		/// </summary>
		/// <returns></returns>
		public static IList<EnumNameValueItem<T>> GetNameValueItems()
		{
			var retVal = (from object v in Enum.GetValues(Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T))
						  select new EnumNameValueItem<T>((T)v, ResourceEnumConverter.ConvertGenericToString((T)v))).ToList();

			if (Nullable.GetUnderlyingType(typeof(T)) != null)
			{
				// If T is a Nullable<T> then plot an empty row as the first
				retVal.Insert(0, new EnumNameValueItem<T>(default(T), string.Empty));
			}

			return retVal;
		}

		/// <summary>
		/// Implements the CompareTo.
		/// </summary>
		/// <param name="other">The other EnumNameValueItem.</param>
		/// <returns>int</returns>
		public int CompareTo(EnumNameValueItem<T> other)
		{
			int thisIndex;
			int otherIndex;
			int index = Name.IndexOf('-');	// Some names look like this: 1-locally absent
			int otherIndex2 = other.Name.IndexOf('-');
			if (index > 0 && otherIndex2 > 0 && int.TryParse(Name.Substring(0, index), out thisIndex) &&
				int.TryParse(other.Name.Substring(0, otherIndex2), out otherIndex))
			{
				return thisIndex.CompareTo(otherIndex);
			}
			else
				return Name.CompareTo(other.Name);
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Name))
				return Name;
			return base.ToString();
		}
	}
}
