/*
 * Loads the active project's user result definition into the embedded control, using an empty
 * definition when the project has none. On OK it reads the edited definition back, shows the
 * control's error message and stays open if that fails, and otherwise publishes it to
 * UserResultData and stores it in the project.
 */
namespace Teldevex.Heureka.DomainLayer.UserDefined.UI {
	using System.Windows.Forms;
	using System.ComponentModel;

	using Teldevex.Heureka.BaseLayer.HeurekaForms;
	using Teldevex.Heureka.BaseLayer.Projects;
	using Teldevex.Heureka.BaseLayer.Services;

	public class UserResultDialog : HeurekaForm {
		private Button _cancelButton;
		private Button _okButton;
		private Panel panel1;
		private UserResultControl userResultControl1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private UserResultDefinition _userResults;  // current user result definition
		private readonly bool _foundInProject;

		public UserResultDialog() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Without a loaded project service the dialog stops here, leaving the control without
			// a definition and _foundInProject false.
			if(!ServiceManager.Instance.IsServiceLoaded<IProjectService>()) {
				return;
			}

			IProject project = Service<IProjectService>.Get().ActiveProject;
			_userResults = project.GetItem<UserResultDefinition>();
			if(_userResults==null) {
				_userResults = UserResultDefinition.Empty();
				_foundInProject = false;
			} else {
				// Records whether the project held a definition when the dialog opened, so OK
				// knows whether an existing item must be removed before adding.
				_foundInProject = true;
			}

			this.userResultControl1.SetUserResultDefinition(_userResults);
		}

		private void _okButton_Click(object sender, System.EventArgs e) {
			string errMsg;
			if (!this.userResultControl1.GetUserResultDefinition(out _userResults,out errMsg)) {
				MessageBox.Show(errMsg,Application.ProductName,MessageBoxButtons.OK,MessageBoxIcon.Hand);
				return;
			}
			UserResultData.SetDefinition(_userResults);
			IProject project = Service<IProjectService>.Get().ActiveProject;
			if(_foundInProject) {
				project.RemoveItem(_userResults);
			}
			project.AddItem(_userResults);
			// For a modal dialog, setting DialogResult closes the form and returns OK to the
			// caller.
			this.DialogResult = DialogResult.OK;
		}

		private void _cancelButton_Click(object sender, System.EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserResultDialog));
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.userResultControl1 = new Teldevex.Heureka.DomainLayer.UserDefined.UI.UserResultControl();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this._okButton);
			this.panel1.Controls.Add(this._cancelButton);
			this.panel1.Name = "panel1";
			// 
			// userResultControl1
			// 
			resources.ApplyResources(this.userResultControl1, "userResultControl1");
			this.userResultControl1.Name = "userResultControl1";
			// 
			// UserResultDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this.userResultControl1);
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserResultDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2003;
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
