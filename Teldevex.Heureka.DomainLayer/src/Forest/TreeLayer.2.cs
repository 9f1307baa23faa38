/*
 * Holds one tree layer read from dataset rows. The constructor copies the layer's fields and fills
 * a species collection with proportions from the given distribution rows, and the getters expose
 * these values unchanged. Clone gives the copy its own distribution collection. The two SQL
 * strings select all layer rows and the distribution rows that join to a layer.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Forest
{	
	public class TreeLayer
	{	
		readonly int _ordinalNumber;
		readonly TreeLayerTypeCode _treeLayerType;		
		readonly double _meanHeight;
		readonly double _basalArea;
		readonly double _stems;
		readonly double _numberOfOverstorey;
		SpeciesCollection _distribution = new SpeciesCollection();
		
		public TreeLayer(dsForest.TreeLayerRow layer, dsForest.TreeLayerDistributionRow[] distribution)
		{
			_ordinalNumber = layer.OrdinalNumber;
			
			// A null layer type falls back to FullyLayered; otherwise the stored integer is cast
			// to the enum without a range check.
			if (layer.IsLayerTypeNull())
			{
				//default = fully layered
				_treeLayerType = TreeLayerTypeCode.FullyLayered;
			}
			else
			{
				_treeLayerType = (TreeLayerTypeCode)layer.LayerType;
			}
			
			//obs. dm ---> m
			if (!layer.IsMeanHeightNull()) _meanHeight = layer.MeanHeight  * 0.1d;
			// A null column leaves its field at the default of zero.
			if (!layer.IsBasalAreaNull()) _basalArea = layer.BasalArea;
			if (!layer.IsStemsNull()) _stems = layer.Stems;
			if (!layer.IsStemsOverstoreyNull()) _numberOfOverstorey = layer.StemsOverstorey;
			
			foreach (dsForest.TreeLayerDistributionRow d in distribution)
			{
				// Rows are not matched against this layer here; a repeated species code overwrites
				// the earlier proportion instead of adding to it.
				_distribution[(SpeciesGroupCode)d.SpeciesGroupCode] = d.Proportion;
			}
		}

		public int OrdinalNumber
		{
			get { return _ordinalNumber; }
		}
					
		/// <summary>
		/// Type of the tree layer
		/// </summary>
		public TreeLayerTypeCode TreeLayerType
		{
			get { return _treeLayerType; }
		}
		
		/// <summary>
		/// [m]
		/// </summary>
		public double MeanHeight
		{
			get { return _meanHeight; }
		}
		
		/// <summary>
		/// [m2/ha]
		/// </summary>
		public double BasalArea
		{
			get { return _basalArea; }
		}
		
		/// <summary>
		/// [trees/ha]
		/// </summary>
		public double Stems
		{
			get { return _stems; }
		}
		
		/// <summary>
		/// [trees/ha]
		/// </summary>
		public double NumberOfOverstorey
		{
			get { return _numberOfOverstorey; }
		}
		
		public SpeciesCollection Distribution
		{
			get { return _distribution; }
		}
		
		public TreeLayer Clone()
		{
			TreeLayer newTreeLayer = (TreeLayer)this.MemberwiseClone();
			// Without replacing the collection, the copy and the original would share one
			// distribution.
			newTreeLayer._distribution = _distribution.Clone();
			return newTreeLayer;
		}
		
		internal static readonly string SqlSelectTreeLayer =
			"SELECT TreeLayer.* FROM TreeLayer";
		
		internal static readonly string SqlSelectTreeLayerDistribution =
			"SELECT TreeLayerDistribution.* FROM TreeLayerDistribution " +
			"INNER JOIN TreeLayer ON TreeLayer.TreeLayerGuid = TreeLayerDistribution.TreeLayerGuid ";
	}
}
