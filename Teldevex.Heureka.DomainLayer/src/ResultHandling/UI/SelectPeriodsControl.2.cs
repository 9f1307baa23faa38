/*
 * Keeps a text box of period numbers in sync with a list of integers, and holds a set of species
 * group codes that persists in the active project's configuration. Period text is a list of single
 * numbers or "start-end" ranges separated by ',' or ';'. SelectedPeriods parses that text into a
 * sorted list with no duplicates and formats a list back into compact ranges. The species set is
 * loaded from the project when the control is built. It changes through the species dialog, and
 * only that path writes it back to the project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.CommonForestModels.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI {
    public partial class SelectPeriodsControl : UserControl {

        /// <summary>
        /// Loaded from the project configuration in the constructor, so it is non-null from then on
        /// unless a caller assigns it; SelectedSpeciesGroups exposes it only while species
        /// selection is allowed.
        /// </summary>
        private ISet<SpeciesGroupCode> _species = null;

        private bool _speciesEnabled;

		public SelectPeriodsControl() {
			InitializeComponent();
            loadSelectedSpecies();
		}

        private void loadSelectedSpecies() {

            // get selected species
            IProject project = null;
            // Project lookup failures are swallowed, so the control can still be built and the
            // species set falls back to the default.
            try {
                project = Service<IProjectService>.Get()?.ActiveProject;
            } catch (HeurekaModelErrorException) {}

            ProjectConfiguration config = null;
            System.Collections.Generic.ISet<SpeciesGroupCode> speciesCodes = null;
            if(project != null) {
                config = project.GetItem<ProjectConfiguration>();
                if(config != null && config.SelectedSpeciesToPrintToLog != null) {
                    speciesCodes = new HashSet<SpeciesGroupCode>(config.SelectedSpeciesToPrintToLog);
                }
            }

            // Used when there is no project, no configuration, or no stored selection.
            if(speciesCodes == null) {
                // default to all
                speciesCodes = new HashSet<SpeciesGroupCode>(SpeciesCollectionBase<double>.KeysWithoutUnknown);
            }
            _species = speciesCodes;
        }

        private void saveSelectedSpecies() {
            // Stores a list copy, so later changes to _species do not reach the configuration
            // until the next save.
            IProject project = Service<IProjectService>.Get()?.ActiveProject;

            ProjectConfiguration config = null;
            if(project != null) {
                config = project.GetItem<ProjectConfiguration>();
                if(config != null) {
                    config.SelectedSpeciesToPrintToLog = new List<SpeciesGroupCode>(_species);
                }
            }
        }


        /// <summary>
		/// &lt;int-interval&gt ',' &lt;int-interval&gt ';' &lt;int-interval&gt
		/// int-interval: &lt;int&gt '-' &lt;int&gt or &lt;int&gt'
		/// </summary>
		public string SelectedPeriodsString {
			get {
				return this.txtPeriods.Text;
			}
			set {
                this.txtPeriods.Text = value;
            }
		}

        [Browsable(false)]
        public bool AllowSpeciesSelection {
            get {return _speciesEnabled;}
            set { 
                _speciesEnabled = value;
                _speciesButton.Visible = value;
            }
        }

		/// <summary>
		/// Returns list of ints
		/// </summary>
		public List<int> SelectedPeriods {
			get {
				List<int> values = new List<int>();
				// Blank text means every period from 0 to MaxPeriods - 1; with MaxPeriods at 0
				// this is an empty list.
				if (this.txtPeriods.Text.Trim() == "") {
					for(int i = 0; i < MaxPeriods; i++) {
						values.Add(i);
					}
					return values;
				}
				
				// Each piece is one number or "a-b". Convert.ToInt32 allows surrounding spaces but
				// throws FormatException on empty or non-numeric pieces, so "-2" fails because it
				// splits into "" and "2".
				string[] intervals = this.txtPeriods.Text.Split(new char[]{';',','});
				foreach(string interval in intervals) {
					string[] part = interval.Split(new char[]{'-'});
					int start, end;
					if (part.Length == 1) {
						 values.Add( Convert.ToInt32(interval));
					}
					else if (part.Length == 2) {
						 start = Convert.ToInt32(part[0]);
						 end = Convert.ToInt32(part[1]);
						 // A reversed range such as "5-3" is a format error rather than an empty
						 // range.
						 if (start > end)
							throw new FormatException();
						 for (; start <= end; start++)
							values.Add(start);
					}
					else {
						 throw new FormatException();
					}
				}
				// For example, "3-5;1,3" collects 3,4,5,1,3 and returns 1,3,4,5.
				return uniqueValues(values);
			}
			set {
				this.txtPeriods.Text = "";
				if (value != null && value.Count > 0) {
					int i;
					int prev = 0;
					int a = 0, // start in current sequence
						 b = 0; // length of current sequence
					string str = string.Empty;
					string res = string.Empty;
					// Sorts the caller's list in place. Then a is the first value of the current
					// run and b counts the steps after it, so a+b is the run's last value.
					value.Sort();
					for(i = 0; i < value.Count; i++) {
						if (i > 0) {
							 // For example, 1,2,3,5,7,8 gives "1-3;5;7-8". A repeated value starts
							 // a new run, so 2,2,3 gives "2;2-3".
							 if (value[i] == prev+1) {
								 b++;
							 }
							 else {
								 str = b > 0 ? (a).ToString() + "-" + (a+b).ToString() + ";" : a.ToString() + ";";
								 res += str;
								 b = 0;
								 a = value[i];
							 }
						}
						else a = value[i];

						prev = value[i];
					}
					// The last run is appended without a trailing separator.
					if (b > 0)
						str = (a).ToString() + "-" + (a+b).ToString();
					else
						str = (a).ToString();

					res += str;
					this.txtPeriods.Text = res;
				}
			}
		}   
		
        public int MaxPeriods {get; set;}


        /// <summary>
		/// return values in ascending order
		/// </summary>
		private List<int> uniqueValues(List<int> values) {
			// Needs at least one value; callers only pass a non-empty list. Sorting lets
			// duplicates be dropped by comparing each value with the last one kept.
			values.Sort();
			int prev = values[0];
			List<int> res = new List<int>();
			res.Add(values[0]);
			for(int i = 1; i < values.Count; i++) {
				if (values[i] != prev) 
					res.Add(prev = values[i]);
			}

			return res;
		}
		#region UI events

		private void SelectPeriodsControl_Load(object sender, EventArgs e) {
			SetSize();
		}

		private void SelectPeriodsControl_Resize(object sender, EventArgs e) {
			SetSize();
		}

		private void SetSize() {
			// Runs on load and on every resize, so the text box tracks the control's width.
			this.txtPeriods.Width = this.Width - 110;
		}

        private void _speciesButton_Click(object sender, EventArgs e) {
            showSpeciesDialog();
        }

        private void showSpeciesDialog() {

            // create dialog box
            using (SelectSpeciesGroupsDialog speciesSelector = new SelectSpeciesGroupsDialog()) {
            speciesSelector.SelectedSpecies = this._species;

            // Cancelling keeps the current set. OK replaces it with the dialog's set and saves it
            // to the project.
            if(speciesSelector.ShowDialog(this.Parent) == DialogResult.OK) {

                _species = speciesSelector.SelectedSpecies;
                saveSelectedSpecies();
            }
            }
        }

        ///<summary>
        /// Current selection of species groups, or null when species selection is not allowed.
        ///</summary>
        [Browsable(false)]
        public ISet<SpeciesGroupCode> SelectedSpeciesGroups {
            get {
                if(AllowSpeciesSelection) {
                    return _species;
                }
                return null;
            }
            set {
                // Stores a copy, with null becoming an empty set. This does not save to the
                // project.
                _species = value == null ?
                     new HashSet<SpeciesGroupCode>() :
                     new HashSet<SpeciesGroupCode>(value);
            }
        }

		#endregion
	}
}
