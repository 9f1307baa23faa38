/*
 * Shows a log tally for the final felling of the treatment unit that a TreatmentManager currently
 * holds, split into timber, pulpwood, fuel wood, cull and total grids. updateData finds that
 * felling and its period and collects the trees cut in that period. It bucks each tree with
 * CrossCutter under the selected pricelist, rescales the section volumes to the volume-under-bark
 * model and stores them in _sections. refreshGrids then turns _sections into volumes or stem
 * counts per grid, using the class settings. Treatment unit events, pricelist changes and project
 * item events drive these updates, and the toolbar buttons send felling commands through the
 * supplied delegate.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.StandVis.Properties;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;
using Teldevex.Heureka.DomainLayer.ValueModel;

#endregion

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
    public partial class LogTallyControl : System.Windows.Forms.UserControl
    {
        private readonly Action<ICommand> _commandDelegate;

        /// <summary>
        /// Holds the five grids in the order timber, pulpwood, fuel wood, cull, total; refreshGrids
        /// pairs each grid with the value function at the same index, so both orders must match.
        /// </summary>
        private readonly List<LogTallyGridControl> _gridControls;
        private readonly TreatmentManager _treatmentManager;
        private readonly ProjectStatusHandler _projectStatus;
        /// <summary>
        /// Cross-cut sections from the last updateData, read by refreshGrids; null until updateData
        /// first assigns it.
        /// </summary>
        private List<CrossCutSection> _sections;
        /// <summary>
        /// _treatment and _period feed the status label on every refresh; _period keeps its last
        /// value when no felling is found.
        /// </summary>
        private Treatment _treatment;
        private int _period;

        /// <summary>
        /// The treatment unit events are subscribed here, before Load creates the grids, so a
        /// recompute that runs first only updates the status label because _gridControls is still
        /// empty.
        /// </summary>
        public LogTallyControl(TreatmentManager tm, ProjectStatusHandler psh, Action<ICommand> commandDelegate)
        {
            InitializeComponent();
            _gridControls = new List<LogTallyGridControl>();
            _treatmentManager = tm;
            _projectStatus = psh;
            _treatmentManager.TreatmentUnitChanged += TreatmentManagerOnTreatmentUnitChanged;
            _treatmentManager.TreatmentUnitReplaced += TreatmentManagerOnTreatmentUnitReplaced;
            _commandDelegate = commandDelegate;
        }

        #region Loaders

        private void LogTallyControl_Load(object sender, EventArgs e)
        {
            // Makes volume the default measure; setting it raises onSettingsChanged before the
            // grids exist, so that refresh only sets the label.
            _volumeRadioButton.Checked = true;

            loadTabControls();
            // Binding the pricelists can raise SelectedIndexChanged, which runs updateData and
            // fills the grids just created.
            loadPricelistComboBox();

            refreshToolStripButtons();
            _projectStatus.UpdateStatus(_treatmentManager.Project);

            // events
            _treatmentManager.Project.ItemAdded += ProjectItemChanged;
            _treatmentManager.Project.ItemRemoved += ProjectItemChanged;
            _treatmentManager.Project.ItemChanged += ProjectItemChanged;
        }

        /// <summary>
        /// Only pricelist additions, removals or changes rebind the combo box; other project items
        /// are ignored.
        /// </summary>
        private void ProjectItemChanged(object sender, ProjectItemEventArgs e)
        {
            if (e.Item is Pricelist)
            {
                loadPricelistComboBox();
            }
        }

        /// <summary>
        /// Each grid docks to fill its tab page; the tab indexes follow the designer's tab order of
        /// timber, pulpwood, fuel wood, cull and total.
        /// </summary>
        private void loadTabControls()
        {
            var timber = new LogTallyGridControl{Dock = System.Windows.Forms.DockStyle.Fill};
            _gridControls.Add(timber);

            var pulpwood = new LogTallyGridControl{Dock = System.Windows.Forms.DockStyle.Fill};
            _gridControls.Add(pulpwood);

            var hogfuel = new LogTallyGridControl{Dock = System.Windows.Forms.DockStyle.Fill};
            _gridControls.Add(hogfuel);

            var cull = new LogTallyGridControl{Dock = System.Windows.Forms.DockStyle.Fill};
            _gridControls.Add(cull);

            var total = new LogTallyGridControl{Dock = System.Windows.Forms.DockStyle.Fill};
            _gridControls.Add(total);

            tabControl1.TabPages[0].Controls.Add(timber);
            tabControl1.TabPages[1].Controls.Add(pulpwood);
            tabControl1.TabPages[2].Controls.Add(hogfuel);
            tabControl1.TabPages[3].Controls.Add(cull);
            tabControl1.TabPages[4].Controls.Add(total);
        }

        /// <summary>
        /// Project events may arrive off the UI thread, so the rebind is marshalled with Invoke
        /// when the combo box requires it.
        /// </summary>
        private void loadPricelistComboBox()
        {
            if (_pricelistComboBox.InvokeRequired)
            {
                _pricelistComboBox.Invoke(new System.Windows.Forms.MethodInvoker(setPricelistComboBoxIndex));
                return;
            }
            setPricelistComboBoxIndex();
        }

        private void setPricelistComboBoxIndex()
        {
            // Read before rebinding, because assigning DataSource changes the selection.
            int index = _pricelistComboBox.SelectedIndex;
            // The pricelists come from the service's active project, not from
            // _treatmentManager.Project.
            IProject currentProject = CurrentProject;

            _pricelistComboBox.DataSource = currentProject.GetItems(typeof(Pricelist));
            if (_pricelistComboBox.Items.Count > 0)
            {
                // This keeps the previous selection after the data source is rebound. It falls
                // back to the first item when nothing was selected (-1). If the list has shrunk,
                // an index past its end falls back to the last item.
                _pricelistComboBox.SelectedIndex = Math.Min(Math.Max(0, index), _pricelistComboBox.Items.Count - 1);
            }
        }

        /// <summary>
        /// Recomputes _sections for the current unit's final felling and refreshes the grids; with
        /// no treatment unit it returns early and the grids keep showing their previous data.
        /// </summary>
        private void updateData()
        {
            //Only update datatable if we're looking at a treatment unit
            TreatmentUnit tUnit = _treatmentManager.TreatmentUnit;
            if (tUnit == null)
            {
                return;
            }

            _treatment = tUnit.Treatments.FindTreatment(TreatmentType.FinalFelling, out int treatmentStartTimStep);

            IProject project = CurrentProject;
            // Without an active project or a final felling, the grids are refreshed with an empty
            // list, and the label reports no felling when _treatment is null.
            if (project == null || _treatment == null)
            {
                _sections = new List<CrossCutSection>();
            }
            else
            {
                ControlCategory cc = ControlCategory.GetDefault(project);
                // The dead wood table's MinDiameter is passed to each bucking call below.
                var dwcc = cc.GetControlTable<DeadWoodControlTable>();

                // FindTreatment gives the number of periods since the final felling, so this is the
                // felling's period. A negative value means the felling lies in the unit's history
                // before period 0, so the grids are refreshed with the emptied section list.
                _period = tUnit.CurrentPeriod - treatmentStartTimStep;
                _sections = new List<CrossCutSection>();
                // This refreshes the grids and label with the emptied _sections before returning.
                if (_period < 0)
                {
                    refreshGrids();
                    return;
                }

                //Compute cross-cut data
                List<TreeAlias> treesRemoved = getTreesRemovedInPeriod(cc, tUnit, _period, out double[] volUb);

                // Null when no pricelist is selected; it is passed to CrossCutter as is.
                Pricelist pricelist = CurrentPricelist;
                setCurrentTreatmentLabel(_treatment, _period);
                for (int i = 0; i < treesRemoved.Count; i++)
                {
                    TreeAlias t = treesRemoved[i];
                    // Each tree is bucked with its under-bark diameter and its height, using a
                    // taper region chosen from the site latitude.
                    BuckingResult bc = new CrossCutter(t.SpeciesGroupCode, TaperEdgrenNylinder.GetRegion(tUnit.SiteData.Latitude),pricelist )
                        .CalculateTreeValue(t.Diameter, t.Height, dwcc.MinDiameter);

                    // For example, a volUb[i] of 450 dm3 and a VolSkUb of 0.5 m3 give 450 / 500 =
                    // 0.9, so a 0.2 m3 section becomes 0.18.
                    double correctionFactor = volUb[i] / (1000 * bc.VolSkUb);   //Volume from the tree-volume is in dm3 and klabo is in m3fub
                    
                    // A missing section list becomes empty so that the loop and AddRange below
                    // still work.
                    if (bc.Sections == null)
                    {
                        bc.Sections = new List<CrossCutSection>();
                    }
                    foreach (CrossCutSection s in bc.Sections)
                    {
                        // Each section carries the tree's scaled stem count, which refreshGrids
                        // multiplies into every value.
                        s.Stems = t.Stems;
                        s.Volume = s.Volume * correctionFactor;
                    }

                    _sections.AddRange(bc.Sections);
                }
            }
            refreshGrids();
        }
        #endregion

        #region Events
        /// <summary>
        /// With volume selected, each value is stems times section volume times the assortment
        /// share; otherwise it is stems times the share. For example, 10 stems, 0.18 m3 and a
        /// timber share of 0.6 put 1.08 in the timber grid and 1.8 in the total grid.
        /// </summary>
        private void refreshGrids()
        {
            Func<CrossCutSection, double>[] functions = _volumeRadioButton.Checked
                ? new Func<CrossCutSection, double>[]
                {
                    s => s.Stems * s.Volume * s.TimberProportion,
                    s => s.Stems * s.Volume * s.PulpProportion,
                    s => s.Stems * s.Volume * s.FuelWoodProportion,
                    s => s.Stems * s.Volume * s.CullProportion,
                    s => s.Stems * s.Volume
                }
                : new Func<CrossCutSection, double>[]
                {
                    s => s.Stems * s.TimberProportion,
                    s => s.Stems * s.PulpProportion,
                    s => s.Stems * s.FuelWoodProportion,
                    s => s.Stems * s.CullProportion,
                    s => s.Stems
                };

            setCurrentTreatmentLabel(_treatment, _period);
            for (int i = 0; i < _gridControls.Count; i++)
            {
                LogTallyGridControl control = _gridControls[i];
                // A checked minimum checkbox passes null, meaning no minimum; the class widths
                // come from up-down controls whose designer minimum is 1.
                control.FillGrid(_sections, 
                                 functions[i],
                                 decimal.ToInt32(_lengthClassWidth.Value),
                                 decimal.ToInt32(_diameterClassWidth.Value),
                                 (_lengthClassMinValueCheckBox.Checked ? null : (int?) decimal.ToInt32(_lengthClassMinValue.Value)),
                                 (_diameterClassMinValueCheckBox.Checked ? null : (int?) decimal.ToInt32(_diameterClassMinValue.Value)));
            }
        }

        /// <summary>
        /// period defaults to 0, but every call in this control passes _period.
        /// </summary>
        private void setCurrentTreatmentLabel(Treatment treatment, int period = 0)
        {
            if (treatment == null)
            {
                _statusLabel.Text = Resources.LogTallyControl_No_felling_treatment_found;
            }
            else
            {
                string valueS = _volumeRadioButton.Checked ? _volumeRadioButton.Text : _amountRadioButton.Text;
                // Keeps the measure name up to the character before its bracketed unit, so a text
                // such as "Volume (m3fub)" becomes "Volume"; the text must contain '(' at index 1
                // or later.
                valueS = valueS.Substring(0, valueS.IndexOf('(') - 1);
                _statusLabel.Text = string.Format(Resources.LogTallyControl_Log_tally_for__0__in_period_1_2,
                                                  ResourceEnumConverter.ConvertToString(treatment.TreatmentType)
                                                                       .ToLower(), period,
                                                  valueS);
            }
        }

        
        #endregion

        #region Properties

        public Pricelist CurrentPricelist
        {
            get
            {
                // Returns null when nothing is selected, which includes an empty pricelist list.
                if (_pricelistComboBox.SelectedIndex == -1)
                {
                    return null;
                }

                return (Pricelist) _pricelistComboBox.SelectedItem;
            }
        }

        /// <summary>
        /// Resolved from the project service on each access, so it follows whichever project is
        /// active.
        /// </summary>
        private IProject CurrentProject => BaseLayer.Services.Service<IProjectService>.Get()
                                                                           .ActiveProject;

        #endregion

        #region private methods 
        /// <summary>
        /// Builds an alias for each tree that has stems cut in the period, and appends each
        /// prediction unit's volume-under-bark values to volUb in unit order.
        /// </summary>
        private List<TreeAlias> getTreesRemovedInPeriod(ControlCategory cc, TreatmentUnit tUnit, int period, out double[] volUb)
        {
            var result = new List<TreeAlias>();
            var tvb = new TreeVolumeBrandelWithIndicatorVariables();
            var volumeUnderBark = new List<double>();
            foreach (PredictionUnit pu in tUnit.PredictionUnits)
            {
                volumeUnderBark.AddRange(tvb.GetVolumeUnderBark(pu, period));
                for (int i = 0; i < pu.Trees.Count; i++)
                {
                    Tree tree = pu.Trees[i];
                    // Cut stems are scaled by the prediction unit's weight and expansion factor,
                    // so 2 stems with weight 0.5 and factor 10 give 10; trees with no cut are left
                    // out.
                    float stemsCut = (float) (tree.GetStemsCut(period) * pu.Weight * pu.TreeExpansionFactor);
                    if (stemsCut > 0)
                    {
                        // Copies the species data and the tree's category, type and height for
                        // this period; period must be a valid index into the tree's arrays.
                        var alias = new TreeAlias(tree.SpeciesGroup,
                                                  tree.TreeCategoryArray[period],
                                                  tree.TreeTypeArray[period],
                                                  (float) (tree.DiameterArray[period] - tree.BarkThicknessArray[period]),
                                                  // should be diameter under bark
                                                  stemsCut,
                                                  tree.Species,
                                                  tree.TreeOrigin)
                        {
                            Height = tree.HeightArray[period]
                        };
                        result.Add(alias);
                    }
                }
            }
            volUb = volumeUnderBark.ToArray();
            return result;
        }
        #endregion

        private void refreshToolStripButtons()
        {
            // The three felling buttons are handed to the status handler together with the
            // manager's ThinAndClearcutPossible.
            _projectStatus.AddToolStripItemsToEvaluate(_treatmentManager.ThinAndClearcutPossible,
                                                       _finalFellingToolStripButton, _thinningToolStripButton,
                                                       _selectionFellingToolStripButton);


        }

        /// <summary>
        /// Only felling treatments change the tally, so other treatment changes skip the recompute.
        /// </summary>
        private void TreatmentManagerOnTreatmentUnitChanged(object sender,
                                                            TreatmentManager.TreatmentUnitEventArgs treatmentUnitEventArgs)
        {
            if (TreatmentCollection.IsFelling(treatmentUnitEventArgs.Treatment))
            {
                updateData();
            }
        }

        /// <summary>
        /// A replaced unit always gets a full recompute.
        /// </summary>
        private void TreatmentManagerOnTreatmentUnitReplaced(object sender, EventArgs e)
        {
            updateData();
        }

        /// <summary>
        /// Shared handler for the measure radio buttons, the class widths, the minimum values and
        /// their checkboxes; these change only the presentation, so _sections is reused without
        /// recomputing.
        /// </summary>
        private void onSettingsChanged(object sender, EventArgs e)
        {
            // A checked minimum checkbox disables its value box, because refreshGrids then ignores
            // that value.
            if (sender is System.Windows.Forms.CheckBox)
            {
                _lengthClassMinValue.Enabled = !_lengthClassMinValueCheckBox.Checked;
                _diameterClassMinValue.Enabled = !_diameterClassMinValueCheckBox.Checked;
            }

            refreshGrids();
        }

        private void _finalFellingToolStripButton_Click(object sender, EventArgs e)
        {
            doFinalFelling();
        }

        private void _thinningToolStripButton_Click(object sender, EventArgs e)
        {
            doThinning();

        }

        private void _selectionFellingToolStripButton_Click(object sender, EventArgs e)
        {
            doSelectionFelling();
        }

        /// <summary>
        /// Builds a final felling command from the default control category's treatment model and
        /// program generator tables and runs it through the delegate; nothing happens when no
        /// delegate was given.
        /// </summary>
        private void doFinalFelling()
        {
            IProject project = _treatmentManager.Project;
            TreatmentModelControlTable tmcc =
                (TreatmentModelControlTable) ControlCategory.GetDefault(project)
                                                            .GetControlTable(typeof(TreatmentModelControlTable));
            TpgControlTable tpgcc = (TpgControlTable) ControlCategory.GetDefault(project)
                                                                     .GetControlTable(typeof(TpgControlTable));

            if (_commandDelegate != null)
            {
                _commandDelegate.Invoke(new FinalFellingCommand(_treatmentManager, tmcc,
                                                                tpgcc.ForestFuelExtractionFinalFelling, this, false));
                // The manager's current period is reset only after the command has been handed to
                // the delegate.
                _treatmentManager.ResetCurrentPeriod();
            }
        }

        private void doThinning()
        {
            TpgControlTable tpgcc = (TpgControlTable) ControlCategory.GetDefault(_treatmentManager.Project)
                                                                     .GetControlTable(typeof(TpgControlTable));

            if (_commandDelegate != null)
            {
                _commandDelegate.Invoke(new ThinCommand(tpgcc.ForestFuelExtractionFinalFelling,
                                                        _treatmentManager, this));
                _treatmentManager.ResetCurrentPeriod();
            }

        }

        private void doSelectionFelling()
        {
            if (_commandDelegate != null)
            {
                _commandDelegate.Invoke(new SelectionCommand(_treatmentManager, this));
                _treatmentManager.ResetCurrentPeriod();
            }
        }

        /// <summary>
        /// A new pricelist changes the bucking, so the whole tally is recomputed.
        /// </summary>
        private void _pricelistComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateData();
        }
    }
}
