/*
 * Looks up a county code, a climate zone code and whether a point is near the coast, by testing an
 * east/north point against polygons read from the forest database. Each of the three polygon lists
 * is static, so every instance shares it, and it is loaded once, on the first query that needs it,
 * under its own lock. Whichever instance loads a list first decides its contents through its own
 * DBInfo. Codes are kept as invariant-culture strings in TreatmentUnitDescription and parsed back
 * to enums on lookup. PreloadPolygonsAsync fills all three lists in parallel under the same locks
 * the queries use.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Convert coordinates from forest database to geographic coordinates
    /// </summary>
    public class CoordinateConverter
    {
        /// <summary>
        /// Each list has its own lock, so loading one kind of polygon never waits on loading
        /// another kind.
        /// </summary>
        private static readonly object _coastLock = new();
        private static readonly object _climateLock = new();
        private static readonly object _countyLock = new();

        /// <summary>
        /// Null means not yet loaded; once assigned, the list is reused for the life of the
        /// process.
        /// </summary>
        private static IList<PolygonShape> _countycodepolygons;
        private static IList<PolygonShape> _climatezonepolygons;
        private static IList<PolygonShape> _coastpolygons;
        private DBInfo _dbInfo;

        public CoordinateConverter(DBInfo db)
        {
            _dbInfo = db;
        }

        public CountyCode? GetCountyCode(double east, double north)
        {
            lock (_countyLock)
            {
                // The null check sits inside the lock, so only one thread loads and the others
                // wait for it to finish instead of loading twice.
                if (_countycodepolygons == null)
                {
                    loadCountyCodePolygons();
                }
            }

            // The first polygon containing the point wins, so where polygons overlap, the order of
            // the database rows decides the code.
            PolygonShape polygon = _countycodepolygons.FirstOrDefault(p => p.IsPointInside(new PointD(east, north)));
            if (polygon == null)
            {
                return null;
            }

            // This reverses the conversion in loadCountyCodePolygons, e.g. DLANSKOD 12 is stored
            // as "12" and comes back as (CountyCode)12.
            return (CountyCode)int.Parse(polygon.TreatmentUnitDescription);
        }

        private void loadCountyCodePolygons()
        {
            // The list is built locally and assigned only when complete, so with no DBInfo it is
            // empty rather than null; it is never retried, and every lookup then returns null.
            List<PolygonShape> polygons = new List<PolygonShape>();
            if (_dbInfo == null)
            {
                _countycodepolygons = polygons;
                return;
            }

            using (ForestDbContext context = _dbInfo.CreateForestContext())
            {
                // Only the code and shape are read, and ToList loads all rows before the context
                // is disposed.
                foreach (var grid in context.RT_Dlanskoder.Select(dlans => new { dlans.DLANSKOD, dlans.Shape }).ToList())
                {
                    if (grid.Shape != null)
                    {
                        // Guid.Empty is used because these polygons belong to no treatment unit;
                        // the description field carries the code instead.
                        PolygonShape poly = PolygonShape.CreatePolygonShape(grid.Shape, Guid.Empty);
                        poly.TreatmentUnitDescription = grid.DLANSKOD.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        polygons.Add(poly);
                    }
                }
            }

            _countycodepolygons = polygons;
        }

        public ClimateCode? GetClimateCode(double east, double north)
        {
            lock (_climateLock)
            {
                if (_climatezonepolygons == null)
                {
                    loadClimateZonePolygons();
                }
            }

            PolygonShape polygon = _climatezonepolygons.FirstOrDefault(p => p.IsPointInside(new PointD(east, north)));
            if (polygon == null)
            {
                return null;
            }

            return (ClimateCode)int.Parse(polygon.TreatmentUnitDescription);
        }

        private void loadClimateZonePolygons()
        {
            List<PolygonShape> polygons = new List<PolygonShape>();
            if (_dbInfo == null)
            {
                _climatezonepolygons = polygons;
                return;
            }

            using (ForestDbContext context = _dbInfo.CreateForestContext())
            {
                foreach (var climatezone in context.RT_Klimatzoner.Select(klimatzon => new { klimatzon.KLIMATZON, klimatzon.Shape }).ToList())
                {
                    if (climatezone.Shape != null)
                    {
                        // Zones with no KLIMATZON value are left out, so a point lying only inside
                        // such a zone gets null.
                        if (climatezone.KLIMATZON.HasValue)
                        {
                            PolygonShape poly = PolygonShape.CreatePolygonShape(climatezone.Shape, Guid.Empty);
                            poly.TreatmentUnitDescription = climatezone.KLIMATZON.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            polygons.Add(poly);
                        }
                    }
                }
            }

            _climatezonepolygons = polygons;
        }

        public bool GetCloseToCoast(double east, double north)
        {
            lock (_coastLock)
            {
                if (_coastpolygons == null)
                {
                    loadCoastPolygons();
                }
            }

            // Any containing polygon counts as near the coast; with an empty list the result is
            // always false.
            PolygonShape polygon = _coastpolygons.FirstOrDefault(p => p.IsPointInside(new PointD(east, north)));

            return polygon != null;
        }

        private void loadCoastPolygons()
        {
            List<PolygonShape> polygons = new List<PolygonShape>();
            if (_dbInfo == null)
            {
                _coastpolygons = polygons;
                return;
            }

            using (ForestDbContext context = _dbInfo.CreateForestContext())
            {
                foreach (byte[] polyByteArray in context.CoastShapes.Select(coastShape => coastShape.Shape).ToList())
                {
                    if (polyByteArray != null)
                    {
                        PolygonShape poly = PolygonShape.CreatePolygonShape(polyByteArray, Guid.Empty);
                        polygons.Add(poly);
                    }
                }
            }

            _coastpolygons = polygons;
        }

        /// <summary>
        /// Unlike the queries, this does not check for null, so each list is rebuilt even if it is
        /// already loaded.
        /// </summary>
        public async Task PreloadPolygonsAsync()
        {
            await Task.WhenAll(
                lockedRun(_coastLock, loadCoastPolygons),
                lockedRun(_climateLock, loadClimateZonePolygons),
                lockedRun(_countyLock, loadCountyCodePolygons)
            );
        }

        /// <summary>
        /// Running each loader on the pool under its list's lock stops a query from loading the
        /// same list at the same time.
        /// </summary>
        private static Task lockedRun(object locker, Action action) => Task.Run(() =>
        {
            lock (locker)
            {
                action();
            }
        });
    }
}
