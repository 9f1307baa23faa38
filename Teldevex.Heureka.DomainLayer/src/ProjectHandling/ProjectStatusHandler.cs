/*
 * Enables or disables WinForms tool strip items and whole tool strips from yes/no tests run
 * against the current project. Callers register each test together with the controls it governs,
 * and can register one callback that updates tooltips. UpdateStatus runs each registered test
 * once, sets Enabled on every control filed under it, and then calls the tooltip callback. The
 * static methods are ready-made tests on project state, such as whether it is changed or
 * read-only, which databases and areas it has, and whether its file exists on disk.
 */
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public class ProjectStatusHandler
    {
        /// <summary>
        /// Keys are delegates. Delegates compare equal when they have the same method and target,
        /// so passing the same static test twice (for example ProjectNotNull) reaches the same
        /// entry and extends its control list.
        /// </summary>
        private readonly Dictionary<Predicate<Project>, ToolStripItem[]> _evaluators = new Dictionary<Predicate<Project>, ToolStripItem[]>();
        /// <summary>
        /// Whole ToolStrips are kept apart from ToolStripItems, so a test registered in both maps
        /// runs twice per update.
        /// </summary>
        private readonly Dictionary<Predicate<Project>, ToolStrip[]> _toolStrip = new Dictionary<Predicate<Project>, ToolStrip[]>();

        /// <summary>
        /// Only one tooltip callback is held; registering another replaces it.
        /// </summary>
        private Action<Project> _setToolTip;

        public void AddToolStripItemsToEvaluate(Predicate<Project> evaluator, params ToolStripItem[] items)
        {
            if (_evaluators.ContainsKey(evaluator))
            {
                var oldItems = _evaluators[evaluator];
                // The combined array keeps the old items first; with 2 old and 3 new items, the
                // new ones land at indices 2 to 4.
                var oldAndNewItems = new ToolStripItem[oldItems.Length + items.Length];
                for (int i = 0; i < oldItems.Length; i++)
                {
                    oldAndNewItems[i] = oldItems[i];
                }
                for (int i = 0; i < items.Length; i++)
                {
                    oldAndNewItems[i + oldItems.Length] = items[i];
                }
                _evaluators[evaluator] = oldAndNewItems;
            }
            else
            {
                // The caller's params array is stored as is; a call with no items stores an empty
                // array, which still causes the test to run on every update.
                _evaluators.Add(evaluator, items);
            }
        }

        public void AddToolStripItemsToEvaluate(Predicate<Project> evaluator, params ToolStrip[] items)
        {
            if (_toolStrip.ContainsKey(evaluator))
            {
                var oldItems = _toolStrip[evaluator];
                var oldAndNewItems = new ToolStrip[oldItems.Length + items.Length];
                for (int i = 0; i < oldItems.Length; i++)
                {
                    oldAndNewItems[i] = oldItems[i];
                }
                for (int i = 0; i < items.Length; i++)
                {
                    oldAndNewItems[i + oldItems.Length] = items[i];
                }
                _toolStrip[evaluator] = oldAndNewItems;
            }
            else
            {
                _toolStrip.Add(evaluator, items);
            }
        }

        public void AddMethodForToolTipText(Action<Project> method)
        {
            // Passing null turns tooltip updates off.
            _setToolTip = method;
        }

        public void UpdateStatus(IProject project)
        {
            // A null project passes through the cast as null. An IProject that is not a Project
            // throws InvalidCastException.
            UpdateStatus((Project)project);
        }

        public void UpdateStatus(Project project)
        {
            foreach (var evaluator in _evaluators.Keys)
            {
                // Each test runs once per update, and its result is applied to all of its items;
                // the items are handled before the whole tool strips.
                bool enable = evaluator(project);
                foreach (var tsItem in _evaluators[evaluator])
                {
                    tsItem.Enabled = enable;
                }
            }
            foreach (var evaluator in _toolStrip.Keys)
            {
                bool enable = evaluator(project);
                foreach (var tsItem in _toolStrip[evaluator])
                {
                    tsItem.Enabled = enable;
                }
            }

            // Runs after all Enabled flags are set, so the callback sees the controls in their
            // final state.
            updateTooltips(project);
        }

        private void updateTooltips(Project project)
        {
            if (_setToolTip != null)
                _setToolTip(project);
        }

        public static bool ProjectNotNull(Project project)
        {
            return project != null;
        }

        public static bool ProjectIsChanged(Project project)
        {
            return project != null && project.IsChanged();
        }

        public static bool SimulationAllowed(Project project)
        {
            // Dereferences without checking, so the project and its AnalysisArea must exist;
            // ProjectHasTargetAndAreas calls this only after ProjectHasAreas has confirmed both.
            return project.GetItem<AnalysisArea>().SimulationAllowed;
        }

        public static bool ProjectIsChangedAndNotReadOnly(Project project)
        {
            // A changed but read-only project gives false.
            return ProjectIsChanged(project) && !project.ReadOnly;
        }

        public static bool ProjectHasAreas(Project project)
        {
            if (project == null) return false;
            var item = project.GetItem<AnalysisArea>();
            // Areas count only while the forest database is also marked valid.
            return item != null && item.HasAreas() && item.ForestDbValid;
        }

        public static bool ProjectHasBothForestDbAndTarget(Project project)
        {
            return ProjectHasForestDb(project) && ProjectHasTarget(project);
        }

        public static bool ProjectHasForestDb(Project project)
        {
            if (project == null) return false;
            var item = project.GetItem<AnalysisArea>();
            // Requires a known provider, a non-empty connection string and the validity flag, all
            // on the analysis area's forest database.
            return item != null && item.ForestDb != null && item.ForestDb.Provider != DbProvider.Unknown && item.ForestDb.ConnectionString.Length > 0 && item.ForestDbValid;
        }
        public static bool ProjectHasTarget(Project project)
        {
            if (project == null) return false;
            var item = project.GetItem<ResultConfiguration>();
            // The target database has no validity flag to check; a known provider and a non-empty
            // connection string are enough.
            return item != null && item.TargetDb != null && item.TargetDb.Provider != DbProvider.Unknown && item.TargetDb.ConnectionString.Length > 0;
        }

        public static bool ProjectHasTargetAndAreas(Project project)
        {
            // Short-circuit order matters: SimulationAllowed runs only once ProjectHasAreas has
            // ruled out a null project or area.
            return ProjectHasAreas(project) && ProjectHasTarget(project) && SimulationAllowed(project);
        }

        public static bool ProjectHasTreatmentUnit(Project project)
        {
            if (project == null) return false;
            var analysisArea = project.GetItem<AnalysisArea>();
            if (analysisArea == null)
                return false;
            return analysisArea.TreatmentUnitGuid != null;
        }

        public static bool ProjectCanSaveSimulation(Project project)
        {
            return ProjectHasTreatmentUnit(project) && ProjectHasTarget(project);
        }

        public static bool ProjectExistsOnDisk(Project project)
        {
            // File.Exists returns false rather than throwing for an empty or null file name.
            return project != null && System.IO.File.Exists(project.FileName);
        }
    }
}
