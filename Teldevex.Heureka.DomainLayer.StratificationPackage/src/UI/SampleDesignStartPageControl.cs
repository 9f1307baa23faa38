/*
 * Lists the sample designs stored in the forest database of the active project's analysis area,
 * and lets the user create, edit, delete or save one to a file. On load the control takes the
 * analysis area, builds a StratificationManager for its forest database, passes that manager to
 * the list control and loads the list. Grid selection changes set the button states from the
 * selected design's Locked flag. Each change made through a wizard or deletion reloads the list. A
 * change of forest database rebuilds the manager, and Dispose detaches the control from the
 * analysis area again.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.StratificationPackage.IO;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
    /// <summary>
    /// Start page listing the sample designs in the active project's forest database; edit and
    /// delete are offered only for unlocked designs.
    /// </summary>
    public class SampleDesignStartPageControl : UserControl
    {
        /// <summary>
        /// Replaced by a new instance whenever the forest database changes; the list control always
        /// gets the same instance through SetManager.
        /// </summary>
        private StratificationManager _manager;
        private DBInfo _dbInfo;
        /// <summary>
        /// Kept so that Dispose can remove the PropertyChanged subscription made on load.
        /// </summary>
        private AnalysisArea _analysisArea;

        private IContainer components;
        private Button _editStratificationButton;
        private Button _deleteStratificationButton;
        private Button _newStratificationButton;
        private GroupBox groupBox1;
        /// <summary>
        /// Hosts the grid of designs; its SelectedStratification is read by every button handler
        /// and by the selection handler.
        /// </summary>
        private SampleDesignListControl sampleDesignListControl1;
        private Button _saveToFileButton;

        public SampleDesignStartPageControl()
        {
            InitializeComponent();
        }

        private void SampleDesignStartPageControl_Load(object sender, EventArgs e)
        {
            IProject project = Service<IProjectService>.Get().ActiveProject;
            // With no active project nothing is wired up and _analysisArea stays null, which
            // Dispose allows for.
            if (project == null) return;

            // The project is expected to hold an AnalysisArea; the direct cast throws
            // InvalidCastException if the item is of another type.
            _analysisArea = (AnalysisArea)project.GetItem(typeof(AnalysisArea));
            _analysisArea.PropertyChanged += new PropertyChangedEventHandler(_analysisArea_PropertyChanged);

            // Sets _dbInfo and the list control's manager before the first LoadSampleDesigns call
            // below.
            initializeManager();

            // Edit and delete start disabled; only a selection change to an unlocked design
            // enables them.
            enableButtons(false);
            // Subscribed before the first load so that selection changes the load causes update
            // the buttons.
            sampleDesignListControl1.DataGridView.SelectionChanged += new EventHandler(_dataGridView1_SelectionChanged);
            sampleDesignListControl1.LoadSampleDesigns();
        }

        private void initializeManager()
        {
            // _dbInfo records the database the manager was built for; the property-change handler
            // compares against it and the wizards receive it.
            _dbInfo = _analysisArea.ForestDb;
            // Each call builds a fresh manager for the current database rather than reusing the
            // earlier one.
            _manager = new StratificationManager(_dbInfo);
            sampleDesignListControl1.SetManager(_manager);
        }

        private void _analysisArea_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for any property of the analysis area, so the manager is
            // rebuilt and the list reloaded only when the forest database itself differs.
            if (!_dbInfo.Equals(_analysisArea.ForestDb))
            {
                initializeManager();
                sampleDesignListControl1.LoadSampleDesigns();
            }
        }

        /// <summary>
        /// Toggles only edit and delete; the new button is never changed by this class, and save is
        /// set separately by enableLoadSaveButtons.
        /// </summary>
        private void enableButtons(bool enable)
        {
            _editStratificationButton.Enabled = enable;
            _deleteStratificationButton.Enabled = enable;
        }

        private void _newStratificationButton_Click(object sender, EventArgs e)
        {
            // Creating a design passes only the database; the edit path passes the selected
            // stratification as well.
            using (SampleDesignWizard wizard = new SampleDesignWizard(_dbInfo))
            {
                if (wizard.ShowDialog() == DialogResult.OK)
                {
                    sampleDesignListControl1.LoadSampleDesigns();
                }
            }
        }

        private void _deleteStratificationButton_Click(object sender, EventArgs e)
        {
            // The handler returns without acting when the list control reports no selected design.
            Stratification stratification = sampleDesignListControl1.SelectedStratification;
            if (stratification == null) return;

            // Locked is checked again at click time rather than relying on the button state alone.
            if (stratification.Locked)
            {
                MessageBox.Show(this,
                       "Sample design is locked. Deletion is not allowed",
                        Application.ProductName,
                        MessageBoxButtons.OK,
                       MessageBoxIcon.Warning);
                return;
            }

            // Deletion happens only on Yes; No or closing the box leaves the design untouched.
            if (MessageBox.Show(this,
                String.Format("The sample design '{0}' will be permanently deleted.\r\nDo you wish to continue?", stratification.Description),
                Application.ProductName,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The list is reloaded after deletion so the removed design disappears, and any
                // selection change this causes resets the buttons through the selection handler.
                stratification.Delete();
                sampleDesignListControl1.LoadSampleDesigns();
            }
        }

        private void _editStratificationButton_Click(object sender, EventArgs e)
        {
            Stratification stratification = sampleDesignListControl1.SelectedStratification;
            if (stratification == null) return;

            if (stratification.Locked)
            {
                MessageBox.Show(this,
                      "Sample design is locked. Editing is not allowed",
                       Application.ProductName,
                       MessageBoxButtons.OK,
                      MessageBoxIcon.Warning);
                return;
            }

            using (SampleDesignWizard wizard = new SampleDesignWizard(stratification, _dbInfo))
            {
                wizard.ShowDialog();
            }
            // Reloaded whatever the dialog result, unlike the new-design path, which reloads only
            // on OK.
            sampleDesignListControl1.LoadSampleDesigns();
        }

        /// <summary>
        /// For example, selecting a locked design disables edit and delete but leaves save enabled;
        /// selecting an unlocked one enables all three; with no selection, edit and delete are
        /// disabled while save stays enabled, and its click handler then returns early.
        /// </summary>
        private void _dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            Stratification stratification = sampleDesignListControl1.SelectedStratification;
            if (stratification != null)
            {
                if (stratification.Locked)
                {
                    enableButtons(false);
                }
                else
                {
                    enableButtons(true);
                }
                // Save stays enabled for locked designs, since saving does not modify them.
                enableLoadSaveButtons(true);
            }
            else
            {
                enableButtons(false);
                enableLoadSaveButtons(true);
            }
        }

        /// <summary>
        /// Every call in this class passes true.
        /// </summary>
        private void enableLoadSaveButtons(bool enabled)
        {
            _saveToFileButton.Enabled = enabled;
        }

        private void _saveToFileButton_Click(object sender, EventArgs e)
        {
            Stratification stratification = sampleDesignListControl1.SelectedStratification;
            if (stratification == null) return;

            // The filter limits the listed files to the .strat extension; the chosen FileName is
            // passed to the IO handler as it stands.
            SaveFileDialog dlg = new SaveFileDialog()
            {
                Filter = "Stratification files (*.strat)| *.strat"
            };
            // Cancelling the dialog writes nothing.
            if (dlg.ShowDialog() != DialogResult.OK) return;

            // No exception from writing the file is caught here, so any failure propagates out of
            // the click handler.
            StratificationIOHandler.SaveStratificationToFile(stratification, dlg.FileName);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Runs whether or not disposing is true, so the analysis area's event no longer
            // references this control or calls into it once disposed.
            if (_analysisArea != null)
            {
                _analysisArea.PropertyChanged -= _analysisArea_PropertyChanged;
                _analysisArea = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated setup: ApplyResources takes each control's text, position and size
        /// from the control's resources. Each button's Click is wired to its handler, the list
        /// control sits inside groupBox1, and Load is hooked to SampleDesignStartPageControl_Load.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SampleDesignStartPageControl));
            this._editStratificationButton = new Button();
            this._deleteStratificationButton = new Button();
            this._newStratificationButton = new Button();
            this.groupBox1 = new GroupBox();
            this.sampleDesignListControl1 = new SampleDesignListControl();
            this._saveToFileButton = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _editStratificationButton
            // 
            resources.ApplyResources(this._editStratificationButton, "_editStratificationButton");
            this._editStratificationButton.Name = "_editStratificationButton";
            this._editStratificationButton.UseVisualStyleBackColor = true;
            this._editStratificationButton.Click += new EventHandler(this._editStratificationButton_Click);
            // 
            // _deleteStratificationButton
            // 
            resources.ApplyResources(this._deleteStratificationButton, "_deleteStratificationButton");
            this._deleteStratificationButton.Name = "_deleteStratificationButton";
            this._deleteStratificationButton.UseVisualStyleBackColor = true;
            this._deleteStratificationButton.Click += new EventHandler(this._deleteStratificationButton_Click);
            // 
            // _newStratificationButton
            // 
            resources.ApplyResources(this._newStratificationButton, "_newStratificationButton");
            this._newStratificationButton.Name = "_newStratificationButton";
            this._newStratificationButton.UseVisualStyleBackColor = true;
            this._newStratificationButton.Click += new EventHandler(this._newStratificationButton_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.sampleDesignListControl1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // sampleDesignListControl1
            // 
            resources.ApplyResources(this.sampleDesignListControl1, "sampleDesignListControl1");
            this.sampleDesignListControl1.Name = "sampleDesignListControl1";
            // 
            // _saveToFileButton
            // 
            resources.ApplyResources(this._saveToFileButton, "_saveToFileButton");
            this._saveToFileButton.Name = "_saveToFileButton";
            this._saveToFileButton.UseVisualStyleBackColor = true;
            this._saveToFileButton.Click += new EventHandler(this._saveToFileButton_Click);
            // 
            // SampleDesignStartPageControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._saveToFileButton);
            this.Controls.Add(this._editStratificationButton);
            this.Controls.Add(this._deleteStratificationButton);
            this.Controls.Add(this._newStratificationButton);
            this.Controls.Add(this.groupBox1);
            this.Name = "SampleDesignStartPageControl";
            this.Load += new EventHandler(this.SampleDesignStartPageControl_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

}
