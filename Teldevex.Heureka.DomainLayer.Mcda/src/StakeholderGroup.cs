using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// A group of web users. The group's included nodes are the nodes its members may weight; a
	/// member names its group by the group's guid.
	/// </summary>
	[Serializable]
	public class StakeholderGroup : UndoablePropertyChangedBase, IStakeholder
	{
		private string _name;
		private bool _include = true;
		private int _weight;
		private readonly HashSet<Guid> _includedNodes = new HashSet<Guid>();

		public StakeholderGroup(string name)
		{
			_name = name;
			Guid = Guid.NewGuid();
		}

		public Guid Guid { get; set; }

		public string Name
		{
			get { return _name; }
			set { ChangeProperty(ref _name, value, "Name"); }
		}

		public bool Include
		{
			get { return _include; }
			set { ChangeProperty(ref _include, value, "Include"); }
		}

		public int Weight
		{
			get { return _weight; }
			set { ChangeProperty(ref _weight, value, "Weight"); }
		}

		/// <summary>
		/// A group belongs to no other group.
		/// </summary>
		public Guid Group
		{
			get { return Guid.Empty; }
			set { }
		}

		public IEnumerable<Guid> IncludedNodes
		{
			get { return _includedNodes.ToList(); }
			set
			{
				_includedNodes.Clear();
				foreach (Guid guid in value)
					_includedNodes.Add(guid);
				NotifyPropertyChanged("IncludedNodes");
			}
		}

		public void AddIncludedNode(Guid g)
		{
			if (_includedNodes.Add(g))
				NotifyPropertyChanged("IncludedNodes");
		}

		public bool IsMasterStakeholder()
		{
			return false;
		}

		public bool IsAggregateStakeholder()
		{
			return false;
		}

		public StakeholderType StakeholderType
		{
			get { return StakeholderType.Group; }
		}
	}
}
