/*
 * Lets the user choose an AMPL executable path and a solver name, checking the executable when it
 * is picked through the browse button or when the path box loses focus after an edit. The
 * constructor fills the solver list from the keys of Constants.AmplSolvers, and the two public
 * properties read and write the text box and combo box directly. Both checking paths go through
 * verifyAmplExecutablePath, which shows its own message boxes; the Enter handler records the text
 * so Leave can tell whether it changed.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
  public class AmplSettingsControl : UserControl
  {
    /// <summary>
    /// Path text captured on Enter; Leave compares against it to skip verification when nothing was
    /// edited.
    /// </summary>
    private string _amplTextBoxMemory;
    private System.ComponentModel.IContainer components;
    private GroupBox groupBox1;
    private Button _amplExecutableBrowseButton;
    private TextBox _amplExecutableFilenameTextBox;
    private GroupBox groupBox2;
    private ComboBox _amplSolverComboBox;

    public AmplSettingsControl()
    {
      InitializeComponent();

      foreach (var amplSolverName in Constants.AmplSolvers.Keys)
      {
        _amplSolverComboBox.Items.Add(amplSolverName);
      }
    }

    public string ExecutablePath
    {
      get { return _amplExecutableFilenameTextBox.Text.Trim(); }
      // Trimmed on both get and set, so " ampl.exe " is stored and returned as "ampl.exe".
      set { _amplExecutableFilenameTextBox.Text = value.Trim(); }
    }

    public string SelectedSolver
    {
      get { return _amplSolverComboBox.SelectedItem.ToString(); }
      set
      {
        // A name not among the solver keys falls back to the first entry rather than leaving the
        // selection empty.
        if (_amplSolverComboBox.Items.Contains(value))
        {
          _amplSolverComboBox.SelectedItem = value;
        }
        else
        {
          _amplSolverComboBox.SelectedIndex = 0;
        }
      }
    }

    #region Event handlers

    private void _amplExecutableBrowseButton_Click(object sender, EventArgs e)
    {
      using (var openFileDialog = new OpenFileDialog
                             {
                               Filter = "Executables (*.exe)|*.exe"
                             })
      if (openFileDialog.ShowDialog() == DialogResult.OK)
      {
        // A path failing verification is discarded, so the box keeps its previous text.
        if (verifyAmplExecutablePath(openFileDialog.FileName))
        {
          _amplExecutableFilenameTextBox.Text = openFileDialog.FileName;
        }
      }
    }

    private void _amplExecutableFilenameTextBox_Leave(object sender, EventArgs e) {
      if (string.Equals(_amplExecutableFilenameTextBox.Text, _amplTextBoxMemory))
        return;
      
      // Focus moving to the browse button defers the check to the browse handler, so the user is
      // not warned about a path about to be replaced.
      if (_amplExecutableBrowseButton.Focused)
        return;
      
      // The result is ignored: a typed path that fails stays in the box after the warning.
      verifyAmplExecutablePath(_amplExecutableFilenameTextBox.Text);
    }

    /// <summary>
    /// Returns false after a message when the file is missing or an AMPL object cannot be built
    /// from it; a filename other than ampl.exe only shows a notice and still returns true.
    /// </summary>
    private bool verifyAmplExecutablePath(string executablePath)
    {
      if (!System.IO.File.Exists(executablePath))
      {
        MessageBox.Show(string.Format(Properties.Resources.AmplSettingsControl_fileDoesntExist, executablePath),
                        Properties.Resources.AmplSettingsControl_failedToLoadAmplExecutable, MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
        return false;
      }
      
      var solverManager = new AmplSolverManager();
      var environment = solverManager.CreateAmplEnvironment(executablePath);

      try
      {
        // Constructing and at once disposing an instance is the load test; only
        // ApplicationException is caught.
        using (var ignoredAmplInstance = new ampl.AMPL(environment))
        {
          // all is well, nothing to do
        }
      }
      catch (ApplicationException failedToCreate)
      {
        MessageBox.Show(failedToCreate.Message,
                        Properties.Resources.AmplSettingsControl_failedToLoadAmplExecutable, MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
        return false;
      }

      var filename = System.IO.Path.GetFileName(executablePath);
      const string expectedFilename = "ampl.exe";
      if (!string.Equals(filename, expectedFilename, StringComparison.OrdinalIgnoreCase))
      {
        MessageBox.Show(string.Format(Properties.Resources.AmplSettingsControl_unexpectedName, filename, expectedFilename),
                        Properties.Resources.AmplSettingsControl_unexpectedNameCaption, MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
      }

      return true;
    }

    private void _amplExecutableFilenameTextBox_Enter(object sender, EventArgs e) {
      _amplTextBoxMemory = _amplExecutableFilenameTextBox.Text;
    }


    #endregion

    #region Component Designer generated code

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
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(AmplSettingsControl));
      groupBox1 = new GroupBox();
      _amplExecutableBrowseButton = new Button();
      _amplExecutableFilenameTextBox = new TextBox();
      groupBox2 = new GroupBox();
      _amplSolverComboBox = new ComboBox();
      groupBox1.SuspendLayout();
      groupBox2.SuspendLayout();
      SuspendLayout();
      // 
      // groupBox1
      // 
      resources.ApplyResources(groupBox1, "groupBox1");
      groupBox1.Controls.Add(_amplExecutableBrowseButton);
      groupBox1.Controls.Add(_amplExecutableFilenameTextBox);
      groupBox1.Name = "groupBox1";
      groupBox1.TabStop = false;
      // 
      // _amplExecutableBrowseButton
      // 
      resources.ApplyResources(_amplExecutableBrowseButton, "_amplExecutableBrowseButton");
      _amplExecutableBrowseButton.Name = "_amplExecutableBrowseButton";
      _amplExecutableBrowseButton.UseVisualStyleBackColor = true;
      _amplExecutableBrowseButton.Click += _amplExecutableBrowseButton_Click;
      // 
      // _amplExecutableFilenameTextBox
      // 
      resources.ApplyResources(_amplExecutableFilenameTextBox, "_amplExecutableFilenameTextBox");
      _amplExecutableFilenameTextBox.Name = "_amplExecutableFilenameTextBox";
      _amplExecutableFilenameTextBox.Enter += _amplExecutableFilenameTextBox_Enter;
      _amplExecutableFilenameTextBox.Leave += _amplExecutableFilenameTextBox_Leave;
      // 
      // groupBox2
      // 
      resources.ApplyResources(groupBox2, "groupBox2");
      groupBox2.Controls.Add(_amplSolverComboBox);
      groupBox2.Name = "groupBox2";
      groupBox2.TabStop = false;
      // 
      // _amplSolverComboBox
      // 
      _amplSolverComboBox.FormattingEnabled = true;
      resources.ApplyResources(_amplSolverComboBox, "_amplSolverComboBox");
      _amplSolverComboBox.Name = "_amplSolverComboBox";
      // 
      // AmplSettingsControl
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(groupBox2);
      Controls.Add(groupBox1);
      Name = "AmplSettingsControl";
      groupBox1.ResumeLayout(false);
      groupBox1.PerformLayout();
      groupBox2.ResumeLayout(false);
      ResumeLayout(false);
    }

    #endregion
  }
}
