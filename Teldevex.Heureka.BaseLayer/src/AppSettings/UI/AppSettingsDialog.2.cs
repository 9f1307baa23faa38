/*
 * Shows all settings categories in a list, with GeneralAppSettings first, and puts the selected
 * category's control into the category panel. Both switching category and pressing OK are refused
 * while any category reports invalid input. OK then saves all categories through
 * AppSettingsManager, while Cancel closes without saving. Cached category controls are cleared
 * when the dialog opens and again when it closes, and closing notifies AppSettingsManager
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	public partial class AppSettingsDialog : HeurekaForms.HeurekaForm
	{
		private int _selectedIndex = -1;

		public AppSettingsDialog()
		{
			InitializeComponent();

			clearAllCachedControls();

			loadSettingsCategories();

			if (_categoryList.Items.Count > 0)
			{
				// Selecting the first item raises SelectedIndexChanged, which loads that
				// category's control.
				_categoryList.SelectedIndices.Add(0);
			}
		}

		public AppSettingsDialog(Type pageType) : this()
		{
			_categoryList.SelectedItems.Clear();

			for (int i = 0; i < _categoryList.Items.Count; i++)
			{
				// Matches the exact runtime type, so a subclass of pageType does not match; with
				// no match, nothing is selected.
				if (_categoryList.Items[i].GetType() == pageType)
				{
					_categoryList.SelectedIndices.Add(i);
					break;
				}
			}
		}

		#region private methods

		private void loadSettingsCategories()
		{
			IList<AppSettingsCategory> categories = AppSettingsManager.GetSettingsList();

			AppSettingsCategory general = categories.FirstOrDefault(c => c is GeneralAppSettings);
			if (general != null)
			{
				// The list from GetSettingsList is a fresh copy, so moving the general category
				// here leaves the manager's order intact.
				categories.Remove(general);
				categories.Insert(0, general);				
			}

			_categoryList.DataSource = categories;
		}

		#region handling events
		private void _okButton_Click(object sender, EventArgs e)
		{
			// Invalid input keeps the dialog open; each category has already marked its own
			// invalid panels.
			if (!checkComponentValidity())
			{
				return;
			}

			//all is okay - save the settings and close
			AppSettingsManager.SaveSettings();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			// Nothing is saved; for AppSettingsCategorySimple, panel values reach the properties
			// only in Save, so the properties keep their previous values.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void _categoryList_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!checkComponentValidity())
			{
				// The handler is detached while the previous selection is restored, because
				// setting SelectedIndex would otherwise re-enter this method and validate again.
				stopListeningListChange();
				_categoryList.SelectedIndex = _selectedIndex;
				startListeningListChange();
				return;
			}

			// An index of -1 means nothing is selected, which only clears the category panel.
			AppSettingsCategory cat = _categoryList.SelectedIndex == -1 ? null : _categoryList.SelectedItem as AppSettingsCategory;
			loadCategory(cat);

			_selectedIndex = _categoryList.SelectedIndex;
		}
		#endregion

		private void loadCategory(AppSettingsCategory cat)
		{
			_categoryPanel.Controls.Clear();
			if (cat == null)
			{
				return;
			}

			Control control = cat.GetControl();
			if (control == null)
			{
				return;
			}

			control.Dock = DockStyle.Fill;
			_categoryPanel.Controls.Add(control);
		}

		private void stopListeningListChange()
		{
			_categoryList.SelectedIndexChanged -= _categoryList_SelectedIndexChanged;
		}

		private void startListeningListChange()
		{
			_categoryList.SelectedIndexChanged += _categoryList_SelectedIndexChanged;
		}

		private bool checkComponentValidity()
		{
			bool valid = true;
			// Every category is checked, not only the one shown, and &= keeps any IsValid call
			// from being skipped after a failure.
			foreach (AppSettingsCategory cat in _categoryList.Items)
			{
				if (cat == null)
				{
					continue;
				}

				bool catValid = cat.IsValid();
				valid &= catValid;
			}

			return valid;
		}

		private void AppSettingsDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			//not in dispose because it would run the panel code even out of the test plugin
			clearAllCachedControls();
			// Subscribers to AppSettingsDialogClosed are told after the controls are cleared,
			// whether the dialog was confirmed or cancelled.
			AppSettingsManager.DialogClosed();
		}

		private static void clearAllCachedControls()
		{
			foreach (AppSettingsCategory cat in AppSettingsManager.GetSettingsList())
			{
				cat.ClearCachedControl();
			}
		}
		#endregion
	}
}
