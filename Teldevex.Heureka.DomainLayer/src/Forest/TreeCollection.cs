using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Biomass;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Holds every tree of one plot in a single array kept in contiguous category segments, in this
    /// order: trees, ingrown trees, saplings, waiting trees, waiting saplings, removed (dead)
    /// trees, invalid trees. The _First* fields mark where each segment starts, and each
    /// InnerTreeCollection is only an offset and count window over that array. Anything that moves
    /// trees must either keep these boundaries right or call Sort, which recomputes them.
    /// </summary>
    public class TreeCollection : IList<Tree>, ICollection<Tree>, IEnumerable<Tree>, IEnumerable, ICloneable, ISupportInitialize
    {
        /// <summary>
        /// Slots from _count to _capacity are not part of the collection. They are null or still
        /// hold references left behind by earlier operations.
        /// </summary>
        private Tree[] _list;
        private int _capacity;
        private int _count;
        private PredictionUnit _PredictionUnit;
        private TreatmentUnit _treatmentUnit;
        /// <summary>
        /// The two caches below are indexed by treatment period, so their length must exceed every
        /// period passed to GetBefore and GetAfter. An entry that is null is computed again on its
        /// next request.
        /// </summary>
        private AggregatedValues[] _before;
        private AggregatedValues[] _after;
        private InnerTreeCollection _SaplingsOnly;
        private InnerTreeCollection _Valid;
        private InnerTreeCollection _TreesAndIngrownTrees;
        private InnerTreeCollection _TreesOnly;
        private InnerTreeCollection _IngrownTreesOnly;
        private InnerTreeCollection _WaitingTreesAndWaitingSaplings;
        private InnerTreeCollection _WaitingTreesOnly;
        private InnerTreeCollection _WaitingSaplingsOnly;
        private InnerTreeCollection _DeadTrees;
        private InnerTreeCollection _InvalidTrees;
        /// <summary>
        /// Segment boundaries, each an index into _list. Sort keeps them in the order
        /// _FirstIngrownTree &lt;= _FirstPlant &lt;= _FirstWaitingTree &lt;= _FirstWaitingPlant
        /// &lt;= _FirstDeadTree &lt;= _FirstInvalidTree &lt;= _count.
        /// </summary>
        private int _FirstPlant;
        private int _FirstWaitingTree;
        private int _FirstWaitingPlant;
        private int _FirstDeadTree;
        private int _FirstInvalidTree;
        private int _FirstIngrownTree;
        /// <summary>
        /// While this is true, Add, RemoveAt and Clear skip re-sorting. EndInit then sorts once
        /// with the last sort type used.
        /// </summary>
        private bool _Initializing;
        private SortType _InitSortType;

        public event EventHandler<EventArgs> TreesFinishedInitialization;
        /// <summary>
        /// Calculates (if not allready calculated) an aggregate of the structure of the PredictionUnit AFTER the current treatment period.
        /// </summary>
        public AggregatedValues After
        {
            get { return GetAfter(_treatmentUnit.CurrentPeriod); }
        }
        /// <summary>
        /// Calculates (if not allready calculated) an aggregate of the structure of the PredictionUnit BEFORE the current treatment period.
        /// </summary>
        public AggregatedValues Before
        {
            get { return GetBefore(_treatmentUnit.CurrentPeriod); }
        }
        /// <summary>
        /// Calculates (if not allready calculated) an aggregate of the structure of the PredictionUnit AFTER the current removal or cut (before next growth!)
        /// </summary>
        public AggregatedValues GetAfter(int period)
        {
            // The cached instance stays valid until UpdateAfter, UpdateBefore or Back sets the
            // slot to null. A period at or beyond the array length throws
            // IndexOutOfRangeException.
            return _after[period] ?? (_after[period] = new AggregatedValues(this, period, false));
        }

        /// <summary>
        /// Calculates (if not allready calculated) an aggregate of the structure of the PredictionUnit *BEFORE* the current removal or cut (i.e. at start of treatment period)
        /// </summary>
        public AggregatedValues GetBefore(int period)
        {
            // A Before aggregate reads each tree's category and stem arrays from the start of the
            // period, before any cut is applied.
            return _before[period] ?? (_before[period] = new AggregatedValues(this, period, true));
        }

        /// <summary>
        /// Gets the treatmentunit object of the prediction unit.
        /// </summary>              
        public TreatmentUnit TreatmentUnit
        {
            get
            {
                return _treatmentUnit;
            }
        }

        /// <summary>
        /// Gets the PredictionUnit this treecollection belongs to.
        /// </summary>              
        public PredictionUnit PredictionUnit
        {
            get
            {
                return _PredictionUnit;
            }
        }

        /// <summary>
        /// Used as initialization. Both treemanagement data and other intial trees could benefit
        /// from specifying capacity beforehand. Must be non-null and derived from the managementunit.
        /// </summary>
        /// <param name="capacity"></param>
        /// <param name="p"></param>
        public TreeCollection(int maxPeriods, int capacity, PredictionUnit p)
        {
            // The treatment unit is read from p, so p must be non-null before any field is set.
            if (p == null)
            {
                throw new ArgumentNullException("p");
            }
            _list = new Tree[capacity];
            _capacity = capacity;
            _PredictionUnit = p;
            _treatmentUnit = p.TreatmentUnit;
            _Initializing = false;

            // Both caches get one slot per period, numbered 0 to maxPeriods - 1.
            _before = new AggregatedValues[maxPeriods];
            _after = new AggregatedValues[maxPeriods];

            // Every window starts empty. Sort or updateInnerCollections gives the windows their
            // real ranges.
            _TreesOnly = new InnerTreeCollection(this, 0, 0);
            _SaplingsOnly = new InnerTreeCollection(this, 0, 0);
            _IngrownTreesOnly = new InnerTreeCollection(this, 0, 0);
            _Valid = new InnerTreeCollection(this, 0, 0);
            _TreesAndIngrownTrees = new InnerTreeCollection(this, 0, 0);
            _WaitingTreesAndWaitingSaplings = new InnerTreeCollection(this, 0, 0);
            _WaitingTreesOnly = new InnerTreeCollection(this, 0, 0);
            _WaitingSaplingsOnly = new InnerTreeCollection(this, 0, 0);
            _DeadTrees = new InnerTreeCollection(this, 0, 0);
            _InvalidTrees = new InnerTreeCollection(this, 0, 0);

            _FirstIngrownTree = 0;
            _FirstPlant = 0;
            _FirstWaitingTree = 0;
            _FirstWaitingPlant = 0;
            _FirstDeadTree = 0;
            _FirstInvalidTree = 0;
        }

        /// <summary>
        /// Used as initialization. Both treemanagement data and other intial trees could benefit
        /// from specifying capacity beforehand. Must be non-null.
        /// </summary>
        /// <param name="capacity"></param>
        /// <param name="p"></param>
        public TreeCollection(int maxPeriods, PredictionUnit p) : this(maxPeriods, 10, p)
        {

        }

        /// <summary>
        /// Used as initialization. Both treemanagement data and other intial trees could benefit
        /// from specifying capacity beforehand. Must be non-null. Note that the capacity of the inner list
        /// is initialized to the same capacity as the number of treatment periods (initial values) which means
        /// that the increaseCapacity method must always be invoked when adding new trees to the collection.
        /// Use carefully when performance is an issue!
        /// </summary>
        public TreeCollection(PredictionUnit p) : this(p.TreatmentUnit.MaxPeriod, 10, p)
        {

        }

        /// <summary>
        /// All trees that are valid in the tree collection
        /// </summary>
        public InnerTreeCollection Valid
        {
            get { return _Valid; }
        }

        

        public InnerTreeCollection TreesAndIngrownTrees
        {
            get
            {
                return _TreesAndIngrownTrees;
            }
        }

        public InnerTreeCollection SaplingsOnly
        {
            get { return _SaplingsOnly; }
        }

        public InnerTreeCollection IngrownTreesOnly
        {
            get
            {
                return _IngrownTreesOnly;
            }
        }

        public InnerTreeCollection TreesOnly
        {
            get
            {
                return _TreesOnly;
            }
        }
        
        public InnerTreeCollection WaitingTreesAndWaitingSaplings
        {
            get { return _WaitingTreesAndWaitingSaplings; }
        }
        public InnerTreeCollection WaitingTreesOnly
        {
            get { return _WaitingTreesOnly; }
        }

        public InnerTreeCollection WaitingSaplingsOnly
        {
            get { return _WaitingSaplingsOnly; }
        }

        public InnerTreeCollection DeadTrees
        {
            get
            {
                return _DeadTrees;
            }
        }

        public InnerTreeCollection InvalidTrees
        {
            get { return _InvalidTrees; }
        }


        /// <summary>
        /// Used in variable radius plot simulations. Changes saplings that fall below the minimum diameter
        /// to regular trees and vice versa.
        /// </summary>
        public void ChangeSaplingsToTrees(double minDiameter)
        {
            // A sapling below minDiameter, or with effectively no stems, becomes a removed dead
            // tree with zero stems. Any other sapling becomes a regular tree. The array is not
            // reordered during the loop, so the loop still reads the sapling window as it was
            // before.
            foreach(Tree sapling in this._SaplingsOnly)
            {
                if (sapling.Diameter < minDiameter || sapling.Stems < double.Epsilon)
                {
                    sapling.TreeCategory = TreeCategoryType.RemovedTree;
                    sapling.TreeType |= TreeType.Dead;
                    sapling.Stems = 0;
                }
                else
                {
                    sapling.TreeCategory = TreeCategoryType.Tree;
                    sapling.TreeType = TreeType.Tree;
                }
            }
            // Waiting saplings follow the same rule as saplings above.
            foreach (Tree sapling in this.WaitingSaplingsOnly)
            {
                if (sapling.Diameter < minDiameter  || sapling.Stems < double.Epsilon)
                {
                    sapling.TreeCategory = TreeCategoryType.RemovedTree;
                    sapling.TreeType |= TreeType.Dead;
                    sapling.Stems = 0;
                }
                else
                {
                    sapling.TreeCategory = TreeCategoryType.Tree;
                    sapling.TreeType = TreeType.Tree;
                }
            }
            // Categories have changed, so the trees must be sorted again. Until this runs, the
            // segment windows still point at the old groups.
            Sort(SortType.Before, true);
        }


        /// <summary>
        /// Adds all single new trees and updates inner collections. Same as add sapling though due to the
        /// internal structure of the list. Therefore "Add" cannot be used without updating the inner collection.
        /// This method (add) results in all new trees sorted by (TreeTypeBefore, Diameter). It is impossible
        /// to add sorted tree list or full tree lists not in that order.
        /// </summary>
        /// <param name="aTree"></param>
        public void Add(Tree aTree)
        {
            // we need to enter a new slot if capacity is reached (to store the tree)
            if (_count >= _capacity)
            {
                // add 10 new trees when capacity is reached
                increaseCapacity(_capacity + 10);
            }
            // When the array is full, capacity grows by 10 slots at a time. For example, capacity
            // 10 with 10 trees grows to 20 on the next Add.
            _list[_count] = aTree;
            _count++;            
            if(!_Initializing)
            {
                // Each Add outside BeginInit/EndInit re-sorts the whole list and recomputes every
                // segment. Adding n trees this way therefore sorts n times.
                Sort(_InitSortType, true);
            }            
        }

        /// <summary>
        /// Assumes that the trees are sorted according to a set of rules. The sorted list of trees
        /// are kept and no resorting is used.
        /// </summary>
        /// <param name="ingrownTrees"></param>
        public void AddIngrownTrees(IList<Tree> ingrownTrees)
        {
            // The new trees are appended after all existing entries, including any removed and
            // invalid ones. No boundary or inner collection is updated here, so the new trees
            // appear in no segment until Sort runs.
            int ingrownCount = ingrownTrees.Count;
            int originalCount = ingrownCount + this._count;
            if (originalCount > _capacity)
            {
                // Grows to exactly the needed size. For example, 12 existing trees plus 5 ingrown
                // trees on capacity 15 gives capacity 17.
                increaseCapacity(originalCount);
            }

            int oldCount = _count;
            _count = _count + ingrownCount;
            // ingrownTrees.CopyTo needs _list to have room from oldCount on, which the growth
            // above ensures.
            ingrownTrees.CopyTo(_list, oldCount);
        }



        /// <summary>
        /// Used exclusively when performing simulations with variable radius plots. In such cases it is assumed
        /// that SaplingTrees within the tree manager data (*.rst) will not be updated but left as it were from
        /// the database. Note that the code below could be replaced, at the expense of performance, by
        /// this.Sort(TreeCollection.SortType.Before, true) directly after the new saplings have been entered.
        /// </summary>
        /// <param name="saplings"></param>        
        public void AddSaplings(IList<Tree> saplings)
        {            
            // Inserts the saplings at the start of the waiting-tree segment, so they follow the
            // existing saplings. Everything from the waiting trees to the end (waiting, dead and
            // invalid trees) moves right by the number of saplings.
            int count = saplings.Count;            
            int originalCount = count + this._count;
            if (originalCount > _capacity)
            {
                increaseCapacity(originalCount);
            }

            // first make room and copy the waiting trees to a temporary list (trees are removed from array)
            // the starting index of the first waiting tree is saved in firstWaitingTree.
            int firstWaitingTree = _FirstWaitingTree;
            // This copies the whole tail from _FirstWaitingTree to _count, which includes dead and
            // invalid trees as well as waiting trees.
            int noOfWaitingTrees = _count - _FirstWaitingTree;
            Tree[] temp = new Tree[noOfWaitingTrees];
            for (int i = 0; i < noOfWaitingTrees; i++)
            {
                temp[i] = _list[_FirstWaitingTree + i];
            }

            // realise (add) space in array and change records in index:
            _FirstWaitingTree += count;
            // For example, 10 trees with waiting trees starting at 6, plus 3 saplings: the new
            // saplings fill slots 6 to 8, the old tail moves to 9 to 12, and each later boundary
            // grows by 3. _FirstPlant stays the same, so the sapling segment widens.
            _FirstWaitingPlant += count;
            _FirstDeadTree += count;
            _FirstInvalidTree += count;
            _count += count;

            // copy the waiting trees back in proper order in array:            
            temp.CopyTo(_list, this._FirstWaitingTree);

            // insert the rest of the saplings at the same place where the rest start:
            saplings.CopyTo(_list, firstWaitingTree);

            // The boundaries were shifted by hand, so the windows must be reset to them. No sort
            // is done, so each new sapling keeps the position in which it was passed.
            updateInnerCollections();
        }

        /// <summary>
        /// Clears the collection (only resets indices so "Count" is 0, does not actually set the inner array to null).
        /// </summary>
        public void Clear()
        {
            // Removing references lets the trees be collected. The array itself keeps its
            // capacity.
            if (_count > 0)
            {
                for (int i = 0; i < _count; i++)
                {
                    _list[i] = null;
                }
                _count = 0;
                if (!_Initializing)
                {                    
                    // With _count at 0, the boundary scans in Sort all stop at 0, so every inner
                    // collection becomes empty.
                    Sort(SortType.Before, true);                    
                }
            }
        }

        public void RemoveAt(int index)
        {
            // An index outside 0 to _count - 1 is ignored silently, with no exception.
            if (index >= 0 && index < _count)
            {
                int newCount = _count - 1;
                // copy to the left:
                for (int i = index; i < newCount; i++)
                {
                    _list[i] = _list[i + 1];
                }
                // Clears the last occupied slot so it does not keep a second reference to the tree
                // that moved left.
                _list[newCount] = null;
                this._count--;
                if (!_Initializing)
                {
                    // Removing a tree can shift a segment boundary, so the list is sorted again
                    // with the last sort type unless initialization is in progress.
                    Sort(_InitSortType, true);
                }
            }
        }

        public bool Remove(Tree t)
        {
            // Matching is by reference, so a clone of a tree is not found.
            int index = IndexOf(t);
            if(index >= 0)
            {
                RemoveAt(index);
                return true;
            }
            return false;
        }



        /// <summary>
        /// Indexer; get only (throws exception otherwise).
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Tree this[int index]
        {
            get
            {
                // Only _list.Length bounds the index, not Count. An index from Count up to
                // capacity returns null or a leftover entry rather than throwing.
                return _list[index];
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public TreeCollection Clone()
        {
            return Clone(_PredictionUnit);
        }

        public override string ToString()
        {
            return _PredictionUnit.ToString();
        }

        /// <summary>
        /// Sets _after to null for the current period. This ensures that _after will be calculated again
        /// when Hprm3 etc is requested the next time (i.e. outdates status for current period).
        /// </summary>
        public void UpdateAfter()
        {
            // Only the current period is invalidated. Other periods keep their cached aggregates.
            _after[_treatmentUnit.CurrentPeriod] = null;
        }

        /// <summary>
        /// Sets _before and _after to null for the current period. This ensures that both will be calculated again
        /// when Hprm3 etc is requested the next time (i.e. outdates status for current period).
        /// </summary>
        public void UpdateBefore()
        {
            // Before always invalidates After as well, because the After aggregate describes the
            // same trees after the cut.
            _before[_treatmentUnit.CurrentPeriod] = null;
            _after[_treatmentUnit.CurrentPeriod] = null;
        }

        /// <summary>        
        /// Update trees in current or next period. Bal has to be updated after all trees have been updated.
        /// Assumes that all trees are sorted by decreasing diameter and updated prior to calling this method.
        /// </summary>                
        /// <param name="before">If true -> update trees before any activity for the current treatment period.
        /// If false, after</param>
        public void UpdateTrees(bool before)
        {
            // With no trees, ingrown trees or waiting trees, the BAL merge has nothing to combine
            // and would throw, so it is skipped.
            if (plotIsEmpty())
                return;

            int currentPeriod = _treatmentUnit.CurrentPeriod;
           
            // Requires the tree segment and the waiting segment each to be sorted by decreasing
            // diameter already. The merge below only interleaves the two; it does not sort either
            // of them.
            CalculateTreeBal(currentPeriod, before);
        }

        /// <summary>
        /// Calculates the basal area of larger trees (BAL) for each tree.
        /// </summary>
        /// <param name="currentPeriod"></param>
        private bool CalculateTreeBal(int currentPeriod, bool before)
        {
            // enumerate trees at or above breast height from their three lists 
            // (trees and ingrown trees simultaneously, waiting trees and waiting saplings simultaneously, waiting
            // removed trees and waiting saplings cut by removals simultaneously) and simulate
            // that they were in one single list all the time. 

            //  Go through the list in descending diameter order and keep track of
            // the sum of basal area of each group of trees with same diameter. For each tree in the
            // tree managementdata list, update a running variable (BAL). This variable represents the
            // sum of the basal areas of all trees in the same plot with equal or larger diameter
            // at breast height (when cut if applicable) before the EstablishmentAndTending started. Thus, the Bal
            // can be used to calculate the EstablishmentAndTending event for each tree during the period from the tree proportion in the plot.
            
            var activeTrees = GetTreesFromMergedTreeCollections(currentPeriod);
            // An empty result here would throw on index 0. UpdateTrees calls plotIsEmpty first,
            // which prevents that.
            if(activeTrees[0] == null)
                return false;

            // bal holds the basal area of the diameter groups already passed, and currBalSum holds
            // the group currently being read. Trees whose diameters differ by less than
            // float.Epsilon count as one group and receive the same bal.
            double bal = 0;
            double currBalSum = 0;
            for (int i = 0; i < activeTrees.Count; i++)
            {
                Tree tree = activeTrees[i];

                // Worked example: diameters 30, 30, 20 with per-tree contributions 0.07, 0.07 and
                // 0.03. Both 30 cm trees get bal 0. The 20 cm tree gets bal 0.14, and 0.03 stays
                // pending in currBalSum.
                if (i == 0 || Math.Abs(tree.Diameter - activeTrees[i - 1].Diameter) < float.Epsilon)
                {
                    // equal if the diameters are equal (with some tolerance); in this case we just add the
                    // current tree's basal area to the current sum:
                    currBalSum += 0.0001f * tree.BasalArea * tree.GetStems(false)
                        * this._PredictionUnit.TreeExpansionFactor;
                }
                else
                {                    
                    // no other tree has the same diameter as this tree, we can update the running variable bal:
                    bal += currBalSum;
                    // the sum of basal area of the group of trees are set to the first tree below the group:
                    currBalSum = 0.0001f * tree.BasalArea * tree.GetStems(false) * this._PredictionUnit.TreeExpansionFactor;
                }
                // Each tree's contribution is BasalArea * 0.0001 * stems * TreeExpansionFactor,
                // with stems read via GetStems(false).
                tree.Bal = bal;
            }

            // The return value is false on every path.
            return false;
        }

        /// <summary>
        /// Merges the tree segment and the waiting segment into one list in descending diameter
        /// order, like the merge step of a merge sort. When only one segment has trees, that window
        /// is returned directly and no array is allocated.
        /// </summary>
        private IList<Tree> GetTreesFromMergedTreeCollections(int currentPeriod)
        {            
            // check the first tree in each list and save the trees in a dictionary:
            IList<Tree> trees = null;
            var innerTreeCollections = new Dictionary<InnerTreeCollection, IEnumerator<Tree>>();
            if (_TreesAndIngrownTrees.Count > 0)
            {
                innerTreeCollections.Add(_TreesAndIngrownTrees, _TreesAndIngrownTrees.GetEnumerator());
            }

            if (_WaitingTreesAndWaitingSaplings.Count > 0)
            {
                innerTreeCollections.Add(_WaitingTreesAndWaitingSaplings, _WaitingTreesAndWaitingSaplings.GetEnumerator());
            }

            // if only one of them exists, no need to sort trees
            if (innerTreeCollections.Count == 1)
            {
                // The dictionary has exactly one key here, so the loop takes it and stops.
                foreach (InnerTreeCollection ieTree in innerTreeCollections.Keys)
                {
                    trees = ieTree;
                    break;
                }
            }
            else
            {
                // do merge sort
                trees = new Tree[_TreesAndIngrownTrees.Count + _WaitingTreesAndWaitingSaplings.Count];

                // go to the first tree (all of them) in each collection:
                foreach (var ieTree in innerTreeCollections.Values)
                {
                    // Each enumerator is advanced once so that Current is the largest tree still
                    // left in its segment.
                    ieTree.MoveNext();
                }

                // check which has the largest diameter:
                int index = 0;
                while (innerTreeCollections.Count > 1)
                {
                    // Despite its name, smallestTreeValue holds the entry whose current tree has
                    // the largest diameter. Because the comparison is strict, a tie goes to the
                    // entry enumerated first.
                    var it = innerTreeCollections.GetEnumerator();
                    it.MoveNext();
                    var smallestTreeValue = it.Current;

                    while (it.MoveNext())
                    {
                        if (it.Current.Value.Current.Diameter > smallestTreeValue.Value.Current.Diameter)
                        {
                            smallestTreeValue = it.Current;
                        }
                    }

                    // add the largest:
                    trees[index++] = smallestTreeValue.Value.Current;

                    // move on to the next, if there is not any left, remove from list:
                    if (!smallestTreeValue.Value.MoveNext())
                    {
                        // An exhausted segment is dropped. With only two segments, the loop then
                        // ends and the other segment still has its current tree waiting.
                        innerTreeCollections.Remove(smallestTreeValue.Key);
                    }
                }

                IEnumerator<Tree> remainingIt = null;
                foreach (var ieTree in innerTreeCollections.Values)
                {
                    remainingIt = ieTree;
                }
                // check if we need to force add
                if (remainingIt == null)
                {
                    throw new ApplicationException("Unexpected occured when updating trees in " +
                        this.ToString() + " for period " + currentPeriod.ToString());
                }

                // now we add the remainaing trees:
                do
                {
                    trees[index++] = remainingIt.Current;
                }
                while (remainingIt.MoveNext());
            }            
            return trees;
        }
        /// <summary>
        /// Picks a reference mean diameter, dgvAll, and turns it into the diameter limit above
        /// which a tree counts as overstorey. If any saplings or waiting saplings exist, dgvAll is
        /// 0. Otherwise it is modelled from the understorey mean age and basal area. In period 0 it
        /// comes from the site's initial age, using field basal area if given. As a last resort it
        /// is the largest diameter.
        /// </summary>
        private double getDiameterLimitOverstoreyTrees(int currentPeriod, bool before)
        {
            double siteIndex = getSiteIndex(before);

            // get the prediction unit values:
            AggregatedValues values = (before ? GetBefore(currentPeriod) : GetAfter(currentPeriod));

            // take dgv into account:
            double dgvAll = 0;
            if (SaplingsOnly.Count > 0 || WaitingSaplingsOnly.Count > 0)
            {
                dgvAll = 0; // all are overstorey
            }
            else if (values.MeanAgeTotalExclOverstorey > 0 && currentPeriod != 0)
            {
                dgvAll = CommonForestModelCalculator.MeanDiameterDominantTrees(
                    values.MeanAgeTotalExclOverstorey,
                    values.BasalArea,
                    siteIndex);
            }
            else
            {
                if (currentPeriod == 0 && this._PredictionUnit.SiteData.InitialAgeTotal != null)
                {
                    dgvAll = CommonForestModelCalculator.MeanDiameterDominantTrees(
                        _PredictionUnit.SiteData.InitialAgeTotal.Value,
                        _PredictionUnit.SiteData.FieldEstimatedBasalArea != null ? _PredictionUnit.SiteData.FieldEstimatedBasalArea.Value : values.BasalArea,
                        siteIndex);
                }
                else
                {
                    dgvAll = values.MaxDiameter;
                }
            }

            double diameterLimit = CommonForestModelCalculator.DiameterLimitOverstoreyTrees(dgvAll);
            return diameterLimit;
        }

        private double getSiteIndex(bool before)
        {
            if (!before)
            {
                return this._PredictionUnit.After.SiteIndex;
            }
            else
            {
                return this._PredictionUnit.Before.SiteIndex;
            }
        }

        private bool plotIsEmpty()
        {
            // IngrownTreesOnly lies inside the TreesAndIngrownTrees window, so in practice the
            // first and third counts decide the result.
            if (_TreesAndIngrownTrees.Count == 0 &&
                    this._IngrownTreesOnly.Count == 0 &&                 
                    this._WaitingTreesAndWaitingSaplings.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Invalidates only the volume figures of the current After aggregate. Stems, basal area
        /// and diameters stay cached. If no After aggregate exists yet, this builds one first.
        /// </summary>
        public void UpdateVolumeAfter()
        {
            // invalidate cached values
            this.GetAfter(_treatmentUnit.CurrentPeriod).IsVolumeInitialized = false;
        }


        /// <summary>
        /// Invalidates the cached volume values before the current removal or cut.
        /// </summary>
        public void UpdateVolumeBefore()
        {
            // Like UpdateVolumeAfter, this can build the Before aggregate just to set its volume
            // flag.
            this.GetBefore(_treatmentUnit.CurrentPeriod).IsVolumeInitialized = false;
        }

        /// <summary>
        /// Clones the collection.
        /// </summary>
        /// <param name="p">Prediction Unit. Note, must be assigned since treecollections
        /// does not have direct (reference) link to Prediction Units. Note that this method is internal since PredictionUnits
        /// are the only entities allowed to clone TreeCollections. If ever. AppEnvironment.Trees must be set to this instance.</param>
        /// <returns></returns>
        internal TreeCollection Clone(PredictionUnit p)
        {
            // MemberwiseClone copies references to the arrays and inner collections, so each of
            // them is replaced below. Otherwise the clone would share state with this instance.
            TreeCollection tc = (TreeCollection)MemberwiseClone();
            tc._PredictionUnit = p;
            tc._treatmentUnit = p.TreatmentUnit;

            // The clone gets cache arrays of the same length.
            int periods = _after.Length;
            tc._after = new AggregatedValues[periods];
            tc._before = new AggregatedValues[periods];

            for (int i = 0; i < periods; i++)
            {
                if (_after[i] != null)
                {
                    tc._after[i] = _after[i].Clone(tc);
                    // When the Before and After slots of a period hold the same instance, the
                    // clone shares one copied instance between its two slots as well.
                    if (_before[i] == _after[i]) //could also probably use ReferenceEquals
                    {
                        tc._before[i] = tc._after[i];
                    }
                }
                // A Before entry that is not already shared with the After copy above gets its
                // own separate copy here.
                if (_before[i] != null)
                {
                    if (tc._before[i] == null)
                    {// could also check for ReferenceEquals
                        tc._before[i] = _before[i].Clone(tc);
                    }
                }

            }

            // Capacity is trimmed to the tree count, so the clone's first Add grows the array by
            // 10.
            tc._capacity = _count;
            tc._list = new Tree[_count];

            for (int i = 0; i < _count; i++)
            {
                // Each tree is cloned against the new prediction unit. This assumes that no slot
                // below _count is null.
                tc._list[i] = _list[i].Clone(p);
            }
            tc._count = _count;

            // The windows keep this instance's offsets and counts but read from the clone's array.
            // This is correct because the clone holds its trees in the same order.
            tc._TreesAndIngrownTrees = _TreesAndIngrownTrees.Clone(tc);
            tc._SaplingsOnly = _SaplingsOnly.Clone(tc);
            tc._IngrownTreesOnly = _IngrownTreesOnly.Clone(tc);
            tc._Valid = _Valid.Clone(tc);
            tc._TreesOnly = _TreesOnly.Clone(tc);
            tc._WaitingTreesAndWaitingSaplings = _WaitingTreesAndWaitingSaplings.Clone(tc);
            tc._WaitingSaplingsOnly = _WaitingSaplingsOnly.Clone(tc);
            tc._WaitingTreesOnly = _WaitingTreesOnly.Clone(tc);
            tc._DeadTrees = _DeadTrees.Clone(tc);
            tc._InvalidTrees = _InvalidTrees.Clone(tc);
                        
            return tc;
        }

        /// <summary>
        /// Array.Resize keeps existing entries. If maxPeriod is smaller than the current length,
        /// cached periods at or above it are dropped.
        /// </summary>
        internal void IncreaseMaxPeriod(int maxPeriod)
        {
            // resize the arrays:            
            Array.Resize(ref _before, maxPeriod);            
            Array.Resize(ref _after, maxPeriod);
        }

        /// <summary>
        /// The two setters below only replace references. They do not invalidate cached aggregates
        /// that were computed for the previous unit.
        /// </summary>
        internal void SetPredictionUnit(PredictionUnit p)
        {
            _PredictionUnit = p;
        }

        internal void SetTreatmentUnit(TreatmentUnit t)
        {
            _treatmentUnit = t;
        }

        

        /// <summary>
        /// Sorts the treelist so that after SortType.Before it is sorted with decreasing diameters (prior to
        /// EstablishmentAndTending), and that after SortType.After it is sorted in decreasing rDGV order.
        /// Assumes that species order are correct. 
        /// </summary>
        /// <param name="sortAllTrees">If true all trees within the lists are sorted. If false, the "dead trees" are not.</param>
        public void Sort(SortType sortType, bool sortAllTrees)
        {            
            // The sort type is remembered so that Add, RemoveAt and EndInit re-sort the same way.
            _InitSortType = sortType;
            int period = this._treatmentUnit.CurrentPeriod;
            if (sortType == SortType.After)
            {
                // The After sort orders trees by their category after the cut
                // (TreeCategoryResidualArray). The scans below find each boundary by walking past
                // one category at a time, which assumes the comparer orders categories exactly as
                // the scans expect. A tree whose category is out of place ends a scan early, so
                // later segments absorb it.
                sort(new TreeComparer(period, false), sortAllTrees);

                // upon the next update, new group indices could be invalid (depending on updating through
                // Simulate or Update) and need to be reset.
                int i = 0;

                // find the start of the trees list:
                while (i < _count && _list[i].TreeCategoryResidualArray[period] == TreeCategoryType.Tree)
                {
                    i++;
                }
                // For example, categories Tree, Tree, IngrownTree, Sapling, RemovedTree give
                // _FirstIngrownTree = 2, _FirstPlant = 3, _FirstWaitingTree = _FirstWaitingPlant =
                // _FirstDeadTree = 4, and _FirstInvalidTree = 5.
                _FirstIngrownTree = i;

                // find the start of the plant list
                while (i < this._count && _list[i].TreeCategoryResidualArray[period] == TreeCategoryType.IngrownTree)
                {
                    i++;
                }
                this._FirstPlant = i;

                // find the start of the waiting tree list:
                while (i < _count && _list[i].TreeCategoryResidualArray[period] == TreeCategoryType.Sapling)
                {
                    i++;
                }
                this._FirstWaitingTree = i;

                // find the start of the waiting waiting plant list:                
                while (i < _count && _list[i].TreeCategoryResidualArray[period] == TreeCategoryType.WaitingTree)
                {
                    i++;
                }
                _FirstWaitingPlant = i;

                // find the start of the waiting waiting removed list:                
                while (i < _count && _list[i].TreeCategoryResidualArray[period] == TreeCategoryType.WaitingSapling)
                {
                    i++;
                }
                this._FirstDeadTree = i;

                // find the start of the waiting waiting removed list:                
                while (i < _count && _list[i].TreeCategoryResidualArray[period] == TreeCategoryType.RemovedTree)
                {
                    i++;
                }
                this._FirstInvalidTree = i;
            }
            else
            {
                // The Before sort uses the same boundary scans, but reads categories from before
                // the cut (TreeCategoryArray).
                sort(new TreeComparer(period, true), sortAllTrees);

                // upon the next update, new group indices could be invalid (depending on updating through
                // Simulate or Update) and need to be reset.
                int i = 0;

                // find the start of the waiting trees list:
                while (i < _count && _list[i].TreeCategoryArray[period] == TreeCategoryType.Tree)
                {
                    i++;
                }
                _FirstIngrownTree = i;
                while (i < this._count && _list[i].TreeCategoryArray[period] == TreeCategoryType.IngrownTree)
                {
                    i++;
                }
                this._FirstPlant = i;

                // find the start of the waiting plants list:
                while (i < _count && _list[i].TreeCategoryArray[period] == TreeCategoryType.Sapling)
                {
                    i++;
                }
                this._FirstWaitingTree = i;

                while (i < _count && _list[i].TreeCategoryArray[period] == TreeCategoryType.WaitingTree)
                {
                    i++;
                }
                this._FirstWaitingPlant = i;

                while (i < _count && _list[i].TreeCategoryArray[period] == TreeCategoryType.WaitingSapling)
                {
                    i++;
                }
                _FirstDeadTree = i;

                while (i < _count && _list[i].TreeCategoryArray[period] == TreeCategoryType.RemovedTree)
                {
                    i++;
                }
                _FirstInvalidTree = i;
            }

            // The windows are recomputed from the new boundaries on every sort, including a sort
            // of an empty list.
            updateInnerCollections();
        }

        /// <summary>
        /// Gap sequence for the shell sort, in increasing order. Gap 1 is always run last, so the
        /// result is fully sorted regardless of which larger gaps are used.
        /// </summary>
        private static int[] _sortIncrement = new int[] { 1, 4, 10, 23, 57, 132, 301, 701, 1612, 3708, 8528, 19614, 45112, 99246, 218342 };
        /// <summary>
        /// Sorts the list via Shell Sort, see "Numerical Recipes in C", Second Edition, page 329.
        /// Note, the sort might not work correctly with certain tree comparers. 
        /// </summary>
        /// <param name="comparer">The tree comparer must fulfill the following conditions:
        /// ---reflexive---
        ///  if, and only if, revance.Compare(x, x) returns 0 for all x.
        /// ---antisymmetric---
        ///  if Compare(x, y) returns 0, then Compare(y, x) must return 0.
        /// ---transitive---
        /// if Compare(x, y) returns a value that is not zero, then Compare(y, x) must return a value of the opposite sign.
        /// Exception: 
        /// Some comparers sorts according to conditions       
        /// </param>
        /// <param name="sortAllTrees">If true all trees within the lists are sorted. If false, the "dead trees" are not.</param>
        private void sort(IComparer<Tree> comparer, bool sortAllTrees)
        {
            // With sortAllTrees false, only trees before _FirstDeadTree are reordered. That relies
            // on the boundaries from the previous sort still being right.
            if (sortAllTrees)
            {
                sort(comparer, 0, _count);
            }
            else
            {
                // sort only up to the dead trees (which are always last):                
                sort(comparer, 0, this._FirstDeadTree);
            }
        }

        /// <summary>
        /// Sorts the treecollection.
        /// </summary>
        /// <param name="comparer">Comparer between each two trees.</param>
        /// <param name="first">Low index where sorting should start.</param>
        /// <param name="count">Elements from low index (inclusive) to count should be sorted.</param>
        private void sort(IComparer<Tree> comparer, int first, int count)
        {
            // note that the name of the variables comes from the code in the book referenced above.

            // find the first entry with a lower sequence number than N/2:
            int nby2 = count / 2;
            // Starts from the first gap that is not below count / 2, or from the largest gap. For
            // example, count 100 gives nby2 50, so sorting starts at gap 57 and continues with 23,
            // 10, 4 and 1.
            int incrementIndex = 0;
            while (incrementIndex < _sortIncrement.Length - 1 && _sortIncrement[incrementIndex] < nby2)
            {
                incrementIndex++;
            }

            for (int kk = incrementIndex; kk >= 0; kk--)
            {
                int k = _sortIncrement[kk];

                // This is an insertion sort over elements k apart. Elements move only while the
                // comparer reports greater than, so equal elements keep their order within each
                // gap pass. The shell sort as a whole is still not stable.
                for (int j = k; j < count; j++)
                {
                    Tree temp = _list[first + j];
                    int i = j;

                    // keep sorting until the first index is no bigger than the smallest smallest index in list or
                    // the element at index one less than the first is bigger than the temp value    				
                    while (i >= k && comparer.Compare(_list[first + i - k], temp) > 0)
                    {
                        _list[first + i] = _list[first + i - k];
                        i -= k;
                    }
                    _list[first + i] = temp;
                }
            }
        }

        /// <summary>
        /// Remove all simulated trees and marks all imported trees simulated trees as invalid and does not update inner collections. Used
        /// when reinitializing tree management reading from database.
        /// </summary>
        public void SetSimulatedTreesAsInvalid()
        {
            // Loops over the whole backing array, not only Count, so any leftover entries beyond
            // Count are marked too. Null slots are skipped.
            foreach (Tree T in _list)
            {
                if(T != null && !T.DatabaseOrigin)
                { 
                    // Only the category changes. The trees stay where they are and no boundary
                    // changes until the next Sort.
                    T.TreeCategory = TreeCategoryType.InvalidTree;
                }
            }           
        }

        /// <summary>
        /// Removes all trees that are marked as invalid. Note, after call to this methods, the treelist no longer points out which trees are survivors, which trees
        /// are new and sorting will also occur if any additional trees are allocated.
        /// </summary>
        internal void RemoveInvalidTrees()
        {
            // remove the final trees by nulling and reset the count:
            for (int i = _count - 1; i >= this._FirstInvalidTree; i--)
            {
                _list[i] = null;
            }
            _count = this._FirstInvalidTree;

            // The clamps pull the earlier boundaries down so that none lies past the new end of
            // the list.
            this._FirstDeadTree = Math.Min(_FirstDeadTree, this._FirstInvalidTree);
            this._FirstWaitingTree = Math.Min(_FirstWaitingTree, this._FirstDeadTree);
            this._FirstPlant = Math.Min(_FirstPlant, this._FirstWaitingTree);
            this._FirstIngrownTree = Math.Min(_FirstIngrownTree, this._FirstPlant);

            updateInnerCollections();
        }

        /// <summary>
        /// Increase capacity and copy values of list into a new list.
        /// </summary>        
        private void increaseCapacity(int newCapacity)
        {
            // keep the old list:
            var newList = _list;

            // set the capacity and the new list:
            _capacity = newCapacity;
            // The old entries are copied to the front. This assumes newCapacity is at least the
            // old array's length; otherwise CopyTo throws.
            _list = new Tree[_capacity];

            // copy old values to new list:
            newList.CopyTo(this._list, 0);
        }

        private void updateInnerCollections()
        {
            // The windows below overlap on purpose. WaitingTreesAndWaitingSaplings spans the
            // waiting-tree and waiting-sapling windows, Valid spans everything before the dead
            // trees, and TreesAndIngrownTrees spans the first two segments. Invalid trees get no
            // window here.
            _TreesOnly.changeList(0, _FirstIngrownTree);
            _IngrownTreesOnly.changeList(_FirstIngrownTree, _FirstPlant - _FirstIngrownTree);
            _SaplingsOnly.changeList(_FirstPlant, _FirstWaitingTree - _FirstPlant);
            _WaitingTreesAndWaitingSaplings.changeList(_FirstWaitingTree, _FirstDeadTree - _FirstWaitingTree);
            _WaitingTreesOnly.changeList(_FirstWaitingTree, _FirstWaitingPlant - _FirstWaitingTree);            
            _WaitingSaplingsOnly.changeList(_FirstWaitingPlant, _FirstDeadTree - _FirstWaitingPlant);
            _DeadTrees.changeList(_FirstDeadTree, _FirstInvalidTree - _FirstDeadTree);

            // All trees:
            _Valid.changeList(0, _FirstDeadTree);
            _TreesAndIngrownTrees.changeList(0, _FirstPlant);            
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public Tree GetByOriginalGuid(Guid originalTreeGuid)
        {
            // Enumerates only the first Count entries and returns the first match, or null when
            // none matches.
            return (from tree in this
                    where tree.OriginalTreeGuid == originalTreeGuid
                    select tree).FirstOrDefault();
                
        }

        public int IndexOf(Tree tree)
        {            
            // Matching is by reference, not Equals. The first occurrence is returned.
            for(int i = 0; i<this._count; i++)
            {
                if (ReferenceEquals(tree, _list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public Tree Find(int originalId)
        {
            return (from tree in this
                    where tree.OriginalId == originalId
                    select tree).FirstOrDefault();
        }


        public bool Exists(TreeType treeType, bool before)
        {            
            // Only trees with remaining residual stems count, so a type whose trees were all cut
            // reports false.
            return this.Any((tree) => 
                tree.IsTypeOf(treeType, before) && tree.StemsResidual > 0);
        }

        #region ISupportInitialize Members

        public void BeginInit()
        {
            _Initializing = true;
        }

        public void EndInit()
        {
            _Initializing = false;
            // One sort covers everything added since BeginInit. Subscribers are notified only
            // after the segments are valid again.
            Sort(_InitSortType, true);
            if (TreesFinishedInitialization != null)
            {
                TreesFinishedInitialization(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IList<Tree> Members

        int IList<Tree>.IndexOf(Tree item)
        {
            return IndexOf(item);
        }

        void IList<Tree>.Insert(int index, Tree item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        void IList<Tree>.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        Tree IList<Tree>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion

        #region ICollection<Tree> Members

        void ICollection<Tree>.Add(Tree item)
        {
            Add(item);
        }

        void ICollection<Tree>.Clear()
        {
            Clear();
        }

        bool ICollection<Tree>.Contains(Tree item)
        {
            // Uses the same reference match as IndexOf.
            return IndexOf(item) == -1 ? false : true;
        }

        void ICollection<Tree>.CopyTo(Tree[] array, int arrayIndex)
        {
            // The caller must provide room for Count entries from arrayIndex on; no length check
            // is done here.
            for (int i = 0; i < _count; i++)
            {
                array[i + arrayIndex] = _list[i];
            }
        }

        public int Count
        {
            get { return _count; }
        }

        int ICollection<Tree>.Count
        {
            get { return Count; }
        }

        bool ICollection<Tree>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<Tree>.Remove(Tree item)
        {
            int index = IndexOf(item);
            if (index >= 0)
            {
                RemoveAt(index);
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<Tree> Members

        IEnumerator<Tree> IEnumerable<Tree>.GetEnumerator()
        {
            return new TreeCollectionEnumerator(this);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new TreeCollectionEnumerator(this);
        }

        #endregion

        /// <summary>
        /// Clears cached aggregates and mortality values for newPeriod and every later period so
        /// they are computed again. Other per-period tree arrays are left as they are.
        /// </summary>
        internal void Back(int newPeriod)
        {
            for (int p = newPeriod; p < this._after.Length; p++)
            {
                this._after[p] = null;
                this._before[p] = null;
                // Enumerates every tree, including removed and invalid ones.
                foreach (Tree t in this)
                {
                    t.MortalityArray[p] = 0;
                    t.WindMortalityArray[p] = 0;
                }
            }
        }

        [Description("Prediction Unit Data")]
        public class AggregatedValues
        {
            private TreeCollection _collection;
            private readonly int _period;
            private readonly bool _before;

            private readonly double _basalAreaOverstorey;
            private readonly double _baSaplings;

            double _volume;
            double _volume8cmDbh;
            double _volumeOverstorey;
            double _volumeRetention;

            bool _isVolumeInitialized;
            SpeciesCollection _speciesVolume;
            SpeciesCollection _speciesVolumeExclOverstorey;
            SpeciesCollection _speciesMeanHeightExclOverstorey;
            SpeciesCollection _speciesMeanHeightOverstorey;

            PredictionUnitBiomass _biomass;

            internal AggregatedValues(TreeCollection collection, int period, bool before)
            {
                _isVolumeInitialized = false;
                _collection = collection;
                _period = period;
                _before = before;
                SpeciesBasalArea = new SpeciesCollection();
                SpeciesBasalAreaExclOverstorey = new SpeciesCollection();


                _speciesVolume = new SpeciesCollection();
                _speciesVolumeExclOverstorey = new SpeciesCollection();
                SpeciesMeanHeightExclOverstorey = new SpeciesCollection();
                SpeciesMeanHeightOverstorey = new SpeciesCollection();


                SpeciesNoOfStems = new SpeciesCollection();
                SpeciesNoOfStemsOverstorey = new SpeciesCollection();
                SpeciesNoOfStemsSaplings = new SpeciesCollection();
                SpeciesNoOfStemsMainSaplings = new SpeciesCollection();

                SpeciesDistributionExclOverstorey = new SpeciesCollection();
                SpeciesDistributionInclOverstorey = new SpeciesCollection();

                SpeciesMeanAgeOverstorey = new SpeciesCollection();
                SpeciesMeanAgeExclOverstorey = new SpeciesCollection();

                BasalArea = 0;
                BasalAreaSqr = 0;
                MeanAgeTotalExclOverstorey = 0;
                MeanAgeTotalExclSaplings = 0;
                MeanAgeBHExclOverstorey = 0;
                MeanAgeTotal = 0;
                MeanAgeBH = 0;
                MeanHeightExclOverstorey = 0;
                MeanAgeTotalOverstorey = 0;
                MeanDiameterDGV = 0;
                MeanDiameterDG = 0;
                MeanDiameterDGVOverstorey = 0;
                MeanDiameterDGVExclOverstorey = 0;
                MeanDiameterDGOverstorey = 0;
                MeanDiameterDGExclOverstorey = 0;
                MeanDiameterArithmetic = 0;
                MeanDiameterArithmeticAllSaplings = 0;
                MeanHeightAll = 0;
                MeanHeightOverstorey = 0;

                MaxDiameter = 0;
                MaxDiameterExclOverstorey = 0;

                NoOfStems = 0;
                NoOfSaplings = 0;
                NoOfStemsOverstorey = 0;
                NoOfStemsExclSaplings = 0;
                MeanHeightArithmeticSaplings = 0;

                _basalAreaOverstorey = 0;
                _baSaplings = 0;
                double sumDG = 0;
                double sumDGV = 0;
                double sumDGVOverstorey = 0;
                double sumDGOverstorey = 0;
                double sumDiameter = 0;
                double sumDiameterSaplings = 0;
                double sumH = 0;
                double sumAgeBH = 0;
                double sumAgeBHOverstorey = 0;
                double sumAgeT = 0;
                double sumAgeTOverstorey = 0;
                double sumHOverstorey = 0;
                double sumAgeBHMainSaplings = 0;
                double sumAgeTExclSaplings = 0;
                double sumHMainSaplings = 0;
                double sumHSaplings = 0;
                double sumDGExclSaplings = 0;


                // go through the tree structure once and gather consistent data:
                foreach (Tree node in _collection)
                {
                    // Category and stems come from the before-cut arrays or the residual arrays,
                    // depending on before. Diameter, height, age and basal area are read from the
                    // same per-period array in both cases.
                    TreeCategoryType category = before ? node.TreeCategoryArray[period] : node.TreeCategoryResidualArray[period];
                    // Relies on the enum order: values from RemovedTree up, which include removed
                    // and invalid trees, are left out.
                    if ((int)category < (int)TreeCategoryType.RemovedTree)
                    {
                        //ignore all removed and invalid trees
                        SpeciesGroupCode species = node.SpeciesGroup;
                        // Stems are scaled to a per-area value by the plot's expansion factor.
                        // Trees with no stems are skipped entirely and do not count toward
                        // MaxDiameter.
                        double stems = (before ? node.StemsArray[period] : node.StemsResidualArray[period]) * collection._PredictionUnit.TreeExpansionFactor;
                        if (stems > 0)
                        {
                            // The per-tree basal area is multiplied by 0.0001 before being
                            // weighted by stems.
                            double Ba = node.BasalAreaArray[period] * 0.0001;
                            double guessedBA2 = Ba * Ba;
                            Ba *= stems;
                            guessedBA2 *= stems;

                            double D = node.DiameterArray[period];

                            MaxDiameter = Math.Max(D, MaxDiameter);

                            if (!node.IsOverstoreyTree())
                            {
                                MaxDiameterExclOverstorey = Math.Max(D, MaxDiameterExclOverstorey);
                            }

                            // The weights are D·n, D²·n and D³·n. Worked example with 1 stem each
                            // at D = 10 and D = 20: sumDG = 500, sumDGV = 9000, so DGV = 18 and DG
                            // = sqrt(500 / 2) ≈ 15.8.
                            double Dtemp = D * stems;
                            double DGtemp = Dtemp * D;
                            double DGtempSqr = DGtemp * D;

                            sumDG += DGtemp;
                            sumDGV += DGtempSqr;
                            sumDiameter += Dtemp;


                            double Tper = node.AgeTotalArray[period];
                            // Negative ages are counted as 0 so they cannot pull the weighted mean
                            // age below zero.
                            if (Tper < 0)
                                Tper = 0;

                            // Ages and heights are weighted by D²·n, which is proportional to
                            // basal area.
                            sumAgeT += DGtemp * Tper;

                            float BHper = node.AgeBHArray[period];
                            if (BHper < 0)
                                BHper = 0;
                            sumAgeBH += DGtemp * BHper;

                            // Heights are scaled by 0.1 before averaging.
                            const double Htomm = 0.1;
                            sumH += DGtemp * Htomm * node.HeightArray[period];

                            if (category == TreeCategoryType.Tree)
                            {
                                sumAgeTExclSaplings += DGtemp * Tper;
                                sumDGExclSaplings += DGtemp;
                            }

                            // Overstorey means overstorey, retained or seed trees, and every
                            // overstorey and understorey split in this class uses this test.
                            if (node.IsTypeOf(TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree, period, before))
                            {
                                sumDGOverstorey += DGtemp;
                                sumDGVOverstorey += DGtempSqr;
                                sumAgeTOverstorey += DGtemp * Tper;
                                sumAgeBHOverstorey += DGtemp * BHper;
                                SpeciesMeanAgeOverstorey[species] += Ba * Tper;

                                sumHOverstorey += DGtemp * Htomm * node.HeightArray[period];
                                SpeciesMeanHeightOverstorey[species] += Ba * Htomm * node.HeightArray[period];
                                SpeciesNoOfStemsOverstorey[species] += stems;
                                NoOfStemsOverstorey += stems;
                                _basalAreaOverstorey += Ba;
                            }
                            else
                            {
                                SpeciesMeanAgeExclOverstorey[species] += Ba * Tper;
                                SpeciesBasalAreaExclOverstorey[species] += Ba;
                                SpeciesMeanHeightExclOverstorey[species] += Ba * Htomm * node.HeightArray[period];
                            }

                            NoOfStems += stems;
                            BasalArea += Ba;
                            BasalAreaSqr += guessedBA2;

                            SpeciesNoOfStems[species] += stems;
                            SpeciesBasalArea[species] += Ba;

                            if (category == TreeCategoryType.Sapling ||
                                category == TreeCategoryType.WaitingSapling)
                            {
                                // Main saplings are counted as stems times crop-tree probability,
                                // so a sapling with 200 stems and probability 0.25 adds 50.
                                double cropTreeProb = stems * (before ?
                                    node.CropTreeProbablityArray[period] :
                                    node.CropTreeProbablityResidualArray[period]);

                                NoOfMainSaplings += cropTreeProb;

                                double temp = Htomm * node.HeightArray[period] * cropTreeProb;

                                SpeciesNoOfStemsMainSaplings[species] += cropTreeProb;
                                sumHMainSaplings += temp;
                                sumAgeBHMainSaplings += cropTreeProb * Tper;

                                SpeciesNoOfStemsSaplings[species] += stems;
                                NoOfSaplings += stems;

                                double eightTempSap = Htomm * node.HeightArray[period] * stems;

                                sumHSaplings += eightTempSap;
                                sumDiameterSaplings += Dtemp;
                                _baSaplings += Ba;

                            }
                        }
                    }
                }

                // see if anything in forest, otherwise leave (some calculations are meaningless):
                if (NoOfStems <= double.Epsilon)
                {
                    return;
                }

                // The species mix excluding overstorey is based on sapling stems if any saplings
                // exist, and otherwise on understorey basal area.
                if (NoOfSaplings > 0)
                {
                    SpeciesDistributionExclOverstorey = this.SpeciesNoOfStemsSaplings / NoOfSaplings;
                }
                else if (BasalAreaExclOverstorey > 0)
                {
                    SpeciesDistributionExclOverstorey = SpeciesBasalAreaExclOverstorey / BasalAreaExclOverstorey;
                }
                if (BasalArea > 0)
                {
                    this.SpeciesDistributionInclOverstorey = this.SpeciesBasalArea / BasalArea;
                }

                this.ConiferProportionExclOverstorey = SpeciesCodeConverter.Conifers.Sum(sp => this.SpeciesDistributionExclOverstorey[sp]);
                this.ConiferProportionInclOverstorey = SpeciesCodeConverter.Conifers.Sum(sp => this.SpeciesDistributionInclOverstorey[sp]);



                // handle overstorey trees and exclOverstoreyTrees seperately since they don't usually have same age:
                this.SpeciesMeanAgeExclOverstorey /= SpeciesBasalAreaExclOverstorey;
                // SpeciesBasalArea minus SpeciesBasalAreaExclOverstorey is the overstorey basal
                // area per species.
                this.SpeciesMeanAgeOverstorey /= SpeciesBasalArea - this.SpeciesBasalAreaExclOverstorey;

                this.SpeciesMeanHeightExclOverstorey /= SpeciesBasalAreaExclOverstorey;
                this.SpeciesMeanHeightOverstorey /= SpeciesBasalArea - this.SpeciesBasalAreaExclOverstorey;

                // saplings counted amongst "all trees"?
                this.NoOfStemsExclSaplings = this.NoOfStems - this.NoOfSaplings;

                // The condition tests stems excluding saplings, but the division is over all
                // stems.
                this.MeanDiameterArithmetic = this.NoOfStemsExclSaplings > 0 ? sumDiameter / NoOfStems : 0;
                if (sumDG > 0)
                {
                    this.MeanDiameterDGV = sumDGV / sumDG;
                    // The quadratic mean diameter is the root of mean D², as in the example above.
                    this.MeanDiameterDG = Math.Sqrt(sumDG / NoOfStems);
                    this.MeanAgeBH = sumAgeBH / sumDG;
                    this.MeanAgeTotal = sumAgeT / sumDG;
                    this.MeanHeightAll = sumH / sumDG;
                }

                // fixes a bug where sapling > 0 expected:
                this.MeanAgeTotalExclSaplings = (sumDGExclSaplings > 0) ? (sumAgeTExclSaplings / sumDGExclSaplings) : 0;

                if (sumDGOverstorey > 0)
                {
                    this.MeanAgeTotalOverstorey = sumAgeTOverstorey / sumDGOverstorey;
                    this.MeanDiameterDGVOverstorey = sumDGVOverstorey / sumDGOverstorey;
                    this.MeanDiameterDGOverstorey = Math.Sqrt(sumDGOverstorey / NoOfStemsOverstorey);

                    this.MeanHeightOverstorey = sumHOverstorey / sumDGOverstorey;
                }

                // generate overstorey-/understorey diameiter class values:
                double basalAreaExclOverstory = sumDG - sumDGOverstorey;
                if (basalAreaExclOverstory > 0)
                {
                    //if overstorey values exists, understorey exists
                    this.MeanAgeTotalExclOverstorey = (sumAgeT - sumAgeTOverstorey) / basalAreaExclOverstory;
                    this.MeanAgeBHExclOverstorey = (sumAgeBH - sumAgeBHOverstorey) / basalAreaExclOverstory;
                    this.MeanHeightExclOverstorey = (sumH - sumHOverstorey) / basalAreaExclOverstory;
                    this.MeanDiameterDGVExclOverstorey = (sumDGV - sumDGVOverstorey) / basalAreaExclOverstory;
                    this.MeanDiameterDGExclOverstorey = Math.Sqrt((sumDG - sumDGOverstorey) / NoOfStemsExclOverstorey);
                }

                // When there are no trees outside the saplings, or only overstorey trees, the
                // understorey age and height come from the main saplings instead.
                if (this.NoOfMainSaplings > double.Epsilon)
                {
                    this.MeanHeightArithmeticSaplings = sumHMainSaplings / NoOfMainSaplings;

                    this.MeanAgeMainSaplings = sumAgeBHMainSaplings / NoOfMainSaplings;

                    // if no trees, just use the sapling mean values:
                    if (this.NoOfStemsExclSaplings <= 0)
                    {
                        // no trees in understorey, only main saplings
                        this.MeanAgeTotalExclOverstorey = this.MeanAgeMainSaplings;
                        this.MeanHeightExclOverstorey = this.MeanHeightArithmeticSaplings;

                        // note that this assures compability with old version:
                        this.MeanAgeTotal = this.MeanAgeMainSaplings;
                        this.MeanHeightAll = this.MeanHeightArithmeticSaplings;

                    }
                    else if (this.NoOfStemsExclSaplings - this.NoOfStemsOverstorey < 1e-09)
                    {
                        // no understorey, only overstorey and saplings
                        this.MeanAgeTotalExclOverstorey = this.MeanAgeMainSaplings;
                        this.MeanHeightExclOverstorey = this.MeanHeightArithmeticSaplings;
                    }
                }
                if (this.NoOfSaplings > double.Epsilon)
                {
                    this.MeanHeightArithmeticAllSaplings = sumHSaplings / this.NoOfSaplings;

                    this.MeanDiameterArithmeticAllSaplings = sumDiameterSaplings / NoOfSaplings;
                }

                // valid tested data?
                if (!(BasalArea >= 0) ||
                    !(NoOfStems >= 0) ||
                    !(MeanAgeTotal >= 0) || !(MeanAgeTotal < 1000))
                {
                    // doesn't check any further, just throw an exception
                    System.Text.StringBuilder errorString = new System.Text.StringBuilder();
                    errorString.Append("Error occured when updating aggregated tree values in period ").
                        Append(period).Append(" for prediction unit ").Append(this.ToString()).
                        Append(". Incorrect values: ");
                    if (!(BasalArea >= 0))
                    {
                        errorString.Append(" Total Basal Area,");
                    }
                    if (!(NoOfStems >= 0))
                    {
                        errorString.Append(" No of Stems,");
                    }
                    if (!(MeanAgeTotal >= 0) || !(MeanAgeTotal < 1000))
                    {
                        errorString.Append(" Mean Age Total,");
                    }
                    // Removes the trailing comma from the list of failing values.
                    errorString.Remove(errorString.Length - 1, 1);
                    throw new ApplicationException(errorString.ToString());
                }
            }

            internal bool IsVolumeInitialized
            {
                get { return _isVolumeInitialized; }
                set { _isVolumeInitialized = value; }
            }

            internal AggregatedValues Clone(TreeCollection collection)
            {
                // Scalar totals are copied by MemberwiseClone. Species collections are cloned one
                // by one so the copy does not share them. The mean-age collections are not in this
                // list and stay shared with the original.
                AggregatedValues clone = (AggregatedValues)this.MemberwiseClone();
                clone._collection = collection;
                clone.SpeciesBasalArea = SpeciesBasalArea.Clone();
                clone.SpeciesBasalAreaExclOverstorey = SpeciesBasalAreaExclOverstorey.Clone();

                clone._speciesVolume = _speciesVolume.Clone();
                clone._speciesVolumeExclOverstorey = _speciesVolumeExclOverstorey.Clone();

                clone.SpeciesMeanHeightExclOverstorey = SpeciesMeanHeightExclOverstorey.Clone();
                clone.SpeciesMeanHeightOverstorey = SpeciesMeanHeightOverstorey.Clone();


                clone.SpeciesNoOfStems = SpeciesNoOfStems.Clone();
                clone.SpeciesNoOfStemsOverstorey = SpeciesNoOfStemsOverstorey.Clone();
                clone.SpeciesNoOfStemsSaplings = SpeciesNoOfStemsSaplings.Clone();
                clone.SpeciesNoOfStemsMainSaplings = SpeciesNoOfStemsMainSaplings.Clone();

                clone.SpeciesDistributionExclOverstorey = SpeciesDistributionExclOverstorey.Clone();
                clone.SpeciesDistributionInclOverstorey = SpeciesDistributionInclOverstorey.Clone();
                if (_biomass != null)
                {
                    clone._biomass = _biomass.Clone();
                }
                return clone;
            }

            [Browsable(false)]
            public PredictionUnitBiomass Biomass
            {
                get
                {
                    if (_biomass == null)
                    {
                        this.calculateBiomass();
                    }
                    return _biomass;
                }
            }

            /// <summary>
            /// Unlike the constructor, this always reads before-cut categories. For After, stems
            /// are the before-cut stems minus the stems cut in the period, scaled by the expansion
            /// factor. Trees without biomass data are skipped.
            /// </summary>
            private void calculateBiomass()
            {
                _biomass = new PredictionUnitBiomass();

                foreach (Tree node in _collection)
                {
                    TreeCategoryType category = node.TreeCategoryArray[_period];
                    if ((int)category < (int)TreeCategoryType.RemovedTree)
                    {
                        double stems = _before ?
                            node.StemsArray[_period] :
                            node.StemsArray[_period] - node.GetStemsCut(_period);


                        stems *= _collection._PredictionUnit.TreeExpansionFactor;

                        if (stems > 0)
                        {
                            TreeBiomass treeLgfFactor = node.BiomassArray[_period];
                            if (treeLgfFactor != null)
                            {
                                _biomass.Add(treeLgfFactor, stems, node.SpeciesGroup);
                            }
                        }
                    }
                }
            }
            public double MeanDiameterArithmetic { get; private set; }
            [Browsable(false)]
            public double MeanDiameterArithmeticAllSaplings { get; private set; }
            [Browsable(false)]
            public double MeanHeightExclOverstorey { get; private set; }
            [Browsable(false)]
            public double MeanHeightOverstorey { get; private set; }
            [Browsable(false)]
            public double MeanHeightAll { get; private set; }
            [Browsable(false)]
            public double MeanHeightArithmeticSaplings { get; private set; }
            [Browsable(false)]
            public double MeanHeightArithmeticAllSaplings { get; private set; }
            [Browsable(false)]
            public double MeanAgeMainSaplings { get; private set; }

            public double NoOfStems { get; private set; }
            [Browsable(false)]
            public double StemsUnderstorey { get; private set; }
            [Browsable(false)]
            public double NoOfStemsOverstorey { get; private set; }
            [Browsable(false)]
            public double NoOfStemsExclSaplings { get; private set; }
            /// <summary>
            /// Derived each time from the two stored totals, so it is 0 after the early return in
            /// the constructor.
            /// </summary>
            [Browsable(false)]
            public double NoOfStemsExclOverstorey { get { return NoOfStems - NoOfStemsOverstorey; } }

            [Browsable(false)]
            public double NoOfSaplings { get; private set; }

            [Browsable(false)]
            public double NoOfMainSaplings { get; private set; }

            /// <summary>
            /// Basal area of both understorey, overstorey and saplings, unit m²
            /// </summary>
            [DbObjectLegacyNames("TotalBasalArea")]
            public double BasalArea { get; private set; }
            /// <summary>
            /// Basal area of understorey and overstorey trees, not saplings, unit m²
            /// </summary>
            [Browsable(false)]
            public double BasalAreaExclSaplings { get { return BasalArea - _baSaplings; } }

            /// <summary>
            /// This is the sum of stems times the square of each tree's basal area, after the
            /// 0.0001 scaling.
            /// </summary>
            [Browsable(false)]
            [DbObjectLegacyNames("TotalBasalAreaSqr")]
            public double BasalAreaSqr { get; private set; }

            [Browsable(false)]
            [DbObjectLegacyNames("TotalBasalAreaOverstorey")]
            public double BasalAreaOverstorey
            {
                get { return _basalAreaOverstorey; }
            }

            /// <summary>
            /// Basal area of understorey trees, not overstorey trees or saplings, unit m²
            /// </summary>
            [Browsable(false)]
            [DbObjectLegacyNames("TotalBasalAreaExclOverstorey")]
            public double BasalAreaExclOverstorey
            {
                get { return BasalArea - _basalAreaOverstorey; }
            }

            [Browsable(false)]
            public double ConiferProportionExclOverstorey { get; private set; }
            [Browsable(false)]
            public double ConiferProportionInclOverstorey { get; private set; }
            /// <summary>
            /// Basal area weighted diameter of both understorey, overstorey and saplings, unit cm
            /// </summary>
            [DbObjectLegacyNames("WeightedDiameter")]
            public double MeanDiameterDGV { get; private set; }
            /// <summary>
            /// Basal area weighted diameter of overstorey trees, unit cm
            /// </summary>
            public double MeanDiameterDGVOverstorey { get; private set; }
            /// <summary>
            /// Basal area weighted diameter of understorey trees, not overstorey trees or saplings, unit cm
            /// </summary>
            [Browsable(false)]
            public double MeanDiameterDGVExclOverstorey { get; private set; }
            /// <summary>
            /// Quadratic mean diameter of understorey trees, not overstorey trees, unit cm            
            /// </summary>
            [Browsable(false)]
            public double MeanDiameterDGExclOverstorey { get; private set; }
            /// <summary>
            /// Quadratic mean diameter of both understorey, overstorey and saplings, unit cm
            /// </summary>
            [DbObjectLegacyNames("BasalAreaMeanDiameter")]
            public double MeanDiameterDG { get; private set; }
            /// <summary>
            /// Quadratic mean diameter of overstorey trees, not understorey trees or saplings, unit cm            
            /// </summary>
            public double MeanDiameterDGOverstorey { get; private set; }

            public double MaxDiameter { get; private set; }
            [Browsable(false)]
            public double MaxDiameterExclOverstorey { get; private set; }

            public double Volume
            {
                get
                {
                    // The first access computes all volume figures at once. UpdateVolumeBefore and
                    // UpdateVolumeAfter force the next access to recompute them.
                    if (!_isVolumeInitialized)
                    {
                        calculateVolume();
                    }
                    return _volume;
                }
            }
            [Browsable(false)]
            public double Volume8cmDbh
            {
                get
                {
                    if (!_isVolumeInitialized)
                    {
                        calculateVolume();
                    }
                    return _volume8cmDbh;
                }
            }
            [Browsable(false)]
            public double VolumeOverstorey
            {
                get
                {
                    if (!_isVolumeInitialized)
                    {
                        calculateVolume();
                    }
                    return _volumeOverstorey;
                }
            }
            [Browsable(false)]
            public double VolumeRetention
            {
                get
                {
                    if (!_isVolumeInitialized)
                    {
                        calculateVolume();
                    }
                    return _volumeRetention;
                }
            }

            [Browsable(false)]
            public double VolumeExclOverstorey
            {
                get
                {
                    if (!_isVolumeInitialized)
                    {
                        calculateVolume();
                    }
                    // The understorey volume is derived from two values, so it stays consistent
                    // with Volume.
                    return _volume - _volumeOverstorey;
                }
            }
            /// <summary>
            /// Basal area weighted average age of both understorey, overstorey and saplings bearing trees, unit years
            /// </summary>
            public double MeanAgeTotal { get; private set; }
            /// <summary>
            /// Basal area weighted average age of understorey and overstorey trees, but not saplings, unit years
            /// </summary>            
            [Browsable(false)]
            public double MeanAgeTotalExclSaplings { get; private set; }
            /// <summary>
            /// Basal area weighted average age of overstorey trees, not understorey trees or saplings, unit years
            /// </summary>            
            [Browsable(false)]
            public double MeanAgeTotalOverstorey { get; private set; }
            /// <summary>
            /// Basal area weighted average age of understorey trees, not overstorey trees, unit years
            /// </summary>            
            [Browsable(true)]
            public double MeanAgeTotalExclOverstorey { get; private set; }
            /// <summary>
            /// Basal area weighted average age at breast height of both understorey, overstorey and saplings, unit years
            /// </summary>
            [Browsable(false)]
            [DbObjectLegacyNames("MeanAge")]
            public double MeanAgeBH { get; private set; }
            /// <summary>
            /// Basal area weighted average age at breast height of understorey trees, not overstorey trees, unit years
            /// </summary>
            [Browsable(false)]
            [DbObjectLegacyNames("MeanAgeExclOverstorey")]
            public double MeanAgeBHExclOverstorey { get; private set; }

            public SpeciesCollection SpeciesBasalArea { get; private set; }
            [Browsable(false)]
            public SpeciesCollection SpeciesBasalAreaExclOverstorey { get; private set; }

            public SpeciesCollection SpeciesVolume
            {
                get
                {
                    if (!_isVolumeInitialized)
                    {
                        calculateVolume();
                    }
                    return _speciesVolume;
                }
            }

            public SpeciesCollection SpeciesMeanHeightExclOverstorey { get; private set; }
            public SpeciesCollection SpeciesMeanHeightOverstorey { get; private set; }

            [Browsable(false)]
            public SpeciesCollection SpeciesVolumeExclOverstorey
            {
                get
                {
                    if (!_isVolumeInitialized)
                    {
                        calculateVolume();
                    }
                    return _speciesVolumeExclOverstorey;
                }
            }

            public SpeciesCollection SpeciesNoOfStems { get; private set; }
            [Browsable(false)]
            public SpeciesCollection SpeciesNoOfStemsSaplings { get; private set; }
            [Browsable(false)]
            public SpeciesCollection SpeciesNoOfStemsOverstorey { get; private set; }
            [Browsable(false)]
            public SpeciesCollection SpeciesNoOfStemsMainSaplings { get; private set; }
            [Browsable(false)]
            public SpeciesCollection SpeciesDistributionExclOverstorey { get; private set; }
            [Browsable(false)]
            public SpeciesCollection SpeciesDistributionInclOverstorey { get; private set; }
            [Browsable(false)]
            public SpeciesCollection SpeciesMeanAgeOverstorey { get; private set; }
            [Browsable(false)]
            public SpeciesCollection SpeciesMeanAgeExclOverstorey { get; private set; }



            private void calculateVolume()
            {
                this._volume = 0;
                _volumeOverstorey = 0;
                _volumeRetention = 0;
                _volume8cmDbh = 0;
                _speciesVolume.Clear();
                _speciesVolumeExclOverstorey.Clear();

                // Uses the same category filter as the constructor. Removed and invalid trees are
                // left out.
                foreach (Tree node in
                    from t in _collection
                    where (int)(_before ? t.TreeCategoryArray[_period] : t.TreeCategoryResidualArray[_period]) < (int)TreeCategoryType.RemovedTree
                    select t)
                {

                    float stems = _before ?
                        node.StemsArray[_period] :
                        node.StemsResidualArray[_period];

                    if (stems > 0)
                    {
                        // Raw sums are per-tree volume times stems. The expansion factor is
                        // applied once, after the loop.
                        double vol = stems * node.VolumeArray[_period];
                        this._volume += vol;
                        this._speciesVolume[node.SpeciesGroup] = this._speciesVolume[node.SpeciesGroup] + vol;

                        if (node.IsTypeOf(TreeType.Retained, _period, _before))
                        {
                            _volumeRetention += vol;
                        }

                        if (node.IsTypeOf(TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree, _period, _before))
                        {
                            _volumeOverstorey += vol;
                        }
                        else
                        {
                            this._speciesVolumeExclOverstorey[node.SpeciesGroup] = this._speciesVolumeExclOverstorey[node.SpeciesGroup] + vol;
                        }

                        if (node.DiameterArray[_period] >= 8)
                        {
                            _volume8cmDbh += vol;
                        }
                    }
                }

                // Negative tree volumes would make the total negative. That case throws before any
                // scaling.
                if (this._volume < 0)
                {
                    throw new HeurekaModelErrorException("Volume must be >=0");
                }

                // For example, a raw sum of 50,000 with expansion factor 2 gives 100 after the
                // 0.001 scaling.
                double stemFactor = _collection._PredictionUnit.TreeExpansionFactor * 0.001; //dm³/ha -> m³/ha
                this._volume *= stemFactor;
                this._volume8cmDbh *= stemFactor;
                this._volumeOverstorey *= stemFactor;
                this._volumeRetention *= stemFactor;
                this._speciesVolume *= stemFactor;
                this._speciesVolumeExclOverstorey *= stemFactor;
                // Set last, so an exception above leaves the flag false and the next access tries
                // again.
                _isVolumeInitialized = true;
            }
        }

        public enum SortType
        {
            Before,
            After,
            AgeStand
        }

        #region Inner collection trees

        /// <summary>
        /// A window over the parent's array, with no array of its own. Its contents change whenever
        /// the parent sorts or changes boundaries. Only reads are supported; the members that would
        /// change the list throw.
        /// </summary>
        public class InnerTreeCollection : IList<Tree>, ICollection<Tree>, IEnumerable<Tree>, IEnumerable
        {
            TreeCollection _col;
            int _offset;
            int _count;

            #region Properties

            public PredictionUnit PredictionUnit
            {
                get
                {
                    return _col.PredictionUnit;
                }
            }

            public Tree this[int index]
            {
                get
                {
                    // The index is relative to the window and is not checked against Count, so an
                    // out-of-range index reads the neighbouring segment or past the end.
                    return _col._list[index + _offset];
                }
                set
                {
                    throw new Exception("The method or operation is not implemented.");
                }
            }            
            #endregion

            #region Constructor

            internal InnerTreeCollection(TreeCollection col, int offset, int count)
            {
                _col = col;
                _offset = offset;
                _count = count;
            }           

            internal InnerTreeCollection Clone(TreeCollection col)
            {
                // The copy keeps the same offset and count but reads from the given collection's
                // array.
                InnerTreeCollection clone = (InnerTreeCollection)MemberwiseClone();
                clone._col = col;
                return clone;
            }
            #endregion

            #region Methods

            public int Count
            {
                get { return _count; }
            }

            public bool Exists(TreeType treeType, bool before)
            {                
                return this.Any((tree) =>
                    tree.IsTypeOf(treeType, before) && tree.StemsResidual > 0);
            }

            public bool Exists(TreeOrigin treeOrigin)
            {
                return this.Any((tree) =>
                    (tree.TreeOrigin & treeOrigin) > 0 &&
                    tree.StemsResidual > 0);
            }

            /// <summary>
            /// Sets crop tree probability from the residual value.
            /// </summary>
            public void SetCropTreeProbabilityFromResidualValue()
            {
                foreach (Tree t in this)
                {
                    // Applies to every tree in this window only.
                    t.CropTreeProbablity = t.CropTreeProbablityResidual;
                }
            }

            /// <summary>
            /// Called only by the parent, which keeps offset plus count within its own count.
            /// </summary>
            internal void changeList(int offset, int count)
            {
                _offset = offset;
                _count = count;
            }
            #endregion

            #region IEnumerable<Tree> Members

            public IEnumerator<Tree> GetEnumerator()
            {
                return new InnerTreeCollectionEnumerator(this);
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion

            #region IList<Tree> Members

            public int IndexOf(Tree item)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public void Insert(int index, Tree item)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public void RemoveAt(int index)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            #endregion

            #region ICollection<Tree> Members

            public void Add(Tree item)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public void Clear()
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public bool Contains(Tree item)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            public void CopyTo(Tree[] array, int arrayIndex)
            {
                for (int i = 0; i < _count; i++)
                {
                    array[i + arrayIndex] = this[i];
                }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public bool Remove(Tree item)
            {
                throw new Exception("The method or operation is not implemented.");
            }
            #endregion

            private class InnerTreeCollectionEnumerator : IEnumerator<Tree>
            {
                int _currIndex;
                InnerTreeCollection _col;


                public InnerTreeCollectionEnumerator(InnerTreeCollection col)
                {
                    _currIndex = -1;
                    _col = col;
                }

                #region IEnumerator Members

                object System.Collections.IEnumerator.Current
                {
                    get { return Current; }
                }

                /// <summary>
                /// The bound is the window's current Count, so a re-sort during enumeration can
                /// change which trees are returned. No version check is made.
                /// </summary>
                public bool MoveNext()
                {
                    _currIndex++;
                    if (_currIndex >= _col.Count)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }

                public void Reset()
                {
                    _currIndex = -1;
                }
                #endregion

                #region IDisposable Members

                public void Dispose()
                {
                    //nothing to dispose, no resources acquired
                }

                #endregion

                #region IEnumerator<Tree> Members

                public Tree Current
                {
                    get { return _col[_currIndex]; }
                }

                #endregion
            }
        }

        #endregion

        #region Enumerator

        /// <summary>
        /// Enumerates the first Count entries by index. Adding or removing trees during enumeration
        /// shifts the positions of later trees and does not throw.
        /// </summary>
        class TreeCollectionEnumerator : IEnumerator<Tree>
        {
            int _currIndex;
            TreeCollection _col;


            public TreeCollectionEnumerator(TreeCollection col)
            {
                _currIndex = -1;
                _col = col;
            }

            #region IEnumerator Members

            public object Current
            {
                get { return _col[_currIndex]; }
            }

            public bool MoveNext()
            {
                _currIndex++;
                if (_currIndex >= _col.Count)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            public void Reset()
            {
                _currIndex = -1;
            }
            #endregion

            #region IEnumerator<Tree> Members

            Tree IEnumerator<Tree>.Current
            {
                get { return _col[_currIndex]; }
            }
            #endregion

            #region IDisposable Members

            public void Dispose()
            {

            }
            #endregion
        }

        #endregion
    }
}
