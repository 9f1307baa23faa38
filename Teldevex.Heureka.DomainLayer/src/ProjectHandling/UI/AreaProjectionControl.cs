/*
 * Collects the settings for projecting an area: a target date, whether to copy maps and remove
 * overstorey, and an optional CSV path chosen through a file dialog. The host reads these settings
 * back through the properties and listens to DateChanged, which passes on the picker's
 * ValueChanged. GetProposalsPerTreatmentUnits reads the path at call time and turns the file into
 * proposals per treatment unit, using the active project's forest database.
 */
namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI;

public class AreaProjectionControl : System.Windows.Forms.UserControl
{
    /// <summary>
    /// Raised with the date picker as sender whenever its value changes after construction.
    /// </summary>
    public event System.EventHandler DateChanged;

    public System.DateTime MinDate
    {
        get { return _dateTimePicker.MinDate; }
        set { _dateTimePicker.MinDate = value; }
    }

    public System.DateTime ProjectionDate
    {
        get { return _dateTimePicker.Value; }
        set { _dateTimePicker.Value = value; }
    }

    public bool CopyMaps
    {
        get { return _copyMapCheckBox.Checked; }
        set { _copyMapCheckBox.Checked = value; }
    }

    public bool RemoveOverstorey
    {
        get { return _removeOverstoreyCheckBox.Checked; }
        set { _removeOverstoreyCheckBox.Checked = value; }
    }

    public string TreatmentReportFilePath
    {
        get { return _treatmentReport.Text; }
        set { _treatmentReport.Text = value; }
    }

    /// <summary>
    /// Returns null unless the path is non-blank, names an existing file, and the active project
    /// has an AnalysisArea with a ForestDb. Otherwise a new importer is built on every call, so
    /// nothing is cached between calls.
    /// </summary>
    public System.Collections.Generic.IDictionary<System.Guid, Teldevex.Heureka.DomainLayer.Forest.TreatmentProposalCollection> GetProposalsPerTreatmentUnits(System.Guid rootArea)
    {
        if (!string.IsNullOrWhiteSpace(TreatmentReportFilePath) && System.IO.File.Exists(TreatmentReportFilePath))
        {
            Teldevex.Heureka.BaseLayer.Projects.IProject project = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.Projects.IProjectService>.Get().ActiveProject;
            if (project?.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>()?.ForestDb == null)
            {
                return null;
            }
            var importer = new Teldevex.Heureka.DomainLayer.Import.StandRegister.TreatmentProposalImporter(
                TreatmentReportFilePath,
                rootArea,
                project.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>().ForestDb,
                System.DateTime.Now,
                string.Empty
            );
            return importer.GetProposals();
        }
        return null;
    }

    public AreaProjectionControl()
    {
        InitializeComponent();
        // Set before ValueChanged is hooked, so this first value never raises DateChanged.
        _dateTimePicker.Value = System.DateTime.Now;
        _dateTimePicker.ValueChanged += onDateChanged;
    }

    private void onDateChanged(object sender, System.EventArgs e)
    {
        DateChanged?.Invoke(sender, e);
    }

    private void _browseReportFile_Click(object sender, System.EventArgs e)
    {
        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
        {
            openFileDialog.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            // The process's current directory is restored after the dialog closes, and the text
            // box changes only when the user confirms with OK.
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _treatmentReport.Text = openFileDialog.FileName;
            }
        }
    }
    /// <summary>
    /// Disposing components also disposes toolTip1, because toolTip1 was created inside that
    /// container.
    /// </summary>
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
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Teldevex.Heureka.DomainLayer.ProjectHandling.UI.AreaProjectionControl));
        _copyMapCheckBox = new System.Windows.Forms.CheckBox();
        _browseReportFile = new System.Windows.Forms.Button();
        _treatmentReport = new System.Windows.Forms.TextBox();
        label4 = new System.Windows.Forms.Label();
        _dateTimePicker = new System.Windows.Forms.DateTimePicker();
        label2 = new System.Windows.Forms.Label();
        toolTip1 = new System.Windows.Forms.ToolTip(components);
        _removeOverstoreyCheckBox = new System.Windows.Forms.CheckBox();
        SuspendLayout();
        // 
        // _copyMapCheckBox
        // 
        resources.ApplyResources(_copyMapCheckBox, "_copyMapCheckBox");
        _copyMapCheckBox.Checked = true;
        _copyMapCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        _copyMapCheckBox.Name = "_copyMapCheckBox";
        _copyMapCheckBox.UseVisualStyleBackColor = true;
        // 
        // _browseReportFile
        // 
        resources.ApplyResources(_browseReportFile, "_browseReportFile");
        _browseReportFile.Name = "_browseReportFile";
        _browseReportFile.UseVisualStyleBackColor = true;
        _browseReportFile.Click += _browseReportFile_Click;
        // 
        // _treatmentReport
        // 
        resources.ApplyResources(_treatmentReport, "_treatmentReport");
        _treatmentReport.Name = "_treatmentReport";
        // 
        // label4
        // 
        resources.ApplyResources(label4, "label4");
        label4.Name = "label4";
        toolTip1.SetToolTip(label4, resources.GetString("label4.ToolTip"));
        // 
        // _dateTimePicker
        // 
        resources.ApplyResources(_dateTimePicker, "_dateTimePicker");
        _dateTimePicker.Name = "_dateTimePicker";
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // _removeOverstoreyCheckBox
        // 
        resources.ApplyResources(_removeOverstoreyCheckBox, "_removeOverstoreyCheckBox");
        _removeOverstoreyCheckBox.Name = "_removeOverstoreyCheckBox";
        _removeOverstoreyCheckBox.UseVisualStyleBackColor = true;
        // 
        // AreaProjectionControl
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(_removeOverstoreyCheckBox);
        Controls.Add(_copyMapCheckBox);
        Controls.Add(_browseReportFile);
        Controls.Add(_treatmentReport);
        Controls.Add(label4);
        Controls.Add(_dateTimePicker);
        Controls.Add(label2);
        Name = "AreaProjectionControl";
        ResumeLayout(false);
        PerformLayout();

    }

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.CheckBox _copyMapCheckBox;
    private System.Windows.Forms.Button _browseReportFile;
    private System.Windows.Forms.TextBox _treatmentReport;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.DateTimePicker _dateTimePicker;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.CheckBox _removeOverstoreyCheckBox;
}
