/*
 * Models a stratification of one stand register. It holds a dataset row of sampling settings, an
 * ordered list of domains whose contingency table cells map to strata, and two contingency tables
 * for plot count and plot radius. Stands come from the forest service for the register id. Each
 * stand goes to the first non-default domain whose condition it meets, or else to the default
 * domain. Stratum totals and variances then roll up into a combined total and expected standard
 * error. A loaded stratification fills its domains, strata and stands lazily through
 * fillStratification; allocation, stand sampling and sample tree generation then run stratum by
 * stratum, and Save or Delete write the dataset back through the db object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Services;

using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
   /// <summary>
   /// Passes itself as owner to every contingency table it creates or loads. Edits mark the
   /// inherited Changed flag and raise NotifyPropertyChanged.
   /// </summary>
   public class Stratification : UndoablePropertyChangedBase, IContingencyTableOwner
   {
      /// <summary>
      /// Null until loadStands runs; after loadStands it is an empty collection rather than null
      /// when no stands are found.
      /// </summary>
      private ReadOnlyCollection<StandObjectData> _stands = null;
      private StratificationDb _db;
      private StratificationDataSet _dataSet;
      private StratificationDataSet.StratificationRow _row;
      private ContingencyTable _noOfPlotsPerStandTable = null;
      private ContingencyTable _plotRadiusTable = null;
      /// <summary>
      /// Flat list of the strata of all domains; each domain also keeps its own StrataList, and
      /// AddStratum keeps the two in step.
      /// </summary>
      private List<Stratum> _strata = new List<Stratum>();
      /// <summary>
      /// Ordered by priority: index i holds PriorityNo i + 1. Outside dataset loading, non-default
      /// domains are inserted before the last entry, so the default domain stays at the end.
      /// </summary>
      private ExtendedBindingList<StratificationDomain> _domains = new ExtendedBindingList<StratificationDomain>(false);
      private ResultProperty _allocationVariable;
      /// <summary>
      /// The three combined values below are NaN whenever any stratum reports NaN; see
      /// calculateTotalAndStandardError.
      /// </summary>
      private double _expectedSE;
      private double _total;
      private double _sumVariance;
      /// <summary>
      /// True once domains, strata and stands are filled. Loaded stratifications start false and
      /// are filled on first access.
      /// </summary>
      private bool _intialized = false;
      /// <summary>
      /// While true, addDomain appends domains in dataset order instead of inserting them before
      /// the last entry.
      /// </summary>
      private bool _loadingDomainList = false;
      /// <summary>
      /// Kept only in memory on this object; LoadStratification sets it from its argument.
      /// </summary>
      private bool _locked = false;

      /// <summary>
      /// Static initializers run in textual order, so _store exists before
      /// createRecentPropertiesList reads from it. Both are shared by every instance.
      /// </summary>
      private static readonly ConfigurationStore _store = createStore();
      private static ResultPropertyCollection _recentProperties = createRecentPropertiesList();

      private EventHandler _generateSampleTreeParametersCompleted;

      public enum AllocationMode
      {
         Proportional,
         Optimal
      }

      /// <summary>
      /// Returns null unless the dataset for the guid holds exactly one stratification row. It
      /// builds in non-new mode, so only the contingency tables are read now and the rest waits for
      /// fillStratification.
      /// </summary>
      internal static Stratification LoadStratification(StratificationDb db, Guid stratificationGuid, bool locked)
      {
         StratificationDataSet dataSet = db.CreateDataSet(stratificationGuid);
         
         if (dataSet.Stratification.Rows.Count != 1)
            return null;

         StratificationDataSet.StratificationRow row = dataSet.Stratification[0];
         Stratification stratification = new Stratification(db, dataSet, row, false);
         stratification._locked = locked;

         return stratification;
      }

      /// <summary>
      /// An unknown provider is rejected with the same ArgumentNullException as a null db. The row
      /// gets fixed defaults, and the constructor's new-stratification path then adds the default
      /// domain and tables and loads stands.
      /// </summary>
      public static Stratification NewStratification(DBInfo db, string userName)
      {      
         if (db == null || db.Provider == DbProvider.Unknown)
            throw new ArgumentNullException("db");

         StratificationDataSet dataSet = new StratificationDataSet();
         StratificationDataSet.StratificationRow row = dataSet.Stratification.NewStratificationRow();
         row.StratificationGUID = Guid.NewGuid();
         row.Description = string.Empty;

         DateTime now = DateTime.Now;
         row.CreatedDate = now;
         row.CreatedBy = userName;
         row.ModifiedDate = now;
         row.ModifiedBy = userName;
         row.MaxAreaProportion = 10;
         row.P1 = 0;
         row.P3 = 2;
         row.AvgSampleTreesOnPlot = 2;
         row.PlantPlotRadius = 3;
         row.StandardErrorPropertyName = "Volume";
         row.StandardErrorSpecies = string.Empty;
         dataSet.Stratification.AddStratificationRow(row);

         return new Stratification(new StratificationDb(db), dataSet, row, true);
      }

      /// <summary>
      /// Takes the first row of the given dataset, so the dataset must hold at least one
      /// stratification row. Creation and modification fields are stamped with the current user and
      /// time.
      /// </summary>
      public static Stratification NewStratificationFromLoadedDataset(
         DBInfo db, StratificationDataSet ds)
      {
         StratificationDataSet.StratificationRow row = 
            (StratificationDataSet.StratificationRow)ds.Stratification.Rows[0];
         
         // Reset creation and modification values
         DateTime now = DateTime.Now;
         row.CreatedDate = now;
         row.CreatedBy = Environment.UserName;
         row.ModifiedDate = now;
         row.ModifiedBy = Environment.UserName;
         
         return new Stratification(new StratificationDb(db), ds, row, false);
      }

      /// <summary>
      /// The allocation variable is rebuilt from the property name and species string stored on the
      /// row, which AllocationVariable's setter writes.
      /// </summary>
      private Stratification(StratificationDb db, StratificationDataSet dataSet, 
         StratificationDataSet.StratificationRow row, bool newStratification)
      {
         _db = db;
         _dataSet = dataSet;
         _row = row;

         _allocationVariable = 
            ResultProperty.CreateResultProperty(typeof(StandObjectData), 
               row.StandardErrorPropertyName, 
               ResultProperty.FromSpeciesString(row.StandardErrorSpecies));

         // The default domain is created before loadStands because assignStandsToDomains throws
         // when no default domain exists.
         if (newStratification)
         {
            _intialized = true;

            createDefaultDomain();
            createDefaultNoOfPlotsTable();
            createDefaultPlotRadiusTable();
            loadStands(false);
         }
         else
         {
            _noOfPlotsPerStandTable = ContingencyTable.LoadContingencyTable(
               this, this, _row.ContingencyTableRowByFK_NoOfPlots);
            _plotRadiusTable = ContingencyTable.LoadContingencyTable(
               this, this, _row.ContingencyTableRowByFK_PlotRadius);
            // A null radius on a loaded row gets the same default of 3 that NewStratification
            // writes.
            if (_row.IsPlantPlotRadiusNull())
            {
               _row.PlantPlotRadius = 3;
            }

            // Domains, stands and strata are handled by the fillStratification method

            _intialized = false;
         }
      }

      /// <summary>
      /// Rejects null, a result property without PropertyInfo, or one declared on any type other
      /// than StandObjectData; the AllocationVariable setter calls this before any change.
      /// </summary>
      internal static void ValidateStratificationProperty(ResultProperty property)
      {
         if (property == null)
         {
            throw new ArgumentNullException("property");
         }

         if (property.Property == null)
         {
            throw new ArgumentException("property info must be assigned to the result property", "property");
         }

         if (property.Property.DeclaringType != typeof(StandObjectData))
         {
            throw new ArgumentException(
               "Declaring type of the result property must be StandObjectData", "property");
         }
      }
      
      
      #region Properties

      public bool IsChanged()
      {
         return Changed;
      }

      /// <summary>
      /// Getters here check the row state because ADO.NET throws when current values of a deleted
      /// row are read; such rows yield neutral values instead. The setter ignores an equal value
      /// and rejects anything below 1.
      /// </summary>
      public int AvgSampleTreesOnPlot
      {
         get
         {
				if(_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
					return 0;
            
            return _row.AvgSampleTreesOnPlot;
         }
         set
         {
            if (value != _row.AvgSampleTreesOnPlot)
            {
               if (value < 1)
               {
                  throw new ArgumentOutOfRangeException("Average number of sample trees on plot must be a positive number");
               }
               
               _row.AvgSampleTreesOnPlot = value;
               NotifyPropertyChanged("AvgSampleTreesOnPlot");
               Changed = true;
            }
         }
      }

      /// <summary>
      /// Deleted and detached rows report a marker text instead of the stored description. The
      /// setter rejects a null or empty value.
      /// </summary>
      public string Description
      {
         get
         {
				if(_row.RowState == DataRowState.Deleted)
					return "Deleted";
				if(_row.RowState == DataRowState.Detached)
					return "Detached";

            return _row.Description;
         }
         set
         {
            if (value != _row.Description)
            {
               if (value == null || value.Length == 0)
               {
                  throw new ArgumentOutOfRangeException("Description cannot be empty");
               }

               _row.Description = value;
               NotifyPropertyChanged("Description");
               Changed = true;
            }
         }
      }

      /// <summary>
      /// No range check is made on P1 or P3. A deleted or detached row reads as NaN.
      /// </summary>
      public double P1
      {
         get
         {
				if(_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
					return double.NaN;
            
            return _row.P1;
         }
         set
         {
            if (value != _row.P1)
            {
               _row.P1 = value;
               NotifyPropertyChanged("P1");
               Changed = true;
            }
         }
      }

      public double P3
      {
         get
         {
				if(_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
					return double.NaN;
            
            return _row.P3;
         }
         set
         {
            if (value != _row.P3)
            {
               _row.P3 = value;
               NotifyPropertyChanged("P3");
               Changed = true;
            }
         }
      }
      
      public double PlantPlotRadius
      {
         get
         {
				if(_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
					return double.NaN;
            
            return _row.PlantPlotRadius;
         }
         set
         {
            if(value != _row.PlantPlotRadius)
            {
               _row.PlantPlotRadius = value;
               NotifyPropertyChanged("PlantPlotRadius");
               Changed = true;
            }
         }
      }

      /// <summary>
      /// The setter compares against the getter, so switching between null and a number counts as a
      /// change. Null is stored as a database null on the row.
      /// </summary>
      public int? RandomSeed
      {
         get
         {
				if(_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
					return null;

				if (_row.IsRandomSeedNull())
               return null;
            else
               return _row.RandomSeed;
         }
         set
         {
            int? oldValue = this.RandomSeed;

            if (value != oldValue)
            {
               if (value == null)
               {
                  _row.SetRandomSeedNull();
               }
               else
               {
                  _row.RandomSeed = value.Value;
               }
               
               NotifyPropertyChanged("RandomSeed");
               Changed = true;
            }
         }
      }

      /// <summary>
      /// After writing, every stratum recomputes its total and variance and the combined values are
      /// rebuilt, so handlers of the notification already see updated Total and
      /// ExpectedStandardError.
      /// </summary>
      public int? DesiredTotalNoOfSamples
      {
         get
         {
				if(_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
					return null;

				if (_row.IsDesiredTotalNoOfSamplesNull())
               return null;
            else
               return _row.DesiredTotalNoOfSamples;
         }
         set
         {
            int? oldValue = this.DesiredTotalNoOfSamples;

            if (value != oldValue)
            {
               if (value == null)
               {
                  _row.SetDesiredTotalNoOfSamplesNull();
               }
               else
               {
                  _row.DesiredTotalNoOfSamples = value.Value;
               }
               updateStrataTotals();
               calculateTotalAndStandardError();
               NotifyPropertyChanged("DesiredTotalNoOfSamples");
               Changed = true;
            }
         }
      }
      
      /// <summary>
      /// Rejects values below 1; each stratum re-evaluates its area proportions against the new
      /// limit before the notification is raised.
      /// </summary>
      public int MaxAreaProportion
      {
         get
         {
				if(_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
					return 0;
            
            return _row.MaxAreaProportion;
         }
         set
         {
            if (value != _row.MaxAreaProportion)
            {
               if (value < 1)
               {
                  throw new ArgumentOutOfRangeException(
                     "Max area proportion must be a positive number");
               }
               
               _row.MaxAreaProportion = value;
               foreach (Stratum stratum in _strata)
               {
                  stratum.evaluateAreaProportions();
               }

               NotifyPropertyChanged("MaxAreaProportion");
               Changed = true;
            }
         }
      }

      /// <summary>
      /// fillStratification runs first so a lazily loaded stratification has its domains and strata
      /// in place. loadStands then queries the new register and reassigns every stand.
      /// </summary>
      public int? StandRegisterId
      {
         get
         {
				if(_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
					return null;

				if (_row.IsStandRegisterIdNull())
               return null;
            else
               return _row.StandRegisterId;
         }
         set
         {
            int? oldValue = this.StandRegisterId;

            if (value != oldValue)
            {
               fillStratification();
               
               if (value == null)
               {
                  _row.SetStandRegisterIdNull();
               }
               else
               {
                  _row.StandRegisterId = value.Value;
               }

               loadStands(false);
               
               NotifyPropertyChanged("StandRegisterId");
               Changed = true;
            }
         }
      }

      /// <summary>
      /// Changing the lock marks the stratification changed even though the flag is not written to
      /// the row here.
      /// </summary>
      public bool Locked
      {
         get
         {
            return _locked;
         }

         set
         {
            if (value != _locked)
            {
               _locked = value;

               NotifyPropertyChanged("Locked");
               Changed = true;
            }
         }
      }

      public ContingencyTable PlotRadiusTable
      {
         get
         {
            return _plotRadiusTable;
         }
      }

      /// <summary>
      /// First access on a loaded stratification triggers the lazy fill.
      /// </summary>
      public ReadOnlyCollection<StandObjectData> Stands
      {
         get
         {
            if (!_intialized)
               fillStratification();

            return _stands;
         }
      }

      #endregion Properties


      #region StratificationDomain methods

      /// <summary>
      /// The new domain is bound to this stratification but not yet listed; AddStratificationDomain
      /// adds it.
      /// </summary>
      public StratificationDomain NewStratificationDomain()
      {
         return new StratificationDomain(this, false);
      }

      /// <summary>
      /// Default domains are refused because the constructor or the dataset supplies the only one.
      /// Stands are reassigned afterwards because the new domain may capture stands that other
      /// domains held.
      /// </summary>
      public void AddStratificationDomain(StratificationDomain domain)
      {
         if (domain == null)
         {
            throw new ArgumentNullException("domain");
         }

         if (domain.IsDefault)
         {
            throw new ArgumentException("new default domain cannot be added");
         }

         addDomain(domain);
         assignStandsToDomains(false);
      }

      /// <summary>
      /// A domain already in the list is ignored. Example with [A, Default]: adding B inserts at
      /// index 1, giving [A, B, Default], and renumbering from index 1 gives B = 2 and Default = 3.
      /// </summary>
      private void addDomain(StratificationDomain domain)
      {
         if (!_domains.Contains(domain))
         {
            try
            {
               // AllowNew is opened only for this insert and reset in finally even if an exception
               // occurs.
               _domains.AllowNew = true;
               domain.addRowToDataset();
               int insertIndex = 0;
               if (_loadingDomainList || _domains.Count == 0 || domain.IsDefault)
               {
                  _domains.Add(domain);
                  insertIndex = _domains.Count - 1;
               }
               else
               {
                  insertIndex = _domains.Count - 1;
                  _domains.Insert(insertIndex, domain);
               }
               updateStratificationDomainPriority(insertIndex);

               domain.PropertyChanged += new PropertyChangedEventHandler(domain_PropertyChanged);

               // Add stratum if any; the stratums are removed from the list when strata is added
               List<Stratum> strata = new List<Stratum>(domain.StrataList);
               foreach (Stratum stratum in strata)
               {
                  AddStratum(stratum);
               }
            }
            finally
            {
               _domains.AllowNew = false;
            }
         }
      }

      /// <summary>
      /// The checks are independent, so one event can match several branches. A Conditions change
      /// on a domain reassigns stands and reports Domains, because condition order decides which
      /// domain a stand joins.
      /// </summary>
      void domain_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (sender is Cell && e.PropertyName == "Stratum")
         {
            NotifyPropertyChanged(sender, e);
            StrataChanged();
         }

         if (sender is ContingencyTable)
         {
            NotifyPropertyChanged(sender, e);
         }

         if (sender is Stratum)
         {
            StrataChanged();
         }

         if (sender is StratificationDomain && e.PropertyName == "Conditions")
         {
            assignStandsToDomains(false);
            NotifyPropertyChanged(this, new PropertyChangedEventArgs("Domains"));
         }
      }

      /// <summary>
      /// A domain not in the list is ignored without error.
      /// </summary>
      public void RemoveStratificationDomain(StratificationDomain domain)
      {
         if (domain == null)
         {
            throw new ArgumentNullException("domain");
         }

         if (domain.IsDefault)
         {
            throw new InvalidOperationException("Default domain cannot be deleted");
         }


         if (_domains.Contains(domain))
         {
            removeDomain(domain);
            assignStandsToDomains(false);
         }
      }

      /// <summary>
      /// The index is taken before removal so renumbering starts where the gap is. Example:
      /// removing A from [A, B, Default] gives [B, Default] with priorities 1 and 2. The domain's
      /// strata leave the flat list and its handler is detached.
      /// </summary>
      private void removeDomain(StratificationDomain domain)
      {
         try
         {
            _domains.AllowRemove = true;

            int priorityNo = _domains.IndexOf(domain);
            _domains.Remove(domain);

            List<Stratum> strata = new List<Stratum>(domain.StrataList);
            foreach (Stratum stratum in strata)
            {
               RemoveStratum(stratum);
            }

            domain.removeRowFromDataset();
            updateStratificationDomainPriority(priorityNo);
            domain.PropertyChanged -= 
               new PropertyChangedEventHandler(domain_PropertyChanged);
         }
         finally
         {
            _domains.AllowRemove = false;
         }
      }

      /// <summary>
      /// Removes and reinserts one slot earlier. Example: moving B in [A, B, Default] gives [B, A,
      /// Default] with priorities renumbered from index 0. Stands are reassigned because the first
      /// matching domain wins.
      /// </summary>
      public void MoveStratificationDomainUp(StratificationDomain domain)
      {
         if (!IsMoveStratificationDomainUpAllowed(domain))
         {
            throw new InvalidOperationException("Domain cannot be moved up");
         }

         int priorityNo = _domains.IndexOf(domain);

         _domains.AllowRemove = true;
         _domains.RemoveAt(priorityNo);
         _domains.AllowRemove = false;

         _domains.AllowNew = true;
         _domains.Insert(priorityNo - 1, domain);
         _domains.AllowNew = false;
         updateStratificationDomainPriority(priorityNo - 1);

         assignStandsToDomains(false);
      }

      /// <summary>
      /// Renumbering starts at the old index, which now holds the domain that moved up into the
      /// freed slot.
      /// </summary>
      public void MoveStratificationDomainDown(StratificationDomain domain)
      {
         if (!IsMoveStratificationDomainDownAllowed(domain))
         {
            throw new InvalidOperationException("Domain cannot be moved down");
         }

         int priorityNo = _domains.IndexOf(domain);

         _domains.AllowRemove = true;
         _domains.RemoveAt(priorityNo);
         _domains.AllowRemove = false;

         _domains.AllowNew = true;
         _domains.Insert(priorityNo + 1, domain);
         _domains.AllowNew = false;
         updateStratificationDomainPriority(priorityNo);

         assignStandsToDomains(false);
      }

      /// <summary>
      /// Only non-default domains above the first slot may move up; a domain not in the list gets
      /// index -1 and is refused.
      /// </summary>
      public bool IsMoveStratificationDomainUpAllowed(StratificationDomain domain)
      {
         if (domain.IsDefault)
         {
            return false;
         }

         int priorityNo = _domains.IndexOf(domain);

         return priorityNo > 0;
      }

      /// <summary>
      /// A domain cannot move past the last slot or below the default domain, which keeps the
      /// default domain last.
      /// </summary>
      public bool IsMoveStratificationDomainDownAllowed(StratificationDomain domain)
      {
         if (domain.IsDefault)
         {
            return false;
         }

         int priorityNo = _domains.IndexOf(domain);

         return priorityNo < _domains.Count - 1 && !_domains[priorityNo + 1].IsDefault;
      }

      /// <summary>
      /// PriorityNo is one-based; only entries from the given index onward are rewritten.
      /// </summary>
      private void updateStratificationDomainPriority(int insertIndex)
      {
         // All domains from the insert index get a new priority no
         for (int i = insertIndex; i < _domains.Count; i++)
         {
            _domains[i].PriorityNo = i + 1;
         }
      }

      #endregion StratificationDomain methods


      #region Total and standard error methods

      private void updateStrataTotals()
      {
         foreach (Stratum stratum in _strata)
         {
            stratum.calculateTotalAndVariance();
         }
      }

      /// <summary>
      /// Results are reset to NaN first, and one NaN stratum leaves all three at NaN. The expected
      /// standard error is the root of the summed squared stratum errors; for errors 3 and 4 it is
      /// sqrt(9 + 16) = 5. An empty strata list yields zeros.
      /// </summary>
      private void calculateTotalAndStandardError()
      {
         _expectedSE = double.NaN;
         _total = double.NaN;
         _sumVariance = double.NaN;

         double sumVariance = 0.0;
         double total = 0.0;
         double totalVariance = 0;
         foreach (Stratum s in _strata)
         {
            if (double.IsNaN(s.ExpectedStandardError) || double.IsNaN(s.Total) || double.IsNaN(s.Variance))
            {
               return;
            }

            total += s.Total;
            sumVariance += Math.Pow(s.ExpectedStandardError, 2);
            totalVariance += s.Variance;
         }

         _total = total;
         _expectedSE = Math.Sqrt(sumVariance);
         _sumVariance = totalVariance;
      }

      /// <summary>
      /// Every stratum is reset to null first, so without a desired total all strata end
      /// unallocated.
      /// </summary>
      public void AllocateNoOfSampleStandsPerStratum(AllocationMode allocationMode)
      {
         _strata.ForEach(s => s.DesiredNoOfSamples = null);

         if (!DesiredTotalNoOfSamples.HasValue)
            return;

         if (allocationMode == AllocationMode.Optimal)
         {
            allocateNoOfSampleStandsOptimal();
            return;
         }

         allocateNoOfSampleStandsProportional();
         return;
      }

      /// <summary>
      /// Sorting puts larger totals first and places strata with a NaN total early, so the minimum
      /// pass and the round-robin top-up favour big strata.
      /// </summary>
      private void allocateNoOfSampleStandsProportional()
      {
         int standsToAllocatePerStratum = DesiredTotalNoOfSamples.Value;
         List<Stratum> sortedStrata = new List<Stratum>(_strata);

         sortedStrata.Sort(delegate (Stratum s, Stratum t)
         {
            if (!s.Total.Equals(t.Total))
            {
              if (double.IsNaN(s.Total) || !(s.Total < t.Total))
               return -1;
              else
               return 1;
            }
            return 0;
         });

         // Allocate min value
         int allocatedTotal = 0;
         // Each stratum with stands gets one sample while budget remains. Once the budget is used
         // up the method returns, strata not yet visited stay null and the proportional pass is
         // skipped.
         foreach (Stratum stratum in sortedStrata)
         {
            stratum.DesiredNoOfSamples = 0;

            if (standsToAllocatePerStratum > 0 && 
               stratum.Stands.Count > stratum.DesiredNoOfSamples)
            {
               stratum.DesiredNoOfSamples = 1;
               allocatedTotal++;
               standsToAllocatePerStratum--;
            }

            if (standsToAllocatePerStratum <= 0)
               return;
         }

         // Allocate the rest
         foreach (Stratum stratum in sortedStrata)
         {
            // Strata with a NaN total, or a combined total that is NaN or zero, get no share here.
            if (double.IsNaN(stratum.Total) || double.IsNaN(Total) || Total < double.Epsilon)
               continue;

            // The remaining budget is split by share of the combined total. Example: 10 samples,
            // totals 600, 300 and 100: the minimum pass gives 1 each and leaves 7; round(4.2) = 4,
            // round(2.1) = 2, round(0.7) = 1, ending at 5, 3, 2.
            int stratumNewValue = (int)Math.Round(
               standsToAllocatePerStratum * (stratum.Total / Total));

            // Add remaining
            int lastVal = stratum.DesiredNoOfSamples.Value;
            stratum.DesiredNoOfSamples += stratumNewValue;
            int diff = stratum.DesiredNoOfSamples.Value - lastVal;
            allocatedTotal += diff;
         }

         // Rounding can overshoot or undershoot the desired total. Excess is trimmed from the
         // smallest strata, then any shortfall is filled from the largest.
         allocatedTotal = removeExtraAllocated(sortedStrata, allocatedTotal);
         allocatedTotal = addMissingAllocated(sortedStrata, allocatedTotal);
      }
      /// <summary>
      /// Adds one sample at a time round-robin from the first stratum, skipping strata whose
      /// desired count already equals their stand count. Only strata that received samples are
      /// written back.
      /// </summary>
      private int addMissingAllocated(List<Stratum> sortedStrata, int allocatedTotal)
      {
         // Get desired no of samples in each stratum
         int[] desiredNoOfSamplesPerStratum = new int[sortedStrata.Count];
         bool[] ok = new bool[sortedStrata.Count];
         for (int i = 0; i < sortedStrata.Count; i++)
         {
            desiredNoOfSamplesPerStratum[i] = sortedStrata[i].DesiredNoOfSamples.Value;
         }


         // Add samples to the strata that still have stands left to sample
         int index = 0;
         int stepsWithoutAllocation = 0;
         // Stops when the total is reached or a full cycle adds nothing, which happens when every
         // stratum is fully sampled. Example: desired 10, allocated 9, first stratum has 5 stands
         // and 5 samples, so the second stratum gets the extra one.
         while (allocatedTotal < DesiredTotalNoOfSamples.Value && stepsWithoutAllocation < sortedStrata.Count)
         {
            if (sortedStrata[index].Stands.Count > desiredNoOfSamplesPerStratum[index])
            {
               desiredNoOfSamplesPerStratum[index]++;
               ok[index] = true;
               allocatedTotal++;
               stepsWithoutAllocation = 0;
            }
            else
            {
               stepsWithoutAllocation++;
            }
            index = (index + 1) % sortedStrata.Count;
         }

         // Set stratum desired no of sample stands
         for (int i = 0; i < sortedStrata.Count; i++)
         {
            if (ok[i])
            {
               sortedStrata[i].DesiredNoOfSamples = desiredNoOfSamplesPerStratum[i];
            }
         }

         return allocatedTotal;

      }
      /// <summary>
      /// Walks backward from the last stratum, taking one sample from each stratum with a positive
      /// count and wrapping to the end. Example: desired 10, counts 5, 4, 3: the last drops to 2
      /// and the middle to 3. Only changed strata are written back.
      /// </summary>
      private int removeExtraAllocated(List<Stratum> sortedStrata, int allocatedTotal)
      {
         if (sortedStrata.Count == 0)
            return 0;

         // Get desired no of samples in each stratum
         int[] desiredNoOfSamplesPerStratum = new int[sortedStrata.Count];
         bool[] val = new bool[sortedStrata.Count];
         for (int i = 0; i < sortedStrata.Count; i++)
         {
            desiredNoOfSamplesPerStratum[i] = sortedStrata[i].DesiredNoOfSamples.Value;
         }

         // Remove samples while the allocated total is higher than desired
         int index = sortedStrata.Count - 1;
         while (allocatedTotal > DesiredTotalNoOfSamples.Value)
         {
            if (desiredNoOfSamplesPerStratum[index] > 0)
            {
               desiredNoOfSamplesPerStratum[index]--;
               val[index] = true;
               allocatedTotal--;
            }
            index--;
            if (index < 0)
            {
               index = sortedStrata.Count - 1;
            }
         }

         // Set stratum desired no of sample stands
         for (int i = 0; i < sortedStrata.Count; i++)
         {
            if (val[i])
            {
               sortedStrata[i].DesiredNoOfSamples = desiredNoOfSamplesPerStratum[i];
            }
         }

         return allocatedTotal;
      }

      /// <summary>
      /// Uses the same ordering as the proportional method, but shares follow each stratum's
      /// variance over SumVariance and no minimum of one sample is given.
      /// </summary>
      private void allocateNoOfSampleStandsOptimal()
      {
         int standsToAllocatePerStratum = DesiredTotalNoOfSamples.Value;
         List<Stratum> sortedStrata = new List<Stratum>(_strata);

         sortedStrata.Sort(delegate (Stratum s, Stratum t)
         {
            if (!s.Total.Equals(t.Total))
            {
               if (double.IsNaN(s.Total) || !(s.Total < t.Total))
                  return -1;
               else
                  return 1;
            }
            return 0;
         });

         // Allocate min value
         int allocatedTotal = 0;
         // All strata start at zero; strata with NaN variance keep zero unless the top-up adds to
         // them.
         foreach (Stratum stratum in sortedStrata)
         {
            stratum.DesiredNoOfSamples = 0;
         }

         // Allocate the rest
         foreach (Stratum stratum in sortedStrata)
         {
            if (double.IsNaN(stratum.Variance) || double.IsNaN(SumVariance) || SumVariance < double.Epsilon)
               continue;

            // Example: budget 10, variances 50, 30 and 20 with SumVariance 100 give 5, 3 and 2.
            int stratumNewValue = (int)Math.Round(
               standsToAllocatePerStratum * (stratum.Variance / SumVariance));

            // Add remaining
            stratum.DesiredNoOfSamples += stratumNewValue;
            allocatedTotal += stratumNewValue;
         }

         allocatedTotal = removeExtraAllocated(sortedStrata, allocatedTotal);
         allocatedTotal = addMissingAllocated(sortedStrata, allocatedTotal);
      }

      /// <summary>
      /// Reads _stands directly, so it does not trigger the lazy fill; an unfilled stratification
      /// has null stands and fails. The first stratum that refuses supplies the message.
      /// </summary>
      public bool IsSampleStandsPossible(out string message)
      {
         if (!this.DesiredTotalNoOfSamples.HasValue || 
            _stands == null || 
            this.DesiredTotalNoOfSamples.Value > _stands.Count)
         {
            int count = _stands == null ? 0 : _stands.Count;
            message = string.Format("Desired no of stands to sample must be set and less the number of stands in the register (currently {0})", count);
            return false;
         }
         foreach (Stratum stratum in _strata)
         {
            if (!stratum.IsSampleStandsPossible(out message))
            {
               return false;
            }
         }
         message = string.Empty;
         return true;
      }

      /// <summary>
      /// The preconditions are checked again before anything changes. Sampling runs between
      /// BeginInit and EndInit, with EndInit in finally so an exception cannot leave the object in
      /// init mode.
      /// </summary>
      public void SampleStands()
      {
         string message;
         if (!IsSampleStandsPossible(out message))
            throw new InvalidOperationException(message);

         List<Stratum> strata = new List<Stratum>(_strata);
         try
         {
            BeginInit();
            foreach (Stratum stratum in strata)
            {
               stratum.SampleStands();
            }
         }
         finally
         {
            EndInit();
         }
      }

      /// <summary>
      /// Internal event with explicit accessors over a private delegate field.
      /// </summary>
      internal event EventHandler GenerateSampleTreeParametersCompleted
      {
         add
         {
            _generateSampleTreeParametersCompleted += value;
         }
         remove
         {
            _generateSampleTreeParametersCompleted -= value;
         }
      }
      /// <summary>
      /// Raised only after every stratum has generated its parameters.
      /// </summary>
      private void onGenerateSampleTreeParametersCompleted()
      {
         if (_generateSampleTreeParametersCompleted != null)
            _generateSampleTreeParametersCompleted(this, EventArgs.Empty);
      }

      /// <summary>
      /// Stops at the first stratum that refuses and returns its message.
      /// </summary>
      public bool IsGenerateSampleTreeParametersPossible(out string message)
      {
         foreach (Stratum stratum in _strata)
         {
            if (!stratum.IsGenerateSampleTreeParametersPossible(out message))
            {
               return false;
            }
         }
         message = string.Empty;
         return true;
      }

      public void GenerateSampleTreeParameters()
      {
         string message;
         if (!IsGenerateSampleTreeParametersPossible(out message))
            throw new InvalidOperationException(message);

         foreach (Stratum stratum in _strata)
         {
            stratum.GenerateSampleTreeParameters();
         }

         onGenerateSampleTreeParametersCompleted();
      }

      /// <summary>
      /// Sums the non-null stratum counts. Comparing with a null desired total is false under
      /// lifted equality, so an unset total is never valid.
      /// </summary>
      public bool IsStrataDesiredNoOfSamplesValid()
      {
         int totalSum = 0;
         foreach (Stratum stratum in this.Strata)
         {
            if (stratum.DesiredNoOfSamples.HasValue)
               totalSum += stratum.DesiredNoOfSamples.Value;
         }

         return totalSum == this.DesiredTotalNoOfSamples;
      }

      /// <summary>
      /// Counts stands only in cells mapped to a stratum, across every domain, and compares with
      /// all loaded stands; unmapped cells leave the sum short.
      /// </summary>
      public bool IsEveryStandAssigned()
      {
         int sum = 0;
         foreach (StratificationDomain domain in Domains)
         {
            for (int i = 0; i < domain.Table.Row.Headers.Count; i++)
            {
               for (int j = 0; j < domain.Table.Column.Headers.Count; j++)
               {
                  if(domain.Table[i, j].Stratum != null)
                  {
                     sum += domain.Table[i, j].NoOfStands.HasValue ? domain.Table[i, j].NoOfStands.Value : 0;
                  }
               }
            }
         }
         return sum == this.Stands.Count;
      }

      #endregion Total and standard error methods


      #region Internal stratification methods

      /// <summary>
      /// Fills first so callers see every domain and stratum row in the dataset.
      /// </summary>
      internal StratificationDataSet DataSet
      {
         get
         {
            fillStratification();
            return _dataSet; 
         }
      }
      
      /// <summary>
      /// The flag is set before domains are added and stands loaded; those steps reach DomainList,
      /// which calls back here and returns early instead of recursing.
      /// </summary>
      private void fillStratification()
      {
         if(_intialized)
            return;

         _db.Fill(Guid, _dataSet);
         _intialized = true;

         // Domains are appended in the order the dataset returns their rows, keeping the stored
         // placement of the default domain.
         _loadingDomainList = true;
         foreach (StratificationDataSet.StratificationDomainRow domainRow in _row.GetStratificationDomainRows())
         { 
            StratificationDomain domain = new StratificationDomain(this, domainRow);
            addDomain(domain);
         }
         _loadingDomainList = false;

         // Passing true makes every stratum load its own stands before cells and domains are
         // updated.
         loadStands(true);
      }

      #endregion Internal stratification methods


      /// <summary>
      /// Builds one column per property, or one double column per property and species pair named
      /// "property species". Nullable types become their underlying type because DataColumn does
      /// not accept Nullable. Rows are filled in the same key order as the columns.
      /// </summary>
      public DataTable GetSampleStandsPreview()
      {
         Dictionary<PropertyInfo, List<SpeciesGroupCode>> properties = getProperties();

         // Create column header
         DataTable table = new DataTable();
         foreach (PropertyInfo p in properties.Keys)
         {
            Type type = HGeneric.ConvertNullableToUnderlyingType(p.PropertyType);
            if (properties[p].Count > 0)
            {
               foreach (SpeciesGroupCode spec in properties[p])
               {
                  table.Columns.Add(new DataColumn(p.Name + " " + spec.ToString(), typeof(double)));
               }
            }
            else
            {
               table.Columns.Add(new DataColumn(p.Name, type));
            }
         }

         // Add content - get all sample stands, loop through properties
         foreach (StratumStandObject stand in GetSampledStands())
         {
            DataRow row = table.NewRow();
            int i = 0;
            foreach (PropertyInfo p in properties.Keys)
            {
               if (properties[p].Count > 0)
               {
                  foreach (SpeciesGroupCode spec in properties[p])
                  {
                     row[i++] = stand.GetValue(p, spec);
                  }
               }
               else
               {
                  // Null values become DBNull so the row accepts them in typed columns.
                  object val = stand.GetValue(p, null);
                  if (val == null)
                     row[i++] = DBNull.Value;
                  else
                     row[i++] = val;
               }

            }

            table.Rows.Add(row);
         }

         return table;
      }

      /// <summary>
      /// Concatenates the sampled stands of each stratum in Strata order.
      /// </summary>
      public ReadOnlyCollection<StratumStandObject> GetSampledStands()
      {
         List<StratumStandObject> sampledStands = new List<StratumStandObject>();
         foreach (Stratum stratum in this.Strata)
         {
            foreach (StratumStandObject stand in stratum.SampledStands)
            {
               sampledStands.Add(stand);
            }
         }
         return new ReadOnlyCollection<StratumStandObject>(sampledStands);
      }

      /// <summary>
      /// Starts with fixed identification and stand columns, then adds properties from each
      /// domain's first condition group, each table axis and both plot tables, and ends with
      /// per-stand plot values plus P1 and P3. Add throws on a repeated key, so shared properties
      /// go through addPropertyToDictionary.
      /// </summary>
      private Dictionary<PropertyInfo, List<SpeciesGroupCode>> getProperties()
      {
         Dictionary<PropertyInfo, List<SpeciesGroupCode>> properties =
            new Dictionary<PropertyInfo, List<SpeciesGroupCode>>();

         // Collect "non-transient" properties first
         properties.Add(typeof(Stratum).GetProperty("DomainName"), new List<SpeciesGroupCode>());
         properties.Add(typeof(Stratum).GetProperty("StratumNo"), new List<SpeciesGroupCode>());

         properties.Add(typeof(StandObjectData).GetProperty("AreaLevel2"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StandObjectData).GetProperty("AreaLevel3"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StandObjectData).GetProperty("StandId"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StandObjectData).GetProperty("ProductiveArea"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StandObjectData).GetProperty("TotalArea"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StandObjectData).GetProperty("MeanAge"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StandObjectData).GetProperty("Volume"), new List<SpeciesGroupCode>());

         // Collect all properties in domains
         foreach (StratificationDomain domain in this.Domains)
         {
            if (domain.Conditions.Count > 0)
            {
               foreach (Condition cond in domain.Conditions[0])
               {
                  addPropertyToDictionary(properties, cond.Property, cond.Species);
               }
            }
            addPropertyToDictionary(properties, 
               domain.Table.Row.Property.Property, domain.Table.Row.Property.Species);
            addPropertyToDictionary(properties, 
               domain.Table.Column.Property.Property, domain.Table.Column.Property.Species);
         }

         // Collectall properties used for plot generation
         addPropertyToDictionary(properties, 
            NoOfPlotsPerStandTable.Row.Property.Property, NoOfPlotsPerStandTable.Row.Property.Species);
         addPropertyToDictionary(properties, 
            NoOfPlotsPerStandTable.Column.Property.Property, NoOfPlotsPerStandTable.Column.Property.Species);
         addPropertyToDictionary(properties, 
            PlotRadiusTable.Row.Property.Property, PlotRadiusTable.Row.Property.Species);
         addPropertyToDictionary(properties, 
            PlotRadiusTable.Column.Property.Property, PlotRadiusTable.Column.Property.Species);

         // Collect all properties in StratumStandObject
         properties.Add(typeof(StratumStandObject).GetProperty("RepresentativeArea"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StratumStandObject).GetProperty("PlantPlotRadius"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StratumStandObject).GetProperty("TreePlotRadius"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StratumStandObject).GetProperty("PlotCount"), new List<SpeciesGroupCode>());
         properties.Add(typeof(Stratification).GetProperty("P1"), new List<SpeciesGroupCode>());
         properties.Add(typeof(StratumStandObject).GetProperty("P2"), new List<SpeciesGroupCode>());
         properties.Add(typeof(Stratification).GetProperty("P3"), new List<SpeciesGroupCode>());

         return properties;
      }

      /// <summary>
      /// Adds the key if missing and merges species without repeats. Example: Volume starts with no
      /// species; a condition on Volume for species S adds S, so the preview shows a "Volume S"
      /// column instead of plain Volume.
      /// </summary>
      private static void addPropertyToDictionary(Dictionary<PropertyInfo, List<SpeciesGroupCode>> properties,
         PropertyInfo pi, IList<SpeciesGroupCode> species)
      {
         if (!properties.ContainsKey(pi))
         {
            properties.Add(pi, new List<SpeciesGroupCode>());
         }

         foreach (SpeciesGroupCode sp in species)
         {
            if (!properties[pi].Contains(sp))
            {
               properties[pi].Add(sp);
            }
         }
      }
      
      #region Domain and stratum methods 

      /// <summary>
      /// Each call returns a fresh read-only wrapper over the live list, so it reflects later
      /// changes.
      /// </summary>
      public ReadOnlyCollection<Stratum> Strata
      {
         get 
         {
            fillStratification();

            return new ReadOnlyCollection<Stratum>(_strata);
         }
      }

      /// <summary>
      /// Returns the live binding list itself rather than a copy.
      /// </summary>
      public IBindingList Domains
      {
         get 
         { 
            fillStratification();
            
            return _domains;
         }
      }

      public ReadOnlyCollection<StratificationDomain> DomainList
      {
         get
         {
            fillStratification();

            return new ReadOnlyCollection<StratificationDomain>(_domains);
         }
      }

      public ContingencyTable NoOfPlotsPerStandTable
      {
         get { return _noOfPlotsPerStandTable; }
      }

      /// <summary>
      /// Ignored when the stratum is already listed or its domain is not in this stratification.
      /// Otherwise the stratum is subscribed, registered with its domain, its domain row is added
      /// to the dataset, and all stratum totals are recomputed.
      /// </summary>
      internal void AddStratum(Stratum stratum)
      {
         if (!_strata.Contains(stratum) &&  _domains.Contains(stratum.Domain))
         {
            _strata.Add(stratum);

            stratum.PropertyChanged +=
               new PropertyChangedEventHandler(stratum_PropertyChanged);

            stratum.Domain.AddStratum(stratum);
            stratum.Domain.addRowToDataset();
            updateStrataTotals();

            StrataChanged();
         }
      }
      /// <summary>
      /// Only a Total change rebuilds the combined values; every change is forwarded and reported
      /// as a Strata change.
      /// </summary>
      private void stratum_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "Total")
         {
            calculateTotalAndStandardError();
         }
         NotifyPropertyChanged(sender, e);
         StrataChanged();
      }
      
      internal void RemoveStratum(Stratum stratum)
      {
         if (_strata.Contains(stratum))
         {
            _strata.Remove(stratum);
            updateStrataTotals();
            StrataChanged();
         }
      }

      /// <summary>
      /// The batch version recomputes and notifies once, and only if at least one stratum was
      /// removed.
      /// </summary>
      internal void RemoveStratum(IList<Stratum> strata)
      {
         bool changed = false;
         foreach (Stratum stratum in strata)
         {
            if (_strata.Contains(stratum))
            {
               _strata.Remove(stratum);
               changed = true;
            }
         }

         if (changed)
         {
            updateStrataTotals();
            StrataChanged();
         }
      }

      public void StrataChanged()
      {
         NotifyPropertyChanged("Strata");
      }

      public void UpdateStrataTotals()
      {
         updateStrataTotals();
      }

      #endregion Domain and stratum methods 

      #region Command handling

      /// <summary>
      /// Stamps the modification time and user, then writes the whole dataset and clears Changed.
      /// </summary>
      public void Save()
      {
         ModifiedDate = DateTime.Now;
         ModifiedBy = Environment.UserName;

         _db.Update(this.Guid, _dataSet);

         Changed = false;
      }   

      /// <summary>
      /// Fills first so every domain and stratum row exists and can be removed. Domains go through
      /// removeDomain, which also removes the default domain.
      /// </summary>
      public void Delete()
      {
         fillStratification();

         // Delete strata
         List<Stratum> strata = new List<Stratum>(_strata);
         foreach (Stratum stratum in strata)
         {
            RemoveStratum(stratum);
         }

         // Delete domains
         List<StratificationDomain> domains = new List<StratificationDomain>(_domains);
         foreach(StratificationDomain domain in domains)
         {
            removeDomain(domain);
         }

         // Delete stratification
         Guid contingencyTableGuid = this.Guid;
         _noOfPlotsPerStandTable.removeRowFromDataSet();
         _plotRadiusTable.removeRowFromDataSet();
         _row.Delete();
         _db.Update(contingencyTableGuid, _dataSet);
      }

      #endregion Command handling

      #region Properties 

      /// <summary>
      /// A deleted or detached row reports the current time.
      /// </summary>
      public DateTime CreatedDate
      {
         get 
         {
				if(_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
					return DateTime.Now;
            else
            return _row.CreatedDate; 
         }
      }

      public string CreatedBy
      {
         get
         {
            if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
               return string.Empty;
            else
            return _row.CreatedBy;
         }
      }

      /// <summary>
      /// Date of the last save
      /// </summary>
      public DateTime ModifiedDate
      {
         get
         {
            if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
               return DateTime.Now;

            return _row.ModifiedDate;
         }
         
         // Silently skipped for deleted or detached rows; Save is the only writer.
         private set
         {
            if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
               return;

            _row.ModifiedDate = value;
         } 
      }

      /// <summary>
      /// User name of the last save
      /// </summary>
      public string ModifiedBy
      {
         get 
         {
            if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
               return string.Empty;

            return _row.ModifiedBy; 
         }
         
         private set
         {
            if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
               return;

            _row.ModifiedBy = value;
         } 
      }

      /// <summary>
      /// Validates even an unchanged value. The reference comparison treats a different instance
      /// with equal content as a change. Name and species are written to the row so the constructor
      /// can rebuild them, and each stratum recomputes its total and variance.
      /// </summary>
      public ResultProperty AllocationVariable
      {
         get { return _allocationVariable; }
         set
         {
            ValidateStratificationProperty(value);

            if ((object)_allocationVariable != value)
            {
               _allocationVariable = value;

               _row.StandardErrorSpecies = _allocationVariable.SpeciesString();
               _row.StandardErrorPropertyName = _allocationVariable.Property.Name;

               foreach (Stratum stratum in _strata)
               {
                  stratum.calculateTotalAndVariance();
               }

               NotifyPropertyChanged("AllocationVariable");
               Changed = true;
            }
         }
      }

      /// <summary>
      /// NaN until calculateTotalAndStandardError succeeds for all strata.
      /// </summary>
      public double ExpectedStandardError
      {
         get { return _expectedSE; }
      }

      public double Total
      {
         get { return _total; }
      }

      public double SumVariance
      {
         get { return _sumVariance; }
      }

      /// <summary>
      /// Returns Guid.Empty for a deleted or detached row.
      /// </summary>
      public Guid Guid
      {
         get 
         {
				if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
               return Guid.Empty;
            else  
               return _row.StratificationGUID; 
         }
      }

      #endregion

      #region Create default settings

      /// <summary>
      /// Called only for a new stratification, before any stand assignment needs a default domain.
      /// </summary>
      private void createDefaultDomain()
      {
         // Default domain
         StratificationDomain defaultDomain = 
            new StratificationDomain(this, true);
         addDomain(defaultDomain);
      }
      /// <summary>
      /// The table row is added to the dataset and its guid linked on the stratification row so
      /// loading can find it again.
      /// </summary>
      private void createDefaultPlotRadiusTable()
      {
         _plotRadiusTable = ContingencyTable.NewContingencyTable(this, this, 
            ResultProperty.CreateResultProperty(typeof(StandObjectData), "Stems"),
            700, 3,
            ResultProperty.CreateResultProperty(typeof(StandObjectData), "Proportion"),
            0.5, 2, 10);
         _plotRadiusTable.addRowToDataset();
         _row.PlotRadiusTableGuid = _plotRadiusTable.Guid;
      }

      /// <summary>
      /// Linked on the row in the same way as the plot radius table.
      /// </summary>
      private void createDefaultNoOfPlotsTable()
      {
         _noOfPlotsPerStandTable = ContingencyTable.NewContingencyTable(this, this,
            ResultProperty.CreateResultProperty(typeof(StandObjectData), "ProductiveArea"), 
            2.0, 3,
            ResultProperty.CreateResultProperty(typeof(StandObjectData), "MeanAge"), 
            50, 2, 10);
         _noOfPlotsPerStandTable.addRowToDataset();
         _row.NoOfPlotsTableGuid = _noOfPlotsPerStandTable.Guid;
      }

      #endregion Create default settings 

      #region ResultProperty handling

     private static ConfigurationStore createStore()
      {
         return Configuration.Instance.GetStore("Stratification");
      }

      /// <summary>
      /// Falls back to an empty collection when the store holds nothing under this key.
      /// </summary>
      private static ResultPropertyCollection createRecentPropertiesList()
      {
         return (ResultPropertyCollection)_store.GetObject("RecentProperties", 
            new ResultPropertyCollection());
      }

      /// <summary>
      /// Replaces the shared static list and persists it, so every instance sees the new list.
      /// </summary>
      public void SetRecentProperties(IList<ResultProperty> properties)
      {
         _recentProperties.Clear();
         _recentProperties.AddRange(properties);

         _store.SetObject("RecentProperties", _recentProperties);
      }

      internal ResultPropertyCollection RecentProperties
      {
         get { return _recentProperties; }
      }

      #endregion ResultProperty handling

      #region Stand handling

      /// <summary>
      /// Stands are fetched only when a register id is set; no id or a null result yields an empty
      /// collection. Assignment and the combined totals follow.
      /// </summary>
      private void loadStands(bool load)
      {
         _stands = null;

         if (StandRegisterId.HasValue)
         {
            IList<StandObjectData> stands = 
               Service<IForestService>.Get().GetStandObjects(_db.DB, StandRegisterId.Value);
            
            if (stands != null)
               _stands = new ReadOnlyCollection<StandObjectData>(stands);
         }

         // No stands found; set empty array
         if (_stands == null)
            _stands = new ReadOnlyCollection<StandObjectData>(new StandObjectData[0]);


         assignStandsToDomains(load);
         calculateTotalAndStandardError();
      }

      /// <summary>
      /// Each stand goes to the first non-default domain in priority order whose condition matches,
      /// else to the default domain. Example: with [A, B, Default], a stand matching A and B joins
      /// A. Throws if no default domain exists.
      /// </summary>
      private void assignStandsToDomains(bool load)
      {
         // Create default domain dictionary
         Dictionary<StratificationDomain, List<StandObjectData>> assignedStands =
            new Dictionary<StratificationDomain, List<StandObjectData>>();
         
         StratificationDomain defaultDomain = null;
         foreach (StratificationDomain domain in _domains)
         {
            assignedStands.Add(domain, new List<StandObjectData>());

            if (domain.IsDefault)
            {
               defaultDomain = domain;
            }
         }

         if (defaultDomain == null)
         {
            throw new InvalidOperationException("No default domain found");
         }

         // assing stands to domains
         if (_stands != null)
         {
            foreach(StandObjectData stand in _stands)
            {
               StratificationDomain selectedDomain = defaultDomain;
               foreach(StratificationDomain domain in _domains)
               {
                  if(!domain.IsDefault && domain.CheckCondition(stand))
                  {
                     selectedDomain = domain;
                     break;
                  }
               }
            
               // Add stand to domain
               assignedStands[selectedDomain].Add(stand);
            }
         }
      
         // Update strata stands
         if (load)
         {
            foreach (Stratum s in _strata)
            {
               // Load strata
               s.loadStands();
            }
         }
      
         // Update stand cells
         updateStratumStandCells();

         // Assign stands to domains
         foreach (StratificationDomain domain in _domains)
         {
            domain.SetStands(assignedStands[domain], load);
         }
      }

      /// <summary>
      /// Cell locations are points with X as column and Y as row, while the table indexer takes row
      /// first. The location list is copied because removing and re-adding cells may change it;
      /// re-adding refreshes the stratum's details for each cell.
      /// </summary>
      private void updateStratumStandCells()
      {
         foreach (StratificationDomain domain in this.DomainList)
         {
            ContingencyTable table = domain.Table;
            foreach (Stratum s in domain.StrataList)
            {
               List<Point> locationCopy = new List<Point>(s.CellLocations);
               foreach (Point p in locationCopy)
               {
                  Cell cell = table[p.Y, p.X];
                  cell.Stratum = s;
                  // Remove from stratum
                  cell.Stratum.RemoveCell(cell);

                  // Add details to stratum
                  s.AddCell(cell);
               }
            }
         }
      }

      #endregion Stand handling

      /// <summary>
      /// Exposes the underlying dataset row directly.
      /// </summary>
      public StratificationDataSet.StratificationRow DataRow
      {
         get { return _row; }
      }
   }
}
