/*
 * Looks up which database-stored polygon contains an east/north point, to return a county code, a
 * climate code or a near-coast flag. The three polygon lists are static, so all instances share
 * them. Each list is loaded lazily under its own lock on the first query, from the database of
 * whichever instance loads it, and is then kept. PreloadPolygonsAsync reloads all three on a
 * background task. When the DBInfo is null, the table is absent or no reader comes back, the list
 * stays empty and lookups give null or false.
 */
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    public class CoordinateConverter
    {
        /// <summary>
        /// Each lock guards one of the static lists, so a load or search of one list does not block
        /// the other two.
        /// </summary>
        private static readonly object _coastLock = new object();
        private static readonly object _climateLock = new object();
        private static readonly object _countyLock = new object();

        /// <summary>
        /// Read only when this instance loads a list; a list that any instance has already loaded
        /// is reused whatever this value is.
        /// </summary>
        private DBInfo _dbInfo;

        /// <summary>
        /// Null means not loaded yet. An empty list means loaded with nothing found, and it is not
        /// retried.
        /// </summary>
        private static IList<PolygonShape> _countycodepolygons;
        private static IList<PolygonShape> _climatezonepolygons;
        private static IList<PolygonShape> _coastpolygons;

        public CoordinateConverter(DBInfo db)
        {
            _dbInfo = db;
        }

        /// <summary>
        /// Returns the code of the first polygon, in reader order, that contains the point, or null
        /// when none does. The code comes back from the text the loader stored in
        /// TreatmentUnitDescription.
        /// </summary>
        public CountyCode? GetCountyCode(double east, double north)
        {
            PolygonShape retval;
            lock (_countyLock)
            {
                if (_countycodepolygons == null)
                {
                    loadCountyCodePolygons();
                }

                // The search runs inside the lock, so a preload cannot clear and refill the list
                // while this search reads it.
                retval = _countycodepolygons.FirstOrDefault(p => p.IsPointInside(new PointD(east, north)));
            }

            if (retval == null)
            {
                return null;
            }
            else
            {
                // int.Parse accepts only whole-number text. For example, a DLANSKOD of 12 is
                // stored as "12" and becomes 12 before the cast.
                return (CountyCode)int.Parse(retval.TreatmentUnitDescription);
            }
        }

        /// <summary>
        /// Must run while _countyLock is held. The list is replaced before any check, so each early
        /// return leaves it empty rather than null.
        /// </summary>
        private void loadCountyCodePolygons()
        {
            _countycodepolygons = new List<PolygonShape>();

            if (_dbInfo == null)
            {
                return;
            }

            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();

                // ExecuteScalar gives null when INFORMATION_SCHEMA has no row for the table, so a
                // missing table ends the load with an empty list.
                string sql = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'RT_Dlanskod'";
                var check = db.BuildCommandTextNoParameter(sql).ExecuteScalar();
                if (check == null)
                {
                    return;
                }
                sql = "SELECT DLANSKOD, Shape FROM RT_Dlanskod";

                var dr = db.GetReader(sql);
                if (dr == null)
                {
                    return;
                }
                while (dr.Read())
                {
                    // DLANSKOD is read as a float and formatted with the invariant culture, so the
                    // decimal separator is always a period for the later int.Parse.
                    string dlanskod = dr.GetFloat(0).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    // GetBytes with a null buffer returns the field length. That length sizes the
                    // buffer, and the second call copies the bytes into it.
                    int len = (int)dr.GetBytes(1, 0, null, 0, 0);
                    byte[] shapebuffer = new byte[len];
                    dr.GetBytes(1, 0, shapebuffer, 0, len);

                    // TreatmentUnitDescription is reused to carry the code string that the lookup
                    // parses.
                    PolygonShape ring = PolygonShape.CreatePolygonShape(shapebuffer, Guid.Empty);
                    ring.TreatmentUnitDescription = dlanskod;

                    _countycodepolygons.Add(ring);
                }
            }
        }

        /// <summary>
        /// Same lookup as GetCountyCode, using the climate-zone list and its lock.
        /// </summary>
        public ClimateCode? GetClimateCode(double east, double north)
        {
            PolygonShape retval;
            lock (_climateLock)
            {
                if (_climatezonepolygons == null)
                {
                    loadClimateZonePolygons();
                }

                retval = _climatezonepolygons.FirstOrDefault(p => p.IsPointInside(new PointD(east, north)));
            }

            if (retval == null)
            {
                return null;
            }
            else
            {
                return (ClimateCode)int.Parse(retval.TreatmentUnitDescription);
            }
        }

        /// <summary>
        /// Same load pattern as loadCountyCodePolygons, reading RT_Klimatzoner. Must run while
        /// _climateLock is held.
        /// </summary>
        private void loadClimateZonePolygons()
        {
            _climatezonepolygons = new List<PolygonShape>();

            if (_dbInfo == null)
            {
                return;
            }

            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();

                string sql = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'RT_Klimatzoner'";
                var check = db.BuildCommandTextNoParameter(sql).ExecuteScalar();
                if (check == null)
                {
                    return;
                }
                sql = "SELECT KLIMATZON, Shape FROM RT_Klimatzoner";

                var dr = db.GetReader(sql);
                if (dr == null)
                {
                    return;
                }
                while (dr.Read())
                {
                    // KLIMATZON is read as an int, so the stored text is always a plain integer
                    // that int.Parse accepts.
                    string klimatzon = dr.GetInt32(0).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    int len = (int)dr.GetBytes(1, 0, null, 0, 0);
                    byte[] shapebuffer = new byte[len];
                    dr.GetBytes(1, 0, shapebuffer, 0, len);

                    PolygonShape ring = PolygonShape.CreatePolygonShape(shapebuffer, Guid.Empty);
                    ring.TreatmentUnitDescription = klimatzon;
                    _climatezonepolygons.Add(ring);
                }
            }
        }

        /// <summary>
        /// True when any coast polygon contains the point. When no coast polygons were loaded, it
        /// is always false.
        /// </summary>
        public bool GetCloseToCoast(double east, double north)
        {
            lock (_coastLock)
            {
                if (_coastpolygons == null)
                {
                    loadCoastPolygons();
                }
                return (_coastpolygons.FirstOrDefault(p => p.IsPointInside(new PointD(east, north))) != null);
            }
        }

        /// <summary>
        /// The coast table has no code column. Only the shapes are read, and a polygon's presence
        /// is the whole answer.
        /// </summary>
        private void loadCoastPolygons()
        {
            _coastpolygons = new List<PolygonShape>();

            if (_dbInfo == null)
            {
                return;
            }

            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();

                string sql = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'CoastShapes'";
                var check = db.BuildCommandTextNoParameter(sql).ExecuteScalar();
                if (check == null)
                {
                    return;
                }
                sql = "SELECT Shape FROM CoastShapes";

                var dr = db.GetReader(sql);
                if (dr == null)
                {
                    return;
                }
                while (dr.Read())
                {
                    int len = (int)dr.GetBytes(0, 0, null, 0, 0);
                    byte[] shapebuffer = new byte[len];
                    dr.GetBytes(0, 0, shapebuffer, 0, len);

                    PolygonShape ring = PolygonShape.CreatePolygonShape(shapebuffer, Guid.Empty);

                    _coastpolygons.Add(ring);
                }
            }
        }

        /// <summary>
        /// Returns at once and gives no Task back, so the caller cannot wait for the loads or see
        /// their exceptions. Each load runs inside its lock, so a lookup on that list waits until
        /// it is refilled. Lists that are already loaded are replaced too.
        /// </summary>
        public void PreloadPolygonsAsync()
        {
            Task.Factory.StartNew( () =>
            {
                lock(_coastLock)
                {
                    loadCoastPolygons();
                }
                lock(_climateLock)
                {
                    loadClimateZonePolygons();
                }
                lock(_countyLock)
                {
                    loadCountyCodePolygons();
                }
            });
        }
    }
}
