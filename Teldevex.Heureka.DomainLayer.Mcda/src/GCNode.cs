using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// A node of the criteria tree: a goal with child nodes, or a criterion (a leaf) that scores
	/// the plans. Each stakeholder weights the children of a goal, or the plans of a criterion,
	/// through its own WeightManager; the evaluators store each plan's score on every node.
	/// </summary>
	[Serializable]
	public class GCNode : UndoablePropertyChangedBase
	{
		/// <summary>
		/// What a node is for a stakeholder: a goal or criterion that can be evaluated, one whose
		/// weights are not set yet, or why it cannot be evaluated.
		/// </summary>
		public enum NodeTypes
		{
			ValidGoal,
			NotWeightedGoal,
			ValidCriteria,
			NotWeightedCriteria,
			TooFewObjectives,
			TooFewAlternatives,
			ValueNotConfigured,
			LacksPermission
		}

		private string _name;
		private GCNode _parent;
		private readonly McdaModel _model;
		private readonly List<GCNode> _childNodes = new List<GCNode>();
		private readonly Dictionary<IStakeholder, WeightManager> _weightManagers = new Dictionary<IStakeholder, WeightManager>();
		private readonly Dictionary<Tuple<string, IStakeholder>, double> _evaluatedValues = new Dictionary<Tuple<string, IStakeholder>, double>();

		/// <summary>
		/// The root of a model's tree.
		/// </summary>
		public GCNode(McdaModel model, string name) : this(name)
		{
			_model = model;
		}

		private GCNode(string name)
		{
			_name = name;
			Guid = Guid.NewGuid();
			Configuration = new ValueConfiguration();
		}

		public Guid Guid { get; private set; }

		public string Name
		{
			get { return _name; }
			set { ChangeProperty(ref _name, value, "Name"); }
		}

		/// <summary>
		/// The node this one was last added to; it is kept when the node is removed, so that the
		/// removal can be undone.
		/// </summary>
		public GCNode Parent
		{
			get { return _parent; }
		}

		public IList<GCNode> ChildNodes
		{
			get { return new ReadOnlyCollection<GCNode>(_childNodes); }
		}

		/// <summary>
		/// The children of this node's parent, this node included; only this node for the root.
		/// </summary>
		public IEnumerable<GCNode> Siblings
		{
			get { return _parent != null ? _parent.ChildNodes : new[] { this }; }
		}

		public McdaModel Model
		{
			get { return _parent != null ? _parent.Model : _model; }
		}

		/// <summary>
		/// The criterion's value for each plan. Only a criterion (a node without children) uses it.
		/// </summary>
		public ValueConfiguration Configuration { get; set; }

		/// <summary>
		/// Each stakeholder's weights below this node. A stakeholder that has none falls back to
		/// the master stakeholder's.
		/// </summary>
		public IDictionary<IStakeholder, WeightManager> WeightManagers
		{
			get { return _weightManagers; }
		}

		/// <summary>
		/// Goals weight their children with the model's goal weight method, criteria weight the
		/// plans with its plan weight method.
		/// </summary>
		public WeightMethod CurrentWeightMethod
		{
			get { return _childNodes.Count > 0 ? Model.GoalWeightMethod : Model.PlanWeightMethod; }
		}

		#region Tree

		public GCNode AddGCNode(string name)
		{
			var node = new GCNode(name);
			AddGCNode(node);
			return node;
		}

		public void AddGCNode(GCNode node)
		{
			node._parent = this;
			_childNodes.Add(node);
			NotifyPropertyChanged("ChildNodes");
		}

		public void RemoveGCNode(GCNode node)
		{
			if (_childNodes.Remove(node))
				NotifyPropertyChanged("ChildNodes");
		}

		#endregion
		#region Weights

		/// <summary>
		/// The stakeholder's weight manager of this node, made on first use.
		/// </summary>
		public WeightManager GetWeightManager(IStakeholder stakeholder)
		{
			if (!_weightManagers.TryGetValue(stakeholder, out var weightManager))
				_weightManagers[stakeholder] = weightManager = new WeightManager();
			return weightManager;
		}

		/// <summary>
		/// The guids of what is weighted below this node: the child nodes, or the selected plans
		/// of a criterion.
		/// </summary>
		public IList<Guid> GetWeightedItems()
		{
			return _childNodes.Count > 0
				? _childNodes.Select(n => n.Guid).ToList()
				: Model.GetSelectedPlans().Select(p => p.Guid).ToList();
		}

		/// <summary>
		/// Stores the priorities of the stakeholder's AHP comparisons below this node as its
		/// normalised weights: the principal eigenvector of the comparison matrix, summing to 1.
		/// </summary>
		public void UpdateNormalizedAhpWeights(IStakeholder stakeholder)
		{
			WeightManager weightManager = GetWeightManager(stakeholder);
			string[] items = GetWeightedItems().Select(g => g.ToString()).ToArray();
			var ranking = weightManager.CalculateRanking(items);
			weightManager.ClearNormalizedWeights();
			for (int i = 0; i < items.Length; i++)
				weightManager.SetNormalizedChildWeight(items[i], ranking[i, 0].Value);
		}

		/// <summary>
		/// The weight of a child node (or of a plan, below a criterion) for the stakeholder; the
		/// master stakeholder's weight when the stakeholder has not weighted this node, and null
		/// when neither has.
		/// </summary>
		public double? GetNormalizedChildWeight(IStakeholder stakeholder, Guid childGuid, IStakeholder masterStakeholder)
		{
			if (IsWeightedForStakeholder(stakeholder))
				return _weightManagers[stakeholder].GetNormalizedChildWeight(childGuid, stakeholder.IsAggregateStakeholder());
			if (masterStakeholder != null && IsWeightedForStakeholder(masterStakeholder))
				return _weightManagers[masterStakeholder].GetNormalizedChildWeight(childGuid, false);
			return null;
		}

		/// <summary>
		/// Whether the stakeholder may weight this node: the master always may, others when the
		/// node is among their included nodes, or they include all nodes.
		/// </summary>
		public bool WeightIsAssignable(IStakeholder stakeholder)
		{
			return stakeholder.IsMasterStakeholder() || !stakeholder.IncludedNodes.Any() || stakeholder.IncludedNodes.Contains(Guid);
		}

		public bool IsWeightedForStakeholder(IStakeholder stakeholder)
		{
			return _weightManagers.TryGetValue(stakeholder, out var weightManager) && weightManager.IsWeighted(Model, this);
		}

		public NodeTypes GetNodeType(IStakeholder stakeholder)
		{
			if (!WeightIsAssignable(stakeholder))
				return NodeTypes.LacksPermission;
			if (_childNodes.Count > 0)
			{
				if (_childNodes.Count < 2)
					return NodeTypes.TooFewObjectives;
				return IsWeightedForStakeholder(stakeholder) ? NodeTypes.ValidGoal : NodeTypes.NotWeightedGoal;
			}
			if (Model.GetSelectedPlans().Count < 2)
				return NodeTypes.TooFewAlternatives;
			if (Configuration == null || !Configuration.Configured)
				return NodeTypes.ValueNotConfigured;
			return IsWeightedForStakeholder(stakeholder) ? NodeTypes.ValidCriteria : NodeTypes.NotWeightedCriteria;
		}

		#endregion
		#region Values

		/// <summary>
		/// The criterion's value for the plan, as its configuration says: the value entered by hand,
		/// the total of the plan's results (a double), or its totals per period (a DataTable of
		/// period, year and value); null where the plan has none (a dummy plan has no results).
		/// </summary>
		public object GetValue(IPlan plan, out IList<PeriodAggregate> excludedAggregates, out string unitName)
		{
			excludedAggregates = new List<PeriodAggregate>();
			unitName = null;
			Plan resultPlan = plan as Plan;
			switch (Configuration.SelectedValueType)
			{
				case ValueConfiguration.ValueType.ManualValue:
					return Configuration.GetManualValue(plan);
				case ValueConfiguration.ValueType.Aggregate:
					unitName = Configuration.TotalAggregate.GetUnit();
					return resultPlan?.GetResultReader().GetTotal(Configuration.TotalAggregate, out excludedAggregates);
				case ValueConfiguration.ValueType.Chart:
					return resultPlan?.GetResultReader().GetPeriodTotals(new[] { Configuration.ChartAggregate }, out excludedAggregates);
				case ValueConfiguration.ValueType.PlanWiseDiagram:
					var report = Configuration.PlanWiseObject as ReportDefinition;
					return report == null ? null : resultPlan?.GetResultReader().GetPeriodTotals(report.PeriodAggregates.ToArray(), out excludedAggregates);
				default:
					return null;
			}
		}

		#endregion

		#region Evaluated values

		internal void setEvaluatedValue(Tuple<string, IStakeholder> key, double value)
		{
			_evaluatedValues[key] = value;
		}

		internal void removeEvaluatedValue(Tuple<string, IStakeholder> key)
		{
			_evaluatedValues.Remove(key);
		}

		/// <summary>
		/// The score the last evaluation gave the plan (or child node) for the stakeholder, else
		/// for the master stakeholder. Throws KeyNotFoundException when neither was evaluated.
		/// </summary>
		public double? GetEvaluatedValue(Guid guid, IStakeholder stakeholder, IStakeholder masterStakeholder)
		{
			if (_evaluatedValues.TryGetValue(Tuple.Create(guid.ToString(), stakeholder), out double value))
				return value;
			if (masterStakeholder != null && _evaluatedValues.TryGetValue(Tuple.Create(guid.ToString(), masterStakeholder), out value))
				return value;
			throw new KeyNotFoundException("No evaluated value of " + Name + " for " + guid);
		}

		#endregion
	}
}
