/*
 * Exposes one tree-survey row of a reference unit, along with its child tree rows and sample-tree
 * rows. Plain trees are rewrapped on every read. Sample trees are wrapped once, cached, and handed
 * the owning reference unit so they can reach it later. The scalar properties map null columns to
 * null, except the even-aged code, which is cast straight to its enum.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventoryReferenceUnitTree
    {
        private InventoryDataSet.InvReferenceUnitTreeRow _row;
        private List<InventorySampleTree> _sampleTrees;
        private InventoryReferenceUnit _referenceUnit;

        public InventoryReferenceUnitTree(InventoryReferenceUnit referenceUnit, InventoryDataSet.InvReferenceUnitTreeRow row)
        {
            _referenceUnit = referenceUnit;
            _row = row;
        }
        /// <summary>
        /// Builds a new list of wrappers from the related tree rows on every read. The trees do not
        /// get the reference unit.
        /// </summary>
        public List<InventoryTree> Trees
        {
            get
            {
                List<InventoryTree> result = new List<InventoryTree>();
                foreach (InventoryDataSet.InvTreeRow row in _row.GetInvTreeRows())
                {
                    result.Add(new InventoryTree(row));
                }
                return result;
            }
        }
        public ReadOnlyCollection<InventorySampleTree> SampleTrees
        {
            get
            {
                // The list is built on first access only. Sample rows related to this row after
                // that first read do not appear in the cached list.
                if (_sampleTrees == null)
                {
                    _sampleTrees = new List<InventorySampleTree>();
                    InventoryDataSet.InvTreeSampleRow[] rows = _row.GetInvTreeSampleRows();
                    for (int i = 0; i < rows.Length; i++)
                    {
                        _sampleTrees.Add(new InventorySampleTree(_referenceUnit, rows[i]));
                    }
                }
                // Each read returns a new read-only wrapper around the same cached list, so
                // callers cannot add to or remove from it.
                return new ReadOnlyCollection<InventorySampleTree>(_sampleTrees);
            }
        }
        public double? MeanAgeBreastHeight
        {
            get
            {
                if (_row.IsMeanAgeBreastHeightNull())
                {
                    return null;
                }
                return _row.MeanAgeBreastHeight;
            }
        }
        public AgeType EvenAgedCode
        {
            // The int is cast directly. A code with no matching AgeType member still comes back as
            // that numeric value.
            get { return (AgeType)_row.EvenAgedCode; }
        }
        public int? LastCleaning
        {
            get
            {
                if (_row.IsLastCleaningNull())
                {
                    return null;
                }
                return _row.LastCleaning;
            }
        }
        public int? LastThinning
        {
            get
            {
                if (_row.IsLastThinningNull())
                {
                    return null;
                }
                return _row.LastThinning;
            }
        }
    }
}
