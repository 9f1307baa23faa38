/*
 * Reads and writes a period selection as text such as 0-3;5 and, when enabled, a set of species
 * groups to log. SelectedPeriods parses the text into a sorted list without duplicates, and its
 * setter turns a list back into compact ranges. The species set is loaded from the active
 * project's configuration at construction. It is written back only when the user accepts the
 * species dialog; the SelectedSpeciesGroups setter changes it in memory alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.CommonForestModels.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    /// <summary>
    /// This class lets the user select the periods (i.e. 0-15)
    /// </summary>
    public class SelectPeriodsControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Current species groups, never null after construction; SelectedSpeciesGroups returns it
        /// by reference.
        /// </summary>
        private ISet<SpeciesGroupCode> _species;
        private bool _speciesEnabled;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtPeriods;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button _speciesButton;
        private ToolTip toolTip1;

        public SelectPeriodsControl()
        {
            InitializeComponent();
            loadSelectedSpecies();
        }

        private void loadSelectedSpecies()
        {
            IProject project;
            try
            {
                // A HeurekaModelErrorException from the project service is treated as having no
                // project, so construction does not fail because of it.
                project = Service<IProjectService>.Get()?.ActiveProject;
            }
            catch (HeurekaModelErrorException)
            {
                project = null;
            }
            // try to load previous species combination from project if any
            // if no is to be loaded then null.
            ProjectConfiguration config = null;
            ISet<SpeciesGroupCode> specie = null;

            if (project != null)
            {
                config = project.GetItem<ProjectConfiguration>();

                if (config != null && config.SelectedSpeciesToPrintToLog != null)
                {
                    // Copied into a new set so edits here leave the configuration's list unchanged
                    // until saveSelectedSpecies writes it.
                    specie = new HashSet<SpeciesGroupCode>(config.SelectedSpeciesToPrintToLog);
                }
            }

            // Without a project or a stored choice, every species group except the unknown one is
            // selected.
            if (specie == null)
                specie = new HashSet<SpeciesGroupCode>(SpeciesCollectionBase<double>.KeysWithoutUnknown);

            _species = specie;
        }

        private void saveSelectedSpecies()
        {
            // Without an active project or configuration, the choice is kept only in this control.
            IProject project = Service<IProjectService>.Get()?.ActiveProject;

            ProjectConfiguration config = null;

            if (project != null)
            {
                config = project.GetItem<ProjectConfiguration>();

                if (config != null)
                {
                    // Stores a list copy of the set, so later changes to _species need another
                    // save.
                    config.SelectedSpeciesToPrintToLog = new List<SpeciesGroupCode>(_species);
                }
            }
        }


        /// <summary>
        /// Raw text, not validated; SelectedPeriods gives the parsed numbers.
        /// </summary>
        public string SelectedPeriodsString
        {
            get
            {
                return txtPeriods.Text;
            }
            set
            {
                txtPeriods.Text = value;
            }
        }

        [Browsable(false)]
        public bool AllowSpeciesSelection
        {
            get
            {
                return _speciesEnabled;
            }
            set
            {
                _speciesEnabled = value;
                // Hiding the button also makes SelectedSpeciesGroups return null.
                _speciesButton.Visible = value;
            }
        }

        public List<int> SelectedPeriods
        {
            get
            {
                List<int> values = new List<int>();

                // Blank text means all periods, 0 to MaxPeriods-1; with MaxPeriods 0 this is an
                // empty list.
                if (txtPeriods.Text.Trim() == "")
                {
                    for (int i = 0; i < this.MaxPeriods; i++)
                    {
                        values.Add(i);
                    }
                    
                    return values;
                }

                // Entries are split on ';' or ','; each is a single number or an inclusive range
                // a-b. Non-numeric or empty entries, such as the one after a trailing ';', make
                // Convert.ToInt32 throw FormatException. A negative number does the same, because
                // its '-' splits it into an empty part. Example: '0-2;5,2' yields 0,1,2,5,2, which
                // uniqueValues turns into 0,1,2,5.
                string[] entries = txtPeriods.Text.Split(new[] {';', ','});
                foreach(string entry in entries)
                {
                    string[] value = entry.Split('-');
                    if (value.Length == 1)
                    {
                        values.Add(Convert.ToInt32(entry));
                    }
                    else if (value.Length == 2)
                    {
                        int start = Convert.ToInt32(value[0]);
                        int end = Convert.ToInt32(value[1]);
                        // Reversed ranges such as 5-2 are rejected rather than swapped.
                        if (start > end)
                            throw new FormatException();

                        while (start <= end)
                        {
                            values.Add(start);
                            start++;
                        }
                    }
                    else
                    {
                        // More than one '-', as in 1-2-3, is a format error.
                        throw new FormatException();
                    }
                }

                return uniqueValues(values); 
            }
            set
            {
                // Null or empty input leaves the text blank, which the getter reads back as all
                // periods. The list is sorted in place, so the caller's list is reordered.
                txtPeriods.Text = "";
                if (value != null && value.Count > 0)
                {
                    value.Sort();
                    int count = 0;
                    int last = 0;
                    // count is the start of the current run, sequence its length minus one and
                    // last the previous value; for example 0,1,2,5,7 gives 0-2;5;7.
                    int sequence = 0;
                    string text = string.Empty;
                    string buffer = string.Empty;
                    for(int i = 0; i < value.Count; i++)
                    {
                        if (i > 0)
                        {
                            // A gap closes the current run: a single value is written alone and a
                            // longer run as start-end, each followed by ';'. Equal neighbours
                            // count as a gap, so 1,1,2 gives 1;1-2.
                            if (value[i] == last + 1)
                            {
                                sequence++;
                            }
                            else 
                            {
                                text = sequence > 0 ? count.ToString() + "-" + (count + sequence).ToString() + ";" : count.ToString() + ";";
                                buffer = buffer + text;
                                sequence = 0;
                                count = value[i];
                            }
                        }
                        else
                        {
                            count = value[i];
                        }

                        last = value[i];
                    }
                    // The last run is written without a trailing ';'.
                    if(sequence > 0)
                    {
                        text = count.ToString() + "-" + (count + sequence).ToString();
                    }
                    else
                    {
                        text = count.ToString();
                    }
                    buffer = buffer + text;

                    txtPeriods.Text = buffer;
                }
            }
        }

        /// <summary>
        /// Used only for the blank-text default in SelectedPeriods.
        /// </summary>
        public int MaxPeriods { get; set; } 

        /// <summary>
        /// Sorts the list in place and copies each value that differs from the one before. The list
        /// must not be empty, as values[0] is read first. The getter always passes at least one
        /// value, since non-blank text either adds a number per entry or throws.
        /// </summary>
        private List<int> uniqueValues(List<int> values)
        {
            values.Sort();
            int last = values[0];
            List<int> unique = new List<int>();
            unique.Add(values[0]);
            for (int i = 1; i < values.Count; i++)
            {
                if (values[i] != last)
                {
                    last = values[i];
                    unique.Add(last);
                }
            }

            return unique;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPeriodsControl));
            this.label1 = new System.Windows.Forms.Label();
            this.txtPeriods = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this._speciesButton = new System.Windows.Forms.Button();
            this.toolTip1 = new ToolTip(components);
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // txtPeriods
            // 
            resources.ApplyResources(this.txtPeriods, "txtPeriods");
            this.txtPeriods.Name = "txtPeriods";
            this.toolTip1.SetToolTip(this.txtPeriods, resources.GetString("txtPeriods.ToolTip"));
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.toolTip1.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // _speciesButton
            // 
            resources.ApplyResources(this._speciesButton, "_speciesButton");
            this._speciesButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.SpruceSmall;
            this._speciesButton.Name = "_speciesButton";
            this.toolTip1.SetToolTip(this._speciesButton, resources.GetString("_speciesButton.ToolTip"));
            this._speciesButton.UseVisualStyleBackColor = true;
            this._speciesButton.Click += new System.EventHandler(this._speciesButton_Click);
            // 
            // SelectPeriodsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._speciesButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtPeriods);
            this.Controls.Add(this.label1);
            this.Name = "SelectPeriodsControl";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.SelectPeriodsControl_Load);
            this.Resize += new System.EventHandler(this.SelectPeriodsControl_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void SelectPeriodsControl_Load(object sender, EventArgs e)
        {
            SetSize();
        }

        private void SelectPeriodsControl_Resize(object sender, EventArgs e)
        {
            this.SetSize();
        }

        private void SetSize()
        {
            // Keeps the text box 110 pixels narrower than the control, on load and on every
            // resize.
            this.txtPeriods.Width = this.Width - 110;
        }

        private void _speciesButton_Click(object sender, EventArgs e)
        {
            this.showSpeciesDialog();
        }

        private void showSpeciesDialog()
        {
            // The dialog starts from the current set. On OK its set replaces this one and is saved
            // to the project; Cancel leaves both unchanged.
            using (SelectSpeciesGroupsDialog dialog = new SelectSpeciesGroupsDialog())
            {
            dialog.SelectedSpecies = _species;
            if(dialog.ShowDialog(this.Parent) == DialogResult.OK)
            {
                this._species = dialog.SelectedSpecies;

                saveSelectedSpecies();
            }
            }
        }

        [Browsable(false)]
        public ISet<SpeciesGroupCode> SelectedSpeciesGroups
        {
            get
            {
                // Returns the live set, not a copy, so a caller's edits change this control's
                // selection.
                if (this.AllowSpeciesSelection)
                {
                    return this._species;

                }
                return null;
            }
            set
            {
                // Copies the given set, or starts empty on null; this is not saved to the project.
                this._species = value == null ? new HashSet<SpeciesGroupCode>() : new HashSet<SpeciesGroupCode>(value);
            }
        }
    }
}
