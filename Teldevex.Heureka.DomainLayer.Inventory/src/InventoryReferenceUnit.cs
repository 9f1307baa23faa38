/*
 * Wraps one reference-unit row of a typed inventory DataSet, plus the first of its site-data rows,
 * and exposes plot geometry, site attributes, tree and plant data and validation state as
 * properties that read and write those rows directly. Instances come from
 * LoadInventoryReferenceUnit, which also resolves the matching plot from the treatment unit's
 * stand. Most list properties build new wrapper objects from the child rows on every read, while
 * the reference-unit tree and plant lists and PlotArea are computed once and cached. Checked,
 * Validate, State and ErrorMessage combine the checked flag with required-field checks on both
 * rows. Children exposes filtered DataViews of the child tables as a tree of IInventoryData nodes,
 * and addRowToDataset and removeRowFromDataset attach the row to, or detach it from, the shared
 * dataset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Teldevex.Heureka.DomainLayer.StratificationPackage;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Collections.ObjectModel;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Sorting uses CompareTo, which orders by PlotNo only. Equality and hashing are not
    /// overridden, so two wrappers over the same row are different objects.
    /// </summary>
    public class InventoryReferenceUnit : IInventoryData, IComparable<InventoryReferenceUnit>
    {
        /// <summary>
        /// Every property reads and writes this row directly. Nothing is copied into fields, so
        /// edits made elsewhere to the same row show up here at once.
        /// </summary>
        private InventoryDataSet.InvReferenceUnitRow _row;
        /// <summary>
        /// Holds the first site-data child row, or null when the row has none. Apart from Validate,
        /// HasSiteData and IsSiteDataNull, the site properties read this field without a null
        /// check, so callers check HasSiteData before using them.
        /// </summary>
        private InventoryDataSet.InvReferenceUnitSiteDataRow _siteRow;
        private InventoryTreatmentUnit _treatmentUnit;
        /// <summary>
        /// Null when the stand is missing or has no plot with either plot number.
        /// </summary>
        private InventoryPlot _plot;
        private Inventory _inventory;

        /// <summary>
        /// Stays null until InventoryReferenceUnitPlants is first read and is never rebuilt
        /// afterwards. Plant rows added later do not appear in that list.
        /// </summary>
        private List<InventoryReferenceUnitPlant> _referenceUnitPlant;
        /// <summary>
        /// Stays null until InventoryReferenceUnitTrees is first read and is never rebuilt
        /// afterwards. Trees and SampleTrees are built from this cached list.
        /// </summary>
        private List<InventoryReferenceUnitTree> _referenceUnitTrees;
        /// <summary>
        /// Set only by PlotArea on its first call and never cleared. Later changes to plot type or
        /// radii therefore do not change the reported area.
        /// </summary>
        private double? _plotArea; //Temporary plot area fix until something else is worked out

        /// <summary>
        /// Both arguments are required. Example: PlotNrOriginal 12 and PlotNr 3, with the stand
        /// holding plot 3 but no plot 12, gives plot 3. With no stand the plot is null and the unit
        /// is still created.
        /// </summary>
        internal static InventoryReferenceUnit LoadInventoryReferenceUnit(InventoryTreatmentUnit treatmentUnit, InventoryDataSet.InvReferenceUnitRow row)
        {
            if (treatmentUnit == null)
                throw new ArgumentNullException(nameof(treatmentUnit));
            if (row == null)
                throw new ArgumentNullException(nameof(row));

            InventoryPlot plot = null; //Might be stand with missing plots
            if (treatmentUnit.Stand != null)
            {
                //Plot nr original is not always specified. One would rather think this means that plot nr original is same as plot nr.
                if (!row.IsPlotNrOriginalNull())
                    plot = treatmentUnit.Stand.GetPlot(row.PlotNrOriginal); //Try. If not found try something else
                // Runs when PlotNrOriginal is null or names a plot the stand does not have.
                if (plot == null)
                    plot = treatmentUnit.Stand.GetPlot(row.PlotNr);
            }
            return new InventoryReferenceUnit(treatmentUnit, plot, row, false);
        }


        /// <summary>
        /// The inventory is taken from the treatment unit, so treatmentUnit must not be null even
        /// though only the loader checks this.
        /// </summary>
        private InventoryReferenceUnit(InventoryTreatmentUnit treatmentUnit, InventoryPlot plot, InventoryDataSet.InvReferenceUnitRow row, bool newRow)
        {
            _inventory = treatmentUnit.Inventory;
            _plot = plot; //Might be null in case of unavailable plots
            _treatmentUnit = treatmentUnit;
            _row = row;
            // Only the first site-data row is used. Any further site rows for the same reference
            // unit are ignored by every property here.
            if (_row.GetInvReferenceUnitSiteDataRows().Length > 0)
                _siteRow = _row.GetInvReferenceUnitSiteDataRows()[0];
        }

        public InventoryTreatmentUnit InventoryTreatmentUnit
        {
            get { return _treatmentUnit; }
        }

        public InventoryPlot Plot
        {
            get { return _plot; }
        }

        /// <summary>
        /// Get plot radius if tree plot. The plot radius should be the same for all trees in the reference unit.
        /// </summary>
        public float? PlotRadiusTree
        {
            get
            {
                // Scans every tree row and takes the first one with a radius set, or null when
                // none has one. This differs from PlotRadiusPlant, which looks only at the first
                // plant row.
                return _row.GetInvReferenceUnitTreeRows().FirstOrDefault(t => !t.IsPlotRadiusTreeNull())?.PlotRadiusTree;
            }
        }

        /// <summary>
        /// Return area for tree plots even if they are forbidden so we have something to calculate area from.
        /// </summary>
        public double TreePlotArea
        {
            get
            {
                // Area is pi times the radius squared, in the squared unit of the radius. A radius
                // of 10 gives about 314.16.
                var radius = PlotRadiusTree;
                if (radius != null)
                    return Math.Pow(radius.Value, 2) * Math.PI;
                //fallback
                return 0d;
            }
        }

        public double ProductiveTreePlotArea
        {
            get
            {
                if (!ImpedimentFraction.HasValue)
                    return TreePlotArea;
                // With 20 % impediment the productive area is 0.8 × TreePlotArea. When no
                // impediment is recorded the whole tree plot area is productive.
                return (1 - ImpedimentFraction.Value) * TreePlotArea;
            }
        }

        public int PlotType
        {
            get { return _row.PlotType; }
        }

        /// <summary>
        /// For forbidden plots every plot observation was set to ignore
        /// when the reference unit was created. Hence, this attribute is only set
        /// initially. Later on, changing reference unit plot type does not affect ignore status.
        /// </summary>
        public bool IgnorePlot
        {
            get { return _row.IgnorePlot; }
        }

        public double PlotArea
        {
            get
            {
                if (_plotArea.HasValue)
                    return _plotArea.Value;

                // Reading Trees fills the cached reference-unit tree list as a side effect.
                bool hasTrees = Trees.Count > 0;
                float plotRadius = 0;
                //Fallback
                if (PlotType == 2 && !hasTrees)
                {
                    plotRadius = PlotRadiusPlant ?? 5;
                }
                else
                {
                    plotRadius = PlotRadiusTree ?? 10;
                }
                _plotArea = (plotRadius * plotRadius * Math.PI);
                return _plotArea.Value;
            }
        }

        public int EvenAgedCode
        {
            get
            {
                InventoryDataSet.InvReferenceUnitTreeRow[] rows = _row.GetInvReferenceUnitTreeRows();
                // Only the first tree row's code is used. Plant plots (type 2) and units without
                // tree rows always report 1.
                if (PlotType != 2 && rows.Length > 0) //Only for treee plots. 
                    return rows[0].EvenAgedCode; // 1 = even aged (jämnårig), 2 = uneven aged (olikårig)
                return 1; //Even aged is default
            }
        }

        public float? PlotRadiusPlant
        {
            get
            {
                InventoryDataSet.InvReferenceUnitPlantRow[] rows = _row.GetInvReferenceUnitPlantRows();
                // Null when there are no plant rows or the first one has no radius. Radii on later
                // plant rows are never consulted.
                if (rows.Length > 0 && !rows[0].IsPlotRadiusPlantNull())
                    return rows[0].PlotRadiusPlant;
                return null;
            }
        }

        public int InventoryYear
        {
            get { return _row.InventoryYear; }
        }

        public Guid ReferenceUnitGUID
        {
            get { return _row.ReferenceUnitGUID; }
        }

        public float? TCoordEast
        {
            // The dataset columns are spelled TCordEast and TCordNorth, while the properties use
            // TCoord.
            get { return _row.IsTCordEastNull() ? (float?)null : _row.TCordEast; }
        }

        public float? TCoordNorth
        {
            get { return _row.IsTCordNorthNull() ? (float?)null : _row.TCordNorth; }
        }

        /// <summary>
        /// Builds new wrappers on every read, separate from the cached InventoryReferenceUnitPlants
        /// list, so the objects returned by the two properties are never the same instances.
        /// </summary>
        public List<InventoryReferenceUnitPlant> ReferenceUnitPlants
        {
            get
            {
                List<InventoryReferenceUnitPlant> list = new List<InventoryReferenceUnitPlant>();
                foreach (InventoryDataSet.InvReferenceUnitPlantRow row in _row.GetInvReferenceUnitPlantRows())
                {
                    list.Add(new InventoryReferenceUnitPlant(this, row));
                }
                return list;
            }
        }

        public List<InventorySitePosition> SitePositions
        {
            get
            {
                List<InventorySitePosition> list = new List<InventorySitePosition>();
                foreach (InventoryDataSet.InvSitePositionRow row in _row.GetInvSitePositionRows())
                {
                    list.Add(new InventorySitePosition(row));
                }
                return list;
            }
        }

        [Obsolete]
        public List<InventoryTreatmentHistory> TreatmentHistory
        {
            get
            {
                List<InventoryTreatmentHistory> list = new List<InventoryTreatmentHistory>();
                foreach (InventoryDataSet.InvTreatmentHistoryRow row in _row.GetInvTreatmentHistoryRows())
                {
                    list.Add(new InventoryTreatmentHistory(row));
                }
                return list;
            }
        }

        /// <summary>
        /// Flattens the main-plant rows of every plant row into one list, in plant-row order, built
        /// again on each read.
        /// </summary>
        public List<InventoryPlantMain> PlantsMain
        {
            get
            {
                List<InventoryPlantMain> list = new List<InventoryPlantMain>();
                foreach (InventoryDataSet.InvReferenceUnitPlantRow refPlantRow in _row.GetInvReferenceUnitPlantRows())
                {
                    foreach (InventoryDataSet.InvPlantMainRow row in refPlantRow.GetInvPlantMainRows())
                    {
                        list.Add(new InventoryPlantMain(row));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Same flattening as PlantsMain, over the secondary plant child rows.
        /// </summary>
        public List<InventoryPlantBi> PlantsBi
        {
            get
            {
                List<InventoryPlantBi> list = new List<InventoryPlantBi>();
                foreach (InventoryDataSet.InvReferenceUnitPlantRow refPlantRow in _row.GetInvReferenceUnitPlantRows())
                {
                    foreach (InventoryDataSet.InvPlantBiRow row in refPlantRow.GetInvPlantBiRows())
                    {
                        list.Add(new InventoryPlantBi(row));
                    }
                }
                return list;
            }
        }

        public List<InventoryReferenceUnitTree> InventoryReferenceUnitTrees
        {
            get
            {
                // Once built, the list is returned as is. An empty list is cached too, because the
                // field is assigned before the early return.
                if (_referenceUnitTrees == null)
                {
                    _referenceUnitTrees = new List<InventoryReferenceUnitTree>();
                    InventoryDataSet.InvReferenceUnitTreeRow[] rows = _row.GetInvReferenceUnitTreeRows();

                    //'Träd utan ytterligare information än arter. (d/l kan vara 0 som för tex gran eller hasSingleTreeRow är sant som för gagnpl, slba och merem).
                    if (rows.Length == 0)
                        return _referenceUnitTrees;

                    foreach (InventoryDataSet.InvReferenceUnitTreeRow row in rows)
                    {
                        _referenceUnitTrees.Add(new InventoryReferenceUnitTree(this, row));
                    }
                }

                return _referenceUnitTrees;
            }
        }

        public List<InventoryReferenceUnitPlant> InventoryReferenceUnitPlants
        {
            get
            {
                if (_referenceUnitPlant == null)
                {
                    _referenceUnitPlant = new List<InventoryReferenceUnitPlant>();
                    InventoryDataSet.InvReferenceUnitPlantRow[] rows = _row.GetInvReferenceUnitPlantRows();

                    //'Träd utan ytterligare information än arter. (d/l kan vara 0 som för tex gran eller hasSingleTreeRow är sant som för gagnpl, slba och merem).
                    if (rows.Length == 0)
                        return _referenceUnitPlant;
                    foreach (InventoryDataSet.InvReferenceUnitPlantRow row in rows)
                    {
                        _referenceUnitPlant.Add(new InventoryReferenceUnitPlant(this, row));
                    }
                }
                return _referenceUnitPlant;
            }
        }

        /// <summary>
        /// Represents the list of measured and sampletrees
        /// </summary>
        public List<InventoryTree> Trees
        {
            get 
            {
                List<InventoryTree> list = new List<InventoryTree>();
                if (InventoryReferenceUnitTrees != null && InventoryReferenceUnitTrees.Count > 0)
                {
                    foreach (InventoryReferenceUnitTree trees in InventoryReferenceUnitTrees)
                    {
                        list.AddRange(trees.Trees);
                    }
                }
                return list; 
            }
        }

        public List<InventoryDeadTree> DeadTrees
        {
            get
            {
                List<InventoryDeadTree> list = new List<InventoryDeadTree>();
                foreach (InventoryDataSet.InvTreeDeadRow row in _row.GetInvTreeDeadRows())
                {
                    list.Add(new InventoryDeadTree(row));
                }
                return list;
            }
        }

        /// <summary>
        /// Gathers the sample trees of each reference-unit tree and returns them wrapped read-only.
        /// The wrapper is new on every read, so it does not track later changes.
        /// </summary>
        public ReadOnlyCollection<InventorySampleTree> SampleTrees
        {
            get
            {
                List<InventorySampleTree> list = new List<InventorySampleTree>();
                if (InventoryReferenceUnitTrees != null && InventoryReferenceUnitTrees.Count > 0)
                {
                    foreach (InventoryReferenceUnitTree tree in InventoryReferenceUnitTrees)
                    {
                        list.AddRange(tree.SampleTrees);
                    }
                }
                return new ReadOnlyCollection<InventorySampleTree>(list);
            }
        }

        /// <summary>
        /// Indicator that shows if it was collected at least one small tree on pine of three small trees.
        /// </summary>
        public bool SmallTreesPine
        {
            get
            {
                // Needs a site row. A null column reads as false, and any non-zero code reads as
                // true.
                if (_siteRow.IsSmallTreesPNull())
                    return false;
                return _siteRow.SmallTreesP != 0; //Not null and not 0 we return true
            }
        }

        /// <summary>
        /// Indicator that shows if it was collected at least one small tree on spruce of three small trees.
        /// </summary>
        public bool SmallTreesSpruce
        {
            get
            {
                if (_siteRow.IsSmallTreesSNull())
                    return false;
                return _siteRow.SmallTreesS != 0; //Not null and not 0 we return true
            }
        }

        /// <summary>
        /// Indicator that shows if it was collected at least one small tree on birch of three small trees.
        /// </summary>
        public bool SmallTreesBirch
        {
            get
            {
                if (_siteRow.IsSmallTreesBNull())
                    return false;
                return _siteRow.SmallTreesB != 0; //Not null and not 0 we return true
            }
        }

        public bool SmallTreesOther
        {
            get
            {
                if (_siteRow.IsSmallTreesOtherNull())
                    return false;
                return _siteRow.SmallTreesOther != 0; //Not null and not 0 we return true
            }
        }

        /// <summary>
        /// Stored as an integer. Only 1 reads as true, so null, 0 or any other value reads as
        /// false. The setter writes 1 or 0 and does nothing when there is no row.
        /// </summary>
        public bool Checked
        {
            get { return _row == null || _row.IsCheckedNull() ? false : _row.Checked == 1; }
            set
            {
                if (_row != null)
                    _row.Checked = value == true ? 1 : 0;
            }
        }

        public bool Changed
        {
            // Counts any row state other than Unchanged, including Added and Deleted. IsChanged is
            // narrower and excludes Deleted.
            get { return _row != null && _row.RowState != DataRowState.Unchanged; }
        }

        /// <summary>
        /// Commits pending edits on the reference-unit row only; the site row and child rows keep
        /// their states. For a row in Deleted state, AcceptChanges removes it from its table.
        /// </summary>
        public void ResetChanged()
        {
            if (_row != null)
                _row.AcceptChanges();
        }

        /// <summary>
        /// An unchecked unit fails with "Not checked" without running Validate. A checked unit
        /// returns Validate's result and message.
        /// </summary>
        public bool IsCheckedAndDataValid(out string message)
        {
            message = string.Empty;
            if (!Checked)
            {
                message = "Not checked";
                return false;
            }
            return Validate(out message);
        }

        public bool Validate(out string message)
        {
            // A lifted comparison on a null ImpedimentFraction is false. So the checks are
            // skipped, and message is null, only when IgnorePlot is set or an impediment
            // percentage is recorded with a fraction of at least -999999.
            if (IgnorePlot == true || (ImpedimentFraction >= -999999))
            {
                message = null;
                return true;
            }

            // Every failing check appends its own line instead of stopping. Example: no site row
            // and no climate code give two lines and false. When everything passes the message is
            // an empty string, not null.
            bool isOk = true;
            StringBuilder errorMessage = new StringBuilder();
            if (_siteRow == null)
            {
                errorMessage.AppendLine("Site Data is missing");
                isOk = false;
            }
            else
            {
                // The climate check that follows can still turn a passing site result into a
                // failure.
                isOk = isSiteDataOk(errorMessage);
            }
            if (_row.IsClimateCodeNull())
            {
                errorMessage.AppendLine("Climate code has not been set");
                isOk = false;
            }
            message = errorMessage.ToString();
            return isOk;
        }

        /// <summary>
        /// Checks nine required site columns and records each missing one. Texture, slope direction
        /// and damage are not required here.
        /// </summary>
        private bool isSiteDataOk(StringBuilder errorMessage)
        {
            bool isOk = true;
            if (_siteRow.IsDominantSpeciesCodeNull())
            {
                errorMessage.AppendLine("Dominant species has not been set");
                isOk = false;
            }

            if (_siteRow.IsDitchNull())
            {
                errorMessage.AppendLine("Ditch has not been set");
                isOk = false;
            }

            if (_siteRow.IsSoilDepthNull())
            {
                errorMessage.AppendLine("Soil Depth has not been set");
                isOk = false;
            }

            if (_siteRow.IsSoilMoistCodeNull())
            {
                errorMessage.AppendLine("Soil Moisture has not been set");
                isOk = false;
            }

            if (_siteRow.IsLaterWNull())
            {
                errorMessage.AppendLine("Lateral Water Movement has not been set");
                isOk = false;
            }

            if (_siteRow.IsSlopeNull())
            {
                errorMessage.AppendLine("Slope has not been set");
                isOk = false;
            }

            if (_siteRow.IsPeatNull())
            {
                errorMessage.AppendLine("Peat has not been set");
                isOk = false;
            }
            
            if (_siteRow.IsGroundLayerCodeNull())
            {
                errorMessage.AppendLine("Ground layer has not been set");
                isOk = false;
            }

            if (_siteRow.IsVegetationTypeCodeNull())
            {
                errorMessage.AppendLine("Vegetation type has not been set");
                isOk = false;
            }

            return isOk;
        }


        /// <summary>
        /// Runs the full validation on every read. An unchecked unit is Inventory whatever its
        /// data, and a checked one is Checked or Error depending on Validate.
        /// </summary>
        public DataState State
        {
            get
            {
                if (this.Checked)
                {
                    string errorMessage;
                    if (this.Validate(out errorMessage))
                    {
                        return DataState.Checked;
                    }
                    return DataState.Error;
                }
                return DataState.Inventory;
            }
        }

        /// <summary>
        /// Returns null when Validate passes early, and an empty string when every check passes. It
        /// can return text even for an unchecked unit.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                string errorMessage;
                Validate(out errorMessage); //Do not use IsCheckedAndDataValid. If not checked we expect an error message
                return errorMessage;
            }
        }

        public bool IsAltitudeNull()
        {
            // Altitude reads the column without this check, so callers test it first.
            return _row.IsAltitudeNull();
        }

        public bool IsClimateNull()
        {
            return _row.IsClimateCodeNull();
        }

        /// <summary>
        /// This and the other site-level null tests dereference the site row and need HasSiteData
        /// to be true.
        /// </summary>
        public bool IsDitchNull()
        {
            return _siteRow.IsDitchNull();
        }

        public bool IsDominantSpeciesNull()
        {
            return _siteRow.IsDominantSpeciesCodeNull();
        }

        public bool IsPeatNull()
        {
            return _siteRow.IsPeatNull();
        }

        public bool IsSoilMoistureNull()
        {
            return _siteRow.IsSoilMoistCodeNull();
        }

        public bool IsVegetationTypeNull()
        {
            return _siteRow.IsVegetationTypeCodeNull();
        }

        public bool IsGroundLayerNull()
        {
            return _siteRow.IsGroundLayerCodeNull();
        }

        public bool IsSlopeDirectionNull()
        {
            return _siteRow.IsDirectionNull();
        }


        /// <summary>
        /// Typed-dataset column getters throw when the value is DBNull, so read IsAltitudeNull
        /// before using the getter.
        /// </summary>
        public int Altitude
        {
            get { return _row.Altitude; }
            set { _row.Altitude = value; }
        }

        public int? Damage
        {
            get { return _siteRow.IsDamagePercentageNull() ? (int?) null : _siteRow.DamagePercentage; }
        }

        /// <summary>
        /// Non-nullable over a nullable column. Check IsDitchNull before reading; likewise use
        /// IsPeatNull before reading Peat.
        /// </summary>
        public bool Ditch
        {
            get { return _siteRow.Ditch; }
            set { _siteRow.Ditch = value; }
        }

        /// <summary>
        /// The stored integer is cast to the enum with no range check. A code with no named member
        /// comes through as an unnamed enum value.
        /// </summary>
        public SoilDepth? SoilDepth
        {
            get { return _siteRow.IsSoilDepthNull() ? (SoilDepth?)null : (SoilDepth)_siteRow.SoilDepth; }
        }

        public TextureType? Texture
        {
            get { return _siteRow.IsTextureCodeNull() ? (TextureType?)null : (TextureType)_siteRow.TextureCode; }
        }

        public SoilMoistureType? SoilMoisture
        {
            // Assigning null throws from value.Value, so these enum setters cannot clear a column.
            // SiteIndex and TotalBasalArea are the setters that accept null.
            set { _siteRow.SoilMoistCode = (int)value.Value; }
            get { return _siteRow.IsSoilMoistCodeNull() ? (SoilMoistureType?)null : (SoilMoistureType)_siteRow.SoilMoistCode; }
        }

        public SoilWaterCode? LateralWaterMovement
        {
            get { return _siteRow.IsLaterWNull() ? (SoilWaterCode?)null : (SoilWaterCode)_siteRow.LaterW; }
        }
        public SlopeType? Slope
        {
            get { return _siteRow.IsSlopeNull() ? (SlopeType?)null : (SlopeType)_siteRow.Slope; }
        }

        public SlopeDirection? SlopeDirection
        {
            set { _siteRow.Direction = (int)value.Value; }
            get { return _siteRow.IsDirectionNull() ? (SlopeDirection?)null : (SlopeDirection)_siteRow.Direction; }
        }


        public bool Peat
        {
            get { return _siteRow.Peat; }
            set { _siteRow.Peat = value; }
        }

        public GroundLayerType? GroundLayer
        {
            set { _siteRow.GroundLayerCode = (int)value.Value; }
            get { return _siteRow.IsGroundLayerCodeNull() ? (GroundLayerType?)null : (GroundLayerType)_siteRow.GroundLayerCode; }
        }

        public VegetationType? VegetationType
        {
            set { _siteRow.VegetationTypeCode = (int)value.Value; }
            get { return _siteRow.IsVegetationTypeCodeNull() ? (VegetationType?)null : (VegetationType)_siteRow.VegetationTypeCode; }
        }

        public SpeciesGroupCode? DominantSpecies
        {
            set { _siteRow.DominantSpeciesCode = (int)value.Value; }
            // The getter casts the integer straight to the nullable enum type, which gives the
            // same value as the non-nullable cast used by the other getters.
            get { return _siteRow.IsDominantSpeciesCodeNull() ? (SpeciesGroupCode?)null : (SpeciesGroupCode?)_siteRow.DominantSpeciesCode; }
        }
        public ClimateCode? ClimateCode
        {
            set { _row.ClimateCode = (int)value.Value; }
            get { return _row.IsClimateCodeNull() ? (ClimateCode?)null : (ClimateCode)_row.ClimateCode; }
        }

        public float? SiteIndex
        {
            get { return _row.IsSiteIndexNull() ? (float?)null : _row.SiteIndex; }
            set 
            {
                // Null clears the column through SetSiteIndexNull instead of storing a value.
                if (value == null)
                {
                    _row.SetSiteIndexNull();
                    return;
                }
                _row.SiteIndex = value.Value;
            }
        }
        
        public float? TotalBasalArea
        {
            get { return _row.IsTotalBasalAreaNull() ? (float?)null : _row.TotalBasalArea; }
            set 
            {
                // Null clears the column through SetTotalBasalAreaNull, as SiteIndex does.
                if (value == null)
                {
                    _row.SetTotalBasalAreaNull();
                    return;
                }
                _row.TotalBasalArea = value.Value;
            }
        }

        public int PlotNo
        {
            get
            {
                return _row.PlotNr;
            }
        }

        public int? PlotNoOriginal
        {
            get
            {
                // Null when no original plot number was recorded. Name and the plot lookup in
                // LoadInventoryReferenceUnit both prefer this value when it is set.
                return _row.IsPlotNrOriginalNull() ? (int?)null : (int?)_row.PlotNrOriginal;
            }
        }

        public Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit TreatmentUnit
        {
            // Each read fetches the treatment unit by the stand object GUID and changes the
            // returned object. It sets a new area and keeps only this unit's prediction unit
            // before returning it.
            get
            {
                var tu = _inventory.Db.GetTreatmentUnit(this.InventoryTreatmentUnit.InventoryStandObjectGUID);
                // Plot type 1 takes the treatment unit's tree radius, and any other type takes its
                // plant radius. The reference unit's own PlotRadiusTree is not used here.
                int plotRadius = _row.PlotType == 1 ? this.InventoryTreatmentUnit.PlotRadiusTree : this.InventoryTreatmentUnit.PlotRadiusPlant;
                // Example: a radius of 10 m gives 314.16 m², times 0.0001, which is about 0.0314
                // ha.
                tu.Area = Math.Pow(plotRadius, 2) * Math.PI * 0.0001; //Calculate area in ha from plot radius in meter.
                //Only keep this reference unit in predictionunits list
                for (int i=tu.PredictionUnits.Count - 1; i >= 0; i--)
                {
                    if (tu.PredictionUnits[i].ReferenceUnitGuid != this.ReferenceUnitGUID)
                        tu.PredictionUnits.RemoveAt(i);
                }
                tu.InitializePredictionUnits(true); //We have only one prediction unit now
                return tu;
            }
        }

        /// <summary>
        /// Returns the first prediction unit whose ReferenceUnitGuid matches, or null when none
        /// does. The treatment unit passed in is not modified.
        /// </summary>
        public Teldevex.Heureka.DomainLayer.Forest.PredictionUnit GetPredictionUnit(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit)
        {
            foreach (var predUnit in treatmentUnit.PredictionUnits)
            {
                if (predUnit.ReferenceUnitGuid.Equals(this.ReferenceUnitGUID))
                {
                    return predUnit;
                }
            }
            return null;
        }

        public double? ImpedimentFraction
        {
            // Stored as a percentage and scaled by 0.01, so 20 becomes 0.2. Null when no
            // percentage is recorded.
            get { return _row.IsImpedimentPercentageNull() ? (double?)null : (double?)_row.ImpedimentPercentage * 0.01; }
        }

        public bool IsSiteDataNull()
        {
            if (_siteRow == null)
                return true;
            return false;
        }
        internal void addRowToDataset()
        {
            // Only adds when the row is absent; a deleted row is restored instead. A new site data row is always created
            // with a fresh GUID, linked by ReferenceUnitGUID, and it replaces any current
            // _siteRow.
            if (!rowExists())
            {
                // RejectChanges takes a deleted row back to its last committed values instead of
                // adding a duplicate. The else branch adds a row that is not in the table yet.
                if (_row.RowState == DataRowState.Deleted)
                    _row.RejectChanges();
                else
                    _inventory.DataSet.InvReferenceUnit.AddInvReferenceUnitRow(_row);
                _siteRow = _inventory.DataSet.InvReferenceUnitSiteData.NewInvReferenceUnitSiteDataRow();
                _siteRow.ReferenceUnitGUID = _row.ReferenceUnitGUID;
                _siteRow.ReferenceUnitSiteDataGUID = Guid.NewGuid();
                _inventory.DataSet.InvReferenceUnitSiteData.AddInvReferenceUnitSiteDataRow(_siteRow);
            }
        }

        /// <summary>
        /// Delete detaches a row that was only Added and marks any other row as Deleted. The site
        /// row is not deleted here.
        /// </summary>
        internal void removeRowFromDataset()
        {
            if (rowExists())
                _row.Delete();
        }

        /// <summary>
        /// A Deleted row counts as absent. Rows.Contains searches by primary key, so it needs
        /// ReferenceUnitGUID to be that key, and any row with the same GUID counts as present.
        /// </summary>
        private bool rowExists()
        {
            if (_row.RowState == DataRowState.Deleted)
                return false;
            return _inventory.DataSet.InvReferenceUnit.Rows.Contains(_row.ReferenceUnitGUID);
        }

        /// <summary>
        /// Returns a new view on each call, filtered to this unit's GUID. Each listed table must
        /// therefore have a ReferenceUnitGuid column, and any table type not listed throws.
        /// </summary>
        public DataView GetDataView(InventoryTableType table)
        {
            DataView dataView = null;

            switch (table)
            {
                case InventoryTableType.ReferenceUnit:
                    dataView = new DataView(_inventory.DataSet.InvReferenceUnit);
                    break;
                case InventoryTableType.ReferenceUnitPlant:
                    dataView = new DataView(_inventory.DataSet.InvReferenceUnitPlant);
                    break;
                case InventoryTableType.ReferenceUnitSiteData:
                    dataView = new DataView(_inventory.DataSet.InvReferenceUnitSiteData);
                    break;
                case InventoryTableType.ReferenceUnitTree:
                    dataView = new DataView(_inventory.DataSet.InvReferenceUnitTree);
                    break;
                case InventoryTableType.SitePosition:
                    dataView = new DataView(_inventory.DataSet.InvSitePosition);
                    break;
                case InventoryTableType.TreatmentHistory:
                    dataView = new DataView(_inventory.DataSet.InvTreatmentHistory);
                    break;
                case InventoryTableType.Tree:
                    dataView = new DataView(_inventory.DataSet.InvTree);
                    break;
                case InventoryTableType.TreeDead:
                    dataView = new DataView(_inventory.DataSet.InvTreeDead);
                    break;
                case InventoryTableType.TreeSample:
                    dataView = new DataView(_inventory.DataSet.InvTreeSample);
                    break;
                case InventoryTableType.PlantBi:
                    dataView = new DataView(_inventory.DataSet.InvPlantBi);
                    break;
                case InventoryTableType.PlantMain:
                    dataView = new DataView(_inventory.DataSet.InvPlantMain);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Table type does not belong to reference unit");
            }
            
            dataView.RowFilter = string.Format("ReferenceUnitGuid = '{0}'", this.ReferenceUnitGUID);
            return dataView;
        }

        #region IInventoryData Members

        public DataView GetData()
        {
            // Filters the reference-unit table by this unit's GUID. When that GUID is the key, the
            // view holds at most one row.
            return new DataView(_inventory.DataSet.InvReferenceUnit) {RowFilter = string.Format(string.Format("ReferenceUnitGuid = '{0}'", this.ReferenceUnitGUID)) };
        }

        public string Name
        {
            // Prefers the original plot number. Example: original 12 and PlotNo 3 show as "12";
            // without an original number it shows "3".
            get { return PlotNoOriginal == null ? PlotNo.ToString() : PlotNoOriginal.ToString(); }
        }

        /// <summary>
        /// Rebuilt on every read in a fixed order: site data, dead trees, then one node per plant
        /// row and one node per tree row. Plant and tree nodes are filtered by their own GUID and
        /// each holds its two child-table nodes.
        /// </summary>
        public IList<IInventoryData> Children
        {
            get 
            {
                string rowFilter = string.Format("ReferenceUnitGuid = '{0}'", this.ReferenceUnitGUID);
                List<IInventoryData> referenceUnitData = new List<IInventoryData>();
                referenceUnitData.Add(new ReferenceUnitChildData(InventoryTableType.ReferenceUnitSiteData, _inventory.DataSet.InvReferenceUnitSiteData, rowFilter, new IInventoryData[0], this)); //Leaf node
                referenceUnitData.Add(new ReferenceUnitChildData(InventoryTableType.TreeDead, _inventory.DataSet.InvTreeDead, rowFilter, new IInventoryData[0], this));//Leaf node
                foreach (InventoryDataSet.InvReferenceUnitPlantRow refPlantRow in _row.GetInvReferenceUnitPlantRows())
                {
                    string refPlantRowFilter = string.Format("ReferenceUnitPlantGUID = '{0}'", refPlantRow.ReferenceUnitPlantGUID);
                    ReferenceUnitChildData plantMain = new ReferenceUnitChildData(InventoryTableType.PlantMain, _inventory.DataSet.InvPlantMain, refPlantRowFilter, new IInventoryData[0], this);
                    ReferenceUnitChildData plantBi = new ReferenceUnitChildData(InventoryTableType.PlantBi, _inventory.DataSet.InvPlantBi, refPlantRowFilter, new IInventoryData[0], this);
                    referenceUnitData.Add(new ReferenceUnitChildData(InventoryTableType.ReferenceUnitPlant, _inventory.DataSet.InvReferenceUnitPlant, refPlantRowFilter, new IInventoryData[] { plantMain, plantBi }, this));
                }
                foreach (InventoryDataSet.InvReferenceUnitTreeRow refTreeRow in _row.GetInvReferenceUnitTreeRows())
                {
                    string refTreeRowFilter = string.Format("ReferenceUnitTreeGUID = '{0}'", refTreeRow.ReferenceUnitTreeGUID);
                    ReferenceUnitChildData treeData = new ReferenceUnitChildData(InventoryTableType.Tree, _inventory.DataSet.InvTree, refTreeRowFilter, new IInventoryData[0], this); //Leaf node
                    ReferenceUnitChildData treeSample = new ReferenceUnitChildData(InventoryTableType.TreeSample, _inventory.DataSet.InvTreeSample, refTreeRowFilter, new IInventoryData[0], this); //Leaf node
                    referenceUnitData.Add(new ReferenceUnitChildData(InventoryTableType.ReferenceUnitTree, _inventory.DataSet.InvReferenceUnitTree, refTreeRowFilter, new IInventoryData[] { treeData, treeSample }, this));
                }
                return referenceUnitData; 
            }
        }

        /// <summary>
        /// A tree node over one table and one row filter. State and ErrorMessage come from the
        /// owning reference unit, so every node in a unit shows its status.
        /// </summary>
        private class ReferenceUnitChildData : IInventoryData
        {
            private DataTable _table;
            private string _rowFilter;
            private string _name;
            private IList<IInventoryData> _children;
            private InventoryReferenceUnit _referenceUnit;
            public ReferenceUnitChildData(InventoryTableType tableType, DataTable table, string rowFilter, IList<IInventoryData> children, InventoryReferenceUnit referenceUnit)
            {
                _children = children;
                _referenceUnit = referenceUnit;
                // The node name comes from the DisplayNameAttribute on the matching enum field, or
                // the enum member name when the attribute is absent.
                System.ComponentModel.DisplayNameAttribute displayNameAttribute = (System.ComponentModel.DisplayNameAttribute)Attribute.GetCustomAttribute(typeof(InventoryTableType).GetField(tableType.ToString()), typeof(System.ComponentModel.DisplayNameAttribute));
                _name = displayNameAttribute == null ? tableType.ToString() : displayNameAttribute.DisplayName;
                _table = table;
                _rowFilter = rowFilter;
            }

            public DataView GetData()
            {
                return new DataView(_table) { RowFilter = _rowFilter };
            }

            public string Name
            {
                get { return _name; }
            }

            public IList<IInventoryData> Children
            {
                get { return _children; }
            }

            public DataState State
            {
                get { return _referenceUnit.State; }
            }

            public string ErrorMessage
            {
                get { return _referenceUnit.ErrorMessage; }
            }

            /// <summary>
            /// Child nodes always report false, so only the reference unit itself reports plot
            /// data.
            /// </summary>
            public bool HasPlotData
            {
                get
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// The same test as IsSiteDataNull, with the opposite sense.
        /// </summary>
        public bool HasSiteData
        {
            get
            {
                return _siteRow != null;
            }
        }
        
        /// <summary>
        /// Only reports the checked flag; it does not look at whether any plot records exist.
        /// </summary>
        public bool HasPlotData
        {
            get
            {
                return this.Checked;
            }
        }

        #endregion

        #region IComparable<InventoryReferenceUnit> Members

        /// <summary>
        /// A null other sorts before this unit. Units with equal PlotNo compare as 0 even when
        /// their original plot numbers differ.
        /// </summary>
        public int CompareTo(InventoryReferenceUnit other)
        {
            if (other == null)
                return 1;
            return this.PlotNo.CompareTo(other.PlotNo);
        }

        #endregion
        /// <summary>
        /// True only for Added or Modified rows, so a deleted or unchanged row is not counted,
        /// unlike Changed.
        /// </summary>
        internal bool IsChanged()
        {
            return _row.RowState == DataRowState.Added || _row.RowState == DataRowState.Modified;
        }
    }
}
