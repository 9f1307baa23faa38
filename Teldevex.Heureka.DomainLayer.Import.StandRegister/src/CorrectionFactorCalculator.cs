/*
 * Computes a height correction factor per species group for treatment units by weighting measured
 * stand mean heights against the empirical heights found in each unit's results. The single-unit
 * Calculate writes the factors straight onto the unit, while the area-wide Calculate collects them
 * by treatment unit GUID in _corrFactor for UpdateDatabase to insert into the CORRECTIONFACTOR
 * table. Factors outside the 0.7 to 1.3 band are listed in DeviatedTreatmentUnitsMessage and raise
 * ErrorOccured once per instance, and the answer to that first event decides whether later
 * out-of-band factors are clamped or kept.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using System.Data;
using System.Data.Common;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    /// <summary>
    /// Class for calculation of CorrectionFactor
    /// </summary>
    public class CorrectionFactorCalculator
    {
        /// <summary>
        /// Set when the ErrorOccured handler cancels, and reset at the start of each Calculate, so
        /// either overload can stop early and return false.
        /// </summary>
        private bool _cancelled;
        /// <summary>
        /// Stays false until a handler picks ContinueAndIgnore and is never reset, so that choice
        /// holds for every later calculation on this instance.
        /// </summary>
        private bool _ignoreError;
        /// <summary>
        /// Filled only by the area overload, one entry per treatment unit GUID, and read by
        /// UpdateDatabase.
        /// </summary>
        private Dictionary<Guid, SpeciesCollection> _corrFactor = new Dictionary<Guid, SpeciesCollection>();

        /// <summary>
        /// Delegate to notify about progress
        /// </summary>
        public event CancelEventHandler ProgressChanged;

        /// <summary>
        /// Calculate the correction factor for a treatmentUnit
        /// </summary>
        /// <param name="treatmentUnit">TreatmentUnit</param>
        /// <param name="weight">Weighting between the measured mean height and the empirical mean height</param>
        public bool Calculate(TreatmentUnit treatmentUnit, double weight = 0.5)
        {
            // Set the project
            IProject project = Service<IProjectService>.Get().ActiveProject != null ? Service<IProjectService>.Get().ActiveProject : Service<IProjectService>.Get().NewProject();

            // Set the RealTimeRunningProcess.ControlCategory.Default
            ControlCategory controlCategory = ControlCategory.GetDefault(project, ControlCategoryType.ControlCategory);

            // Initialize is called on the unit before getCorrectionFactors reads SpeciesData and
            // ForestData from treatmentUnit.Result.Before.
            TreatmentEngine treatmentEngine = new TreatmentEngine(controlCategory);
            treatmentEngine.Initialize(treatmentUnit);

            // Out-of-band rows are gathered here by getCorrectionFactors and then turned into
            // DeviatedTreatmentUnitsMessage.
            List<string> deviatedTreatmentUnits = new List<string>();
            _cancelled = false;
            SpeciesCollection corrFactor = getCorrectionFactors(treatmentUnit, weight, deviatedTreatmentUnits);
            // On cancel the unit's existing factors and DeviatedTreatmentUnitsMessage are left as
            // they were.
            if (_cancelled)
                return false;

            var currentCorrFactors = treatmentUnit.CorrectionFactors();

            // A CorrectionFactor is created for any species group key the unit lacks, so every key
            // receives a height factor.
            foreach (SpeciesGroupCode key in SpeciesCollection.Keys)
            {
                if (!currentCorrFactors.ContainsKey(key))
                    currentCorrFactors[key] = new CorrectionFactor();
                currentCorrFactors[key].CorrFactorHeightTreatmentUnit = corrFactor[key];
            }

            buildMessageForDeviatedTreatmentUnits(deviatedTreatmentUnits);

            return true;
        }


        /// <summary>
        /// Calculate all the correction factors for all the TreatmentUnits
        /// 
        /// weight = 1.0 uses only the measured mean heights
        /// weight = 0.0 uses only the empirical height model
        /// 0.0 &lt; weight &lt; 1.0 mixes the measured and the empirical mean heights.
        /// </summary>
        /// <param name="rootArea">The root area for the TreatmentUnits</param>
        /// <param name="weight">Weighting between the measured mean height and the empirical mean height</param>
        /// <returns>False on cancelled</returns>
        public bool Calculate(Area rootArea, double weight)
        {
            // Resetting _corrFactor drops the previous run's factors. Unlike the single-unit
            // overload, this one uses only ActiveProject and does not fall back to NewProject.
            _cancelled = false;
            _corrFactor = new Dictionary<Guid, SpeciesCollection>();

            // Set the project
            IProject project = Service<IProjectService>.Get().ActiveProject;

            // Set the RealTimeRunningProcess.ControlCategory.Default
            ControlCategory controlCategory = ControlCategory.GetDefault(project, ControlCategoryType.ControlCategory);

            TreatmentEngine treatmentEngine = new TreatmentEngine(controlCategory);
            List<string> deviatedTreatmentUnits = new List<string>();

            // One CancelEventArgs is shared by all progress events, so once a handler sets Cancel
            // it stays set.
            CancelEventArgs e = new CancelEventArgs();

            foreach (TreatmentUnit treatmentUnit in rootArea.AllTreatmentUnits)
            {
                treatmentEngine.Initialize(treatmentUnit);

                SpeciesCollection corrFactor = getCorrectionFactors(treatmentUnit, weight, deviatedTreatmentUnits);

                // Dictionary.Add throws if the same TreatmentUnitGuid occurs twice. A cancelled
                // unit's empty collection is added before the cancel check below.
                _corrFactor.Add(treatmentUnit.TreatmentUnitGuid, corrFactor);

                // Progress fires after each unit. On cancel, _corrFactor keeps the units handled
                // so far and the message is not rebuilt.
                ProgressChanged?.Invoke(this, e);
                if (_cancelled || e.Cancel)
                    return false;
            }
            buildMessageForDeviatedTreatmentUnits(deviatedTreatmentUnits);
            return true;
        }

        /// <summary>
        /// List all the treatmentunits that had a corrfactor that deviating more than 30%
        /// </summary>
        private void buildMessageForDeviatedTreatmentUnits(List<string> deviatedTreatmentUnits)
        {
            // An empty list sets the message to null, so text from an earlier run does not remain.
            if (deviatedTreatmentUnits.Count > 0)
            {
                StringBuilder message = new StringBuilder();
                message.AppendLine(global::MultiLang.ml.ml_string(83, "The following treatmentunits/species had a correction factor with more than a 30% deviation from empirical height model."));
                message.AppendLine(_ignoreError ? global::MultiLang.ml.ml_string(84, "Due to user input none were adjusted.") : global::MultiLang.ml.ml_string(85, "Due to user input all occurrences were adjusted not to exceed a 30% deviation."));
                message.AppendLine("TreatmentUnit\tSpecies\tOriginal CorrFactor");
                // Each entry is already tab-separated to match the header line above, and the
                // entries are joined with CRLF.
                message.AppendLine(string.Join("\r\n", deviatedTreatmentUnits));
                DeviatedTreatmentUnitsMessage = message.ToString();
            }
            else
                DeviatedTreatmentUnitsMessage = null;

        }

        /// <summary>
        /// Null when the last completed calculation had no factor outside the 0.7 to 1.3 band.
        /// </summary>
        public string DeviatedTreatmentUnitsMessage { get; private set; }

        private SpeciesCollection getCorrectionFactors(TreatmentUnit treatmentUnit, double w, List<string> deviatedTreatmentUnits)
        {
            SpeciesCollection corrFactor = new SpeciesCollection();

            // The weight is clamped to the range 0 to 1, so for example 1.5 acts as 1.0, meaning
            // measured heights only.
            w = HMath.MinMax(0.0, w, 1.0);

            // Takes the first element of the array returned by Before. The cast throws if the
            // result is not an object array or holds a different type.
            SpeciesData speciesData = (SpeciesData)((object[])treatmentUnit.Result.Before(typeof(SpeciesData)))[0];
            ForestData forestData = (ForestData)((object[])treatmentUnit.Result.Before(typeof(ForestData)))[0];

            // Use overstorey height for plot type df or low maturity classes, else use total species height
            SpeciesCollection meanHeightSpecies = treatmentUnit.StandObjectData.MeanHeight;
            SpeciesCollection meanHeightEmpirical = speciesData.MeanHeight;
            var mc = treatmentUnit.StandObjectData.MaturityClass;

            // For df plots or maturity classes at or below UnealthlyStand, both the measured and
            // the empirical height switch to the overstorey layer, so the ratio compares like with
            // like.
            if (treatmentUnit.Before.PlotTypes == PlotTypes.df || (mc.HasValue && mc.Value <= MaturityClassSKSType.UnealthlyStand))
            {
                meanHeightSpecies = treatmentUnit.StandObjectData.MeanHeightOverstoreyLayer;
                meanHeightEmpirical = speciesData.MeanHeightOverstorey;
            }

            // The stand-level ratio is the fallback for species without a measured height. It
            // stays 1.0 unless both total heights are positive. Example: w=0.5, MeanHeightTotal
            // 18, MeanHeightAll 20 gives (9+10)/20 = 0.95.
            double meanHeightRatio = 1.0;
            double? meanHeightTotal = treatmentUnit.StandObjectData.MeanHeightTotal;
            // Only stand's height nonzero 
            if (meanHeightTotal.GetValueOrDefault() > double.Epsilon && forestData.MeanHeightAll > double.Epsilon)
                meanHeightRatio = (w * meanHeightTotal.Value + (1.0 - w) * forestData.MeanHeightAll) / forestData.MeanHeightAll;

            foreach (SpeciesGroupCode key in SpeciesCollection.Keys)
            {
                // A NaN, infinite or non-positive empirical height yields a factor of 1.0 and
                // skips the deviation check.
                if (double.IsNaN(meanHeightEmpirical[key]) || double.IsInfinity(meanHeightEmpirical[key]) || meanHeightEmpirical[key] <= double.Epsilon)
                {
                    corrFactor[key] = 1.0;
                    continue;
                }
                // Example: w=0.5, measured 30, empirical 20 gives (15+10)/20 = 1.25, which is
                // accepted. A measured height of 40 gives 1.5, which is flagged and clamped to 1.3
                // unless errors are ignored.
                double correction = meanHeightRatio;
                // Species mean height and empirical mean height are both non-zero
                if (meanHeightSpecies[key] > 0d)
                    correction = (w * meanHeightSpecies[key] + (1.0 - w) * meanHeightEmpirical[key]) / meanHeightEmpirical[key];

                // The deviation list records the factor before any clamping.
                if (correction < 0.7 || correction > 1.3)
                {
                    deviatedTreatmentUnits.Add(string.Format("{0}\t{1}\t{2}", treatmentUnit.Description, key.ToString(), correction));

                    string message = new StringBuilder()
                                        .AppendFormat(global::MultiLang.ml.ml_string(86, "Correction factor for treatment unit '{0}' species '{1}' is {2} which indicates more than a 30 % deviation from empirical height model."), treatmentUnit.Description, key, Math.Round(correction, 2))
                                        .AppendLine()
                                        .AppendLine(global::MultiLang.ml.ml_string(87, "Press 'Continue and ignore' to continue without checking max deviation."))
                                        .AppendLine(global::MultiLang.ml.ml_string(88, "Press 'Continue and correct' to allow at most 30 % deviation."))
                                        .ToString();
                    // importError prompts only for the first deviation on this instance, and later
                    // calls return false. On cancel, an empty collection is returned.
                    if (importError(message))
                    {
                        _cancelled = true;
                        return new SpeciesCollection();
                    }

                    // Max 0.3 deviation from height model unless user specified IgnoreError
                    if (!_ignoreError)
                        correction = HMath.MinMax(0.7, correction, 1.3);
                }

                // A factor that is not positive is replaced by the neutral value 1.0.
                corrFactor[key] = correction > 0.0 ? correction : 1.0;
            }
            return corrFactor;
        }

        /// <summary>
        /// Inserts one CORRECTIONFACTOR row per collected unit and species group inside a
        /// ReadCommitted transaction, and returns without opening the database when nothing was
        /// collected.
        /// </summary>
        public void UpdateDatabase(DBInfo dbInfo)
        {
            IDbTransaction tx = null;

            if (_corrFactor.Count == 0)
                return;

            using (DBBase db = DBFactory.GetDB(dbInfo))
            {
                try
                {
                    db.Open();
                    tx = db.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Removing the StandObject relation and constraint lets TreatmentUnit rows be
                    // filled without their StandObject rows.
                    dsForest dsTarget = new dsForest();
                    //delete relations to make it a bit faster
                    dsTarget.TreatmentUnit.Constraints.Remove("FK_StandObject_TreatmentUnit");
                    dsTarget.Relations.Remove("FK_StandObject_TreatmentUnit");

                    // The tables are filled in this order: all Area rows, then the selected
                    // TreatmentUnit rows, then the empty CorrectionFactor schema.
                    DbDataAdapter dah = db.BuildDbAdapter(tx, "SELECT * FROM AREA");
                    dah.Fill(dsTarget);

                    //fetch all rows in database
                    StringBuilder treatmentUnitSqlIn = new StringBuilder();
                    // This builds an IN list from the GUIDs. _corrFactor is never empty here.
                    treatmentUnitSqlIn.AppendLine("SELECT * FROM TreatmentUnit WHERE TreatmentUnitGUID in (");
                    bool isFirst = true;
                    foreach (Guid treatmentUnitGuid in _corrFactor.Keys)
                    {
                        if (isFirst)
                            isFirst = false;
                        else
                            treatmentUnitSqlIn.Append(", ");

                        // Each GUID is written as a quoted literal on its own line. Two keys give
                        // in ( 'g1' , 'g2' ).
                        treatmentUnitSqlIn.AppendLine("'" + treatmentUnitGuid + "'");
                    }
                    treatmentUnitSqlIn.AppendLine(")");

                    DbDataAdapter dat = db.BuildDbAdapter(tx, treatmentUnitSqlIn.ToString());
                    dat.Fill(dsTarget);

                    // WHERE 1=0 loads only the schema, so the table holds just the rows added
                    // below and da.Update only inserts.
                    DbDataAdapter da = db.BuildDbAdapter(tx, "SELECT * FROM CORRECTIONFACTOR WHERE 1=0");
                    da.Fill(dsTarget);

                    //put correction factors in the new
                    foreach (Guid tuGuid in _corrFactor.Keys)
                    {
                        foreach (SpeciesGroupCode species in SpeciesCollection.Keys)
                        {
                            // One Height row is written for each species group key, including keys
                            // whose factor fell back to 1.0.
                            insertCorrFactor(dsTarget, tuGuid, species, _corrFactor[tuGuid][species], CorrectionType.Height);
                        }
                    }

                    // Only the CorrectionFactor adapter is updated, so the Area and TreatmentUnit
                    // rows are only read.
                    da.Update(dsTarget);
                    tx.Commit();
                    db.Close();
                }
                catch (Exception e)
                {
                    // Rollback runs only when BeginTransaction succeeded, and the exception is
                    // then passed on to the caller.
                    if (tx != null)
                        tx.Rollback();
                    db.Close();
                    throw e;
                }
            }
        }

        /// <summary>
        /// Adds a row in the Added state, which da.Update then inserts.
        /// </summary>
        private void insertCorrFactor(dsForest dsTarget, Guid tuGuid, SpeciesGroupCode species, double corrFactor, CorrectionType corrType)
        {
            dsForest.CorrectionFactorRow dsCFRow = dsTarget.CorrectionFactor.NewCorrectionFactorRow();
            dsCFRow.CorrectionType = (int)corrType;
            dsCFRow.CorrectionFactor = corrFactor;
            dsCFRow.SpeciesGroup = (int)species;
            dsCFRow.TreatmentUnitGuid = tuGuid;
            dsTarget.CorrectionFactor.Rows.Add(dsCFRow);
        }

        /// <summary>
        /// If several import error occurs the user must not be asked several time!
        /// </summary>
        protected bool importError(string message)
        {
            // Once a handler has answered, later deviations skip the prompt and the first answer
            // applies. If no handler is subscribed, HeurekaModelErrorException is thrown with the
            // message.
            if (!_errorHasOccured)
            {
                if (ErrorOccured !=  null)
                {
                    CorrectionFactorErrorEventArgs cfee = new CorrectionFactorErrorEventArgs(message);
                    ErrorOccured(this, cfee);
                    // Cancel returns true before _errorHasOccured is set, so a later call would
                    // prompt again.
                    if (cfee.Cancel)
                        return true;

                    _errorHasOccured =  true;
                    _ignoreError = cfee.ErrorAction == CorrectionFactorErrorEventArgs.CorrectionFactorErrorActions.ContinueAndIgnore;
                    return false;
                }
                else
                    throw new HeurekaModelErrorException(message);
            }
            return false;
        }

        /// <summary>
        /// Never reset, so a single prompt covers every Calculate call on this instance.
        /// </summary>
        private bool _errorHasOccured;

        /// <summary>
        /// Delegate to notify about correction fact errors
        /// </summary>
        public event EventHandler<CorrectionFactorErrorEventArgs> ErrorOccured;
    }
}
