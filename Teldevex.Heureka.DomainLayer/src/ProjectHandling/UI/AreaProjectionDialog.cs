/*
 * Shows the projection settings for one area and proposes a name for the projected copy, built
 * from the area description and the chosen date. The name follows date changes until the user
 * edits the text box or SetAreaName is called; either one sets a flag that stops automatic
 * renaming. The earliest allowed date is one day after the earliest treatment-unit date. Proposals
 * are read through the embedded control using the area's Guid.
 */
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI;

public class AreaProjectionDialog : Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaForm
{
    public System.DateTime ProjectionDate { get { return _areaProjectionControl.ProjectionDate; } }
    public System.DateTime MinDate
    {
        get { return _areaProjectionControl.MinDate; }
        set { _areaProjectionControl.MinDate = value; }
    }
    public string ProjectionName { get { return _areaName.Text; } }

    public string TreatmentReportFilePath { get { return _areaProjectionControl.TreatmentReportFilePath; } }

    public bool CopyMaps { get { return _areaProjectionControl.CopyMaps; } }
    public bool RemoveOverstorey { get { return _areaProjectionControl.RemoveOverstorey; } }

    private Teldevex.Heureka.DomainLayer.Forest.Area _area;
    private bool _userSetAreaName = false;

    public AreaProjectionDialog(Teldevex.Heureka.DomainLayer.Forest.Area area)
    {
        InitializeComponent();
        _area = area;

        // The area needs at least one treatment unit info, since Min throws on an empty sequence.
        // The value is the earliest date plus one day.
        System.DateTime maxDate = area.AllTreatmentUnitInfos.Min(x => x.Date).AddDays(1);
        MinDate = maxDate;
        _areaTitle.Text = System.String.Format(
            Teldevex.Heureka.DomainLayer.Properties.Resources.AreaProjectionDialog_AreaProjectionDialog__0___Inventory_date___1__,
            area.Description,
            maxDate.AddDays(-1).ToShortDateString()
        );

        // Hooked after MinDate is set; the explicit call below produces the first name.
        _areaProjectionControl.DateChanged += (o, e) =>
        {
            if (!_userSetAreaName)
                updateAreaNameText();
        };

        updateAreaNameText();
    }

    public void SetAreaName(string text)
    {
        _areaName.Text = text;
        _userSetAreaName = true;
    }

    private void updateAreaNameText()
    {
        // Detached while this method writes the text, so a programmatic update is not taken as a
        // user edit. On the first call nothing is attached, and the removal does nothing.
        _areaName.TextChanged -= onTextChanged;

        string name = System.String.Format(
            Teldevex.Heureka.DomainLayer.Properties.Resources.AreaProjectionDialog_updateAreaNameText__0___Projected_to__1__,
            _area.Description,
            _areaProjectionControl.ProjectionDate.ToShortDateString()
        );

        // Names longer than 50 characters fall back to the shorter form "Description (date)". That
        // form can still exceed 50 characters when the description is long.
        if (name.Length > 50)
        {
            name = _area.Description + " (" + _areaProjectionControl.ProjectionDate.ToShortDateString() + ")";
        }

        _areaName.Text = name;

        _areaName.TextChanged += onTextChanged;
    }

    private void onTextChanged(object sender, System.EventArgs e)
    {
        _userSetAreaName = true;
    }

    public System.Collections.Generic.IDictionary<System.Guid, Teldevex.Heureka.DomainLayer.Forest.TreatmentProposalCollection> GetProposalsPerTreatmentUnits()
    {
        return _areaProjectionControl.GetProposalsPerTreatmentUnits(_area.AreaGuid);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Teldevex.Heureka.DomainLayer.ProjectHandling.UI.AreaProjectionDialog));
        _areaTitle = new System.Windows.Forms.Label();
        label3 = new System.Windows.Forms.Label();
        _areaName = new System.Windows.Forms.TextBox();
        panel2 = new System.Windows.Forms.Panel();
        okButton = new System.Windows.Forms.Button();
        cancelButton = new System.Windows.Forms.Button();
        _areaProjectionControl = new Teldevex.Heureka.DomainLayer.ProjectHandling.UI.AreaProjectionControl();
        panel2.SuspendLayout();
        SuspendLayout();
        // 
        // _areaTitle
        // 
        resources.ApplyResources(_areaTitle, "_areaTitle");
        _areaTitle.Name = "_areaTitle";
        // 
        // label3
        // 
        resources.ApplyResources(label3, "label3");
        label3.Name = "label3";
        // 
        // _areaName
        // 
        resources.ApplyResources(_areaName, "_areaName");
        _areaName.Name = "_areaName";
        // 
        // panel2
        // 
        panel2.Controls.Add(okButton);
        panel2.Controls.Add(cancelButton);
        resources.ApplyResources(panel2, "panel2");
        panel2.Name = "panel2";
        // 
        // okButton
        // 
        resources.ApplyResources(okButton, "okButton");
        okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        okButton.Name = "okButton";
        okButton.UseVisualStyleBackColor = true;
        // 
        // cancelButton
        // 
        resources.ApplyResources(cancelButton, "cancelButton");
        cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        cancelButton.Name = "cancelButton";
        cancelButton.UseVisualStyleBackColor = true;
        //
        // _areaProjectionControl
        //
        _areaProjectionControl.CopyMaps = true;
        resources.ApplyResources(_areaProjectionControl, "_areaProjectionControl");
        _areaProjectionControl.MinDate = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
        _areaProjectionControl.Name = "_areaProjectionControl";
        _areaProjectionControl.ProjectionDate = new System.DateTime(2019, 9, 26, 16, 56, 9, 230);
        _areaProjectionControl.RemoveOverstorey = false;
        _areaProjectionControl.TreatmentReportFilePath = "";

        // 
        // AreaProjectionDialog
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(_areaProjectionControl);
        Controls.Add(panel2);
        Controls.Add(_areaName);
        Controls.Add(label3);
        Controls.Add(_areaTitle);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        Name = "AreaProjectionDialog";
        Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Black;
        panel2.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();

    }

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label _areaTitle;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox _areaName;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private Teldevex.Heureka.DomainLayer.ProjectHandling.UI.AreaProjectionControl _areaProjectionControl;
}
