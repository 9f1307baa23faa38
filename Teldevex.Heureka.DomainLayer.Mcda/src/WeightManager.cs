/*
 * Stores a node's child weights for each weighting method: an AHP pairwise matrix, integer direct
 * points, a single value-function Guid, and normalized double weights. IsWeighted decides
 * completeness per method: AHP by a flag, direct points by whether every requested Guid has an
 * entry, and value function by a non-empty Guid. The Set and Unset methods and the ValueFunction
 * setter raise property-change notifications, while the Clear methods do not. Serialization writes
 * a versioned field sequence that the deserializing constructor must read back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// Class to store weights for McdaNodes. How they are stored depends on the 
	/// weight method.
	/// </summary>
	[Serializable]
	public class WeightManager : UndoablePropertyChangedBase, ISerializable
	{
		private AhpMatrix _ahpChildrenWeights;
		/// <summary>
		/// Keys are Guid.ToString() text, so every lookup here converts the Guid the same way, and
		/// setting an existing key overwrites its weight.
		/// </summary>
		private readonly Dictionary<string, int> _directChildrenWeights;
		private readonly Dictionary<string, double> _normalizedChildrenWeights;
		private Guid _valueFunctionGuid;

		public WeightManager() : base()
		{
			_ahpChildrenWeights = new AhpMatrix();
			_directChildrenWeights = new Dictionary<string, int>();
			_normalizedChildrenWeights = new Dictionary<string, double>();
			_valueFunctionGuid = Guid.Empty;
		}

		/// <summary>
		/// Chains to this() first so the dictionaries exist before entries are added; a duplicate
		/// key in the stream makes Add throw.
		/// </summary>
		private WeightManager(SerializationInfo info, StreamingContext context) : this()
		{
			Int32 version = info.GetInt32("Version");
			if (version < 1 || version > 2)
			{
				throw new InvalidOperationException("Unexpected version of WeightManager");
			}

			SerializationReader reader = SerializationReader.GetReader(info);
			using (reader)
			{
				// Reads must match GetObjectData exactly: flag, matrix, direct count and pairs,
				// normalized count and pairs, then the Guid for version 2.
				IsAhpWeighted = reader.ReadBoolean();
				_ahpChildrenWeights = (AhpMatrix)reader.ReadObject();
				Int32 directCount = reader.ReadInt32();
				// A zero or negative count reads no pairs.
				while (directCount > 0)
				{
					_directChildrenWeights.Add(reader.ReadString(), reader.ReadInt32());
					directCount--;
				}

				Int32 normalizedCount = reader.ReadInt32();
				while (normalizedCount > 0)
				{
					_normalizedChildrenWeights.Add(reader.ReadString(), reader.ReadDouble());
					normalizedCount--;
				}

				// Version 1 data carries no Guid, so the field keeps Guid.Empty from this(), which
				// IsWeighted treats as having no value function.
				if (version >= 2)
				{
					_valueFunctionGuid = reader.ReadGuid();
				}
			}
		}

		/// <summary>
		/// Checks whether the node is weighted with its current weight method. The
		/// child nodes are checked, or the selected plans if the node has no children.
		/// </summary>
		public bool IsWeighted(McdaModel model, GCNode node)
		{
			if (model == null || node == null)
			{
				return false;
			}

			List<Guid> guids;
			// A node without children is weighted against the model's selected plans instead.
			if (node.ChildNodes.Count > 0)
			{
				guids = node.ChildNodes.Select(n => n.Guid).ToList();
			}
			else
			{
				guids = model.GetSelectedPlans().Select(p => p.Guid).ToList();
			}

			return IsWeighted(node.CurrentWeightMethod, guids);
		}

		public bool IsWeighted(WeightMethod method, IList<Guid> guids)
		{
			switch (method)
			{
				case WeightMethod.Ahp:
					return IsAhpWeighted;
				case WeightMethod.DirectPoints:
					// All is true for an empty list, so a leaf with no selected plans counts as
					// weighted; with guids {A, B} and only A stored, the result is false.
					return guids.All(g => _directChildrenWeights.ContainsKey(g.ToString()));
				case WeightMethod.ValueFunction:
					return _valueFunctionGuid != Guid.Empty;
				default:
					return false;
			}
		}

		public bool IsAhpWeighted { get; set; }

		public Guid ValueFunction
		{
			get
			{
				return _valueFunctionGuid;
			}

			set
			{
				_valueFunctionGuid = value;
				NotifyPropertyChanged("ValueFunction");
			}
		}

		#region Direct weights
		public int? GetDirectChildWeight(Guid guid)
		{
			string guidString = guid.ToString();
			if (!_directChildrenWeights.ContainsKey(guidString))
			{
				return null;
			}
			else
			{
				return _directChildrenWeights[guid.ToString()];
			}
		}

		public void SetDirectChildWeight(Guid guid, int weight)
		{
			_directChildrenWeights[guid.ToString()] = weight;
			NotifyPropertyChanged("DirectChildWeight");
		}

		public void UnsetDirectChildWeight(Guid guid)
		{
			if (_directChildrenWeights.Remove(guid.ToString()))
			{
				NotifyPropertyChanged("DirectChildWeight");
			}
		}
		#endregion

		#region Normalized weights
		/// <summary>
		/// Returns null when no normalized weight is stored for the Guid.
		/// </summary>
		public double? GetNormalizedChildWeight(Guid guid, bool weightIsForAggregateStakeholder)
		{
			string guidString = guid.ToString();
			if (!_normalizedChildrenWeights.TryGetValue(guidString, out double weight))
			{
				return null;
			}
			else
			{
				return weight;
			}
		}

		public void SetNormalizedChildWeight(Guid guid, double weight)
		{
			SetNormalizedChildWeight(guid.ToString(), weight);
		}
		public void SetNormalizedChildWeight(string guid, double weight)
		{
			_normalizedChildrenWeights[guid] = weight;
			NotifyPropertyChanged("NormalizedChildWeight");
		}

		public void UnsetNormalizedChildWeight(Guid guid)
		{
			if (_normalizedChildrenWeights.Remove(guid.ToString()))
			{
				NotifyPropertyChanged("NormalizedChildWeight");
			}
		}
		#endregion

		#region Ahp weights
		/// <summary>
		/// Returns null until some pairwise weight has been set, even though a matrix always
		/// exists.
		/// </summary>
		public double? GetAhpChildrenWeight(Guid g1, Guid g2)
		{
			if (!IsAhpWeighted)
			{
				return null;
			}
			else
			{
				return _ahpChildrenWeights.GetWeight(g1.ToString(), g2.ToString());
			}
		}
		
		public void SetAhpChildrenWeight(Guid g1, Guid g2, double weight)
		{
			_ahpChildrenWeights.SetWeight(g1.ToString(), g2.ToString(), weight);
			// A single pairwise entry marks the node as AHP-weighted, however many pairs remain
			// unset.
			IsAhpWeighted = true;
			NotifyPropertyChanged("AhpChildrenWeight");
		}

		/// <summary>
		/// Returns the live field, so edits through it change this manager without notifications or
		/// touching IsAhpWeighted.
		/// </summary>
		public AhpMatrix GetAhpChildrenWeightMatrix()
		{
			return _ahpChildrenWeights;
		}
		#endregion

		#region Weight clearing functions
		public void ClearAllWeights()
		{
			ClearDirectWeights();
			ClearAhpWeights();
			ClearNormalizedWeights();
			ClearValueFunction();
		}

		public void ClearDirectWeights()
		{
			_directChildrenWeights.Clear();
		}

		public void ClearAhpWeights()
		{
			// Replaces the matrix instead of emptying it, so a reference obtained earlier from
			// GetAhpChildrenWeightMatrix keeps the old weights.
			_ahpChildrenWeights = new AhpMatrix();
			IsAhpWeighted = false;
		}

		public void ClearNormalizedWeights()
		{
			_normalizedChildrenWeights.Clear();
		}

		public void ClearValueFunction()
		{
			_valueFunctionGuid = Guid.Empty;
		}
		#endregion

		#region Ranking functions
		/// <summary>
		/// Calculates a ranking of child nodes based on the AHP weight. 
		/// </summary>
		public Matrix CalculateRanking(string[] guids)
		{
			return _ahpChildrenWeights.CalculateRanking(guids);
		}
		#endregion

		#region Serialization
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Always writes version 2, so the value-function Guid is always appended as the last
			// field.
			info.AddValue("Version", 2);
			SerializationWriter writer = SerializationWriter.GetWriter();
			using (writer)
			{
				writer.Write(IsAhpWeighted);
				writer.WriteObject(_ahpChildrenWeights);
				writer.Write(_directChildrenWeights.Count);
				foreach (var pair in _directChildrenWeights)
				{
					writer.Write(pair.Key);
					writer.Write(pair.Value);
				}
				writer.Write(_normalizedChildrenWeights.Count);
				foreach (var pair in _normalizedChildrenWeights)
				{
					writer.Write(pair.Key);
					writer.Write(pair.Value);
				}
				writer.Write(_valueFunctionGuid);
				writer.AddToInfo(info);
			}
		}
		#endregion
	}
}
