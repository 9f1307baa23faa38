#region Using directives

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.CommandHandling;

using Teldevex.Heureka.BaseLayer.AppSettings;

#endregion

namespace Teldevex.Heureka.DomainLayer.StandVis.NetPresentValueHandling
{
    /// <summary>
    /// The net present value, NPV, class.
    /// </summary>
    public class NetPresentValue : UndoablePropertyChangedBase
    {
        #region Types

        /// <summary>
        /// Enumeration of the different approaches to handle final felling in generation 1.
        /// </summary>
        public enum FinalFellingForGeneration1Type
        {
            /// <summary>
            /// None, no final felling.
            /// </summary>
            None = 0,
            /// <summary>
            /// Lowest allowable final felling age.
            /// </summary>
            LowestAllowable,
            /// <summary>
            /// The optimal period for a final felling.
            /// </summary>
            Optimal,
            /// <summary>
            /// The treatment is performed at a specified period in time.
            /// </summary>
            FixedPeriod,
        }

        #endregion
        #region Fields

        private FinalFellingForGeneration1Type _finalFellingForGeneration1;
        private double _discountRate;
        private double _soilExpectationValue;
        private double _terminalValue;
        private double _totalNetPresentValue;
        private double _currentYear;
        private double _finalFellingDelay;
        private int _finalFellingPeriod;
        private bool _isUpdated;
        private Exception _updateException;
        private bool _isInSync;
        private bool _stopUpdate;
        private bool _updateInProgress;
        private TreatmentProgram _bestProgram;
        private TreatmentManager _treatmentManager;
        private ExtendedBindingList<NetPresentValueDetails> _details;
        private StringBuilder _sb;

        private CancelEventHandler _updating;
        private EventHandler _startUpdate;
        private EventHandler _endUpdate;

        private SerialTaskHandler _updateHandler;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a net present value, NPV, calculation object.
        /// </summary>
        /// <param name="treatmentManager">The treatment manager for a treatment unit.</param>
        /// <param name="discountRate">The discount rate.</param>
        /// <param name="finalFellingType">The final felling type for generation 1.</param>
        /// <param name="finalFellingDelay">The final felling delay when final felling type is LowestAllowed.</param>
        /// <param name="finalFellingPeriod">The final feeling period when final felling type is FixedPeriod.</param>
        /// <param name="updateHandler">The SerialTaskHandler to be used for background threaded calculation.</param>
        public NetPresentValue(TreatmentManager treatmentManager, double discountRate, FinalFellingForGeneration1Type finalFellingType, double finalFellingDelay, int finalFellingPeriod, SerialTaskHandler updateHandler)
        {
            if (treatmentManager == null) throw new ArgumentNullException("treatmentManager");

            _treatmentManager = treatmentManager;
            _discountRate = discountRate;
            _finalFellingForGeneration1 = finalFellingType;
            _finalFellingPeriod = finalFellingPeriod;
            _finalFellingDelay = finalFellingDelay;
            _details = new ExtendedBindingList<NetPresentValueDetails>();
            // The cancel hook is registered first, so the generators see the stop flag.
            // updateCompleted runs after every update, before any handlers added later.
            _updating += treatmentProgramGeneratorProgress;
            _endUpdate += updateCompleted;
            _isUpdated = false;
            _updateHandler = updateHandler;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Sets the final felling for the first generation.
        /// </summary>
        /// <param name="finalFellingType">The final felling type.</param>
        /// <param name="finalFellingDelay">The final felling delay, in years, at which the lowest allowed final felling 
        /// age end (final felling) is applied.</param>
        /// <param name="finalFellingPeriod">The final felling period at which felling occurs. Only valid if the 
        /// final felling type is fixed period.</param>
        public void SetFinalFellingForGeneration1(FinalFellingForGeneration1Type finalFellingType, double finalFellingDelay, int finalFellingPeriod)
        {
            if (finalFellingType != _finalFellingForGeneration1 || finalFellingPeriod != _finalFellingPeriod || finalFellingDelay != _finalFellingDelay)
            {
                _finalFellingForGeneration1 = finalFellingType;
                _finalFellingPeriod = finalFellingPeriod;
                _finalFellingDelay = finalFellingDelay;
                // Changing the settings only starts a recalculation when the project, the unit and
                // a regeneration price list are present. Otherwise the stale values are kept.
                if (CanBeCalculated()) updateValues();
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Event raised while performing update prior before begining the calculation.
        /// </summary>
        public event CancelEventHandler Updating
        {
            add { _updating += value; }
            remove { _updating -= value; }
        }

        /// <summary>
        /// Event raised when the update of the net present value starts.
        /// </summary>
        public event EventHandler StartUpdate
        {
            add { _startUpdate += value; }
            remove { _startUpdate -= value; }
        }

        /// <summary>
        /// Event raised after the net present value has been updated.
        /// </summary>
        public event EventHandler EndUpdate
        {
            add { _endUpdate += value; }
            remove { _endUpdate -= value; }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets a value indication if the net present value has been updated.
        /// When updating is in progress it is false. 
        /// </summary>
        public bool IsUpdated
        {
            get { return _isUpdated; }
        }

        /// <summary>
        /// Indicates if all values reflects the the current treatment unit.
        /// </summary>
        public bool IsInSync
        {
            get { return _isInSync; }
        }

        /// <summary>
        /// The exception thrown in a failed update.
        /// </summary>
        public Exception UpdateException
        {
            get { return _updateException; }
            set { _updateException = value; }
        }

        /// <summary>
        /// Gets or sets the discount rate.
        /// </summary>
        public double DiscountRate
        {
            get
            {
                return _discountRate;
            }
            set
            {
                if (_discountRate != value)
                {
                    _discountRate = value;
                    // Changing the rate triggers a recalculation only when CanBeCalculated holds.
                    if (CanBeCalculated()) updateValues();
                }
            }
        }

        /// <summary>
        /// Gets or sets the soil expectation value. Argument is expected value without the discount rate.
        /// </summary>
        public double SoilExpectationValue
        {
            get { return _soilExpectationValue; }
            private set
            {
                ChangeProperty(ref _soilExpectationValue, value, "SoilExpectationValue");
            }
        }

        /// <summary>
        /// Gets or sets the terminal value. Argument is the discounted calculated value.
        /// </summary>
        public double TerminalValue
        {
            get { return _terminalValue; }
            private set
            {
                ChangeProperty(ref _terminalValue, value, "TerminalValue");
            }
        }

        /// <summary>
        /// Gets or sets the total net present value. Argument is the discounted calculated value.
        /// </summary>
        public double TotalNetPresentValue
        {
            get { return _totalNetPresentValue; }
            private set
            {
                ChangeProperty(ref _totalNetPresentValue, value, "TotalNetPresentValue");
            }
        }

        /// <summary>
        /// Gets or sets the current year.
        /// </summary>
        public double CurrentYear
        {
            get { return _currentYear; }
            private set
            {
                ChangeProperty(ref _currentYear, value, "CurrentYear");
            }
        }

        /// <summary>
        /// Returns the net present value details collection.
        /// </summary>
        public ExtendedBindingList<NetPresentValueDetails> Details
        {
            get { return _details; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Copies the details of the calculation to the clipboard.
        /// </summary>
        public void CopyToClipboard()
        {
            // Before the first update, _sb is null, so nothing is copied.
            if (_sb != null)
            {
                Clipboard.SetDataObject(_sb.ToString(), true);
            }
        }

        /// <summary>
        /// Checks if the net present value information can be calculated for the currently selected treatment unit
        /// and treatment program.
        /// </summary>
        /// <returns>True if the net present value can be calculated.</returns>
        public bool CanBeCalculated()
        {
            if (_treatmentManager.TreatmentUnit == null) return false;
            IProject activeProject = Service<IProjectService>.Get().ActiveProject;
            if (activeProject == null) return false;
            ControlCategory cc = ControlCategory.GetDefault(activeProject, ControlCategoryType.ControlCategory);
            // A calculation needs a regeneration-establishment price list in the active program
            // category.
            Pricelist pricelist = cc.GetPricelist(TreatmentType.RegenerationEstablishment, false);
            return pricelist != null;
        }

        private IList<TreatmentProgram> generatePrograms(TreatmentUnit tUnit, ControlCategory resultCategory)
        {
            IProject project = Service<IProjectService>.Get().ActiveProject;
            Teldevex.Heureka.BaseLayer.DbHandling.DBInfo forestDb = project.GetItem<AnalysisArea>().ForestDb;
            ControlCategory defaultCategory = ControlCategory.GetDefault(project, ControlCategoryType.ControlCategory);

            List<ControlCategory> resultCategories = new List<ControlCategory>();
            resultCategories.Add(resultCategory);

            PerformanceSettings perfSettings = AppSettingsManager.Settings<PerformanceSettings>();
            // Thinning out prediction units reduces the work done and changes the result that is
            // computed.
            if (perfSettings.ReducePredictionUnits) UnitOrganizer.SelectPredictionUnitsByRandom(tUnit, perfSettings.PredictionUnitProportion, perfSettings.MaxPredictionUnits);

            TreatmentModelControlTable tmct = resultCategory.GetControlTable(
                typeof(TreatmentModelControlTable), true) as TreatmentModelControlTable;
            double minAge = MinimumFinalFellingAge.GetAdjustedMinimumFinalFellingAge(tUnit, tmct, null);
            TpgControlTable tpg = resultCategory.GetControlTable(typeof(TpgControlTable), true) as TpgControlTable;

            // hold on to a reference on the control category
            tUnit.TreatmentControlCategoryArray[0] = resultCategory;

            if (tpg.ManagementSystem == TreatmentManagement.CoppiceWithStandards)
            {
                // Management system has to be coppice with standards
                return TreatmentProgramGenerator.TreatmentProgramGenerator.GenerateContinuousPrograms(
                    tUnit.PlanningHorizon, null, resultCategory, defaultCategory, tUnit, 10, forestDb, null, _updating, true);
            }

            if (tpg.ManagementSystem == TreatmentManagement.Unmanaged)
            {
                return TreatmentProgramGenerator.TreatmentProgramGenerator.GenerateUnmanagedProgram(
                    tUnit.PlanningHorizon, null, resultCategory, defaultCategory, tUnit, forestDb, _updating, true);
            }


            // A nonzero find result means the unit already holds a regeneration or final felling.
            // Only then is generation 1 driven to a felling here. Otherwise the stand is grown
            // until no waiting trees or saplings remain.
            if (tUnit.Treatments.Find(TreatmentType.RegenerationEstablishment | TreatmentType.FinalFelling, false) != 0)
            {
                if (_finalFellingForGeneration1 == FinalFellingForGeneration1Type.None)
                {
                    // None is rejected whenever generation 1 is taken to a felling.
                    throw new InvalidOperationException("No clearcut for generation 1 is yet implemented.");
                }

                bool hasTreatment = tUnit.Treatments[tUnit.CurrentPeriod].Length > 0; // the current period already holds a treatment
                // With LowestAllowable, the delay in years is added to the minimum age. That
                // raised age is also passed on to the even-aged generator below.
                if (_finalFellingForGeneration1 == FinalFellingForGeneration1Type.LowestAllowable) minAge += _finalFellingDelay;
                
                // If fixed period, use it, otherwise use the period when the minimum final felling age is reached
                int felPeriod = _finalFellingForGeneration1 == FinalFellingForGeneration1Type.FixedPeriod ?
                    _finalFellingPeriod : tUnit.CurrentPeriod + Math.Max(0, (int)(0.20 * (minAge - tUnit.After.MeanAgeTotalExclOverstorey)));
                // When the current period already holds a treatment, the stand is grown past it
                // below, so felling cannot happen in that same period.
                if (hasTreatment && felPeriod == tUnit.CurrentPeriod) felPeriod++; // grow at least one period

                // Grows the horizon so that the felling period and the period after it both exist.
                if (felPeriod >= tUnit.MaxPeriod) tUnit.IncreaseMaxPeriod(felPeriod + 1);

                TreatmentUnitEngine tuEngine = new TreatmentUnitEngine(resultCategory, defaultCategory);

                // Grow past the period that already holds a treatment
                if (hasTreatment) tuEngine.Grow(tUnit, true);

                // With Optimal, no felling is forced here, and choosing the felling time is left
                // to the even-aged generator.
                if (_finalFellingForGeneration1 != FinalFellingForGeneration1Type.Optimal)
                {
                    // grow up to the final felling period, thinning where applicable
                    while (tUnit.CurrentPeriod < felPeriod)
                    {
                        // Thinning is only considered while at least CcWait years remain before
                        // felling and the dominant height before treatment is above 7.0.
                        if (tUnit.GetYear(felPeriod) - tUnit.GetYear(tUnit.CurrentPeriod) >= tpg.CcWait && 
                            tUnit.Before.DominantHeight > 7.0)
                        {
                            IThinningGuide tg = tuEngine.GetThinningGuide(tUnit);
                            if (tg.IsThinningApplicable() == ThinningGuideStatus.OK)
                            {
                                tuEngine.Thin(tUnit, new ThinningSpecification(
                                    tg.ThinningIntensity, tpg.ForestFuelExtractionThinning, 0, 0), null, false, true);
                            }
                        }
                        // grow one period even if no thinning occurred
                        tuEngine.Grow(tUnit, true);
                    }

                    // do final felling
                    tuEngine.DoFinalFelling(
                        tUnit, new FinalFellingSpecification(tpg.ForestFuelExtractionFinalFelling, 
                        tmct.Utilization.Stump > 0));
                }
            }
            else
            {
                // first grow 1 period if the current period holds a treatment
                TreatmentUnitEngine tuEngine = new TreatmentUnitEngine(resultCategory, defaultCategory);
                if (tUnit.Treatments[tUnit.CurrentPeriod].Length > 0) tuEngine.Grow(tUnit, true);

                // grow until there are no waiting trees or saplings
                while (hasWaitingPlantsOrTrees(tUnit))
                {
                    tuEngine.Grow(tUnit, true);
                }

            }

            IList<TreatmentProgram> retVal = TreatmentProgramGenerator.TreatmentProgramGenerator.GenerateEvenAgedTreatmentPrograms(
                false, tUnit.PlanningHorizon, false, null, resultCategory, defaultCategory, tUnit, minAge, 10, null, forestDb, null, _updating, null);
            return retVal;
        }

        private bool hasWaitingPlantsOrTrees(TreatmentUnit treatmentUnit)
        {
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                if (predictionUnit.Trees.WaitingTreesAndWaitingSaplings.Count > 0) return true;
            }

            return false;
        }

        private void treatmentProgramGeneratorProgress(object sender, CancelEventArgs e)
        {
            // Called by the generators through _updating. Returning Cancel lets a newer request
            // stop a calculation that is running.
            e.Cancel = _stopUpdate;
        }

        private void updateCompleted(object sender, EventArgs e)
        {
            AnalysisArea analysisArea = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
            // The stored discount rate is a percentage, while the analysis area expects a
            // fraction. Example: 3 becomes 0.03.
            analysisArea.DiscountRate = _discountRate / 100.0;
            double npvRate = 0;
            double lastYear = 0;
            int details = 0; // check that calculation is complete
            if (_bestProgram != null && _bestProgram.Results.Count > 0)
            {
                foreach (TreatmentResult tr in new TreatmentResultCollection(_bestProgram.Results, _bestProgram.Results[0].Period))
                {
                    // Rolls the sum forward as in doUpdate: each step compounds the running total
                    // by (1 + rate) over the years elapsed, then adds this year's net. Example: at
                    // a rate of 0.03, a net of 100 in year 0 followed by 50 in year 10 gives 100 *
                    // 1.03^10 + 50, about 184.4.
                    npvRate = tr.ValueData.Net + npvRate * Math.Pow(1 + analysisArea.DiscountRate, tr.Year - lastYear);
                    lastYear = tr.Year;
                    details++;
                }
            }
            // In sync only when this recount gives the same number of rows as Details and its
            // final compounded total is within 0.1 of the last row. If the row count differs, or
            // Details is empty, the result is treated as stale.
            _isInSync = details == _details.Count && _details.Count > 0 && Math.Abs(npvRate - _details[_details.Count - 1].AccumulatedTotalWithRate) < 0.1;

            // Restart if a newer request arrived while the update was running
            if (_stopUpdate) updateValues();
        }

        private void updateValues()
        {
            // Only one background update runs at a time. A second request sets the stop flag
            // instead, which cancels the generator through the Updating event, and updateCompleted
            // decides whether to start again.
            if (_updateInProgress)
            {
                _stopUpdate = true;
                return;
            }
            _updateInProgress = true;
            _stopUpdate = false;
            // The task works on a clone, so growing and felling during program generation never
            // changes the unit the treatment manager holds.
            TreatmentUnit tUnit = _treatmentManager.TreatmentUnit.Clone();

            // This will update in a background task
            NetPresentValueUpdateTask task = new NetPresentValueUpdateTask(this, tUnit);
            _updateHandler.RunTask(task);
        }

        internal void doUpdate(TreatmentUnit tUnit)
        {
            _updateException = null;
            try
            {
                _isUpdated = false;
                if (_startUpdate != null) _startUpdate(this, EventArgs.Empty);
                _sb = new StringBuilder();
                IProject project = Service<IProjectService>.Get().ActiveProject;
                // Works on a clone of the active category, so that reading control tables and
                // holding slot 0 do not touch the project's own category.
                ControlCategory resultCategory = (ControlCategory)ControlCategory.GetDefault(project, ControlCategoryType.ControlCategory).Clone();
                TreatmentManagement tm = ((TpgControlTable)resultCategory.GetControlTable(typeof(TpgControlTable), true)).ManagementSystem;
                AnalysisArea analysisArea = project.GetItem<AnalysisArea>();
                analysisArea.DiscountRate = _discountRate / 100.0;
                NetPresentValueCalculator calculator = new NetPresentValueCalculator(resultCategory);

                _sb.Append("Generation 1 (up to now)");
                _sb.AppendLine();

                // Select the program with the highest total nvp including SEV
                double maxTotalNvp = double.MinValue;
                double sev = 0;
                _bestProgram = null;
                int startPeriod = tUnit.CurrentPeriod;
                CurrentYear = tUnit.Year;
                foreach (TreatmentProgram p in generatePrograms(tUnit, resultCategory))
                {
                    AlternativeSummaryData data = ((object[])p.Results[0].Treatment(typeof(AlternativeSummaryData)))[0] as AlternativeSummaryData;
                    // A missing NetPresentValue counts as 0 here, so such a program can still beat
                    // programs with negative values.
                    if (data.NetPresentValue.GetValueOrDefault() > maxTotalNvp)
                    {
                        maxTotalNvp = data.NetPresentValue.GetValueOrDefault();
                        sev = data.SoilExpectationValue.GetValueOrDefault();
                        _bestProgram = p;
                    }
                }
                // Reached when the generator yields no programs, or when cancellation cut
                // generation short before any program was produced.
                if (_bestProgram == null) throw new Exception("Net Present Value could not be calculated. No treatment programs were generated.");
                List<Result> results = _bestProgram.Results;

                SoilExpectationValue = sev;

                // get termination treatment type
                int start = startPeriod;
                TreatmentType termination = tm == TreatmentManagement.CoppiceWithStandards ? TreatmentType.RegenerationCutting :
                    TreatmentType.RegenerationEstablishment | TreatmentType.FinalFelling;
                // The search starts from the current period as an index into the results. If no
                // termination treatment is found, the year is NaN, and then the total NPV becomes
                // NaN as well.
                double sevTermYear = findTreatmentTypeYear(results, termination, ref start);
                // This is the discount factor for SEV at the termination year. Example: a rate of
                // 3 and a year of 40 gives 1/1.03^40, about 0.307.
                double sevRate = Math.Pow(1 / (1 + _discountRate / 100), sevTermYear);
                TotalNetPresentValue = maxTotalNvp + sevRate * sev;

                try
                {
                    // Load details
                    _details.AllowRemove = true;
                    _details.AllowNew = true;
                    _details.Clear();
                    double totalAccumulated = 0;
                    double totalAccumulatedWithRate = 0;
                    double lastYear = 0;

                    // Populate the net present value factors (no need to return)
                    if (tm != TreatmentManagement.Unmanaged) calculator.GetSevValue(results, tm == TreatmentManagement.CoppiceWithStandards);
                    TerminalValue = results.Count == 0 ? 0 : calculator.CalculateTerminalValueAtYear(results, tUnit.PlanningHorizon,
                        sev, CurrentYear);

                    printHeaders();
                    if (results.Count > 0)
                    {
                        bool hasHeader = false;
                        foreach (TreatmentResult tr in new TreatmentResultCollection(results, results[0].Period))
                        {
                            // The second table header is written once, before the first result
                            // after the start period.
                            if (tr.Period > startPeriod && !hasHeader)
                            {
                                _sb.AppendLine();
                                _sb.Append("Generation 1 (from now to clearcut)");
                                _sb.AppendLine();
                                printHeaders();
                                hasHeader = true;
                            }
                            _sb.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", tr.Period, tr.Year, tr.TreatmentData.Treatment, tr.ValueData.Value, tr.ValueData.Cost, tr.ValueData.Net);
                            totalAccumulated += tr.ValueData.Net;
                            // Uses the same compounding as updateCompleted. The sync check
                            // compares its last value against this one with a tolerance of 0.1.
                            totalAccumulatedWithRate = tr.ValueData.Net + totalAccumulatedWithRate * Math.Pow(1 + analysisArea.DiscountRate, tr.Year - lastYear);

                            NetPresentValueDetails tvcd = assignNetPresentValueDetails(tr, totalAccumulated, totalAccumulatedWithRate, calculator);
                            _details.Add(tvcd);
                            _sb.AppendFormat("\t{0}\t{1}\t{2}\r\n", tvcd.DiscountedNet, totalAccumulated, totalAccumulatedWithRate);
                            lastYear = tr.Year;
                        }
                    }
                }
                finally
                {
                    _details.AllowRemove = false;
                    _details.AllowNew = false;
                }

                _sb.AppendLine();
                _sb.AppendFormat("Rate\t{0}\r\n", analysisArea.DiscountRate);
                _sb.AppendFormat("SEV\t{0}\r\n", SoilExpectationValue);
                _sb.AppendFormat("Total NPV\t{0}\r\n", TotalNetPresentValue);
                _sb.AppendFormat("Terminal Value\t{0}\r\n", TerminalValue);

                _isUpdated = true;
            }
            catch (Exception ex)
            {
                // Failures are not rethrown from the background task. They are kept in
                // UpdateException, and IsUpdated stays false.
                _updateException = new HeurekaModelErrorException("Failed to update net present value", ex);
            }
            finally
            {
                _updateInProgress = false;
                // Runs on both success and failure. Clearing _updateInProgress before EndUpdate
                // lets updateCompleted start a new update.
                if (_endUpdate != null) _endUpdate(this, EventArgs.Empty);
            }

            void printHeaders()
            {
                _sb.Append("Period\tYear\tTreatment\tValue\tCost\tNet");
                _sb.Append("\tDiscounted net\tAccumulated total\tAccumulated total including rate\r\n");
            }
        }

        private NetPresentValueDetails assignNetPresentValueDetails(TreatmentResult tr, double accTotal, double accTotalWithRate, NetPresentValueCalculator tvc)
        {
            NetPresentValueDetails tvcd = new NetPresentValueDetails();
            tvcd.Period = tr.Period;
            tvcd.Year = tr.Year;
            tvcd.Treatment = tr.TreatmentData.Treatment;
            tvcd.GrossRevenue = tr.ValueData.Value;
            tvcd.Cost = tr.ValueData.Cost;
            tvcd.Net = tr.ValueData.Net;
            tvcd.DiscountedNet = tvc.GetDiscountFactor(tr.Year) * tvcd.Net;
            tvcd.AccumulatedTotal = accTotal;
            tvcd.AccumulatedTotalWithRate = accTotalWithRate;
            return tvcd;
        }

        /// <summary>
        /// Finds the specified treatment type and returns the year when it occurs.
        /// </summary>
        /// <param name="results">Treatment result collection.</param>
        /// <param name="treatmentType">Treatment type to locate.</param>
        /// <param name="startPeriod">The period to start searching from. Set to the period where the treatment was found.</param>
        /// <returns>The year when the treatment occurs or NaN.</returns>
        static double findTreatmentTypeYear(IReadOnlyList<Result> results, TreatmentType treatmentType, ref int startPeriod)
        {
            // Uses periods as list indexes. On a match, startPeriod is set to the period where the
            // treatment was found.
            for (int period = startPeriod; period < results.Count; period++)
            {
                object[] obj = results[period].Treatment(typeof(TreatmentData));
                if (obj == null) continue;
                foreach (TreatmentData td in from t in obj where t is TreatmentData select t)
                {
                    // Matches if any flag is shared with the requested type, so a combined mask
                    // such as RegenerationEstablishment | FinalFelling matches either treatment.
                    if ((td.Treatment & treatmentType) > 0)
                    {
                        startPeriod = period;
                        return td.Year;
                    }
                }
            }
            return double.NaN;
        }

        
        internal void Update()
        {
            updateValues();
        }


        #endregion
    }

    /// <summary>
    /// Contains data related to the cost associated with one treatment.
    /// </summary>
    public class NetPresentValueDetails
    {

        #region Fields

        private int _period;
        private double _year;
        private TreatmentType _treatment;
        private double _grossRevenue;
        private double _cost;
        private double _net;
        private double _discountedNet;
        private double _accumulatedTotal;
        private double _accumulatedTotalWithRate;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the period.
        /// </summary>
        public int Period
        {
            get { return _period; }
            set { _period = value; }
        }

        /// <summary>
        /// Gets or sets the year.
        /// </summary>
        public double Year
        {
            get { return _year; }
            set { _year = value; }
        }

        /// <summary>
        /// Gets or sets the treatment.
        /// </summary>
        public TreatmentType Treatment
        {
            get { return _treatment; }
            set { _treatment = value; }
        }

        /// <summary>
        /// Gets or sets the gross revenue.
        /// </summary>
        public double GrossRevenue
        {
            get { return _grossRevenue; }
            set { _grossRevenue = value; }
        }

        /// <summary>
        /// Gets or sets the cost.
        /// </summary>
        public double Cost
        {
            get { return _cost; }
            set { _cost = value; }
        }

        /// <summary>
        /// Gets or sets the net.
        /// </summary>
        public double Net
        {
            get { return _net; }
            set { _net = value; }
        }

        /// <summary>
        /// Gets or sets the discounted net.
        /// </summary>
        public double DiscountedNet
        {
            get { return _discountedNet; }
            set { _discountedNet = value; }
        }

        /// <summary>
        /// Gets or sets the accumulated total.
        /// </summary>
        public double AccumulatedTotal
        {
            get { return _accumulatedTotal; }
            set { _accumulatedTotal = value; }
        }

        /// <summary>
        /// Gets or sets the accumulated total with rate.
        /// </summary>
        public double AccumulatedTotalWithRate
        {
            get { return _accumulatedTotalWithRate; }
            set { _accumulatedTotalWithRate = value; }
        }

        #endregion
    }

    /// <summary>
    /// A class that represents a NetPresentValue calculation that is background process enabled.
    /// </summary>
    public class NetPresentValueUpdateTask : IBackgroundOperation
    {
        #region Fields

        private NetPresentValue _netPresentValue;
        private TreatmentUnit _treatmentUnit;

        #endregion
        #region Constructors

        /// <summary>
        /// Constructs a treatment unit update task.
        /// </summary>
        /// <param name="netPresentValue">The net present value.</param>
        /// <param name="treatmentUnit">The treatment unit.</param>
        public NetPresentValueUpdateTask(NetPresentValue netPresentValue, TreatmentUnit treatmentUnit)
        {
            _netPresentValue = netPresentValue;
            _treatmentUnit = treatmentUnit;
        }

        #endregion
        #region Events

        /// <summary>
        /// Updating event
        /// </summary>
        public event CancelEventHandler ProgressChanged
        {
            // The accessors ignore subscribers, so progress is reported only through
            // NetPresentValue's own events.
            add { }
            remove { }
        }
        /// <summary>
        /// Work changing event
        /// </summary>
        public event CancelEventHandler WorkChanged
        {
            add { }
            remove { }
        }

        #endregion
        #region Methods
        /// <summary>
        /// DoWork
        /// </summary>
        public void DoWork()
        {
            _netPresentValue.doUpdate(_treatmentUnit);
        }

        #endregion

    }
}
