/*
 * A WinForms user control that wraps a drop-down-list combo box for picking values of one enum
 * type. The box's display strings and the private _comboBoxValues list are kept index-aligned:
 * each row's text sits at the same position as the value it stands for. When MultipleSelect is on,
 * row 0 shows the label text with a null value; choosing it opens SelectMultiDialog, and the
 * chosen set is appended as an extra row whose value is the list itself. Property setters rebuild
 * the rows through loadComboBox, except between BeginInit and EndInit, which defer the rebuild to
 * a single load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;
namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	///<summary>
	/// User control that is a combo box for selecting enum values.
	///</summary>
	[DefaultEvent("SelectedIndexChanged")]
	public class EnumComboBox : UserControl, ISupportInitialize
	{
		#region Properties

		private bool _multipleSelect;
		///<summary>
		/// If the EnumComboBox should allow
		/// multiple selection of values, or not.
		///</summary>
		[Category("Heureka"), Description("a value indicating if selection of multiple values is valid or not"), DefaultValue(true)]
		public bool MultipleSelect
		{
			get { return _multipleSelect; }
			set
			{
				_multipleSelect = value;
				// Switching modes rebuilds the rows so the null "multiple" row at index 0 is added
				// or dropped.
				loadComboBox();
			}
		}

		private Type _enumType;
		///<summary>
		/// The type of enum the user can
		/// select a value in.
		///</summary>
		[Category("Heureka"), Description("the type to show in the combo box"), Browsable(false)]
		public Type EnumType
		{
			get { return _enumType; }
			set
			{
				if (value != null && !value.IsEnum)
				{
					throw new ArgumentException("Value must be an enum");
				}
				_enumType = value;
				// Clearing the subset makes loadComboBox fall back to every value of the new type
				// instead of keeping values of the old one.
				_subset = null;
				loadComboBox();
			}
		}

		private IList<object> _subset;
		///<summary>
		/// A list of valid items for selection.
		///</summary>
		[Category("Heureka"), Description("the type to show in the combo box")]
		public IList<object> Subset
		{
			get { return _subset; }
			set
			{
				_subset = value;
				loadComboBox();
			}
		}

		private ResourceManager _resourceManager;
		///<summary>
		/// A resource manager to use, in addition to the
		/// standard ResourceEnumConverter.
		///</summary>
		[Category("Heureka"), Description("the type to show in the combo box")]
		public ResourceManager ResourceManager
		{
			get { return _resourceManager; }
			set
			{
				_resourceManager = value;
				loadComboBox();
			}
		}

		private bool _initializing;
		private object _selectedValue;
		private IList<object> _selectedValues;
		/// <summary>
		/// Parallel to comboBox1.Items. An entry is null for the multi-select row, an enum value,
		/// an IList&lt;object&gt; for a multi-selection row, or any object given to AddItem.
		/// </summary>
		private List<object> _comboBoxValues;

		/// <summary>
		/// Raised only from comboBox1_SelectedIndexChanged, after the private selection fields have
		/// been updated.
		/// </summary>
		private event EventHandler _selectedIndexChanged;
		///<summary>
		/// Occurs when the selected index has changed.
		///</summary>
		[Category("Heureka"), Description("Occurs when the selected index has changed")]
		public new event EventHandler SelectedIndexChanged
		{
			add
			{
				_selectedIndexChanged += value;
			}
			remove
			{
				_selectedIndexChanged -= value;
			}
		}

		///<summary>
		/// Selected value. If MultipleSelect is true, it
		/// might not be valid to set it to a single value.
		///</summary>
		[Category("Heureka"), Description("Selected values")]
		public IList<object> SelectedValues
		{
			get
			{
				// A single selected value is wrapped in a one-element array, so callers can always
				// read a list.
				if (_selectedValues != null)
				{
					return _selectedValues;
				}
				if (_selectedValue != null)
				{
					return new object[] { _selectedValue };
				}
				return null;
			}
			set
			{
				// Any earlier multi-selection row is removed first, so at most one such row exists
				// at a time.
				clearMultiSelection();
				_selectedValue = null;
				if (_enumType != null)
				{
					// The dialog is never shown here. It only normalises the given values and
					// builds the display text for the new row.
					SelectMultiDialog convertValues = new SelectMultiDialog(_enumType, _resourceManager, _subset);
					convertValues.SelectedValues = value;
					_selectedValues = convertValues.SelectedValues;
					if (!comboBox1.Items.Contains(convertValues.SelectedText))
					{
						_comboBoxValues.Add(_selectedValues);
						comboBox1.Items.Add(convertValues.SelectedText);
					}
					comboBox1.SelectedItem = convertValues.SelectedText;
				}
			}
		}

		[Category("Heureka"), Description("Selected values")]
		public object SelectedValue
		{
			get
			{
				// For a multi-selection this returns only the first chosen value.
				if (_selectedValues != null && _selectedValues.Count > 0)
				{
					return _selectedValues[0];
				}
				if (_selectedValue != null)
				{
					return _selectedValue;
				}
				return null;
			}
			set
			{
				_selectedValue = value;
				clearMultiSelection();
				// A value not in the rows clears the selection to index -1. A match sets the
				// index, which re-enters comboBox1_SelectedIndexChanged and re-reads the value
				// from _comboBoxValues.
				if (_comboBoxValues != null)
				{
					if (_selectedValue != null && _comboBoxValues.Contains(_selectedValue))
					{
						comboBox1.SelectedIndex = _comboBoxValues.IndexOf(_selectedValue);
					}
					else
					{
						_selectedValue = null;
						comboBox1.SelectedIndex = -1;
					}
				}
			}
		}

		public bool ContainsValue(object value)
		{
			return _comboBoxValues.Contains(value);
		}
		public int SelectedIndex
		{
			set
			{
				comboBox1.SelectedIndex = value;
			}
			get
			{
				return comboBox1.SelectedIndex;
			}
		}

		public object SelectedItem
		{
			get
			{
				return comboBox1.SelectedItem;
			}
		}

		#endregion

		#region Constructor
		///<summary>
		/// Creates a new instance of the EnumComboBox.
		///</summary>
		public EnumComboBox()
		{
			InitializeComponent();
			_initializing = false;
			// The field is set directly rather than through the property, so no load runs before
			// EnumType is known.
			_multipleSelect = true;
			_comboBoxValues = new List<object>();
			comboBox1.KeyDown += comboBox_KeyDown;
		}

		/// <summary>
		/// Add an item to the combo box
		/// </summary>
		/// <param name="name">display name</param>
		/// <param name="value">Value that will be returned when calling SelectedValue</param>
		public void AddItem(string name, object value)
		{
			comboBox1.Items.Add(name);
			_comboBoxValues.Add(value);
		}

		/// <summary>
		/// Add an item to the combo box
		/// </summary>
		/// <param name="name">display name</param>
		/// <param name="value">Value that will be returned when calling SelectedValue</param>
		/// <param name="pos">Position to add it at</param>
		public void AddItem(string name, object value, int pos)
		{
			comboBox1.Items.Insert(pos, name);
			_comboBoxValues.Insert(pos, value);
		}

		/// <summary>
		/// Finds the multi-selection row by locating the current list object in _comboBoxValues,
		/// then removes it at the same position from both lists so they stay aligned.
		/// </summary>
		private void clearMultiSelection()
		{
			if (_comboBoxValues != null && _comboBoxValues.Count > 0 && _selectedValues != null && _comboBoxValues.Contains(_selectedValues))
			{
				int pos = _comboBoxValues.IndexOf(_selectedValues);
				_comboBoxValues.RemoveAt(pos);
				comboBox1.Items.RemoveAt(pos);
				_selectedValues = null;
			}
		}
		#endregion

		#region Private Helper Methods
		private void loadComboBox()
		{
			// Set between BeginInit and EndInit, so designer assignments to several properties
			// cause one load in EndInit instead of one per property.
			if (_initializing)
			{
				return;
			}
			comboBox1.Items.Clear();
			_comboBoxValues.Clear();
			if (_enumType == null)
			{
				comboBox1.Enabled = false;
				return;
			}
			comboBox1.Enabled = true;
			if (_multipleSelect)
			{
				comboBox1.Items.Add(label1.Text);
				_comboBoxValues.Add(null);
			}
			// A null or empty subset is replaced by all values of the enum. This stores that full
			// list in _subset, which is later passed to SelectMultiDialog.
			if (_subset == null || _subset.Count == 0)
			{
				Array vals = Enum.GetValues(_enumType);
				_subset = new object[vals.Length];
				vals.CopyTo((Array)_subset, 0);
			}
			foreach (object enumValue in _subset)
			{
				// Values are compared by exact runtime type, so a boxed integer with the same
				// number is rejected.
				if (enumValue.GetType() != _enumType)
				{
					throw new ArgumentException("subset contains value(s) of wrong type");
				}
				string displayName = Enum.GetName(_enumType, enumValue);

				bool alreadySet = false;
				System.Reflection.MemberInfo[] memInfos = _enumType.GetMember(enumValue.ToString());
				if (memInfos.Length>0)
				{
					DisplayAttribute[] valueAttributes = (DisplayAttribute[])memInfos[0].GetCustomAttributes(typeof(DisplayAttribute), false);
					if (valueAttributes.Length > 0)
					{
						displayName = valueAttributes[0].Name;
						// A DisplayAttribute name takes priority: the converter or resource text
						// found below is then not used for the row text.
						alreadySet = true;
					}
				}
				var displayNameEnum = ResourceEnumConverter.ConvertToString(enumValue as Enum);

				if (String.IsNullOrEmpty(displayNameEnum) && _resourceManager != null)
				{
					// The key uses the enum's type name and the current display name. For an enum
					// Color with member Red and no DisplayAttribute, the key is "Color_Red".
					string resKey = _enumType.Name + "_" + displayName;
					string lookupResult = _resourceManager.GetString(resKey);
					if (!String.IsNullOrEmpty(lookupResult))
					{
						displayNameEnum = lookupResult;
					}
				}
				if (!alreadySet && !String.IsNullOrEmpty(displayNameEnum))
				{
					displayName = displayNameEnum;
				}

				comboBox1.Items.Add(displayName);
				_comboBoxValues.Add(enumValue);
				Utilities.ComboBoxWidthHelper.FixWidth(comboBox1);
			}
		}
		#endregion

		#region Event Handlers
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index -1 also arrives when code in this handler resets the selection. That
			// re-entrant call only clears the fields and does not raise the event.
			if (comboBox1.SelectedIndex == -1 || comboBox1.SelectedIndex > _comboBoxValues.Count || _enumType == null)
			{
				_selectedValue = null;
				_selectedValues = null;
				return;
			}
			else
			{
				// Index 0 with a null value is the multi-select row added by loadComboBox.
				if (comboBox1.SelectedIndex == 0 && _comboBoxValues[0] == null)
				{
					SelectMultiDialog selectionDialog = new SelectMultiDialog(_enumType, _resourceManager, _subset);
					if (_selectedValues != null)
					{
						selectionDialog.SelectedValues = _selectedValues;
					}
					if (selectionDialog.ShowDialog().Equals(DialogResult.OK))
					{
						// The previous multi-selection row is dropped before a new one is
						// appended. Choosing an empty set leaves nothing selected.
						clearMultiSelection();
						if (selectionDialog.SelectedValues.Count == 0)
						{
							comboBox1.SelectedIndex = -1;
						}
						else
						{
							_selectedValue = null;
							_selectedValues = selectionDialog.SelectedValues;
							if (!comboBox1.Items.Contains(selectionDialog.SelectedText))
							{
								_comboBoxValues.Add(_selectedValues);
								comboBox1.Items.Add(selectionDialog.SelectedText);
							}
							// Selecting the appended row re-enters this handler, which stores the
							// list from _comboBoxValues into _selectedValues.
							comboBox1.SelectedItem = selectionDialog.SelectedText;
						}
					}
					else
					{
						comboBox1.SelectedIndex = -1;
					}
					if (_selectedIndexChanged != null)
					{
						_selectedIndexChanged.Invoke(this, EventArgs.Empty);
					}
					return;
				}
				var values = _comboBoxValues[comboBox1.SelectedIndex];
				// A list value means a multi-selection row was picked. Any other value is a single
				// selection.
				if (values is IList<object>)
				{
					_selectedValues = (IList<object>)values;
					_selectedValue = null;
				}
				else
				{
					_selectedValues = null;
					_selectedValue = values;
				}
			}
			if (_selectedIndexChanged != null)
			{
				_selectedIndexChanged.Invoke(this, EventArgs.Empty);
			}
		}

		private void comboBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// Delete assigns an empty list through SelectedValues, which drops any
				// multi-selection row and rebuilds the selection from an empty set.
				SelectedValues = new List<object>();
			}
		}
		#endregion

		/// <summary>
		/// Search the combo box for an item matching the parameter and set it
		/// 
		/// Will only work for single select values
		/// </summary>
		/// <param name="item">Item to select</param>
		public void SetSelectedItem(object item)
		{
			// Uses object.Equals and stops at the first match. With no match the selection is left
			// unchanged. A null item matches the multi-select row at index 0 when that row exists,
			// and selecting it opens the dialog.
			for (int itemInList = 0; itemInList < _comboBoxValues.Count; itemInList++)
			{
				if (object.Equals(_comboBoxValues[itemInList], item))
				{
					comboBox1.SelectedIndex = itemInList;
					break;
				}
			}
		}

		#region ISupportInitialize Members

		public void BeginInit()
		{
			_initializing = true;
		}

		public void EndInit()
		{
			_initializing = false;
			// Performs the single load deferred since BeginInit, using whatever properties were
			// set in between.
			loadComboBox();
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label1;

		protected override void Dispose(bool disposing)
		{
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// label1 is not used as a visible caption here. Its text serves as the display text for
        /// the multi-select row in loadComboBox.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnumComboBox));
            comboBox1 = new System.Windows.Forms.ComboBox();
            label1 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // comboBox1
            // 
            resources.ApplyResources(comboBox1, "comboBox1");
            comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Name = "comboBox1";
            comboBox1.SelectedIndexChanged += comboBox1_SelectedIndexChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // EnumComboBox
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(comboBox1);
            Controls.Add(label1);
            Name = "EnumComboBox";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
	}
}
