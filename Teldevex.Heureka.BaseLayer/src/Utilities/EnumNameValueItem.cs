/*
 * Pairs each enum value with a display name from ResourceEnumConverter and builds the list of
 * pairs that combo boxes and grid combo columns bind to through the Name and Value properties. For
 * a nullable enum type the list starts with an empty-named entry holding null. Items order by a
 * number before a dash when both names have one, and otherwise by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public class EnumNameValueItem<T> : IComparable<EnumNameValueItem<T>>
  {
    public T Value { get; private set; }

    public string Name { get; private set; }

    public EnumNameValueItem(T value, string name)
    {
      Value = value;
      Name = name;
    }

    public static void SetupComboBoxColumnWithType (DataGridViewComboBoxColumn column)
    {
      // These member strings must match the Name and Value property names, because binding looks
      // them up by name.
      column.DataSource = GetNameValueItems();
      column.DisplayMember = "Name";
      column.ValueMember = "Value";    
    }

    public static void SetupComboBoxColumnWithType(ComboBox combo)
    {
      combo.DataSource = GetNameValueItems();
      combo.DisplayMember = "Name";
      combo.ValueMember = "Value";
    }
      
    public static IList<EnumNameValueItem<T>> GetNameValueItems () 
    {
      // Enum.GetValues needs the bare enum type, so for Nullable<E> the underlying E is used, and
      // the boxed values still cast to T.
      List<EnumNameValueItem<T>> list = 
        Enum.GetValues (Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T))
              .Cast<T> ()
              .Select (v => new EnumNameValueItem<T> (v, ResourceEnumConverter.ConvertGenericToString (v)))
              .ToList ();

      // For a nullable T, default(T) is null, which gives a blank first choice that binds to no
      // value.
      if (Nullable.GetUnderlyingType(typeof(T)) != null)
        list.Insert(0, new EnumNameValueItem<T>(default(T), string.Empty));

      return list;
    }

    /// <summary>
    /// Comparer stuff.
    /// 
    /// Special in that we attempt to sort as integers if both names contain digits before the first dash character.
    /// </summary>
    /// <param name="other">Object to match with</param>
    /// <returns>Comppare result</returns>
    public int CompareTo(EnumNameValueItem<T> other)
    {
      int thisIx, otherIx;

      int thisDashIx = Name.IndexOf('-');
      int otherDashIx = other.Name.IndexOf('-');

      // Example: "10-A" against "9-B" compares 10 with 9, so "9-B" comes first, whereas a plain
      // string comparison would put "10-A" first. A dash at index 0, a missing dash or a
      // non-numeric prefix on either side falls back to comparing the names.
      if (thisDashIx > 0 && otherDashIx > 0 && 
          int.TryParse(Name.Substring(0, thisDashIx), out thisIx) &&
          int.TryParse(other.Name.Substring(0, otherDashIx), out otherIx))
        return thisIx.CompareTo(otherIx);

      return Name.CompareTo(other.Name);
    }

    public override string ToString()
    {
      // An empty name belongs to the null entry, which then shows the type name.
      if (!string.IsNullOrEmpty(Name))
        return Name;

      return base.ToString();
    }
  }
}
