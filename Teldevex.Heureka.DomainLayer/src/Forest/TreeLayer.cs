/*
 * Holds the read-only figures of one stand layer: its ordinal, layer type, mean height, basal
 * area, stem counts and a species-group distribution. It can be built either from typed dataset
 * rows or from an Entity Framework entity. Both constructors treat a missing layer type as
 * FullyLayered and scale mean height by 0.1, and every other missing value stays at zero. The SQL
 * strings are the queries used on the dataset path. Clone gives a copy whose distribution can
 * change without touching the original.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class TreeLayer
    {
        private readonly int _ordinalNumber;
        private readonly TreeLayerTypeCode _treeLayerType;
        private readonly double _meanHeight;
        private readonly double _basalArea;
        private readonly double _stems;
        private readonly double _numberOfOverstorey;

        private SpeciesCollection _distribution = new SpeciesCollection();

        /// <summary>
        /// Loads every tree layer row with all of its columns.
        /// </summary>
        internal static readonly string SqlSelectTreeLayer = "SELECT TreeLayer.* FROM TreeLayer";
        /// <summary>
        /// The inner join keeps only distribution rows that belong to an existing tree layer.
        /// </summary>
        internal static readonly string SqlSelectTreeLayerDistribution = "SELECT TreeLayerDistribution.* FROM TreeLayerDistribution INNER JOIN TreeLayer ON TreeLayer.TreeLayerGuid = TreeLayerDistribution.TreeLayerGuid ";

        public TreeLayer(dsForest.TreeLayerRow layer, dsForest.TreeLayerDistributionRow[] distribution)
        {
            _ordinalNumber = layer.OrdinalNumber;

            // A null layer type falls back to FullyLayered; a non-null value is cast without
            // checking that it is a defined enum value.
            if (layer.IsLayerTypeNull())
            {
                _treeLayerType = TreeLayerTypeCode.FullyLayered;
            }
            else
            {
                _treeLayerType = (TreeLayerTypeCode)layer.LayerType;
            }

            if (layer.IsMeanHeightNull() == false)
            {
                // The stored value is scaled by a tenth, so 185 becomes 18.5.
                _meanHeight = layer.MeanHeight * 0.1;
            }

            if (layer.IsBasalAreaNull() == false)
            {
                _basalArea = layer.BasalArea;
            }

            if (layer.IsStemsNull() == false)
            {
                _stems = layer.Stems;
            }

            if (layer.IsStemsOverstoreyNull() == false)
            {
                _numberOfOverstorey = layer.StemsOverstorey;
            }

            // Each row sets the proportion for its species group, cast from the stored code
            // without validation.
            foreach (var d in distribution)
            {
                _distribution[(SpeciesGroupCode)d.SpeciesGroupCode] = d.Proportion;
            }
        }

        public TreeLayer(TreeLayerEntity entity)
        {
            _ordinalNumber = entity.OrdinalNumber;

            // Unlike the dataset path, an out-of-range code here also falls back to FullyLayered.
            _treeLayerType = entity.LayerType.ToValidEnumOrDefault(TreeLayerTypeCode.FullyLayered);

            if (entity.MeanHeight is float meanHeight)
            {
                _meanHeight = meanHeight * 0.1;
            }

            if (entity.BasalArea is float basalArea)
            {
                _basalArea = basalArea;
            }

            if (entity.Stems is double stems)
            {
                _stems = stems;
            }

            if (entity.StemsOverstorey is double stemsOverstorey)
            {
                _numberOfOverstorey = stemsOverstorey;
            }

            // A null collection or one with no rows leaves the distribution empty.
            if (entity.TreeLayerDistributions?.Any() != true)
            {
                return;
            }

            foreach (var distribution in entity.TreeLayerDistributions)
            {
                // An invalid species group code throws here instead of falling back to a default.
                var speciesGroupCode = distribution.SpeciesGroupCode.ToValidEnumOrThrow<SpeciesGroupCode>(nameof(distribution.SpeciesGroupCode));

                _distribution[speciesGroupCode] = distribution.Proportion;
            }
        }

        public int OrdinalNumber
        {
            get { return _ordinalNumber; }
        }

        public TreeLayerTypeCode TreeLayerType
        {
            get { return _treeLayerType; }
        }

        public double MeanHeight
        {
            get { return _meanHeight; }
        }


        public double BasalArea
        {
            get { return _basalArea; }
        }

        public double Stems
        {
            get { return _stems; }
        }

        public double NumberOfOverstorey
        {
            get { return _numberOfOverstorey; }
        }

        public SpeciesCollection Distribution
        {
            get
            {
                return _distribution;
            }
        }

        public TreeLayer Clone()
        {
            // MemberwiseClone copies the numeric fields, and the distribution is cloned separately
            // so the copy does not share it.
            TreeLayer result = (TreeLayer)MemberwiseClone();
            result._distribution = _distribution.Clone();

            return result;
        }
    }
}
