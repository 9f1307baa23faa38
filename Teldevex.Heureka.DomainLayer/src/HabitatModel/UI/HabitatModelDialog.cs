/*
 * The habitat model dialog the run commands open (new, written from RunHabitatModelCommand, the
 * HabitatModelDialog_ texts of the resources, HabitatModelManager, HabitatModelDesignerControl and
 * ModelWorkData): the saved models in a tree by model type, to create, edit and delete; the
 * project's optimizations and their periods; and Run, which runs the checked models on the checked
 * optimizations and periods, speed over accuracy when it is ticked, under a progress form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.HabitatModel.Models;
using Teldevex.Heureka.DomainLayer.HabitatModel2.Models;
using Teldevex.Heureka.DomainLayer.HabitatModel2.UI;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.HabitatModel.UI
{
    /// <summary>
    /// Shows saved habitat models in a checkable tree under Raster and Vector nodes, the project's
    /// optimizations, and the periods those optimizations share, side by side in three equal
    /// columns. Models come from HabitatModelManager, are edited in a HabitatModelDesignerControl
    /// hosted in a modal form, and are deleted by removing their files. Checking an optimization
    /// rebuilds the period list and keeps earlier period checks that are still in range. Run
    /// bundles the checked optimizations, periods and models into ModelWorkData and runs a
    /// HabitatModelRunner under a ProgressForm, showing an ErrorDialog when the run aborts.
    /// </summary>
    public class HabitatModelDialog : HeurekaForm
    {
        private readonly TreeView _modelTree = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true };
        private readonly CheckedListBox _optimizationList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, DisplayMember = nameof(IResultHeader.DisplayName) };
        private readonly CheckedListBox _periodList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly CheckBox _speedOverAccuracy = new CheckBox { Dock = DockStyle.Bottom, Text = Resources.HabitatModelDialog_HabitatModelDialog_Speed_over_accuracy };
        private readonly IProject _project;

        public HabitatModelDialog()
        {
            // The active project is read once, when the dialog opens.
            _project = Service<IProjectService>.Get().ActiveProject;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(button("New", (s, e) => editModel(null)));
            buttons.Controls.Add(button("Edit", (s, e) => editSelectedModel()));
            buttons.Controls.Add(button("Delete", (s, e) => deleteCheckedModels()));
            buttons.Controls.Add(button("Run", (s, e) => run()));
            buttons.Controls.Add(button("Close", (s, e) => Close()));
            var lists = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            // Each of the three columns gets 100/3 percent of the width.
            for (int i = 0; i < 3; i++)
                lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / 3));
            lists.Controls.Add(_modelTree);
            lists.Controls.Add(_optimizationList);
            lists.Controls.Add(_periodList);
            Controls.Add(lists);
            Controls.Add(_speedOverAccuracy);
            Controls.Add(buttons);
            Width = 800;
            Height = 500;
            // ItemCheck fires before the item's checked state changes, so CheckedItems would still
            // show the old state; BeginInvoke defers fillPeriods until the change has been
            // applied.
            _optimizationList.ItemCheck += (s, e) => BeginInvoke(new Action(fillPeriods));
            fillModels();
            fillOptimizations();
        }

        private static Button button(string text, EventHandler click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        private void fillModels()
        {
            _modelTree.Nodes.Clear();
            var rasterNode = _modelTree.Nodes.Add(Resources.HabitatModelDialog_AddNodesToTree_Raster);
            var vectorNode = _modelTree.Nodes.Add(Resources.HabitatModelDialog_AddNodesToTree_Vector);
            foreach (HabitatModel2.Models.HabitatModel model in new HabitatModelManager().FindAllHabitatModels())
            {
                // Any type other than Vector goes under the Raster node.
                TreeNode typeNode = model.HabitatModelType == HabitatModel2.HabitatModelType.Vector ? vectorNode : rasterNode;
                // The Tag carries the model object, which checkedModels and editSelectedModel read
                // back.
                typeNode.Nodes.Add(new TreeNode(model.Name) { Tag = model });
            }
            _modelTree.ExpandAll();
        }

        private void fillOptimizations()
        {
            _optimizationList.Items.Clear();
            var resultConfiguration = _project?.GetItem<ResultConfiguration>();
            if (resultConfiguration == null)
                return;
            foreach (IOptimization optimization in resultConfiguration.SimulationManager.GetOptimizations())
                _optimizationList.Items.Add(optimization);
        }

        /// <summary>
        /// The periods offered run to the last period the checked optimizations all hold.
        /// </summary>
        private void fillPeriods()
        {
            // Checked periods are saved before Clear so they can be re-checked; with 2 and 5
            // checked and a new maximum of 3, only 2 stays checked.
            var checkedPeriods = _periodList.CheckedItems.Cast<int>().ToList();
            _periodList.Items.Clear();
            var optimizations = _optimizationList.CheckedItems.Cast<IOptimization>().ToList();
            if (optimizations.Count == 0)
                return;
            var dbHandler = new HabitatModelDbHandler(_project);
            // Taking the smallest maximum keeps only periods every optimization has: maxima of 10
            // and 7 offer periods 0 to 7.
            int maxPeriod = optimizations.Min(o => dbHandler.GetMaxPeriod(o.Guid));
            for (int period = 0; period <= maxPeriod; period++)
                _periodList.Items.Add(period, checkedPeriods.Contains(period));
        }

        private IList<HabitatModel2.Models.HabitatModel> checkedModels()
        {
            // Only second-level nodes are read, so a check on a Raster or Vector group node
            // selects none of its models.
            return _modelTree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>())
                .Where(n => n.Checked).Select(n => (HabitatModel2.Models.HabitatModel)n.Tag).ToList();
        }

        private void editSelectedModel()
        {
            // The pattern fails both with no selection and with a group node selected, since group
            // nodes have no Tag.
            if (!(_modelTree.SelectedNode?.Tag is HabitatModel2.Models.HabitatModel model))
            {
                MessageBox.Show(this, Resources.HabitatModelDialog_EditHabitatModel_Choose_one_Habitat_Model, Text);
                return;
            }
            editModel(model);
        }

        /// <summary>
        /// Shows the model in the designer; OK saves it (a new model when none is given).
        /// </summary>
        private void editModel(HabitatModel2.Models.HabitatModel model)
        {
            using (var form = new Form { Width = 700, Height = 600, Text = model?.Name })
            {
                var designer = new HabitatModelDesignerControl { Dock = DockStyle.Fill };
                // For a new model, the designer keeps whatever model it starts with.
                if (model != null)
                    designer.HabitatModel = model;
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
                ok.Click += (s, e) =>
                {
                    HabitatModel2.Models.HabitatModel edited = designer.HabitatModel;
                    // Save is told whether the model already existed and is given the designer's
                    // original name; when it returns false, the form stays open.
                    if (edited != null && edited.Save(model != null, designer.OriginalHabitatModelName))
                        form.DialogResult = DialogResult.OK;
                };
                form.Controls.Add(designer);
                form.Controls.Add(ok);
                // Closing the form any other way returns a result other than OK, so the tree is
                // left as is.
                if (form.ShowDialog(this) == DialogResult.OK)
                    fillModels();
            }
        }

        private void deleteCheckedModels()
        {
            var models = checkedModels();
            if (models.Count == 0)
            {
                MessageBox.Show(this, Resources.HabitatModelDialog_DeleteHabitatModel_No_Habitat_Model_selected, Text);
                return;
            }
            if (MessageBox.Show(this, Resources.HabitatModelDialog_DeleteHabitatModel_Selected_Habitat_Models_will_be_permanently_deleted,
                    Resources.HabitatModelDialog_toolStripMenuItemDelete_Click_Delete_Habitat_Model, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            foreach (HabitatModel2.Models.HabitatModel model in models)
                File.Delete(model.Path);
            fillModels();
        }

        private void run()
        {
            // Each checked optimization is wrapped in a ReportResult for the runner.
            var workData = new ModelWorkData(_project, _optimizationList.CheckedItems.Cast<IOptimization>().Select(o => new ReportResult(o)).ToList(),
                _periodList.CheckedItems.Cast<int>().ToList(), checkedModels().Cast<IHabitatModel>().ToList());
            // Nothing runs unless at least one optimization, one period and one model are checked.
            if (workData.OptimizationList.Count == 0 || workData.PeriodList.Count == 0 || workData.ModelsList.Count == 0)
                return;
            using (var progressForm = new ProgressForm(new HabitatModelRunner(workData, _speedOverAccuracy.Checked)))
            {
                // Abort is how the progress form reports a failed run; its Error is shown before
                // the form is disposed.
                if (progressForm.ShowDialog(this) == DialogResult.Abort)
                    new ErrorDialog(progressForm.Error).ShowDialog(this);
            }
        }
    }
}
