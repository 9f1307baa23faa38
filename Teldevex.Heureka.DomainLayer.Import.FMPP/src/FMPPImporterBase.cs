using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    /// <summary>
    /// Ipak plot production status, as ReferenceUnit.PlotTypeCode holds it (1 trees, 2 saplings,
    /// 3 impediment).
    /// </summary>
    public enum ProductionStatus
    {
        Trees = 1,
        Sample = 2,
        VoteIgen = 3
    }

    /// <summary>
    /// Soil moisture of a plot in the codes of SoilMoistureType; a wholly impediment plot has none.
    /// </summary>
    public enum SoilWaterFastCode
    {
        VoteIgen = SoilMoistureType.Unknown
    }

    /// <summary>
    /// Vegetation type of a plot in the codes of VegetationType; a wholly impediment plot has none.
    /// </summary>
    public enum Veg_SveaCode
    {
        VoteIgen = VegetationType.Unknown
    }

    /// <summary>
    /// Even-aged state of a plot in the codes of AgeType; a wholly impediment plot has none.
    /// </summary>
    public enum EvenAgedStatus
    {
        VoteIgen = AgeType.Unknown
    }

    /// <summary>
    /// Soil texture of a plot in the codes of TextureType, which peat soil sets the peat flag by.
    /// </summary>
    public enum SoilTextCode
    {
        Torv = TextureType.Peat
    }

    /// <summary>
    /// The rows that the Ipak files (YTOR.DAT, PTFI.DAT) give, written into a dsForest the way the
    /// forest database holds them, and the codes and descriptions the two readers share. A value
    /// of -1 in an IpakPlot is one the file does not give and leaves its column empty.
    /// </summary>
    public abstract class FMPPImporterBase
    {
        private readonly DateTime _importTimeStamp;
        private readonly string _userName;

        protected FMPPImporterBase(DateTime importTimeStamp, string userName, FMPPImportConfigParameters importConfig)
        {
            _importTimeStamp = importTimeStamp;
            _userName = userName;
            ImportConfig = importConfig ?? new FMPPImportConfigParameters();
        }

        public FMPPImportConfigParameters ImportConfig { get; private set; }

        /// <summary>
        /// County of the region number that PTFI.DAT gives (RegionEnlSoderberg). The program
        /// has no table of the regions, so a region number that is a county code gives that
        /// county and any other number Undefined, which the age-to-breast-height model counts as
        /// the southern region.
        /// </summary>
        protected static readonly RegionCounties SoderbergRegionToCounty = new RegionCounties();

        protected class RegionCounties
        {
            public int this[int region]
            {
                get { return Enum.IsDefined(typeof(CountyCode), region) ? region : (int)CountyCode.Undefined; }
            }
        }

        #region Descriptions

        /// <summary>
        /// Ends with the separator, so a department is the prefix of its own treatment units only
        /// ("1-12-" is not one of "1-123-0").
        /// </summary>
        protected string CreateDepartmentDescription(IpakId ipakId)
        {
            return string.Format("{0}-{1}-", ipakId.KartaNummer, ipakId.AvdelningNummer);
        }

        protected string CreateTreatmentUnitDescription(IpakId ipakId)
        {
            return CreateDepartmentDescription(ipakId) + ipakId.BehandlingsEnhet;
        }

        /// <summary>
        /// A plot is numbered within its department, as PTFI.DAT (which has no treatment unit
        /// field) names it, so the site index of a YTOR.DAT plot is found again under the same key.
        /// </summary>
        protected string CreatePlotDescription(IpakId ipakId)
        {
            return string.Format("{0}-{1}:{2}", ipakId.KartaNummer, ipakId.AvdelningNummer, ipakId.YtaNummer);
        }

        /// <summary>
        /// The treatment units of a department, found by their description.
        /// </summary>
        protected IEnumerable<Guid> GetTreatmentUnitGuids(dsForest dsTarget, string departmentDescription)
        {
            var result = new List<Guid>();
            foreach (dsForest.TreatmentUnitRow row in dsTarget.TreatmentUnit.Rows)
            {
                if (!row.IsDescriptionNull() && row.Description.StartsWith(departmentDescription, StringComparison.Ordinal))
                {
                    result.Add(row.TreatmentUnitGUID);
                }
            }
            return result;
        }

        #endregion

        #region Codes

        /// <summary>
        /// The integer of a field, or defaultValue when the line is too short to hold it or it is
        /// blank or not a number.
        /// </summary>
        protected int GetPlotVariableValue(string[] plotData, int index, int defaultValue = 0)
        {
            int value;
            if (index >= plotData.Length || string.IsNullOrWhiteSpace(plotData[index]) ||
                !int.TryParse(plotData[index].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return defaultValue;
            }
            return value;
        }

        /// <summary>
        /// The date field in the form yyMMdd; null when it is not a date.
        /// </summary>
        protected DateTime? ConvertDate(string date)
        {
            DateTime result;
            if (date != null && DateTime.TryParseExact(date.Trim(), "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// The species of a file code by the species map of the import settings; a code the map
        /// holds without a species (a dead tree in the Fmpp definition) gives Unknown.
        /// </summary>
        protected SpeciesCode ConvertSpeciesCode(int inputSpeciesCode)
        {
            SpeciesCode? speciesCode;
            if (!ImportConfig.SpeciesMap.TryGetValue(inputSpeciesCode, out speciesCode))
            {
                throw new ApplicationException(string.Format("Species code {0} is not defined in the species definition.", inputSpeciesCode));
            }
            return speciesCode ?? SpeciesCode.Unknown;
        }

        // No caller names the YTOR.DAT field of the codes below: the plot line gives them as
        // not known (-1), and the reader fills county and climate from the plot position.

        protected int GetCountyCode(string[] plotData)
        {
            return -1;
        }

        protected int ConvertClimateCode(string[] plotData)
        {
            return -1;
        }

        protected int ConvertSoilMostCode(string[] plotData)
        {
            return -1;
        }

        protected int GetVegetationTypeCode(string[] plotData)
        {
            return -1;
        }

        protected int GetGroundLayerCode(string[] plotData)
        {
            return -1;
        }

        protected int GetSoilTextureCode(string[] plotData)
        {
            return -1;
        }

        protected int ConvertEvenAgedCode(string[] plotData)
        {
            return -1;
        }

        /// <summary>
        /// A plot line that is not wholly impediment holds the calipered trees of a tree plot.
        /// </summary>
        protected int ConvertPlotTypeCode(string[] plotData)
        {
            return (int)ProductionStatus.Trees;
        }

        #endregion

        #region Rows

        protected Guid InsertArea(dsForest dsTarget, string description, Guid? parentAreaGuid, int samplingType, bool isImportRoot)
        {
            dsForest.AreaRow areaRow = dsTarget.Area.NewAreaRow();
            areaRow.AreaGUID = Guid.NewGuid();
            areaRow.Description = description;
            if (parentAreaGuid != null)
            {
                areaRow.ParentAreaGUID = parentAreaGuid.Value;
            }
            // Only the import's own top area without a chosen parent is a root.
            areaRow.IsRoot = isImportRoot && parentAreaGuid == null;
            areaRow.ImportSource = (int)ImportSourceType.IPAK;
            areaRow.HasInventoryYears = false;
            areaRow.SamplingType = samplingType;
            areaRow.CreatedDate = _importTimeStamp;
            areaRow.CreatedBy = _userName;
            dsTarget.Area.Rows.Add(areaRow);
            return areaRow.AreaGUID;
        }

        protected Guid InsertTreatmentUnit(dsForest dsTarget, IpakId ipakId, Guid areaGuid, IpakPlot plot)
        {
            dsForest.TreatmentUnitRow row = dsTarget.TreatmentUnit.NewTreatmentUnitRow();
            row.TreatmentUnitGUID = Guid.NewGuid();
            row.AreaGUID = areaGuid;
            row.Description = CreateTreatmentUnitDescription(ipakId);
            row.Date = plot.Date;
            // Set again once every plot is read (FMPPImporterYtor.setTreatmentUnitAreas).
            row.Area = Convert.ToSingle(plot.TreatmentUnitArea);
            row.AreaFactor = Convert.ToSingle(plot.TreatmentUnitRepresentativeArea);
            row.OwnerType = 0;
            row.CreatedDate = _importTimeStamp;
            row.CreatedBy = _userName;
            dsTarget.TreatmentUnit.Rows.Add(row);
            return row.TreatmentUnitGUID;
        }

        protected dsForest.ReferenceUnitRow InsertReferenceUnit(dsForest dsTarget, IpakPlot plot)
        {
            dsForest.ReferenceUnitRow row = dsTarget.ReferenceUnit.NewReferenceUnitRow();
            row.ReferenceUnitGUID = Guid.NewGuid();
            row.Latitude = Convert.ToSingle(plot.Latitude);
            row.Altitude = Convert.ToSingle(plot.Altitude);
            row.SiteIndex = Convert.ToSingle(plot.SiteIndex);
            row.SiteIndexBestMethod = Convert.ToSingle(plot.SiteIndexBestMethod);
            if (plot.SiteIndexH >= 0)
                row.SiteIndexH = plot.SiteIndexH;
            row.ImpedimentFraction = Convert.ToSingle(plot.ImpedimentFraction);
            row.PlotArea = Convert.ToSingle(plot.PlotArea);
            row.PlotTypeCode = plot.PlotTypeCode;
            row.Peat = plot.Peat > 0;
            row.Ditch = plot.Ditch > 0;
            row.Split = plot.Split > 0;
            row.DataTypeCode = plot.DataTypeCode;
            row.Date = plot.Date;
            row.DominantSpeciesCode = plot.DominantSpeciesCode;
            if (plot.MeanAgeTotal > 0)
                row.MeanAgeTotal = Convert.ToSingle(plot.MeanAgeTotal);
            if (plot.MeanAgeBreastHeight >= 0)
                row.MeanAgeBreastHeight = Convert.ToSingle(plot.MeanAgeBreastHeight);
            if (plot.TotalBasalArea >= 0)
                row.TotalBasalArea = Convert.ToSingle(plot.TotalBasalArea);
            if (plot.FieldEstimatedBasalArea >= 0)
                row.FieldEstimatedBasalArea = Convert.ToSingle(plot.FieldEstimatedBasalArea);
            if (plot.DistanceToCoast > 0)
                row.DistanceToCoast = plot.DistanceToCoast;
            // Codes below 1 are not given by the file (0 is no member of these code lists).
            if (plot.SoilMoistCode > 0) row.SoilMoistCode = plot.SoilMoistCode;
            if (plot.VegetationTypeCode > 0) row.VegetationTypeCode = plot.VegetationTypeCode;
            if (plot.EvenAgedCode > 0) row.EvenAgedCode = plot.EvenAgedCode;
            if (plot.ClimateCode > 0) row.ClimateCode = plot.ClimateCode;
            if (plot.GroundWaterCode > 0) row.GroundWaterCode = plot.GroundWaterCode;
            if (plot.GroundLayerCode > 0) row.GroundLayerCode = plot.GroundLayerCode;
            if (plot.TextureCode > 0) row.TextureCode = plot.TextureCode;
            if (plot.MaturityClassCode > 0) row.MaturityClassCode = plot.MaturityClassCode;
            if (plot.SeedTrees >= 0) row.SeedTrees = plot.SeedTrees;
            if (plot.Humidity >= 0) row.Humidity = plot.Humidity;
            if (plot.Damaged >= 0) row.Damage = plot.Damaged;
            if (plot.CleaningProposal >= 0) row.CleaningProposal = plot.CleaningProposal;
            var extra = plot.AdditionalHeurekaVariables;
            if (extra.HeurekaSlope > 0) row.SlopeTypeCode = extra.HeurekaSlope;
            if (extra.HeurekaSoilDepth > 0) row.SoilDepthCode = extra.HeurekaSoilDepth;
            if (extra.HeurekaSurface > 0) row.Surface = extra.HeurekaSurface;
            if (extra.HeurekaSoilBearingCapacity > 0) row.SoilBearingCapacity = extra.HeurekaSoilBearingCapacity;
            // A region the forest database does not list leaves the key empty; the site then takes
            // its region flags from county and climate.
            if (dsTarget.IpakRegion.FindByIpakRegion(plot.IpakRegion) != null)
                row.IpakRegion = plot.IpakRegion;
            row.CreatedDate = _importTimeStamp;
            row.CreatedBy = _userName;
            dsTarget.ReferenceUnit.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// The thinning history field gives the years since the last thinning, the fertilization
        /// field the two-digit year of the last fertilization; 0 or less means none.
        /// </summary>
        protected void InsertTreatmentHistory(dsForest dsTarget, Guid referenceUnitGuid, IpakPlot plot)
        {
            if (plot.ThinningHistory > 0)
            {
                addTreatmentHistory(dsTarget, referenceUnitGuid, TreatmentType.Thinning, plot.ThinningHistory);
            }
            if (plot.FertilizationYear > 0)
            {
                int year = plot.Date.Year - plot.Date.Year % 100 + plot.FertilizationYear;
                if (year > plot.Date.Year)
                    year -= 100;
                addTreatmentHistory(dsTarget, referenceUnitGuid, TreatmentType.Fertilization, plot.Date.Year - year);
            }
        }

        private void addTreatmentHistory(dsForest dsTarget, Guid referenceUnitGuid, TreatmentType treatmentType, int yearsSinceTreatment)
        {
            dsForest.TreatmentHistoryRow row = dsTarget.TreatmentHistory.NewTreatmentHistoryRow();
            row.TreatmentHistoryGUID = Guid.NewGuid();
            row.ReferenceUnitGUID = referenceUnitGuid;
            row.TreatmentTypeCode = (int)treatmentType;
            row.YearsSinceTreatment = yearsSinceTreatment;
            dsTarget.TreatmentHistory.Rows.Add(row);
        }

        /// <summary>
        /// The cell of a plot; its position is stored in SWEREF 99 TM, so an RT90 position of the
        /// file is converted.
        /// </summary>
        protected dsForest.CellRow InsertCell(dsForest dsTarget, IpakId ipakId, Guid treatmentUnitGuid, Guid referenceUnitGuid, IpakPlot plot)
        {
            dsForest.CellRow row = dsTarget.Cell.NewCellRow();
            row.CellGUID = Guid.NewGuid();
            row.TreatmentUnitGUID = treatmentUnitGuid;
            row.ReferenceUnitGUID = referenceUnitGuid;
            row.Description = CreatePlotDescription(ipakId);
            if (plot.CountyCode > 0)
                row.DirectCountyCode = plot.CountyCode;
            var position = new PointF(plot.AdditionalHeurekaVariables.HeurekaEastCoordRt90, plot.AdditionalHeurekaVariables.HeurekaNorthCoordRt90);
            if (position.X > 0 && position.Y > 0)
            {
                if (CoordinateTransformer.CheckCoordinateSystemRt90orSweref(position) == CoordinateSystemType.Rt90)
                    position = GISHelpers.Sweref99TMFromRT9025gonV(position);
                row.GPSEast = position.X;
                row.GpsNorth = position.Y;
                row.CoordinateTypeCode = (int)CoordinateType.Other;
            }
            dsTarget.Cell.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// A calipered tree of a plot stands for one stem.
        /// </summary>
        protected void InsertTree(dsForest dsTarget, IpakTree tree)
        {
            dsForest.TreeRow row = dsTarget.Tree.NewTreeRow();
            row.TreeGUID = Guid.NewGuid();
            row.ReferenceUnitGUID = tree.ReferenceUnitGUID;
            row.SpeciesCode = (int)ConvertSpeciesCode(tree.InputSpeciesCode);
            row.Diameter = tree.Diameter;
            row.TypeCode = tree.TypeCode;
            row.Stems = tree.Stems > 0 ? tree.Stems : 1;
            if (tree.Height > 0) row.Height = tree.Height;
            if (tree.Age > 0) row.Age = tree.Age;
            if (tree.GPSEast > 0) row.GPSEast = tree.GPSEast;
            if (tree.GPSNorth > 0) row.GPSNorth = tree.GPSNorth;
            row.OriginalId = tree.OriginalId;
            dsTarget.Tree.Rows.Add(row);
        }

        protected void InsertDeadTree(dsForest dsTarget, IpakTree tree)
        {
            dsForest.DeadTreeRow row = dsTarget.DeadTree.NewDeadTreeRow();
            row.DeadTreeGUID = Guid.NewGuid();
            row.ReferenceUnitGUID = tree.ReferenceUnitGUID;
            row.SpeciesCode = (int)ConvertSpeciesCode(tree.InputSpeciesCode);
            row.Diameter = Convert.ToInt32(tree.Diameter);
            row.Stems = tree.Stems > 0 ? tree.Stems : 1;
            // Position is stored from 1 (the forest reader subtracts 1).
            if (tree.DeadTreePosition != null) row.Position = (int)tree.DeadTreePosition.Value + 1;
            if (tree.DecayClass != null) row.DecayClass = (int)tree.DecayClass.Value;
            row.OriginalId = tree.OriginalId;
            dsTarget.DeadTree.Rows.Add(row);
        }

        #endregion
    }
}
