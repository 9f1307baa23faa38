using System;
using System.Collections.Generic;
using System.Linq;
using PlanEvalWeb.Data.Data;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;
using Teldevex.Heureka.DomainLayer.Mcda.Web;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// A project's multi-criteria decision model: the criteria tree, the plans it scores, the
	/// stakeholders who weight it and their groups, and the weight methods of goals and plans.
	/// </summary>
	[Serializable]
	public partial class McdaModel : UndoablePropertyChangedBase, IProjectItem
	{
		private string _name;
		private readonly List<IPlan> _plans = new List<IPlan>();
		private readonly List<IStakeholder> _stakeholders = new List<IStakeholder>();
		private readonly List<IStakeholder> _groups = new List<IStakeholder>();
		private WeightMethod _goalWeightMethod = WeightMethod.Ahp;
		private WeightMethod _planWeightMethod = WeightMethod.Ahp;
		private readonly Dictionary<Guid, Dictionary<Guid, ValueFunction>> _valueFunctions = new Dictionary<Guid, Dictionary<Guid, ValueFunction>>();
		[NonSerialized]
		private List<IStakeholder> _temporaryStakeholders = new List<IStakeholder>();
		[NonSerialized]
		private IProject _resultProject;

		public McdaModel(IProject project)
		{
			_name = Resources.DefaultModelName;
			Guid = Guid.NewGuid();
			RootNode = new GCNode(this, Resources.DefaultGoalName);
			_stakeholders.Add(Stakeholder.MasterStakeholder);
		}

		/// <summary>
		/// The model of the active project; null without one.
		/// </summary>
		public static McdaModel GetCurrentMcdaModel()
		{
			IProject project = Service<IProjectService>.Get().ActiveProject;
			return project == null ? null : project.GetItem<McdaModel>();
		}

		public GCNode RootNode { get; private set; }

		public WeightMethod GoalWeightMethod
		{
			get { return _goalWeightMethod; }
			set { _goalWeightMethod = value; NotifyPropertyChanged("GoalWeightMethod"); }
		}

		public WeightMethod PlanWeightMethod
		{
			get { return _planWeightMethod; }
			set { _planWeightMethod = value; NotifyPropertyChanged("PlanWeightMethod"); }
		}

		/// <summary>
		/// Whether the value functions keep the bounds they were drawn with.
		/// </summary>
		public bool LockValueFunctionBounds { get; set; }

		/// <summary>
		/// The project whose results the plans come from.
		/// </summary>
		public IProject ResultProject
		{
			get { return _resultProject; }
			set { _resultProject = value; NotifyPropertyChanged("ResultProject"); }
		}

		#region Plans

		public void AddPlan(IPlan plan)
		{
			_plans.Add(plan);
			NotifyPropertyChanged("Plans");
		}

		public void RemovePlan(IPlan plan)
		{
			if (_plans.Remove(plan))
				NotifyPropertyChanged("Plans");
		}

		public IList<IPlan> GetAvailablePlans()
		{
			return _plans.ToList();
		}

		public IList<IPlan> GetSelectedPlans()
		{
			return _plans.Where(p => p.Selected).ToList();
		}

		#endregion
		#region Stakeholders

		/// <summary>
		/// The stakeholder's value function with this guid (a node's WeightManager names it); null if the stakeholder has none such.
		/// </summary>
		public ValueFunction GetValueFunction(IStakeholder stakeholder, Guid guid)
		{
			Dictionary<Guid, ValueFunction> functions;
			ValueFunction function;
			return _valueFunctions.TryGetValue(stakeholder.Guid, out functions) && functions.TryGetValue(guid, out function) ? function : null;
		}

		/// <summary>
		/// The model's own stakeholders, the master stakeholder first.
		/// </summary>
		public IList<IStakeholder> Stakeholders
		{
			get { return _stakeholders; }
		}

		public IList<IStakeholder> Groups
		{
			get { return _groups; }
		}

		/// <summary>
		/// The model's stakeholders, then those last fetched from the web server.
		/// </summary>
		public IList<IStakeholder> StakeHoldersAndTemporaryStakeholders
		{
			get { return _stakeholders.Concat(_temporaryStakeholders ?? new List<IStakeholder>()).ToList(); }
		}

		/// <summary>
		/// Raised when the weights of the web users have been fetched.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler FetchFromWebComplete;

		/// <summary>
		/// Fetches the AHP comparisons that the users of the web application made on this model's
		/// published tree, and makes each user a temporary stakeholder with those weights.
		/// </summary>
		public void FetchFromWebServer(PlanEvalDbContext context)
		{
			var users = new Dictionary<string, WebUser>();
			WebUser getUser(PlanEvalWeb.Models.Models.User user)
			{
				if (!users.TryGetValue(user.Id, out var webUser))
					users[user.Id] = webUser = new WebUser { Guid = new Guid(user.Id), Name = user.UserName, Email = user.Email, Include = true, Weight = 1 };
				return webUser;
			}

			var nodes = new Dictionary<Guid, GCNode>();
			void collect(GCNode node)
			{
				nodes[node.Guid] = node;
				foreach (GCNode child in node.ChildNodes)
					collect(child);
			}
			collect(RootNode);

			foreach (var weight in context.NodeWeights.Where(w => w.Parent.Project.ProjectGuid == Guid).Select(w => new { w.User, Parent = w.Parent.Guid, Item1 = w.Node1.Guid, Item2 = w.Node2.Guid, w.Weight }).ToList())
				if (nodes.TryGetValue(weight.Parent, out var node))
					node.GetWeightManager(getUser(weight.User)).SetAhpChildrenWeight(weight.Item1, weight.Item2, weight.Weight);
			foreach (var weight in context.PlanWeights.Where(w => w.Parent.Project.ProjectGuid == Guid).Select(w => new { w.User, Parent = w.Parent.Guid, Item1 = w.Plan1.Guid, Item2 = w.Plan2.Guid, w.Weight }).ToList())
				if (nodes.TryGetValue(weight.Parent, out var node))
					node.GetWeightManager(getUser(weight.User)).SetAhpChildrenWeight(weight.Item1, weight.Item2, weight.Weight);

			foreach (GCNode node in nodes.Values)
				foreach (WebUser user in users.Values)
					if (node.WeightManagers.ContainsKey(user))
						node.UpdateNormalizedAhpWeights(user);

			_temporaryStakeholders = users.Values.Cast<IStakeholder>().ToList();
			FetchFromWebComplete?.Invoke(this, EventArgs.Empty);
		}

		#endregion
		#region IProjectItem

		[field: NonSerialized]
		public event EventHandler ItemChanged;

		public string Name
		{
			get { return _name; }
			set { ChangeProperty(ref _name, value, "Name"); }
		}

		public Guid Guid { get; private set; }

		public bool IsChanged()
		{
			return Changed;
		}

		public void SetSaved()
		{
			Changed = false;
		}

		public void ProjectLoaded(IProject project)
		{
			_temporaryStakeholders = new List<IStakeholder>();
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
