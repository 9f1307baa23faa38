/*
 * Lists every settings category and fills the right-hand panel with the editor control of the
 * selected one. Switching categories and pressing OK both first validate every category in the
 * list, not just the visible one; a failure either restores the previous selection or keeps the
 * dialog open. Cached editor controls are cleared both when the dialog opens and when it closes.
 * Saving and the close notification both go through AppSettingsManager.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
    public class AppSettingsDialog : HeurekaForm
	{
		System.ComponentModel.IContainer components;
		System.Windows.Forms.Panel _categoryPanel;
		System.Windows.Forms.Panel _controlsPanel;
		System.Windows.Forms.Button _okButton;
		System.Windows.Forms.Button _cancelButton;
		System.Windows.Forms.ErrorProvider errorProvider1;
		System.Windows.Forms.ListBox _categoryList;
		/// <summary>
		/// Index of the last category that passed validation and was loaded; -1 until the first
		/// load. A failed switch rolls the list back to it.
		/// </summary>
		int _selectedIndex = -1;

		public AppSettingsDialog()
		{
			InitializeComponent();
			clearAllCachedControls();
			loadSettingsCategories();
			if (_categoryList.Items.Count > 0)
				_categoryList.SelectedIndices.Add(0);
		}


		/// <summary>
		/// Matches by exact runtime type, so a subclass of pageType is not selected; if nothing
		/// matches, the cleared selection leaves the panel empty.
		/// </summary>
		public AppSettingsDialog(Type pageType)
			: this()
		{
			_categoryList.SelectedItems.Clear();
			var items = AppSettingsManager.GetSettingsList();
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].GetType() == pageType)
				{
					_categoryList.SelectedIndices.Add(i);
					return;
				}
			}
		}

		void loadSettingsCategories()
		{
			var categories = AppSettingsManager.GetSettingsList();

			var general = categories.FirstOrDefault(c => c is GeneralAppSettings);
			if (general != null)
			{
				categories.Remove(general);
				categories.Insert(0, general);
			}

			_categoryList.DataSource = categories;
		}


		/// <summary>
		/// Nothing is saved and the dialog stays open unless every category reports valid.
		/// </summary>
		void _okButton_Click(object sender, System.EventArgs e)
		{
			if (!checkComponentValidity())
				return;
			AppSettingsManager.SaveSettings();
			DialogResult = DialogResult.OK;
			Close();
		}

		void _cancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		void _categoryList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The handler is detached while the old index is restored, so the rollback doesn't
			// re-enter this method and validate again.
			if (!checkComponentValidity())
			{
				stopListeningListChange();
				_categoryList.SelectedIndex = _selectedIndex;
				startListeningListChange();
				return;
			}
			AppSettingsCategory item = _categoryList.SelectedIndex == -1 ? null : _categoryList.SelectedItem as AppSettingsCategory;
			loadCategory(item);
			// Recorded only after a successful load, so a rollback always returns to a category
			// that was shown.
			_selectedIndex = _categoryList.SelectedIndex;
		}

		private void loadCategory(AppSettingsCategory cat)
		{
			// The previous editor is only removed from the panel here, not disposed.
			_categoryPanel.Controls.Clear();
			if (cat == null)
				return;
			var control = cat.GetControl();
			if (control == null)
				return; // some error occured
			control.Dock = DockStyle.Fill;
			_categoryPanel.Controls.Add(control);
		}

		void stopListeningListChange()
		{
			_categoryList.SelectedIndexChanged -= _categoryList_SelectedIndexChanged;
		}

		void startListeningListChange()
		{
			_categoryList.SelectedIndexChanged += _categoryList_SelectedIndexChanged;
		}

		/// <summary>
		/// The &amp;= keeps calling IsValid on every category even after a failure; for valid,
		/// invalid, valid the result is true &amp; false &amp; true = false.
		/// </summary>
		bool checkComponentValidity()
		{
			var result = true;
			foreach (AppSettingsCategory item in _categoryList.Items)
			{
				if (item == null)
					continue;
				var valid = item.IsValid();
				result &= valid;
			}
			return result;

		}

		/// <summary>
		/// Runs however the dialog closes: OK, Cancel or the window's close box.
		/// </summary>
		void AppSettingsDialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			clearAllCachedControls();
			AppSettingsManager.DialogClosed();
		}

		private static void clearAllCachedControls()
		{
			var cats = AppSettingsManager.GetSettingsList();
			foreach (var cat in cats)
				cat.ClearCachedControl();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (components != null)
					components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppSettingsDialog));
			this._categoryPanel = new System.Windows.Forms.Panel();
			this._controlsPanel = new System.Windows.Forms.Panel();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this._categoryList = new System.Windows.Forms.ListBox();
			this._controlsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// _categoryPanel
			// 
			resources.ApplyResources(this._categoryPanel, "_categoryPanel");
			this.errorProvider1.SetError(this._categoryPanel, resources.GetString("_categoryPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._categoryPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_categoryPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._categoryPanel, ((int)(resources.GetObject("_categoryPanel.IconPadding"))));
			this._categoryPanel.Name = "_categoryPanel";
			// 
			// _controlsPanel
			// 
			resources.ApplyResources(this._controlsPanel, "_controlsPanel");
			this._controlsPanel.Controls.Add(this._okButton);
			this._controlsPanel.Controls.Add(this._cancelButton);
			this.errorProvider1.SetError(this._controlsPanel, resources.GetString("_controlsPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._controlsPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_controlsPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._controlsPanel, ((int)(resources.GetObject("_controlsPanel.IconPadding"))));
			this._controlsPanel.Name = "_controlsPanel";
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this.errorProvider1.SetError(this._okButton, resources.GetString("_okButton.Error"));
			this.errorProvider1.SetIconAlignment(this._okButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_okButton.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._okButton, ((int)(resources.GetObject("_okButton.IconPadding"))));
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this.errorProvider1.SetError(this._cancelButton, resources.GetString("_cancelButton.Error"));
			this.errorProvider1.SetIconAlignment(this._cancelButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_cancelButton.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._cancelButton, ((int)(resources.GetObject("_cancelButton.IconPadding"))));
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			resources.ApplyResources(this.errorProvider1, "errorProvider1");
			// 
			// _categoryList
			// 
			resources.ApplyResources(this._categoryList, "_categoryList");
			this.errorProvider1.SetError(this._categoryList, resources.GetString("_categoryList.Error"));
			this._categoryList.FormattingEnabled = true;
			this.errorProvider1.SetIconAlignment(this._categoryList, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_categoryList.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._categoryList, ((int)(resources.GetObject("_categoryList.IconPadding"))));
			this._categoryList.Name = "_categoryList";
			this._categoryList.SelectedIndexChanged += new System.EventHandler(this._categoryList_SelectedIndexChanged);
			// 
			// AppSettingsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._categoryList);
			this.Controls.Add(this._categoryPanel);
			this.Controls.Add(this._controlsPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AppSettingsDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AppSettingsDialog_FormClosed);
			this._controlsPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

    }
}
