/*
 * Wraps a single inventory record in an InventoryDataSet, together with its stands and treatment
 * units, and loads that data lazily from InventoryDb. An instance comes either from LoadInventory,
 * which wraps an existing row with nothing filled yet, or from NewInventory, which builds a fresh
 * row, marks everything as loaded and creates stands from the sample design. The Stands and
 * TreatmentUnits properties call fillInventory and fillInventoriedData; each fill runs once until
 * ResetInitializedStatus clears its flag. Save stamps the modification fields, derives missing
 * reference-unit and tree values when treatment units are loaded, and writes the whole dataset.
 * Once the row is deleted or detached, the getters return placeholder values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Data;

using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.StratificationPackage;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Inventory;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Inventory.Functions;
using Teldevex.Heureka.DomainLayer.Inventory.Models;
using Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Each public setter raises NotifyPropertyChanged and sets Changed only when the value really
    /// differs. Save clears Changed after a successful write.
    /// </summary>
    public class Inventory : UndoablePropertyChangedBase
    {
        /// <summary>
        /// Database access object that fills and updates the dataset for this inventory's GUID.
        /// </summary>
        private InventoryDb _db;
        private InventoryDataSet _dataSet;
        /// <summary>
        /// The single Inventory row of _dataSet. All scalar properties read and write it directly,
        /// and child stand and treatment-unit rows are found through its relations.
        /// </summary>
        private InventoryDataSet.InventoryRow _row;
        private List<InventoryTreatmentUnit> _treatmentUnits;
        private IList<InventoryStandObject> _stands;
        private ICollection<InventTreatmentUnit> _inventTreatmentUnits;
        private InventoryManager _manager;
        /// <summary>
        /// Stays null for loaded inventories until the SampleDesign getter fetches it by
        /// StratificationGuid.
        /// </summary>
        private Stratification _sampleDesign;
        /// <summary>
        /// True once stand rows have been filled and _stands built. New inventories start true so
        /// that a fill never clears the stands made from the sample design.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Same as _initialized, but for treatment-unit data. Save derives reference-unit values
        /// only while this is true.
        /// </summary>
        private bool _inventoriedDataInitialized;
        private string _sampleDesignDescription;

        /// <summary>
        /// Returns null unless the dataset holds exactly one Inventory row, so both a missing GUID
        /// and duplicate rows give null. Stands and treatment units are not filled here.
        /// </summary>
        internal static Inventory LoadInventory(InventoryDb db, Guid inventoryGuid, string sampleDesignDescription)
        {

            // The returned dataset holds only the Inventory row; child data comes later through
            // Fill and FillInventoryData.
            InventoryDataSet invDataSet = db.CreateDataSet(inventoryGuid);

            if (invDataSet.Inventory.Rows.Count != 1)
            {
                return null;
            }

            InventoryDataSet.InventoryRow row = invDataSet.Inventory[0];
            return new Inventory(db, invDataSet, row, null, sampleDesignDescription, false);
        }


        /// <summary>
        /// A Unknown provider is rejected with the same ArgumentNullException as a null db. The row
        /// is added to the dataset, so its RowState is Added and the first Save notifies the
        /// manager.
        /// </summary>
        public static Inventory NewInventory(DBInfo db, string userName, string description, Stratification sampleDesign)
        {

            if (db == null || db.Provider == DbProvider.Unknown)
            {
                throw new ArgumentNullException("db");
            }

            InventoryDataSet invDataSet = new InventoryDataSet();
            InventoryDataSet.InventoryRow row = invDataSet.Inventory.NewInventoryRow();
            DateTime now = DateTime.Now;

            row.InventoryGUID = Guid.NewGuid();
           
            row.Description = description;
            row.ModifiedBy = userName;
            row.ModifiedDate = now;
            // Without a sample design the StratificationGUID column stays null, and
            // StratificationGuid returns Guid.Empty.
            if (sampleDesign != null)
            {
                row.StratificationGUID = sampleDesign.Guid;
            }
            // A new inventory starts under construction: its plots are set up next. (Empty is
            // what the start page shows when no inventory is selected.)
            row.StateId = (int)InventoryState.UnderConstruction;

            invDataSet.Inventory.AddInventoryRow(row);

            // StratificationDescription is fixed here and never re-read, even if the sample design
            // changes later.
            string sampleDesignDesc = sampleDesign == null ? string.Empty : sampleDesign.Description;

            return new Inventory(new InventoryDb(db), invDataSet, row, sampleDesign, sampleDesignDesc, true);
        }

        /// <summary>
        /// A new inventory is marked fully loaded because nothing is stored in the database yet.
        /// Leaving the flags false would let fillInventory clear _stands and drop the stands built
        /// from the sample design.
        /// </summary>
        private Inventory(InventoryDb db, InventoryDataSet dataSet, InventoryDataSet.InventoryRow inventoryRow, Stratification sampleDesign, string sampleDesignDescription, bool newInventory)
        {
            _db = db;
            _dataSet = dataSet;
            _row = inventoryRow;
            _sampleDesign = sampleDesign;
            _sampleDesignDescription = sampleDesignDescription;
            // The cast throws InvalidCastException if the registered IInventoryService is not an
            // InventoryManager.
            _manager = (InventoryManager)Service<IInventoryService>.Get();
            _stands = new List<InventoryStandObject>();
            _treatmentUnits = new List<InventoryTreatmentUnit>();

            if (newInventory)
            {
                _initialized = true;
                _inventoriedDataInitialized = true;

                if (_sampleDesign != null)
                {
                    createStandsFromSampleDesign();
                }
            }
            else
            {
                _initialized = false;
                _inventoriedDataInitialized = false;
            }
     
        }

        /// <summary>
        /// Runs before each save. For every reference unit that passes IsCheckedAndDataValid, it
        /// fills null site fields when the unit itself is changed, and computes tree coordinates
        /// for changed trees whether or not the unit is changed. Values that already exist are
        /// never overwritten.
        /// </summary>
        private void updateCheckedReferenceUnits()
        {
            SiteIndexCalculator siteIndexCalc = new SiteIndexCalculator();
            foreach (InventoryTreatmentUnit tu in TreatmentUnits)
            {
                foreach (InventoryReferenceUnit ru in tu.ReferenceUnits)
                {
                    string message;
                    if (ru.IsCheckedAndDataValid(out message))
                    {                        
                        if (ru.IsChanged())
                        {

                            // Null when the treatment unit has no stand or no stratum stand. In
                            // that case climate, dominant species, soil moisture and vegetation
                            // type are left null, while the constant defaults are still applied.
                            var stratumStand = tu.Stand?.StratumStandObject?.Stand;
                            // Altitude
                            if (ru.IsAltitudeNull())
                            {
                                // Math.Round with no mode rounds half to even, so a plot altitude
                                // of 122.5 gives 122 and 123.5 gives 124.
                                ru.Altitude = Convert.ToInt32(Math.Round(ru.Plot.Altitude, 0));
                            }
                            // ClimateCode
                            if (ru.IsClimateNull() && stratumStand != null)
                            {
                                ru.ClimateCode = stratumStand.ClimateCode ?? ClimateCode.Other;
                            }
                            // Site info
                            if (ru.HasSiteData)
                            {
                                // Ditch
                                if (ru.IsDitchNull())
                                {
                                    ru.Ditch = false;
                                }
                                // Peat
                                if (ru.IsPeatNull())
                                {
                                    ru.Peat = false;
                                }
                                //SlopeDirection
                                if (ru.IsSlopeDirectionNull())
                                {
                                    ru.SlopeDirection = SlopeDirection.Other;
                                }
                                // DominantSpecies
                                if (ru.IsDominantSpeciesNull() && stratumStand != null)
                                {
                                    ru.DominantSpecies = stratumStand.SiteIndexSpecies ?? SpeciesGroupCode.Unknown;
                                }
                                // SoilMoisture
                                if (ru.IsSoilMoistureNull() && stratumStand != null)
                                {
                                    ru.SoilMoisture = stratumStand.SoilMoistCode ?? SoilMoistureType.Unknown;
                                }
                                // GroundLayer
                                if (ru.IsGroundLayerNull())
                                {
                                    ru.GroundLayer = GroundLayerType.FreshMoss;
                                }
                                // VegetationType
                                if (ru.IsVegetationTypeNull() && stratumStand != null)
                                {
                                    ru.VegetationType = stratumStand.VegetationTypeCode ?? VegetationType.Unknown;
                                }
                            }

                            if (ru.Checked && ru.Plot != null)
                            {
                                var impFraction = ru.ImpedimentFraction;
                                var treeFraction = 1d;

                                // A site index is computed only when part of the unit is not
                                // impediment: a fraction of 0.3 computes it, while 1.0 or a null
                                // fraction skips it. An existing SiteIndex is kept.
                                if ( impFraction.HasValue && impFraction.Value < treeFraction)
                                {
                                    if (!ru.SiteIndex.HasValue)
                                    {
                                        ru.SiteIndex = Convert.ToSingle(siteIndexCalc.GetSiteIndex(ru));
                                    }
                                }
                            }
                        }

                        foreach (InventoryTree tree in ru.Trees)
                        {
                            if (tree.IsChanged())
                            {
                                // A tree gets coordinates only when diameter and all three
                                // distances are present and at least one distance is positive. The
                                // distances are divided by 100 first, so a DistA of 1250 is passed
                                // as 12.5.
                                if (tree.Diameter != null && tree.DistA != null && tree.DistB != null && tree.DistC != null)
                                {
                                    double distA = ((double)tree.DistA.Value) / 100;
                                    double distB = ((double)tree.DistB.Value) / 100;
                                    double distC = ((double)tree.DistC.Value) / 100;
                                    double d_diameter = tree.Diameter.Value;
                                    if (distA > 0 || distB > 0 || distC > 0)
                                    {
                                        DMEpos pos = new DMEpos(distA, distB, distC, d_diameter);
                                        tree.XCoordinate = (float)pos.PosEastDMEadjust;
                                        tree.YCoordinate = (float)pos.PosNorthDMEadjust;
                                    }
                                }
                            }
                        }

                        // Same coordinate derivation as for ordinary trees, applied to sample
                        // trees.
                        foreach (InventorySampleTree tree in ru.SampleTrees)
                        {
                            if (tree.IsChanged())
                            {
                                if (tree.Diameter != null && tree.DistA != null && tree.DistB != null && tree.DistC != null)
                                {
                                    double distA = ((double)tree.DistA.Value) / 100;
                                    double distB = ((double)tree.DistB.Value) / 100;
                                    double distC = ((double)tree.DistC.Value) / 100;
                                    double d_diameter = tree.Diameter.Value;
                                    if (distA > 0 || distB > 0 || distC > 0)
                                    {
                                        DMEpos pos = new DMEpos(distA, distB, distC, d_diameter);
                                        tree.XCoordinate = (float)pos.PosEastDMEadjust;
                                        tree.YCoordinate = (float)pos.PosNorthDMEadjust;
                                    }
                                }
                            }
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// The new-row check is taken before the update, so it reflects the row state as it was
        /// before writing. ModifiedBy uses the OS user name, and its setter throws if that name is
        /// empty.
        /// </summary>
        public void Save()
        {
            bool newrow = _row.RowState == DataRowState.Added;

            try
            {
                this.ModifiedDate = DateTime.Now;
                this.ModifiedBy = System.Environment.UserName;

                // Skipped when treatment units were never loaded, so a save of header data alone
                // does not trigger FillInventoryData.
                if (_inventoriedDataInitialized)
                {
                    updateCheckedReferenceUnits();
                }
                _db.Update(InventoryGuid, _dataSet);
                // Changed is cleared only if the update succeeds. The finally block still notifies
                // the manager for a new row even when the update throws.
                this.Changed = false;
            }
            finally
            {
                if (newrow)
                {
                    _manager.OnInventoriesChanged();
                }
            }
        }

        /// <summary>
        /// Both fills run first so that every stand and treatment-unit row is in the dataset and
        /// can be marked deleted along with the inventory row in one update.
        /// </summary>
        public void Delete()
        {
            try
            {
                // Fill Inventory if not done already
                fillInventory();
                fillInventoriedData();

                // Iterates over copies because removeStand and removeTreatmentUnit remove items
                // from the lists being walked.
                foreach (InventoryStandObject stand in new List<InventoryStandObject>(_stands))
                {
                    removeStand(stand);
                }
                foreach (InventoryTreatmentUnit treatmentUnit in new List<InventoryTreatmentUnit>(_treatmentUnits))
                {
                    removeTreatmentUnit(treatmentUnit);
                }

                // The GUID is read before _row.Delete, because InventoryGuid returns Guid.Empty
                // once the row is deleted.
                Guid guid = InventoryGuid;
                _row.Delete();
                _db.Update(guid, _dataSet);
            }
            finally
            {
                // Listeners are notified even if filling or updating throws.
                _manager.OnInventoriesChanged();
            }
        }

        private void removeTreatmentUnit(InventoryTreatmentUnit treatmentUnit)
        {
            _treatmentUnits.Remove(treatmentUnit);
            treatmentUnit.removeRowFromDataset();
        }

        private void removeStand(InventoryStandObject stand)
        {
            _stands.Remove(stand);
            stand.removeRowFromDataset();
        }

        /// <summary>
        /// Returns the text "Deleted" or "Detached" instead of reading a row that no longer has
        /// current values. Setting null or an empty string throws, but only when it differs from
        /// the stored description.
        /// </summary>
        public string Description
        {
            get
            {
                if (_row.RowState == DataRowState.Deleted)
                {
                    return "Deleted";
                }
                else if (_row.RowState == DataRowState.Detached)
                {
                    return "Detached";
                }
                else
                {
                    return _row.Description;
                }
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
        /// Guid.Empty stands for a deleted or detached row. Delete relies on this, which is why it
        /// reads the GUID beforehand.
        /// </summary>
        public Guid InventoryGuid
        {
            get
            {
                if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
                {
                    return Guid.Empty;
                }
                else
                {
                    return _row.InventoryGUID;
                }
            }
        }

        public Guid StratificationGuid
        {
            get
            {
                if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached || _row.IsStratificationGUIDNull())
                {
                    return Guid.Empty;
                }
                else
                {
                    return _row.StratificationGUID;
                }
            }
            // Writes when the column is null or the value differs; setting Guid.Empty stores
            // Guid.Empty, not null. The cached _sampleDesign is not reset here, so SampleDesign
            // keeps returning the design loaded before.
            set
            {
                if (_row.IsStratificationGUIDNull() || value != _row.StratificationGUID)
                {
                    _row.StratificationGUID = value;
                    NotifyPropertyChanged("StratificationGuid");
                    Changed = true;
                }
            }
        }

        /// <summary>
        /// Looks up a localized resource named "InventoryState_" plus the enum name, for example
        /// "InventoryState_UnderConstruction". If the resource is missing or empty, it falls back
        /// to the bare enum name.
        /// </summary>
        public string StateDescription
        {
            get
            {
                string _state = InventoryState.GetName(typeof(InventoryState), this.State);
                string _resString = "InventoryState_" + _state;
                string _resState = Properties.Resources.ResourceManager.GetString(_resString);
                if (_resState != null && _resState.Length > 0)
                {
                    _state = _resState;
                }
                return _state;
            }
        }

        /// <summary>
        /// Deleted and detached rows report InventoryState.Empty. The setter compares the
        /// underlying int, so the same state raises no notification.
        /// </summary>
        public InventoryState State
        {
            get
            {
                if (_row.RowState == DataRowState.Deleted)
                {
                    return InventoryState.Empty;
                }
                else if (_row.RowState == DataRowState.Detached)
                {
                    return InventoryState.Empty;
                }
                else
                {
                    return (InventoryState)_row.StateId;
                }
            }
            set
            {
                if ((int)value != _row.StateId)
                {
                    _row.StateId = (int)value;
                    NotifyPropertyChanged("State");
                    Changed = true;
                }
            }
        }

        /// <summary>
        /// Fetched from ISampleDesignService on first access and cached; it stays null if the row
        /// has no stratification GUID or is gone.
        /// </summary>
        public Stratification SampleDesign
        {
            get
            {
                if (_sampleDesign == null && _row.RowState != DataRowState.Deleted && _row.RowState != DataRowState.Detached && !_row.IsStratificationGUIDNull())
                {
                    _sampleDesign = (Stratification)Service<ISampleDesignService>.Get().GetStratification(StratificationGuid);
                }

                return _sampleDesign;
            }
        }

        public string StratificationDescription
        {
            get
            {
                return _sampleDesignDescription;
            }
        }

        public string ModifiedBy
        {
            get
            {
                if (_row.RowState == DataRowState.Deleted)
                {
                    return "Deleted";
                }
                else if (_row.RowState == DataRowState.Detached)
                {
                    return "Detached";
                }
                else
                {
                    return _row.ModifiedBy;
                }
            }
            set
            {
                if (value != _row.ModifiedBy)
                {
                    if (value == null || value.Length == 0)
                    {
                        throw new ArgumentOutOfRangeException("ModifiedBy cannot be empty");
                    }
                    _row.ModifiedBy = value;
                    NotifyPropertyChanged("ModifiedBy");
                    Changed = true;
                }
            }
        }

        /// <summary>
        /// A null column reads as an empty string. In the setter, assigning null is a no-op while
        /// the column is null, but throws ArgumentNullException otherwise; assigning an empty
        /// string to a null column stores it and marks the inventory changed.
        /// </summary>
        public string PlotFileName
        {
            get
            {
                if (_row.RowState == DataRowState.Deleted)
                {
                    return "Deleted";
                }
                else if (_row.RowState == DataRowState.Detached)
                {
                    return "Detached";
                }
                else
                {
                    if (_row.IsPlotFileNameNull())
                    {
                        return string.Empty;
                    }
                    return _row.PlotFileName;
                }
            }
            set
            {
                string originalFileName = _row.IsPlotFileNameNull() ? null : _row.PlotFileName;
                if (value != originalFileName)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    _row.PlotFileName = value;
                    NotifyPropertyChanged("PlotFileName");
                    Changed = true;
                }
            }
        }

        /// <summary>
        /// Deleted or detached rows report the current time, and the private setter silently
        /// ignores them.
        /// </summary>
        public DateTime ModifiedDate
        {
            get
            {
                if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
                {
                    return DateTime.Now;
                }
                else
                {
                    return _row.ModifiedDate;
                }
            }
            private set
            {
                if (_row.RowState == DataRowState.Deleted || _row.RowState == DataRowState.Detached)
                {
                    ;
                }
                else
                {
                    _row.ModifiedDate = value;
                }
            }
        }

        /// <summary>
        /// Uses the untyped indexer with a DBNull check, because the typed property throws on a
        /// null column. Assigning null always writes DBNull and raises a notification, even if the
        /// column was already null.
        /// </summary>
        public Guid? InventoryTemplateGUID
        {
            get
            {
                if (_row.RowState == DataRowState.Deleted)
                {
                    return null;
                }
                else if (_row.RowState == DataRowState.Detached)
                {
                    return null;
                }
                else if (_row["InventoryTemplateGUID"] == System.DBNull.Value)
                {
                    return null;
                }
                else
                {
                    return _row.InventoryTemplateGUID;
                }
            }
            set
            {
                if ((!value.HasValue) || _row["InventoryTemplateGUID"] == System.DBNull.Value || value.Value != _row.InventoryTemplateGUID)
                {
                    _row["InventoryTemplateGUID"] = value.HasValue ? (object)value.Value : System.DBNull.Value;
                    NotifyPropertyChanged("InventoryTemplateGUID");
                    Changed = true;
                }
            }
        }

        #region InternalMethods

        internal InventoryDb Db
        {
            get { return _db; }
        }

        internal InventoryDataSet DataSet
        {
            get { return _dataSet; }
        }


        #endregion InternalMethods

        /// <summary>
        /// Goes through Stands, so it fills stand data from the database on first use.
        /// </summary>
        public bool ContainsStand(Guid guid)
        {
            return GetStand(guid) != null;
        }

        /// <summary>
        /// The ReadOnlyCollection wraps the live _stands list, so later AddStand or Delete calls
        /// show through it.
        /// </summary>
        public ReadOnlyCollection<InventoryStandObject> Stands
        {
            get
            {
                fillInventory();
                return new ReadOnlyCollection<InventoryStandObject>(_stands);
            }
        }

        /// <summary>
        /// Duplicates are detected with List.Contains. The stand's row is added to the dataset
        /// before the stand joins the list.
        /// </summary>
        public void AddStand(InventoryStandObject stand)
        {
            if (!_stands.Contains(stand))
            {
                stand.addRowToDataset();
                _stands.Add(stand);
            }
        }

        public ReadOnlyCollection<InventoryTreatmentUnit> TreatmentUnits
        {
            get
            {
                fillInventoriedData();
                return new ReadOnlyCollection<InventoryTreatmentUnit>(_treatmentUnits);
            }
        }

        /// <summary>
        /// InventFilled follows this setter: any non-null collection sets it true and null sets it
        /// false. The flag can also be set directly.
        /// </summary>
        public ICollection<InventTreatmentUnit> InventTreatmentUnits
        {
            get
            {
                return _inventTreatmentUnits;
            }
            set
            {
                _inventTreatmentUnits = value;
                InventFilled = (value != null);
            }
        }

        public bool InventFilled { get; set; }

        /// <summary>
        /// The columns of one field data table of the mobile inventory database, as the
        /// inventory's template lists them, in column order.
        /// </summary>
        public IList<DBSqlCeColumn> TemplateTable(InventoryTableType table)
        {
            List<DBSqlCeColumn> columns = new List<DBSqlCeColumn>();
            // The filter string uses the enum's name, and rows come back sorted by ColumnOrder.
            // Null length and decimal columns map to 0, and null text columns map to null.
            foreach (InventoryDataSet.InventoryTemplateRow row in _dataSet.InventoryTemplate.Select("TableName = '" + table + "'", "ColumnOrder"))
            {
                columns.Add(new DBSqlCeColumn
                {
                    TableName = row.TableName,
                    ColumnName = row.ColumnName,
                    DataType = (SqlCeDataType)row.DataType,
                    DataLength = row.IsDataLengthNull() ? 0 : row.DataLength,
                    NumberOfDecimals = row.IsNumberOfDecimalsNull() ? 0 : row.NumberOfDecimals,
                    AllowNull = row.AllowNull,
                    DefaultValue = row.IsDefaultValueNull() ? null : row.DefaultValue,
                    Description = row.IsDescriptionNull() ? null : row.Description,
                    DescriptionSwe = row.IsDescriptionSweNull() ? null : row.DescriptionSwe,
                    DescShort = row.IsDescShortNull() ? null : row.DescShort,
                    DescShortSwe = row.IsDescShortSweNull() ? null : row.DescShortSwe,
                    ValidValues = row.IsValidValuesNull() ? null : row.ValidValues,
                    ValidValuesDesc = row.IsValidValuesDescNull() ? null : row.ValidValuesDesc,
                    ValidValuesDescSwe = row.IsValidValuesDescSweNull() ? null : row.ValidValuesDescSwe,
                    Mandatory = row.Mandatory,
                    Visible = row.Visible,
                    IsEditable = row.IsEditable,
                    IsRemovable = row.IsRemovable,
                    IsSelected = row.IsSelected
                });
            }
            return columns;
        }

        /// <summary>
        /// Internal entry to the one-time fill; it does nothing once treatment-unit data is loaded.
        /// </summary>
        internal void FillInventoryData()
        {
            fillInventoriedData();
        }

        #region Internal Methods
        /// <summary>
        /// A linear search over Stands, which triggers the stand fill; it returns null when no
        /// stand has the GUID.
        /// </summary>
        internal InventoryStandObject GetStand(Guid guid)
        {
            foreach (InventoryStandObject stand in Stands)
            {
                if (stand.InventoryStandObjectGuid.Equals(guid))
                {
                    return stand;
                }
            }
            return null;
        }

        /// <summary>
        /// Several inventory stands can share one stand object, so this returns all matches, or an
        /// empty list.
        /// </summary>
        internal IList<InventoryStandObject> GetStandsForStandObject(Guid guid)
        {
            List<InventoryStandObject> standList = new List<InventoryStandObject>();
            foreach (InventoryStandObject stand in Stands)
            {
                if (stand.StandObjectGuid.Equals(guid))
                {
                    standList.Add(stand);
                }
            }
            return standList;
        }

        /// <summary>
        /// Matches on the stratum stand's two area levels and stand id, using exact, case-sensitive
        /// string equality. The first match wins.
        /// </summary>
        internal InventoryStandObject GetStand(string areaLevel2, string areaLevel3, string standId)
        {
            foreach (InventoryStandObject stand in Stands)
            {
                StandObjectData soData = stand.StratumStandObject.Stand;
                if (areaLevel2 == soData.AreaLevel2 && areaLevel3 == soData.AreaLevel3 && standId == soData.StandId)
                {
                    return stand;
                }
            }
            return null;
        }

        #endregion Internal Methods

        /// <summary>
        /// Adds one inventory stand per stand returned by GetSampledStands, in that order.
        /// </summary>
        private void createStandsFromSampleDesign()
        {
            foreach (StratumStandObject stratumStand in _sampleDesign.GetSampledStands())
            {
                _stands.Add(InventoryStandObject.NewInventoryStandObject(this, stratumStand));
            }
        }

        /// <summary>
        /// The next access to Stands or TreatmentUnits reloads from the database and rebuilds the
        /// lists. Wrapper objects held by callers are then no longer in the lists.
        /// </summary>
        public void ResetInitializedStatus()
        {
            _initialized = false;
            _inventoriedDataInitialized = false;
        }
        private void fillInventory()
        {
            // The flag is set before the stands are built, and _stands is cleared so a reload
            // after ResetInitializedStatus does not add duplicates.
            if (_initialized)
            {
                return;
            }
            _db.Fill(InventoryGuid, _dataSet);
            _initialized = true;
            _stands.Clear();

            // Load Stands
            foreach (InventoryDataSet.InventoryStandObjectRow row in _row.GetInventoryStandObjectRows())
            {
                _stands.Add(InventoryStandObject.LoadInventoryStandObject(this, row));
            }
        }

        private void fillInventoriedData()
        {
            if (_inventoriedDataInitialized)
            {
                return;
            }
            
            // The flag is set right after the fill, before the wrappers are built, as in
            // fillInventory.
            _db.FillInventoryData(InventoryGuid, _dataSet);
            _inventoriedDataInitialized = true;
            _treatmentUnits.Clear();

            // Load TreatmentUnits
            foreach (InventoryDataSet.InvTreatmentUnitRow row in _row.GetInvTreatmentUnitRows())
            {
                _treatmentUnits.Add(InventoryTreatmentUnit.LoadInventoryTreatmentUnit(this, row));
            }

            // Sorts by InventoryTreatmentUnit's own comparison, so the TreatmentUnits order does
            // not depend on row order.
            _treatmentUnits.Sort();
        }

        /// <summary>
        /// Rebuilds and sorts the treatment-unit wrappers from rows already in the dataset, without
        /// a database call and without touching the loaded flags.
        /// </summary>
        internal void RefreshInventoryData()
        {
            _treatmentUnits.Clear();

            // Load TreatmentUnits
            foreach (InventoryDataSet.InvTreatmentUnitRow row in _row.GetInvTreatmentUnitRows())
            {
                _treatmentUnits.Add(InventoryTreatmentUnit.LoadInventoryTreatmentUnit(this, row));
            }

            _treatmentUnits.Sort();
        }
    
    }
}
