/*
 * Turns each stand object of a stand register into forest rows under one new area. Simulate opens
 * a single forest context, adds the area and passes every stand object to simulateStand.
 * simulateStand picks a plot type from the mean height, validates the stand and, if it passes,
 * writes a treatment unit, its polygon and one reference unit and cell per plot. createTrees then
 * fills each plot with simulated trees or saplings. Nothing is written until the one SaveChanges
 * at the end, and stands that fail validation are only recorded in Rejected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    /// <summary>
    /// Simulates the trees of the stands of a stand register: each valid stand object becomes a
    /// treatment unit (tied to its stand object) with a number of plots, whose trees come from a
    /// Weibull diameter distribution of the stand's basal area and dg per species
    /// (EstablishedStandTreeSimulator), or, on a young stand, from its stems and mean height per
    /// species as saplings. The rows go under a new area in the forest database.
    /// </summary>
    public class TreeSimulatorEngine
    {
        /// <summary>
        /// The conifer criterion of the treatment model's default settings (stems per hectare).
        /// </summary>
        private const int ConiferCriteria = 1000;

        private readonly DBInfo _dbInfo;
        /// <summary>
        /// Cleared at the start of each Simulate, so it only holds the stands of the latest run.
        /// </summary>
        private readonly List<string> _rejected = new List<string>();

        public TreeSimulatorEngine(DBInfo dbInfo)
        {
            _dbInfo = dbInfo;
            // Defaults are one 100 m² plot, at most ten trees per species and the Middle
            // distribution. The setters accept any value, but the validator rejects a plot area or
            // plot count of zero or less for each stand.
            PlotArea = 100.0;
            NumberOfPlots = 1;
            MaxNumberOfTreesPerSpecies = 10;
            Distribution = Distribution.Middle;
        }

        /// <summary>Plot area in square metres.</summary>
        public double PlotArea { get; set; }

        public int NumberOfPlots { get; set; }

        public int MaxNumberOfTreesPerSpecies { get; set; }

        public Distribution Distribution { get; set; }

        /// <summary>
        /// Stand id and reason of each stand object that was left out.
        /// </summary>
        public IList<string> Rejected
        {
            get { return _rejected; }
        }

        /// <summary>
        /// Simulates every stand object of the register and returns the area that holds them,
        /// created under parentAreaGuid (a new root area when null).
        /// </summary>
        public Guid Simulate(int standRegisterId, Guid? parentAreaGuid, string description)
        {
            _rejected.Clear();
            // Read once, so every row of a run gets the same CreatedDate and CreatedBy.
            DateTime now = DateTime.Now;
            string user = Environment.UserName;
            // The stand objects are loaded through ForestManager before the context below is
            // opened.
            IList<StandObjectData> standObjects = new ForestManager(_dbInfo).GetStandObjects(standRegisterId);

            var area = new AreaEntity
            {
                AreaGuid = Guid.NewGuid(),
                Description = description,
                ParentAreaGuid = parentAreaGuid,
                IsRoot = parentAreaGuid == null,
                ImportSource = (int)ImportSourceType.StandRegister,
                SamplingType = (int)SamplingType.Stand,
                CreatedDate = now,
                CreatedBy = user
            };

            // All rows of the run go through this one context and are saved together. An exception
            // before SaveChanges, such as a shape that fails to parse, leaves nothing saved.
            using (var context = _dbInfo.CreateForestContext())
            {
                context.Areas.Add(area);
                foreach (StandObjectData data in standObjects)
                {
                    simulateStand(context, data, area.AreaGuid, now, user);
                }
                context.SaveChanges();
            }
            // Returned even when every stand was rejected, in which case the area holds no
            // treatment units.
            return area.AreaGuid;
        }

        /// <summary>
        /// Writes one stand's rows into the caller's context, or only records a rejection. It calls
        /// SaveChanges on nothing itself.
        /// </summary>
        private void simulateStand(Teldevex.Heureka.BaseLayer.Database.ForestDb.ForestDbContext context, StandObjectData data,
            Guid areaGuid, DateTime now, string user)
        {
            SpeciesGroupCode mainSpecies;
            // The mean height drives GetPlotType, which chooses between simulated trees, saplings
            // and a plot without trees.
            double meanHeight = StandObjectCalculator.CalculateMeanHeight(data, ConiferCriteria, out mainSpecies);
            PlotTypes plotType = StandObjectCalculator.GetPlotType(TreeListSimulation.SimulationType.None, data, meanHeight);

            string errorMessage = string.Empty;
            bool valid;
            switch (plotType)
            {
                case PlotTypes.Trees:
                    // validateCommon is true here so the common site checks also run; this call
                    // clears errorMessage before it starts.
                    valid = TreeSimulatorValidator.InputIsValidTree(data, PlotArea, NumberOfPlots, true, ref errorMessage);
                    break;
                case PlotTypes.Saplings:
                    valid = TreeSimulatorValidator.InputIsValidPlant(data, PlotArea, NumberOfPlots, ConiferCriteria, ref errorMessage);
                    break;
                default:
                    // A wholly impediment stand has no trees; its plots are written empty.
                    valid = TreeSimulatorValidator.CommonInputIsValid(data, PlotArea, NumberOfPlots, ref errorMessage);
                    break;
            }
            if (!valid)
            {
                // The entry reads "StandId: messages", with the trailing line break trimmed. The
                // stand gets no rows, and the remaining stands are still simulated.
                _rejected.Add(data.StandId + ": " + errorMessage.Trim());
                return;
            }

            // The conversion keeps only the calendar date and drops the time of day.
            DateOnly? date = data.Date != null ? DateOnly.FromDateTime(data.Date.Value) : (DateOnly?)null;
            // Area and AreaFactor both take the productive area, falling back to the total area
            // and then to 0.
            var treatmentUnit = new TreatmentUnitEntity
            {
                TreatmentUnitGuid = Guid.NewGuid(),
                AreaGuid = areaGuid,
                Description = data.StandId,
                StandObjectGuid = data.Guid,
                Date = date,
                Area = (float)(data.ProductiveArea ?? data.TotalArea ?? 0.0),
                AreaFactor = (float)(data.ProductiveArea ?? data.TotalArea ?? 0.0),
                CreatedDate = now,
                CreatedBy = user
            };
            context.TreatmentUnits.Add(treatmentUnit);
            // The register's outline of the stand (StandObjectShape: rings of east north pairs as
            // text, each hole after its ring) is the treatment unit's polygon, which the map draws.
            var factory = new NetTopologySuite.Geometries.GeometryFactory();
            var polygons = new List<NetTopologySuite.Geometries.Polygon>();
            foreach (StandObjectShapeEntity shape in context.StandObjectShapes.Where(s => s.StandObjectGuid == data.Guid).OrderBy(s => s.Id).ToList())
            {
                // Splitting on a null separator array splits on whitespace, and the numbers are
                // parsed with the invariant culture. Pairs are read as east, north, so an odd
                // trailing value is dropped.
                double[] xy = shape.Shape.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                var ring = factory.CreateLinearRing(Enumerable.Range(0, xy.Length / 2).Select(i => new NetTopologySuite.Geometries.Coordinate(xy[2 * i], xy[2 * i + 1])).ToArray());
                // Rows are read in Id order. For example, ring A, hole B, ring C gives two
                // polygons, A with hole B and C, which are stored as a multipolygon. A hole with
                // no ring before it becomes a polygon of its own.
                if (shape.Hole == true && polygons.Count > 0)
                    polygons[polygons.Count - 1] = factory.CreatePolygon(polygons[polygons.Count - 1].Shell, polygons[polygons.Count - 1].Holes.Concat(new[] { ring }).ToArray());
                else
                    polygons.Add(factory.CreatePolygon(ring));
            }
            // A stand without shapes gets no GIS_Polygon row.
            if (polygons.Count > 0)
                context.GIS_Polygons.Add(new GIS_Polygon { TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid, Shape = polygons.Count == 1 ? polygons[0] : factory.CreateMultiPolygon(polygons.ToArray()) });

            // Each plot gets its own reference unit, cell and tree rows, all tied to the same
            // treatment unit.
            for (int plot = 1; plot <= NumberOfPlots; plot++)
            {
                var referenceUnit = createReferenceUnit(data, plotType, date, now, user);
                context.ReferenceUnits.Add(referenceUnit);
                // Cell descriptions number the plots from 1, e.g. "12:1" and "12:2" for stand 12
                // with two plots.
                context.Cells.Add(new CellEntity
                {
                    CellGuid = Guid.NewGuid(),
                    TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid,
                    ReferenceUnitGuid = referenceUnit.ReferenceUnitGuid,
                    Description = data.StandId + ":" + plot,
                    DirectCountyCode = (int?)data.CountyCode,
                    GPSEast = data.CoordEast,
                    GpsNorth = data.CoordNorth,
                    CoordinateTypeCode = (int)CoordinateType.Other
                });
                // createTrees is an iterator, so its trees are built while this loop adds them.
                foreach (TreeEntity tree in createTrees(data, plotType, referenceUnit.ReferenceUnitGuid))
                {
                    context.Trees.Add(tree);
                }
            }
        }

        /// <summary>
        /// Copies the stand's site and stand data onto the reference unit, converting each value to
        /// the column's numeric type.
        /// </summary>
        private ReferenceUnitEntity createReferenceUnit(StandObjectData data, PlotTypes plotType, DateOnly? date, DateTime now, string user)
        {
            // ReferenceUnit.PlotTypeCode: 1 trees, 2 saplings, 3 impediment.
            int plotTypeCode = plotType == PlotTypes.Trees ? 1 : plotType == PlotTypes.Saplings ? 2 : 3;
            // The lifted comparison is false when TotalArea is null, so the fraction is null then
            // as well as when it is zero. For example, 2 ha of impediment in 10 ha total gives
            // 0.2.
            double? impediment = data.TotalArea > 0 ? data.ImpedimentArea / data.TotalArea : null;
            return new ReferenceUnitEntity
            {
                ReferenceUnitGuid = Guid.NewGuid(),
                Date = date,
                PlotArea = (float)PlotArea,
                PlotTypeCode = plotTypeCode,
                Latitude = (float?)data.Latitude,
                Altitude = (float?)data.Altitude,
                SiteIndex = (float?)data.SIS,
                SiteIndexBestMethod = (float?)data.SiteIndexManagement,
                DominantSpeciesCode = (int?)data.SiteIndexSpecies,
                ClimateCode = (int?)data.ClimateCode,
                EvenAgedCode = (int?)data.EvenAgedCode,
                SoilMoistCode = (int?)data.SoilMoistCode,
                VegetationTypeCode = (int?)data.VegetationTypeCode,
                TextureCode = (int?)data.TextureCode,
                GroundLayerCode = (int?)data.GroundLayerCode,
                GroundWaterCode = (int?)data.SoilWaterCode,
                SoilDepthCode = (int?)data.SoilDepthCode,
                SlopeTypeCode = (int?)data.Slope,
                Surface = (int?)data.Surface,
                SoilBearingCapacity = (int?)data.SoilBearingCapacity,
                Peat = data.Peat,
                Ditch = data.Ditch,
                MeanAgeTotal = (float?)data.MeanAge,
                ImpedimentFraction = (float?)impediment,
                TotalBasalArea = (float?)data.BasalArea,
                CreatedDate = now,
                CreatedBy = user
            };
        }

        /// <summary>
        /// Returns no trees for a plot that is neither Trees nor Saplings, so impediment plots stay
        /// empty.
        /// </summary>
        private IEnumerable<TreeEntity> createTrees(StandObjectData data, PlotTypes plotType, Guid referenceUnitGuid)
        {
            if (plotType == PlotTypes.Trees)
            {
                // Species without basal area are left out: their dg would be zero.
                SpeciesDict basalArea = StandObjectCalculator.GetBasalAreaPerSpecies(data);
                // The dg values are derived from the basal area per species just computed.
                SpeciesDict dg = StandObjectCalculator.GetDGPerSpecies(data, basalArea);
                var withTrees = new SpeciesDict();
                var dgWithTrees = new SpeciesDict();
                // A species needs both basal area and dg above double.Epsilon to be passed to the
                // simulator.
                foreach (SpeciesCode species in basalArea.Keys.Where(s => basalArea[s] > double.Epsilon && dg[s] > double.Epsilon))
                {
                    withTrees[species] = basalArea[species];
                    dgWithTrees[species] = dg[species];
                }
                var simulator = new EstablishedStandTreeSimulator();
                // Mean age is checked by InputIsValidTree for tree stands, so the 0.0 fallback is
                // not used after validation. Every tree is written to the main layer.
                foreach (TreeAlias alias in simulator.CreateTreeList(withTrees, dgWithTrees, data.MeanAge ?? 0.0, PlotArea,
                    MaxNumberOfTreesPerSpecies, Distribution, TreeLayerTypeCode.MainLayerOrOneLayer))
                {
                    yield return new TreeEntity
                    {
                        TreeGuid = Guid.NewGuid(),
                        ReferenceUnitGuid = referenceUnitGuid,
                        SpeciesCode = (int)alias.SpeciesCode,
                        Diameter = alias.Diameter,
                        Stems = alias.Stems,
                        TypeCode = (int)Tree.ToExternalFormat(alias.TreeType)
                    };
                }
            }
            else if (plotType == PlotTypes.Saplings)
            {
                // One sapling row per species: its stems on the plot and the stand's mean height
                // of the regeneration species.
                double height = StandObjectCalculator.CalculateMeanHeight(data, ConiferCriteria);
                // Stems per species are converted to the plot by scaling with PlotArea / 10000;
                // e.g. 2000 stems per hectare on a 100 m² plot gives 20 stems.
                SpeciesDict stems = StandObjectCalculator.GetStemsPerSpecies(data);
                foreach (SpeciesCode species in stems.Keys.Where(s => stems[s] > double.Epsilon))
                {
                    // Each sapling row carries the same stand mean height whatever its species.
                    yield return new TreeEntity
                    {
                        TreeGuid = Guid.NewGuid(),
                        ReferenceUnitGuid = referenceUnitGuid,
                        SpeciesCode = (int)species,
                        Stems = stems[species] * PlotArea / 10000.0,
                        Height = height,
                        TypeCode = (int)ExternalTreeType.MainSapling
                    };
                }
            }
        }
    }
}
