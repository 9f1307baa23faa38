using System;
using Teldevex.Heureka.DomainLayer.Forest.DB;
namespace Teldevex.Heureka.DomainLayer.Forest
{
	/// <summary>
	/// Represent a tree in a trial serie 
	/// Information about which tree is assumed to be harvested for the hth in H harvests.
	/// In post-processing mode the use of different treeIds to represent the actual harvests can be used 
	/// for simulation of the effect in old height of hetended cuttings as in the multifunction study
	/// </summary>
	public class TrialSerieTree : ICloneable
	{
		/// <summary>
		/// Unmanaged constructor for Unit testing
		/// </summary>
		public TrialSerieTree()
		{
			
		}
		
		/// <summary>
		/// Copies the stored harvest proportion and dead flag as they are in the row, without range
		/// checks.
		/// </summary>
		internal TrialSerieTree(dsForest.TrialSerieTreeRow row)
		{
			TreeId = row.TreeId;
			HarvestProportion = row.HarvestProportion;
			IsDead = row.IsDead;
		}
		
		public int TreeId { get; set; }
		public double HarvestProportion { get; set; }
		public bool IsDead { get; set; }
		
		/// <summary>
		/// A shallow copy is enough because every field is a value type.
		/// </summary>
		internal TrialSerieTree Clone()
		{
			return (TrialSerieTree)this.MemberwiseClone();
		}
		object ICloneable.Clone() {
			return Clone();
		}
	}
}
