/*
 * Four xunit facts drive stub library code through the program's own types, each in a fresh temp
 * folder that the constructor makes and Dispose deletes. The camera fact tests points against the
 * frustum planes with a signed-distance check. The deleter fact seeds a SQLite forest database,
 * cancels one delete and completes another. The mobile fact writes an .sdf file and reads back
 * values, schema and a filled DataTable. The geometry fact hand-writes SQL Server geometry bytes,
 * reads them through SqlGeometry to WKB and NetTopologySuite, and compares areas with the same
 * shapes parsed from WKT.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.SqlServer.Types;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using SlimDX;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile;
using Camera = Teldevex.Heureka.DomainLayer.StandVis.Visual3D.Camera;
using Xunit;

namespace PlanStart.Tests
{
    // The replacements of outside libraries (stubs/) that do real work, under the program's code:
    // SlimDX's maths (the 3D view's camera and frustum culling), EF Core 7's ExecuteDelete (the
    // initial-state delete on a forest database), SQL Server Compact (the mobile inventory database) and SqlGeometry.
    public class OutsideLibrariesTests : IDisposable
    {
        /// <summary>
        /// xunit makes a new instance for each fact, so each test writes its databases into its own
        /// folder; the "N" format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "outside-" + Guid.NewGuid().ToString("N"));

        public OutsideLibrariesTests() => Directory.CreateDirectory(_dir);

        /// <summary>
        /// The recursive delete also removes forest.db and mobile.sdf.
        /// </summary>
        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// A point is inside only when its signed distance, Dot(Normal, point) + D, is zero or more
        /// for every plane; one negative plane culls it.
        /// </summary>
        private static bool inside(Camera camera, Vector3 point) =>
            camera.FrustumPlanes.All(plane => Vector3.Dot(plane.Normal, point) + plane.D >= 0);

        [Fact]
        public void CameraFrustumHoldsWhatTheCameraSeesAndCullsTheRest()
        {
            var camera = new Camera { Position = new Vector3(0, 10, 50), Target = new Vector3(0, 0, 0), AspectRatio = 4f / 3f };
            // FrustumPlanes is read only after this call, which works them out from Position,
            // Target and AspectRatio.
            camera.UpdateViewFrustumPlanes();

            Assert.True(inside(camera, new Vector3(0, 0, 0)));
            // This point is 150 units further along the view direction than the eye, past the
            // target, and stays within the far plane.
            Assert.True(inside(camera, new Vector3(5, 2, -100)));
            Assert.False(inside(camera, new Vector3(0, 10, 60)));   // behind the camera
            Assert.False(inside(camera, new Vector3(200, 0, 0)));   // far to the side
            Assert.False(inside(camera, new Vector3(0, 0, -3000))); // beyond the far plane (2000)

            // The planes' normals have length 1 and point inwards: the eye lies one unit (the near
            // distance) outside the near plane.
            var near = camera.FrustumPlanes[0];
            // The 4 is the number of decimal places compared, so the length must round to 1.0000.
            Assert.Equal(1f, near.Normal.Length(), 4);
            var eye = camera.Position;
            // The eye lies one unit behind the near plane, so its signed distance is -1; this is
            // compared to two decimal places.
            Assert.Equal(-1f, Vector3.Dot(near.Normal, eye) + near.D, 2);
        }

        [Fact]
        public void InitialStateDeleterRemovesTheChosenUnitsRowsFromEveryTableOrNoneOnCancel()
        {
            // The SQLite file lives in the per-test folder, so each run starts with no forest
            // database.
            var forest = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, "Data Source=" + Path.Combine(_dir, "forest.db"));
            var kept = Guid.NewGuid();
            // 950 units need more than one DELETE statement (900 parameters each).
            var removed = Enumerable.Range(0, 950).Select(_ => Guid.NewGuid()).ToList();
            using (var db = forest.CreateForestContext())
            {
                db.CreateDatabase();
                var area = new AreaEntity { AreaGuid = Guid.NewGuid() };
                // Each unit gets one site-data row and one initial-state unit row under a single
                // area, so both initial-state tables start with 951 rows.
                foreach (var unit in removed.Append(kept))
                    area.TreatmentUnits.Add(new TreatmentUnitEntity { TreatmentUnitGuid = unit, InitialState_SiteData = new InitialState_SiteData { SiteIndex = 24 }, InitialState_TreatmentUnit = new InitialState_TreatmentUnit { Area = 1 } });
                db.Areas.Add(area);
                db.SaveChanges();
            }

            // A cancel asked for after the first table rolls the whole delete back.
            var cancelled = new InitialStateDeleter(forest, removed);
            // The handler asks to cancel at every progress report. DoWork signals the rollback by
            // throwing, and the count of 951 shows that no row went.
            cancelled.ProgressChanged += (s, e) => e.Cancel = true;
            Assert.Throws<HeurekaDBErrorException>(() => cancelled.DoWork());
            using (var db = forest.CreateForestContext())
                Assert.Equal(951, db.InitialState_SiteData.Count());

            // With no handler attached, the delete runs to the end.
            new InitialStateDeleter(forest, removed).DoWork();
            using (var db = forest.CreateForestContext())
            {
                Assert.Equal(kept, db.InitialState_SiteData.Single().TreatmentUnitGuid);
                Assert.Equal(kept, db.InitialState_TreatmentUnits.Single().TreatmentUnitGuid);
                // Only initial-state rows go, so all 951 treatment units, the removed ones
                // included, are still there.
                Assert.Equal(951, db.TreatmentUnits.Count());
            }
        }

        [Fact]
        public void MobileDatabaseReadsBackItsValuesAsTheirSqlServerTypes()
        {
            var file = Path.Combine(_dir, "mobile.sdf");
            var inventory = Guid.NewGuid();
            // SqlCeEngine makes the empty .sdf file that DBBaseCompact then opens by path.
            new SqlCeEngine("Data Source=" + file).CreateDatabase();
            using (var db = new DBBaseCompact())
            {
                // The GUID is written as a braced string literal, and the doubled quote in 'It''s
                // 2?' stores one apostrophe.
                db.ExecuteSqlCommand(new List<string>
                {
                    "CREATE TABLE TreatmentUnit (InventoryGUID uniqueidentifier NOT NULL, Description nvarchar(50) NULL, Area real NULL)",
                    "INSERT INTO TreatmentUnit (InventoryGUID, Description, Area) VALUES ('{" + inventory + "}', 'Stand 1', 2.5)",
                    "INSERT INTO TreatmentUnit (InventoryGUID, Description, Area) VALUES ('{" + inventory + "}', 'It''s 2?', NULL)",
                }, file);
            }

            using (var db = new DBBaseCompact())
            {
                // The casts show that ExecuteScalar gives a uniqueidentifier back as Guid and
                // COUNT(*) as int, not as strings or longs.
                Assert.Equal(inventory, (Guid)new SqlCeCommand("SELECT InventoryGUID FROM TreatmentUnit", db.Connection(file)).ExecuteScalar());
                Assert.Equal(2, (int)new SqlCeCommand("SELECT COUNT(*) FROM TreatmentUnit", db.Connection(file)).ExecuteScalar());

                // The ? placeholders are positional and bound in the order the parameters are
                // added. Area is left out, so it is stored as NULL.
                var insert = new SqlCeCommand("INSERT INTO TreatmentUnit (InventoryGUID, Description) VALUES (?, ?)", db.Connection(file));
                insert.Parameters.Add("InventoryGUID", System.Data.SqlDbType.UniqueIdentifier).Value = Guid.Empty;
                insert.Parameters.Add("Description", System.Data.SqlDbType.NVarChar).Value = "Stand 3";
                insert.ExecuteNonQuery();

                var schema = new SqlCeCommand("SELECT * FROM TreatmentUnit", db.Connection(file)).ExecuteReader().GetSchemaTable();
                Assert.Equal(new[] { "InventoryGUID", "Description", "Area" }, schema.Rows.Cast<System.Data.DataRow>().Select(r => (string)r.ItemArray[7]));
                Assert.Equal(new[] { "UniqueIdentifier", "NVarChar", "Real" }, schema.Rows.Cast<System.Data.DataRow>().Select(r => r.ItemArray[11].ToString()));
                // Only InventoryGUID was declared NOT NULL, so it alone reports that it does not
                // allow nulls.
                Assert.Equal(new[] { false, true, true }, schema.Rows.Cast<System.Data.DataRow>().Select(r => (bool)r.ItemArray[10]));

                // The typed columns make Fill hand over Guid and float values. The WHERE drops the
                // 'It''s 2?' row and leaves 'Stand 1' (2.5) and 'Stand 3' (Guid.Empty).
                var table = new System.Data.DataTable();
                table.Columns.Add("InventoryGUID", typeof(Guid));
                table.Columns.Add("Area", typeof(float));
                new SqlCeDataAdapter("SELECT InventoryGUID, Area FROM TreatmentUnit WHERE Description <> 'It''s 2?'", db.Connection(file)).Fill(table);
                // 2.5 is exact in a real column, so it compares equal as 2.5f.
                Assert.Equal(new object[] { inventory, 2.5f }, table.Rows[0].ItemArray);
                Assert.Equal(Guid.Empty, table.Rows[1]["InventoryGUID"]);
            }
        }

        // SQL Server's serialized geometry: SRID, version 1, valid, points, figures (ring
        // attribute, first point) and shapes (parent, first figure, OpenGIS type).
        private static byte[] serialized(int srid, double[][] points, (byte, int)[] figures, (int, int, byte)[] shapes)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // BinaryWriter writes little-endian: a 4-byte SRID, then a version byte and a
            // properties byte.
            writer.Write(srid);
            writer.Write((byte)1);
            writer.Write((byte)0x04);
            writer.Write(points.Length);
            // Each point is an x,y pair of doubles.
            foreach (var p in points) { writer.Write(p[0]); writer.Write(p[1]); }
            writer.Write(figures.Length);
            // Each figure's offset is the index of its first point in the points list.
            foreach (var (attribute, offset) in figures) { writer.Write(attribute); writer.Write(offset); }
            writer.Write(shapes.Length);
            foreach (var (parent, figure, type) in shapes) { writer.Write(parent); writer.Write(figure); writer.Write(type); }
            return stream.ToArray();
        }

        /// <summary>
        /// Gives five points, the square's corners with the first repeated to close the ring. For
        /// example, ring(0, 0, 10) has area 100.
        /// </summary>
        private static double[][] ring(double x, double y, double side) =>
            new[] { new[] { x, y }, new[] { x + side, y }, new[] { x + side, y + side }, new[] { x, y + side }, new[] { x, y } };

        private static Geometry read(byte[] blob)
        {
            var geometry = new SqlGeometry();
            geometry.Read(new BinaryReader(new MemoryStream(blob)));
            // The stub's geometry reaches NetTopologySuite as WKB, so the area checks compare
            // values that have gone through STAsBinary.
            return new WKBReader().Read(geometry.STAsBinary().Buffer);
        }

        [Fact]
        public void SqlGeometryReadFromSqlServerHasTheAreaAndIntersectionOfItsWellKnownText()
        {
            var wkt = new WKTReader();
            var window = wkt.Read("POLYGON ((5 5, 15 5, 15 15, 5 15, 5 5))");

            // Figures start at points 0 and 5, and one root shape (parent -1) has OpenGIS type 3,
            // a polygon. Its area is 100 - 4 = 96, and its intersection with the window is 25
            // because the hole at 2..4 lies outside 5..15.
            var withHole = read(serialized(3006, ring(0, 0, 10).Concat(ring(2, 2, 2)).ToArray(), new[] { ((byte)2, 0), ((byte)0, 5) }, new[] { (-1, 0, (byte)3) }));
            var expected = wkt.Read("POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0), (2 2, 4 2, 4 4, 2 4, 2 2))");
            Assert.Equal(expected.Area, withHole.Area, 9);
            Assert.Equal(expected.Intersection(window).Area, withHole.Intersection(window).Area, 9);

            // A root shape of type 6 (multipolygon) has two type-3 children with parent 0, on
            // figures 0 and 1. The area is 16 + 36 = 52, and the intersection is 36, since the
            // 0..4 square misses the window.
            var twoParts = read(serialized(3006, ring(0, 0, 4).Concat(ring(6, 6, 6)).ToArray(), new[] { ((byte)2, 0), ((byte)2, 5) }, new[] { (-1, 0, (byte)6), (0, 0, (byte)3), (0, 1, (byte)3) }));
            expected = wkt.Read("MULTIPOLYGON (((0 0, 4 0, 4 4, 0 4, 0 0)), ((6 6, 12 6, 12 12, 6 12, 6 6)))");
            Assert.Equal(2, twoParts.NumGeometries);
            Assert.Equal(expected.Area, twoParts.Area, 9);
            Assert.Equal(expected.Intersection(window).Area, twoParts.Intersection(window).Area, 9);

            // Rebuilt from text with the stored SRID, as the database creation dialog does.
            var fromText = SqlGeometry.STGeomFromText(new SqlChars(new SqlString(expected.AsText())), 3006);
            Assert.Equal(3006, (int)fromText.STSrid);
            // EqualsExact needs the same coordinates in the same order, so the text round trip
            // must keep the vertex order and the part order.
            Assert.True(expected.EqualsExact(new WKBReader().Read(fromText.STAsBinary().Buffer)));
        }
    }
}
