/*
 * Edits solver settings held in ModelManager.Configuration through a modal dialog. On load it
 * removes the lp_solve tab, checks the CPLEX licence without prompting, binds the solver combo box
 * to SolverType, and copies stored values into the controls and into private fields. Event
 * handlers then keep those fields, and the enabled state of the gap editors, in step with what the
 * user chooses. OK re-checks the licence when CPLEX is selected and then writes the values back,
 * closing with DialogResult.OK only if parsing succeeded; Cancel closes without writing anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;
using Teldevex.Heureka.BaseLayer.HeurekaForms;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    public partial class OptimizationSettingsDialog : HeurekaForm
    {
        private System.ComponentModel.IContainer components;
		/// <summary>
		/// Used only for its compiled model directory; the settings themselves are read and written
		/// through the static ModelManager.Configuration.
		/// </summary>
		private ModelManager _modelManager;
        /// <summary>
        /// The three export flags mirror the checklist items (index 0 MPS, 1 LP, 2 LPT). ItemCheck
        /// updates them, and saveValues persists these fields rather than reading the list.
        /// </summary>
        private Boolean _exportLp;
		private Boolean _exportLpt;
        private Boolean _exportMps;
        /// <summary>
        /// Loaded from config with LpSolve as the default when the key is absent. It is replaced
        /// whenever the combo box selection changes, and OK uses it to decide whether the licence
        /// check applies.
        /// </summary>
        private SolverType _solverType;

		public OptimizationSettingsDialog(ModelManager modelManager)
        {
            InitializeComponent();
			_modelManager = modelManager;
        }

        private void OptimizationSettings_Load(object sender, EventArgs e)
        {
           // With the lp_solve tab removed, its presolve check box is never shown, yet loadValues
           // and saveValues still read and write its value.
           tabControl1.TabPages.Remove(_lpsolveTabPage);
           

			// Passing false only updates the status label, so a failing licence probe here does
			// not open an error dialog before the form appears.
			testCplexLicense(false);

            _selectSolverComboBox.EnumType = typeof(SolverType);
            
            loadValues();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With CPLEX chosen, a missing or failing licence keeps the dialog open, because the
            // method returns before saving and before DialogResult is set.
            if (_solverType == SolverType.Cplex && !testCplexLicense(true))
            {
                return;
            }

            try
            {
                saveValues();
            }
            catch (FormatException ex)
            {
                // The user sees the parse error and the form stays open, so the bad value can be
                // corrected and OK pressed again.
                MessageBox.Show(ex.Message);
                return;
            }
            catch (OverflowException ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            
            // Setting DialogResult on a modal form closes it, so this is reached only after every
            // value has been written.
            DialogResult = DialogResult.OK; 
        }

        private void loadValues()
        {
			var config = ModelManager.Configuration;
            _presolveCheckBox1.Checked = config.GetBoolean("PresolveDefault", false);
            _exportLp = config.GetBoolean("ExportLp", false);
            _exportLpt = config.GetBoolean("ExportLpt", false);
            _exportMps = config.GetBoolean("ExportMps", false);
            _solverType = (SolverType)config.GetObject("SolverType", SolverType.LpSolve);
            _scipExecutableFilenameTextBox.Text = config.GetString("ScipExecutable", "");


			
            // SetItemChecked raises ItemCheck, which writes the same values back into the export
            // fields, so the list and the fields agree after loading.
            checkedListBox1.SetItemChecked(0, _exportMps);
            checkedListBox1.SetItemChecked(1, _exportLp);
            checkedListBox1.SetItemChecked(2, _exportLpt);


            _selectSolverComboBox.SelectedValue = _solverType;

            // When there is no compiled model directory, the button that opens openFileDialog1 is
            // disabled; otherwise that dialog starts in this directory.
            var loadpath = _modelManager.CompiledModelDirectory;
			if (loadpath == null) button1.Enabled = false;
            else openFileDialog1.InitialDirectory = loadpath;

			_manCheckDependencyCheckBox.Checked = ModelManager.Configuration.GetBoolean("ManualCheckDependency", false);
            _roundToIntegerCheckBox.Checked = ModelManager.Configuration.GetBoolean("RoundToInteger", false);
            _showScipSoplexOutputCheckBox.Checked = ModelManager.Configuration.GetBoolean("ShowScipOutput", true);
    
            // The radios are set from config only for lp_solve. For other solvers they keep the
            // designer default (relative checked), and saveValues then writes that state as
            // MipGapIsRelative.
            bool isInRelativeGap = CommonSolveParameters.GetBooleanValue
                (CommonSolveParametersEnum.MipGapIsRelative, config);

            if (_solverType == SolverType.LpSolve)
            {
                if(isInRelativeGap)
                {
                    _relativeMipGapRadio.Checked = true;
                    _absoluteMipGapRadio.Checked = false;
                }
                else
                {
                    _relativeMipGapRadio.Checked = false;
                    _absoluteMipGapRadio.Checked = true;
                }
            }

            // Values are formatted with the current culture, matching the Convert calls in
            // saveValues, so a round trip keeps the same decimal separator.
            _absoluteMipGapNumEdit.Text = CommonSolveParameters.GetDoubleValue
                (CommonSolveParametersEnum.AbsoluteMipGap, config).ToString();
            
            _relativeMipGapNumEdit.Text = CommonSolveParameters.GetDoubleValue
                (CommonSolveParametersEnum.RelativeMipGap, config).ToString();
            
            _timeLimitNumEdit.Text = CommonSolveParameters.GetIntValue
                (CommonSolveParametersEnum.TimeLimit, config).ToString();
        }

        private void saveValues()
        {
			var config = ModelManager.Configuration;
            // Convert uses the current culture, matching the ToString calls in loadValues. Empty
            // or non-numeric text throws here, before any key is set and before DialogResult is
            // assigned.
            double absoluteMipGap = Convert.ToDouble(_absoluteMipGapNumEdit.Text);
            double relativeMipGap = Convert.ToDouble(_relativeMipGapNumEdit.Text);
            int timeLimit = Convert.ToInt32(_timeLimitNumEdit.Text);
			config.SetBoolean("PresolveDefault", _presolveCheckBox1.Checked);
            config.SetBoolean("ExportLp", _exportLp);
            config.SetBoolean("ExportLpt", _exportLpt);
            config.SetBoolean("ExportMps", _exportMps);
            config.SetObject("SolverType", _solverType);
            config.SetBoolean("ManualCheckDependency", _manCheckDependencyCheckBox.Checked);
            config.SetBoolean("RoundToInteger", _roundToIntegerCheckBox.Checked);
            config.SetString("ScipExecutable", _scipExecutableFilenameTextBox.Text);
            config.SetBoolean("ShowScipOutput", _showScipSoplexOutputCheckBox.Checked);    
            // Both gap values are saved whichever editor is enabled, so the value in a disabled
            // editor is written back unchanged.
            config.SetBoolean(CommonSolveParametersEnum.MipGapIsRelative.ToString(),
                _relativeMipGapRadio.Checked);

            config.SetDouble(CommonSolveParametersEnum.AbsoluteMipGap.ToString(),
                absoluteMipGap);

            config.SetDouble(CommonSolveParametersEnum.RelativeMipGap.ToString(),
                relativeMipGap);

            config.SetInt32(CommonSolveParametersEnum.TimeLimit.ToString(),
                timeLimit);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the item's state changes, so the new state comes from
            // e.NewValue; any state other than Checked, including Indeterminate, clears the flag.
            if (e.NewValue == CheckState.Checked)
            {
                if (e.Index == 0)
                {
                    _exportMps = true;
                }
                if (e.Index == 1)
                {
                    _exportLp = true;
                }
                if (e.Index == 2)
                {
                    _exportLpt = true;
                }

            }
            else
            {
                if (e.Index == 0)
                {
                    _exportMps = false;
                }
                if (e.Index == 1)
                {
                    _exportLp = false;
                }
                if (e.Index == 2)
                {
                    _exportLpt = false;
                }
            }

        }
		
        private void _selectSolverComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _solverType = (SolverType)_selectSolverComboBox.SelectedValue;

            string absoluteMipGapLabelText = "Absolute mip gap" ;

            string relativeMipGapLabelText = "Relative mip gap";


            // With lp_solve and the relative radio checked, only the relative editor is enabled.
            // CPLEX and SCIP hide the radios and enable both editors, and CPLEX also adds the
            // Ep/EpA suffixes to the labels. Any other value leaves the controls as they are.
            switch (_solverType)
            {
                case SolverType.LpSolve:
                    
                    _relativeMipGapRadio.Visible = true;
                    _absoluteMipGapRadio.Visible = true;

                    if (_relativeMipGapRadio.Checked)
                    {
                        _relativeMipGapNumEdit.Enabled = true;
                        _absoluteMipGapNumEdit.Enabled = false;
                    }
                    else
                    {
                        _absoluteMipGapNumEdit.Enabled = true;
                        _relativeMipGapNumEdit.Enabled = false;
                    }
 
                    _relativeMipGapLabel.Text = relativeMipGapLabelText + ":";
                    _absoluteMipGapLabel.Text = absoluteMipGapLabelText + ":";
                    break;
                case SolverType.Cplex:
                    _relativeMipGapRadio.Visible = false;
                    _absoluteMipGapRadio.Visible = false;

                    _relativeMipGapNumEdit.Enabled = true;
                    _absoluteMipGapNumEdit.Enabled = true;

                    _relativeMipGapLabel.Text = relativeMipGapLabelText + " (Ep):";
                    _absoluteMipGapLabel.Text = absoluteMipGapLabelText + " (EpA):";
                    break;
                case SolverType.ScipSoplex:
                    _relativeMipGapRadio.Visible = false;
                    _absoluteMipGapRadio.Visible = false;

                    _relativeMipGapNumEdit.Enabled = true;
                    _absoluteMipGapNumEdit.Enabled = true;

                    _relativeMipGapLabel.Text = relativeMipGapLabelText + ":";
                    _absoluteMipGapLabel.Text = absoluteMipGapLabelText + ":";
                    break;
                default:
                    break;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            openFileDialog1.ShowDialog();
        }

        private void _testLicenceButton_Click(object sender, EventArgs e)
        {
			testCplexLicense(true);
        }

		/// <summary>
		/// Returns true only when a newly constructed CplexSolver reports HasLicense. Any
		/// exception, including one thrown by the constructor, sets the ERROR status and returns
		/// false, and an ErrorDialog is shown only when showMsgBox is true.
		/// </summary>
		private bool testCplexLicense(bool showMsgBox)
        {
            try
            {
                if (new CplexSolver().HasLicense)
                {
                        labelLicenseStatus.Text = "LICENCE STATUS: OK";
                        return true;
                } 
				else
				{
					labelLicenseStatus.Text = "LICENCE STATUS: INVALID";
					return false;
				}
            }			
			catch (Exception ex)
			{
				labelLicenseStatus.Text = "LICENCE STATUS: ERROR";
                if (showMsgBox)
                {
				    ErrorDialog errorDialog = new ErrorDialog(ex);
				    errorDialog.ShowDialog();
                }

				return false;
			}
        }


        private void OptimizationSettings_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaHelp.ShowHelp(this, "Optimization Settings");
        }

        /// <summary>
        /// The designer wires this handler, and the absolute one below, to CheckedChanged rather
        /// than Click; each makes its own radio's editor the only enabled gap field.
        /// </summary>
        private void _relativeMipGapRadio_Click(object sender, EventArgs e)
        {
            _relativeMipGapNumEdit.Enabled = true;
            _absoluteMipGapNumEdit.Enabled = false;
        }

        private void _absoluteMipGapRadio_Click(object sender, EventArgs e)
        {
            _absoluteMipGapNumEdit.Enabled = true;
            _relativeMipGapNumEdit.Enabled = false;
        }

        private void _scipExecutableBrowseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog scipExecutableBrowseDialog = null;
            
                scipExecutableBrowseDialog = new OpenFileDialog();

                // The filter offers only .exe files. The text box changes only when the user
                // confirms with OK, so cancelling keeps the previous path.
                scipExecutableBrowseDialog.Filter = "Executables (*.exe)|*.exe";
                
            DialogResult dialogResult = scipExecutableBrowseDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                _scipExecutableFilenameTextBox.Text = scipExecutableBrowseDialog.FileName;
            }

        }

      
    }
}
