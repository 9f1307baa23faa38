/*
 * A dialog that asks whether a project item should be saved in the project or in a shared, global
 * location. Each of the two buttons records its SaveLocation, sets the result to OK and closes the
 * dialog; the caller then reads SaveLocation and the two check boxes. The window's class style
 * disables the close button. Ticking "never show again" also ticks and locks "do this for all", so
 * a caller that sees NeverShowAgainChecked as true also sees SameOperationChecked as true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	/// <summary>
	/// Dialog för att spara projektilmallningar och översättningsfiler antingen i projektet eller i ett gemensamt projekt.
	/// </summary>
	public class SaveInProjectOrCommonDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds the type's default value unless one of the two buttons was clicked.
		/// </summary>
		private SaveLocation _saveLocation;

		/// <summary>
		/// The Win32 class style CS_NOCLOSE, which disables the title-bar close button and the
		/// Close item of the window menu.
		/// </summary>
		private const int CP_NOCLOSE_BUTTON = 0x200;

		/// <summary>
		/// Konstruerar en dialog för att spara projektilmallningar och översättningsfiler antingen i projektet eller i ett gemensamt projekt.
		/// </summary>
		/// <param name="item">Given instans av en projektilmall eller översättningsfil</param>
		/// <param name="sameOperationChecked">Flagga om alla framtida operationer av samma slag skall utföras på samma sätt</param>
		public SaveInProjectOrCommonDialog(IProjectItem item, bool sameOperationChecked = false)
		{
			this.InitializeComponent();

			// Lets the caller carry over the previous answer to the "do this for all" box.
			this._doThisForAllCheckBox.Checked = sameOperationChecked;

			// The resource format string receives the item's type name in lower case and the
			// item's ToString text; for example, an item of type ForestTemplate appears as
			// "foresttemplate".
			this.label1.Text = string.Format(Resource1.SaveInProjectOrCommonDialog_SaveInProjectOrCommonDialog_Save_text,
				item.GetType().Name.ToLower(),
				item.ToString());
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams parameter = base.CreateParams;

				// The style is combined with OR so the base class styles are kept.
				parameter.ClassStyle = parameter.ClassStyle | CP_NOCLOSE_BUTTON;

				return parameter;
			}
		}

		public bool SameOperationChecked
		{
			get
			{
				return this._doThisForAllCheckBox.Checked;
			}
		}

		/// <summary>
		/// Returnerar värdet för checkboxen som anger om ett meddelande inte skall visas igen
		/// </summary>
		public bool NeverShowAgainChecked
		{
			get
			{
				return this._neverShowAgainCheckbox.Checked;
			}
		}

		/// <summary>
		/// Val av plats
		/// </summary>
		public SaveLocation SaveLocation
		{
			get
			{
				return this._saveLocation;
			}
		}

		#region Events
		private void _projectDirectoryButton_Click(object sender, System.EventArgs e)
		{
			this._saveLocation = SaveLocation.Project;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void _globalDirectoryButton_Click(object sender, System.EventArgs e)
		{
			this._saveLocation = SaveLocation.Global;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#endregion

		private void _neverShowAgainCheckbox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unticking only re-enables the other box and leaves it ticked.
			if(this._neverShowAgainCheckbox.Checked)
			{
				this._doThisForAllCheckBox.Checked = true;
				this._doThisForAllCheckBox.Enabled = false;
			}
			else
			{
				this._doThisForAllCheckBox.Enabled = true;
			}
		}

		#region Windows Form Designer
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveInProjectOrCommonDialog));
			this._globalDirectoryButton = new System.Windows.Forms.Button();
			this._projectDirectoryButton = new System.Windows.Forms.Button();
			this._doThisForAllCheckBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this._neverShowAgainCheckbox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// _globalDirectoryButton
			// 
			resources.ApplyResources(this._globalDirectoryButton, "_globalDirectoryButton");
			this._globalDirectoryButton.Name = "_globalDirectoryButton";
			this._globalDirectoryButton.UseVisualStyleBackColor = true;
			this._globalDirectoryButton.Click += new System.EventHandler(this._globalDirectoryButton_Click);
			// 
			// _projectDirectoryButton
			// 
			resources.ApplyResources(this._projectDirectoryButton, "_projectDirectoryButton");
			this._projectDirectoryButton.Name = "_projectDirectoryButton";
			this._projectDirectoryButton.UseVisualStyleBackColor = true;
			this._projectDirectoryButton.Click += new System.EventHandler(this._projectDirectoryButton_Click);
			// 
			// _doThisForAllCheckBox
			// 
			resources.ApplyResources(this._doThisForAllCheckBox, "_doThisForAllCheckBox");
			this._doThisForAllCheckBox.Name = "_doThisForAllCheckBox";
			this._doThisForAllCheckBox.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// _neverShowAgainCheckbox
			// 
			resources.ApplyResources(this._neverShowAgainCheckbox, "_neverShowAgainCheckbox");
			this._neverShowAgainCheckbox.Name = "_neverShowAgainCheckbox";
			this._neverShowAgainCheckbox.UseVisualStyleBackColor = true;
			this._neverShowAgainCheckbox.CheckedChanged += new System.EventHandler(this._neverShowAgainCheckbox_CheckedChanged);
			// 
			// SaveInProjectOrCommonDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._neverShowAgainCheckbox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._doThisForAllCheckBox);
			this.Controls.Add(this._projectDirectoryButton);
			this.Controls.Add(this._globalDirectoryButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveInProjectOrCommonDialog";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Member variables
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button _globalDirectoryButton;
		private System.Windows.Forms.Button _projectDirectoryButton;
		private System.Windows.Forms.CheckBox _doThisForAllCheckBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox _neverShowAgainCheckbox;
		#endregion
	}
}
