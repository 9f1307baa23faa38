using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// A project's multi-criteria decision model: the criteria tree, the plans it scores, the
	/// stakeholders who weight it and their groups, and the weight methods of goals and plans.
	/// </summary>
	[Serializable]
	public class McdaModel : UndoablePropertyChangedBase, IProjectItem
	{
		private string _name;
		private readonly List<IPlan> _plans = new List<IPlan>();
		private readonly List<IStakeholder> _stakeholders = new List<IStakeholder>();
		private readonly List<IStakeholder> _groups = new List<IStakeholder>();
		private WeightMethod _goalWeightMethod = WeightMethod.Ahp;
		private WeightMethod _planWeightMethod = WeightMethod.Ahp;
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
