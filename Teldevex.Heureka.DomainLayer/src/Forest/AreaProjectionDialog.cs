/*
 * Shows a modal dialog for projecting one area to a chosen date and exposes the choices of the
 * embedded AreaProjectionControl through read-only properties that callers read after the dialog
 * closes. The constructor sets the earliest allowed projection date from the area's treatment unit
 * inventory dates and fills the name box with a generated name. The generated name follows each
 * date change until the user edits the box or SetAreaName is called, and _userSetAreaName records
 * which of these holds.
 */
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	public class AreaProjectionDialog : HeurekaForm
	{
		private Area _area;
		/// <summary>
		/// Becomes true once the name comes from the user or from SetAreaName, and from then on
		/// date changes no longer rewrite the name.
		/// </summary>
		private bool _userSetAreaName;

		private IContainer components;
		private Label _areaTitle;
		private Label label3;
		private TextBox _areaName;
		private Panel panel2;
		private Button okButton;
		private Button cancelButton;
		private AreaProjectionControl _areaProjectionControl;

		public DateTime ProjectionDate
		{
			get { return _areaProjectionControl.ProjectionDate; }
		}

		public DateTime MinDate
		{
			get { return _areaProjectionControl.MinDate; }
			set { _areaProjectionControl.MinDate = value; }
		}

		public string ProjectionName
		{
			get { return _areaName.Text; }
		}

		public string TreatmentReportFilePath
		{
			get { return _areaProjectionControl.TreatmentReportFilePath; }
		}

		public bool CopyMaps
		{
			get { return _areaProjectionControl.CopyMaps; }
		}

		public bool RemoveOverstorey
        {
			get { return _areaProjectionControl.RemoveOverstorey; }
        }

        public AreaProjectionDialog(Area area)
		{
			InitializeComponent();

			_area = area;
			// The earliest allowed projection is the day after the earliest inventory date among
			// the treatment units. Enumerable.Min throws InvalidOperationException when
			// AllTreatmentUnitInfos is empty.
			DateTime minTreatmentUnitInventoryDate = area.AllTreatmentUnitInfos.Min(x => x.Date).AddDays(1);
			MinDate = minTreatmentUnitInventoryDate;
			// AddDays(-1) takes back the extra day, so the title shows the inventory date itself
			// rather than the minimum projection date.
			_areaTitle.Text = string.Format(Resources.AreaProjectionDialog_AreaProjectionDialog__0___Inventory_date___1__, area.Description, minTreatmentUnitInventoryDate.AddDays(-1).ToShortDateString());
			_areaProjectionControl.DateChanged += (o, e) =>
			{
				if (!_userSetAreaName)
				{
					this.updateAreaNameText();
                }
			};

            // The first name is set through updateAreaNameText, which attaches onTextChanged only
            // after it writes the text, so this initial fill does not count as a user edit.
            this.updateAreaNameText();
        }

		public void SetAreaName(string text)
		{
			_areaName.Text = text;
			_userSetAreaName = true;
		}

        private void updateAreaNameText()
        {
			// Detaching before the programmatic write keeps onTextChanged from marking the
			// generated name as user-set, and the handler is attached again after the write.
			_areaName.TextChanged -= this.onTextChanged;
			string text = string.Format(Resources.AreaProjectionDialog_updateAreaNameText__0___Projected_to__1__, _area.Description, _areaProjectionControl.ProjectionDate.ToShortDateString());
            // When the formatted resource text is longer than 50 characters, the shorter
            // "description (date)" form is used instead. That form can still be longer than 50
            // characters if the description itself is long.
            if (text.Length > 50)
            {
				text = _area.Description + " (" + _areaProjectionControl.ProjectionDate.ToShortDateString() + ")";
			}
			_areaName.Text = text;
			_areaName.TextChanged += this.onTextChanged;
		}

        private void onTextChanged(object sender, EventArgs e)
        {
			_userSetAreaName = true;
		}

		public IDictionary<Guid, TreatmentProposalCollection> GetProposalsPerTreatmentUnits()
		{
			return _areaProjectionControl.GetProposalsPerTreatmentUnits(_area.AreaGuid);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AreaProjectionDialog));
			this._areaTitle = new Label();
			this.label3 = new Label();
			this._areaName = new TextBox();
			this.panel2 = new Panel();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this._areaProjectionControl = new AreaProjectionControl();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// _areaTitle
			// 
			resources.ApplyResources(this._areaTitle, "_areaTitle");
			this._areaTitle.Name = "_areaTitle";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// _areaName
			// 
			resources.ApplyResources(this._areaName, "_areaName");
			this._areaName.Name = "_areaName";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.okButton);
			this.panel2.Controls.Add(this.cancelButton);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// _areaProjectionControl
			// 
			this._areaProjectionControl.CopyMaps = true;
			resources.ApplyResources(this._areaProjectionControl, "_areaProjectionControl");
			this._areaProjectionControl.MinDate = new DateTime(1753, 1, 1, 0, 0, 0, 0);
			this._areaProjectionControl.Name = "_areaProjectionControl";
			this._areaProjectionControl.ProjectionDate = new DateTime(2019, 9, 26, 16, 56, 9, 230);
			this._areaProjectionControl.RemoveOverstorey = false;
			this._areaProjectionControl.TreatmentReportFilePath = "";
			// 
			// AreaProjectionDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this._areaProjectionControl);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this._areaName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this._areaTitle);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Name = "AreaProjectionDialog";
			this.Style = VisualStyle.Plain;
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
