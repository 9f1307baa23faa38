/*
 * Tests the multi-criteria part of the program: AHP pairwise matrices, the weight slider scale,
 * and the evaluators that score plans through a criteria tree per stakeholder and for all
 * stakeholders together. McdaTests works on a bare model, and xUnit builds a new instance for each
 * test, so every test starts from its own model holding plans A and B, both selected.
 * McdaProgramTests runs the real program through its harness. It saves and reopens a project's
 * criteria tree, publishes models to an in-process web database and exports value functions. The
 * publish helper starts the upload, then pumps window messages and counts plan values until the
 * expected number appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlanEvalWeb.Data.Data;
using Teldevex.Heureka.DomainLayer.Mcda;
using Teldevex.Heureka.DomainLayer.Mcda.Web;
using Teldevex.Heureka.DomainLayer.Mcda.UI;
using Xunit;

namespace PlanStart.Tests
{
    // The MCDA part's model: AHP priorities and their consistency, and the evaluation that scores
    // the plans through the criteria tree.
    public class McdaTests
    {
        /// <summary>
        /// A bare model; the tests add criteria under its RootNode and weight them through each
        /// node's weight managers.
        /// </summary>
        private readonly McdaModel _model = new McdaModel(null);
        private readonly IStakeholder _master = Stakeholder.MasterStakeholder;
        private readonly DummyPlan[] _plans = { new DummyPlan("A"), new DummyPlan("B") };

        public McdaTests()
        {
            foreach (var plan in _plans)
            {
                _model.AddPlan(plan);
                plan.SetSelected(true);
            }
        }

        /// <summary>
        /// Weights a node's children directly, bypassing the pairwise matrix: the manager is
        /// switched to AHP weighting and each child is keyed by its Guid. A child is a criterion
        /// node or, at a leaf criterion, a plan.
        /// </summary>
        private static void setDirect(GCNode node, IStakeholder stakeholder, params (Guid guid, double weight)[] weights)
        {
            WeightManager manager = node.GetWeightManager(stakeholder);
            manager.IsAhpWeighted = true;
            foreach (var (guid, weight) in weights)
                manager.SetNormalizedChildWeight(guid, weight);
        }

        [Fact]
        public void ConsistentComparisonsGiveTheirRatiosAsWeightsAndNoInconsistency()
        {
            // The three comparisons are consistent, because a/c = 4 equals a/b × b/c = 2 × 2.
            var matrix = new AhpMatrix();
            matrix.SetWeight("a", "b", 2);
            matrix.SetWeight("a", "c", 4);
            matrix.SetWeight("b", "c", 2);

            // With consistent ratios the priorities are proportional to 4 : 2 : 1, which gives
            // 4/7, 2/7 and 1/7 after normalising to sum 1.
            var weighted = matrix.GetWeightedAhpMatrix();

            Assert.Equal(4.0 / 7, weighted.Weights["a"], 6);
            Assert.Equal(2.0 / 7, weighted.Weights["b"], 6);
            Assert.Equal(1.0 / 7, weighted.Weights["c"], 6);
            // Setting one direction also stores the reciprocal, so b against a reads back as 1/2.
            Assert.Equal(0.5, matrix.GetWeight("b", "a"));
            Assert.Equal(0, weighted.ConsistencyRatio, 6);

            // a > b > c but c > a: far past the usual 0.1 limit.
            matrix.SetWeight("a", "c", 1.0 / 4);
            Assert.True(matrix.GetWeightedAhpMatrix().ConsistencyRatio > 0.1);
        }

        [Fact]
        public void SliderPositionsMapToSaatysScaleBothWays()
        {
            // Slider positions run 0 to 8 with 4 in the middle at ratio 1. Position 8 gives 9, and
            // position 3, one step left of the middle, gives 1/3.
            Assert.Equal(1, AssignWeightDialog.RatioFromWeight(4));
            Assert.Equal(9, AssignWeightDialog.RatioFromWeight(8));
            Assert.Equal(1.0 / 3, AssignWeightDialog.RatioFromWeight(3), 9);
            // Mapping each of the nine positions to a ratio and back returns the same position, so
            // the two conversions are inverses on the whole slider.
            Assert.All(Enumerable.Range(0, 9), w => Assert.Equal(w, AssignWeightDialog.WeightFromRatio(AssignWeightDialog.RatioFromWeight(w))));
        }

        [Fact]
        public void EvaluationWeightsTheCriteriaAndNormalisesEachStakeholdersScoresToOne()
        {
            GCNode goal = _model.RootNode;
            GCNode timber = goal.AddGCNode("Timber");
            GCNode nature = goal.AddGCNode("Nature");
            var local = new Stakeholder { Name = "Owner" };
            // The owner is added to the model's stakeholders and then passed to the evaluator next
            // to the master.
            _model.Stakeholders.Add(local);
            setDirect(goal, _master, (timber.Guid, 0.75), (nature.Guid, 0.25));
            setDirect(timber, _master, (_plans[0].Guid, 0.8), (_plans[1].Guid, 0.2));
            setDirect(nature, _master, (_plans[0].Guid, 0.4), (_plans[1].Guid, 0.6));
            // The owner weights only the goal; below it the master's weights are used.
            setDirect(goal, local, (timber.Guid, 2.0), (nature.Guid, 2.0));

            new GCNodeEvaluator(goal, _model.GetSelectedPlans(), new IStakeholder[] { _master, local }).Evaluate();

            // Master scores for plan A: 0.75 × 0.8 + 0.25 × 0.4 = 0.7. Plan B gets 0.75 × 0.2 +
            // 0.25 × 0.6 = 0.3, and together they sum to 1.
            Assert.Equal(0.75 * 0.8 + 0.25 * 0.4, goal.GetEvaluatedValue(_plans[0].Guid, _master, null).Value, 9);
            Assert.Equal(0.75 * 0.2 + 0.25 * 0.6, goal.GetEvaluatedValue(_plans[1].Guid, _master, null).Value, 9);
            // 2 * 0.8 + 2 * 0.4 = 2.4 and 2 * 0.2 + 2 * 0.6 = 1.6, divided by their sum.
            Assert.Equal(0.6, goal.GetEvaluatedValue(_plans[0].Guid, local, null).Value, 9);
            Assert.Equal(0.4, goal.GetEvaluatedValue(_plans[1].Guid, local, null).Value, 9);
            // Once Timber is configured, its node type depends on the stakeholder: the owner set
            // no weights on it, the master did.
            timber.Configuration.Configured = true;
            Assert.Equal(GCNode.NodeTypes.NotWeightedCriteria, timber.GetNodeType(local));
            Assert.Equal(GCNode.NodeTypes.ValidCriteria, timber.GetNodeType(_master));
        }

        [Fact]
        public void AggregateOfStakeholdersWeighsThemByTheirWeight()
        {
            GCNode goal = _model.RootNode;
            GCNode timber = goal.AddGCNode("Timber");
            GCNode nature = goal.AddGCNode("Nature");
            // The two stakeholders weigh 3 and 1, so the aggregate gives the forester 3/4 and the
            // visitor 1/4. Neither is added to the model; the evaluator takes them as passed in.
            var forester = new Stakeholder { Name = "Forester", Weight = 3 };
            var visitor = new Stakeholder { Name = "Visitor", Weight = 1 };
            setDirect(goal, forester, (timber.Guid, 1.0), (nature.Guid, 0.0));
            setDirect(goal, visitor, (timber.Guid, 0.0), (nature.Guid, 1.0));
            // Only the master weights the plans under each criterion. Timber gives everything to
            // plan A and Nature everything to plan B.
            setDirect(timber, _master, (_plans[0].Guid, 1.0), (_plans[1].Guid, 0.0));
            setDirect(nature, _master, (_plans[0].Guid, 0.0), (_plans[1].Guid, 1.0));

            new GCNodeAggregateEvaluator(goal, _model.GetSelectedPlans(), new IStakeholder[] { forester, visitor }).Evaluate();

            IStakeholder all = Stakeholder.AggregateStakeholder;
            // Timber's aggregate weight is 3/4 × 1 + 1/4 × 0 = 0.75. Plan A inherits all of
            // Timber's share, so it also gets 0.75, and plan B gets Nature's 0.25.
            Assert.Equal(0.75, goal.GetEvaluatedValue(timber.Guid, all, null).Value, 9);
            Assert.Equal(0.75, goal.GetEvaluatedValue(_plans[0].Guid, all, null).Value, 9);
            Assert.Equal(0.25, goal.GetEvaluatedValue(_plans[1].Guid, all, null).Value, 9);
        }
    }

    // The MCDA model as PlanStart carries it: the service scan starts McdaModelService, which gives
    // each new project its model; the criteria tree is saved with the project and read back.
    public class McdaProgramTests : ProgramHarness
    {
        [Fact]
        public void ANewProjectsCriteriaTreeIsSavedAndOpenedWithIt()
        {
            var project = NewProject("Criteria");
            // A new project already carries an McdaModel item, so the criteria can be added
            // straight away.
            var model = project.GetItem<McdaModel>();
            model.RootNode.AddGCNode("Timber").AddGCNode("Sawlogs");
            model.RootNode.AddGCNode("Nature");
            // Adding nodes marks the project changed, which gives the save command something to
            // write.
            Assert.True(project.IsChanged());

            Click(Menu("File"), "saveToolStripMenuItem");
            Click(Menu("File"), "closeToolStripMenuItem");
            Step = () =>
            {
                // The open dialog is recognised among the visible forms by its Open button, with
                // accelerator ampersands removed. Until it shows, the step returns false.
                var dialog = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Visible && Find<System.Windows.Forms.Button>(f).Any(b => b.Text.Replace("&", "") == "Open"));
                if (dialog == null)
                    return false;
                // The file name box is the one control whose exact type is ComboBox with DropDown
                // style; the exact type check leaves out derived combo boxes.
                Find<System.Windows.Forms.ComboBox>(dialog).Single(c => c.GetType() == typeof(System.Windows.Forms.ComboBox) && c.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDown).Text = project.FileName;
                // The Open click is posted to the dialog rather than made here, so it runs on the
                // dialog's own message loop.
                Post(dialog, () => Find<System.Windows.Forms.Button>(dialog).Single(b => b.Text.Replace("&", "") == "Open").PerformClick());
                return true;
            };
            Click(Menu("File"), "openToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));

            var opened = Projects.ActiveProject.GetItem<McdaModel>();
            // The reopened model is a new instance read from the file, and it becomes the current
            // model.
            Assert.NotSame(model, opened);
            Assert.Same(opened, McdaModel.GetCurrentMcdaModel());
            // Children come back in the order they were added, and Sawlogs stays under Timber.
            Assert.Equal(new[] { "Timber", "Nature" }, opened.RootNode.ChildNodes.Select(n => n.Name));
            Assert.Equal("Sawlogs", opened.RootNode.ChildNodes[0].ChildNodes.Single().Name);
        }

        // Publishing to the PlanEval web database (here an in-process one, Effort): the criteria tree,
        // the selected plans and each criterion's values; published again after a criterion is
        // removed, the removed criterion and its values are gone.
        [Fact]
        public void ThePublishWritesTheCriteriaTreePlansAndValuesToTheWebDatabase()
        {
            var model = NewProject("Criteria").GetItem<McdaModel>();
            var plans = new[] { new DummyPlan("A"), new DummyPlan("B") };
            foreach (var plan in plans)
            {
                model.AddPlan(plan);
                plan.SetSelected(true);
            }
            GCNode timber = model.RootNode.AddGCNode("Timber");
            GCNode nature = model.RootNode.AddGCNode("Nature");
            // Each tuple is a criterion with its manual values for plan A and plan B.
            foreach (var (node, a, b) in new[] { (timber, 120.0, 80.0), (nature, 2.0, 5.0) })
            {
                node.Configuration.SelectedValueType = ValueConfiguration.ValueType.ManualValue;
                node.Configuration.Configured = true;
                node.Configuration.SetManualValue(plans[0], a);
                node.Configuration.SetManualValue(plans[1], b);
            }
            // The random database name gives each test its own store. Every context that open
            // creates uses the same persistent name, so it sees what earlier contexts wrote.
            string database = Guid.NewGuid().ToString();
            Func<PlanEvalDbContext> open = () => new PlanEvalDbContext(Effort.DbConnectionFactory.CreatePersistent(database));

            // Two leaf criteria times two plans gives 4 plan values.
            publish(model, open, 4);
            using (var web = open())
            {
                Assert.Equal(new[] { "Nature:2", "Nature:5", "Timber:120", "Timber:80" },
                    web.PlanValues.Select(v => v.Node.Name + ":" + v.Value).ToList().OrderBy(v => v));
                // The root is node index 0 and is not a leaf. Timber and Nature follow at 1 and 2,
                // in the order they were added.
                Assert.Equal(new[] { (model.RootNode.Name, 0, false), ("Timber", 1, true), ("Nature", 2, true) },
                    web.Nodes.OrderBy(n => n.NodeIndex).ToList().Select(n => (n.Name, n.NodeIndex, n.LeafNode)));
                Assert.Equal(new[] { "A", "B" }, web.Plans.Select(p => p.Name).OrderBy(n => n));
            }

            model.RootNode.RemoveGCNode(nature);
            // With Nature gone, one criterion times two plans leaves 2 values. Waiting for exactly
            // 2 also waits until Nature's values are removed.
            publish(model, open, 2);
            using (var web = open())
                Assert.Equal(new[] { model.RootNode.Name, "Timber" }, web.Nodes.OrderBy(n => n.NodeIndex).Select(n => n.Name));
        }

        private void publish(McdaModel model, Func<PlanEvalDbContext> open, int values)
        {
            // DoWork starts the upload. The loop below pumps window messages so work posted back
            // to the window thread can run.
            new UploadToServerHelper(open(), model).DoWork();
            var until = DateTime.Now.AddSeconds(20);
            bool done = false;
            // The loop ends when the count matches, an error is logged, or 20 seconds pass. A
            // fresh context on each pass reads the current rows.
            while (!done && Errors.Count == 0 && DateTime.Now < until)
            {
                System.Windows.Forms.Application.DoEvents();
                using (var web = open())
                    done = web.PlanValues.Count() == values;
            }
            // Errors are checked first, so a failed upload reports its messages rather than only a
            // timeout.
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.True(done);
        }

        // An invited web user of a group published for the first time is invited into that group.
        [Fact]
        public void AnInvitationPublishedWithItsNewGroupJoinsThatGroup()
        {
            var model = NewProject("Invitation").GetItem<McdaModel>();
            var plan = new DummyPlan("A");
            model.AddPlan(plan);
            plan.SetSelected(true);
            GCNode timber = model.RootNode.AddGCNode("Timber");
            timber.Configuration.SelectedValueType = ValueConfiguration.ValueType.ManualValue;
            timber.Configuration.Configured = true;
            timber.Configuration.SetManualValue(plan, 120.0);
            var owners = new StakeholderGroup("Owners");
            model.Groups.Add(owners);
            // The invited user names the group by Guid only, and the group has never been
            // published before.
            model.Stakeholders.Add(new PendingWebUser { Name = "Invited", RegistrationToken = "invitation", Group = owners.Guid });
            string database = Guid.NewGuid().ToString();
            Func<PlanEvalDbContext> open = () => new PlanEvalDbContext(Effort.DbConnectionFactory.CreatePersistent(database));

            // One criterion times one plan gives 1 value.
            publish(model, open, 1);
            using (var web = open())
                Assert.Equal("Owners", web.RegistrationTokens.Include("GroupToJoin").Single(t => t.Token == "invitation").GroupToJoin?.Name);
        }

        // Export value functions on a goal whose two stakeholders' value functions (as a saved project
        // brings them) span 0 to 10 and 20 to 30: the goal's file samples x over both, 0 to 30.
        [Fact]
        public void ExportedValueFunctionsCoverEveryStakeholdersRange()
        {
            var model = new McdaModel(null);
            GCNode timber = model.RootNode.AddGCNode("Timber");
            var owner = new Stakeholder { Name = "Owner" };
            model.Stakeholders.Add(owner);
            // The model's value functions are held privately, keyed by stakeholder Guid and then
            // by function Guid. They are filled here through reflection, as a loaded project would
            // hold them.
            var saved = (Dictionary<Guid, Dictionary<Guid, ValueFunction>>)typeof(McdaModel).GetField("_valueFunctions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(model);
            // The master's function spans 0 to 10 and the owner's spans 20 to 30.
            foreach (var (stakeholder, from) in new[] { (Stakeholder.MasterStakeholder, 0.0), (owner, 20.0) })
            {
                var function = new ValueFunction(stakeholder.Name, new Line(from, from + 10));
                saved[stakeholder.Guid] = new Dictionary<Guid, ValueFunction> { { function.Guid, function } };
                // Timber's weight manager for each stakeholder points at that stakeholder's
                // function by Guid.
                timber.GetWeightManager(stakeholder).ValueFunction = function.Guid;
            }
            // The private export method is called with the model, the root, all stakeholders and
            // the test folder. The test reads back the file it writes for Timber.
            using (var control = new EvaluatedResultsControl(null))
                typeof(EvaluatedResultsControl).GetMethod("writeValueFunctionsToFolder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(control, new object[] { model, model.RootNode, model.StakeHoldersAndTemporaryStakeholders, Folder });
            // The header row is skipped. Each row is split on the current culture's list
            // separator, and the first column, x, is parsed in that same culture.
            var x = System.IO.File.ReadAllLines(System.IO.Path.Combine(Folder, "Timber.csv")).Skip(1)
                .Select(row => double.Parse(row.Split(new[] { System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator }, StringSplitOptions.None)[0])).ToList();
            // The x samples run from the lowest start, 0, to the highest end, 30, so both
            // stakeholders' ranges are covered.
            Assert.Equal(0, x.First());
            Assert.Equal(30, x.Last());
        }

        /// <summary>
        /// A curve-fit function made of two points, (from, 0) and (to, 1); the span of a value
        /// function is read from these points.
        /// </summary>
        private class Line : CurveFitting.ICurveFitFunction
        {
            public Line(double from, double to) => Points = new[] { new System.Windows.Point(from, 0), new System.Windows.Point(to, 1) };
            public IList<System.Windows.Point> Points { get; }
            public double GetYValue(double x) => x;
        }
    }
}
