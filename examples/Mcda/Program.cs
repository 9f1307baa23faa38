// The MCDA part's jobs as its (absent) application runs them: a criteria tree under the goal, three
// plans, the master stakeholder's AHP comparisons of the criteria and of the plans under each
// criterion, and the evaluation that scores the plans; prints the weights, their consistency and
// the plans' scores.
using Teldevex.Heureka.DomainLayer.Mcda;

var model = new McdaModel(null);
GCNode goal = model.RootNode;
GCNode timber = goal.AddGCNode("Timber");
GCNode recreation = goal.AddGCNode("Recreation");
GCNode biodiversity = goal.AddGCNode("Biodiversity");
var plans = new[] { new DummyPlan("Clear-cut"), new DummyPlan("Continuous cover"), new DummyPlan("Set aside") };
foreach (var plan in plans)
{
    model.AddPlan(plan);
    plan.SetSelected(true);
}
IStakeholder master = Stakeholder.MasterStakeholder;

// Criteria: timber twice as important as recreation and four times as biodiversity, recreation
// twice as biodiversity (a consistent matrix).
WeightManager goalWeights = goal.GetWeightManager(master);
goalWeights.SetAhpChildrenWeight(timber.Guid, recreation.Guid, 2);
goalWeights.SetAhpChildrenWeight(timber.Guid, biodiversity.Guid, 4);
goalWeights.SetAhpChildrenWeight(recreation.Guid, biodiversity.Guid, 2);
goal.UpdateNormalizedAhpWeights(master);
var weighted = goalWeights.GetAhpChildrenWeightMatrix().GetWeightedAhpMatrix();
Console.WriteLine("AHP weights of the criteria (consistency ratio " + weighted.ConsistencyRatio.ToString("0.000") + "):");
foreach (var criterion in goal.ChildNodes)
    Console.WriteLine($"  {criterion.Name,-14} {goal.GetNormalizedChildWeight(master, criterion.Guid, null):0.000}");

// Plans under each criterion: how much better the first plan of a pair is (Saaty's scale).
void comparePlans(GCNode criterion, double ab, double ac, double bc)
{
    WeightManager weights = criterion.GetWeightManager(master);
    weights.SetAhpChildrenWeight(plans[0].Guid, plans[1].Guid, ab);
    weights.SetAhpChildrenWeight(plans[0].Guid, plans[2].Guid, ac);
    weights.SetAhpChildrenWeight(plans[1].Guid, plans[2].Guid, bc);
    criterion.UpdateNormalizedAhpWeights(master);
}
comparePlans(timber, 3, 9, 3);
comparePlans(recreation, 1.0 / 5, 1.0 / 3, 1);
comparePlans(biodiversity, 1.0 / 7, 1.0 / 9, 1.0 / 3);

new GCNodeEvaluator(goal, model.GetSelectedPlans(), master).Evaluate();
Console.WriteLine("Scores of the plans (they sum to 1):");
foreach (var plan in plans)
{
    Console.Write($"  {plan.Alias,-18} {goal.GetEvaluatedValue(plan.Guid, master, null):0.000}   ");
    Console.WriteLine(string.Join("  ", goal.ChildNodes.Select(c => $"{c.Name} {c.GetEvaluatedValue(plan.Guid, master, null):0.000}")));
}
