/*
 * A WinForms control that gathers options for projecting an area: a projection date, whether to
 * copy maps, whether to remove overstorey, and an optional CSV treatment report path. Each option
 * is a property backed by a child control. Date changes are raised again as DateChanged, and the
 * report file is turned into treatment proposals on request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI {
  public partial class AreaProjectionControl : UserControl {
    public AreaProjectionControl() {
      InitializeComponent();
      // The date is set before the handler is attached, so this initial value does not raise
      // DateChanged.
      _dateTimePicker.Value = DateTime.Now;
      _dateTimePicker.ValueChanged += onDateChanged;
    }
    void onDateChanged(object sender, EventArgs e) {
      if (DateChanged != null)
        DateChanged(sender, e);
    }
    public DateTime MinDate {
      get { return _dateTimePicker.MinDate; }
      set { _dateTimePicker.MinDate = value; }
    }
    public DateTime ProjectionDate {
      get { return _dateTimePicker.Value; }
      // The picker raises an exception for a value outside its MinDate–MaxDate range.
      set { _dateTimePicker.Value = value; }
    }
    public bool CopyMaps {
      get { return _copyMapCheckBox.Checked; }
      set { _copyMapCheckBox.Checked = value; }
    }
    public bool RemoveOverstorey {
      get { return _removeOverstoreyCheckBox.Checked; }
      set { _removeOverstoreyCheckBox.Checked = value; }
    }
    public string TreatmentReportFilePath {
      get { return _treatmentReport.Text; }
      set { _treatmentReport.Text = value; }
    }

    public event EventHandler DateChanged;

    /// <summary>
    /// Returns null when the path is blank, the file is missing, there is no active project, or the
    /// project has no analysis area with a forest database. Otherwise it imports the report against
    /// the given root area with the current time.
    /// </summary>
    public IDictionary<Guid, TreatmentProposalCollection> GetProposalsPerTreatmentUnits(Guid rootArea) {
      if (!String.IsNullOrWhiteSpace(TreatmentReportFilePath) && File.Exists(TreatmentReportFilePath)) {
        var project = Service<IProjectService>.Get().ActiveProject;
        if (project?.GetItem<AnalysisArea>()?.ForestDb == null)
          return null;
        var tppi = new TreatmentProposalImporter(TreatmentReportFilePath, rootArea, project.GetItem<AnalysisArea>().ForestDb, DateTime.Now, string.Empty);
        return tppi.GetProposals();
      }
      return null;
    }

    /// <summary>
    /// The CSV filter is preselected, and the current directory is restored after the dialog.
    /// Cancelling leaves the path text unchanged.
    /// </summary>
    void _browseReportFile_Click(object sender, EventArgs e) {
      using (var fbd = new OpenFileDialog()) {
        fbd.Filter = @"CSV files (*.csv)|*.csv|All files (*.*)|*.*";
        fbd.FilterIndex = 1;
        fbd.RestoreDirectory = true;
        if (fbd.ShowDialog() == DialogResult.OK) {
          _treatmentReport.Text = fbd.FileName;
        }
      }
    }
  }
}
