using System;
using System.Linq;
using DotSpatial.Data;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Xunit;

namespace PlanStart.Tests
{
    // The habitat models' raster (005 HabitatModel): stands are laid on the cells whose centres
    // they hold, which is what a model's scores and neighbourhood are counted on.
    public class HabitatModelTests
    {
        private static Polygon square(double x, double y, double side) =>
            new Extent(x, y, x + side, y + side).ToPolygon();

        private static FeatureSet stands(params Polygon[] polygons)
        {
            var fs = new FeatureSet(FeatureType.Polygon);
            fs.DataTable.Columns.Add("TuGuid", typeof(string));
            fs.DataTable.Columns.Add("HabScore", typeof(double));
            double score = 0.5;
            foreach (Polygon polygon in polygons)
            {
                IFeature f = fs.AddFeature(polygon);
                f.DataRow["TuGuid"] = Guid.NewGuid().ToString();
                f.DataRow["HabScore"] = score;
                score += 0.5;
            }
            return fs;
        }

        [Fact]
        public void StandsOwnTheCellsWhoseCentresTheyHoldWithTheirScore()
        {
            // Two adjacent 100 m squares on 25 m cells: 4 x 4 cells each, none left over.
            FeatureSet fs = stands(square(0, 0, 100), square(100, 0, 100));
            var raster = new HeurekaRaster(new Extent(0, 0, 200, 100), 25);
            var handler = new HeurekaRasterHandler(raster, "TuGuid");
            foreach (IFeature f in fs.Features)
                handler.SetIntersectingCenterCellsValue(f, "HabScore");

            Assert.Equal(8, raster.NumColumns);
            Assert.Equal(4, raster.NumRows);
            Assert.Equal(32, raster.CellTreatmentUnitDictionary.Count);
            Guid first = new Guid((string)fs.Features[0].DataRow["TuGuid"]);
            Assert.Equal(16, raster.CellTreatmentUnitDictionary.Count(c => c.Value == first));
            Assert.All(raster.CellTreatmentUnitDictionary.Where(c => c.Value == first), c => Assert.True(c.Key.Item1 < 4));
            Assert.Equal(0.5, raster.Value[3, 2]);
            Assert.Equal(1.0, raster.Value[4, 2]);
        }

        [Fact]
        public void OverlappingStandsAreRefused()
        {
            FeatureSet fs = stands(square(0, 0, 100), square(50, 0, 100));
            var raster = new HeurekaRaster(new Extent(0, 0, 200, 100), 25);
            var handler = new HeurekaRasterHandler(raster, "TuGuid");
            handler.SetIntersectingCenterCellsValue(fs.Features[0], "HabScore");
            Assert.Throws<Exception>(() => handler.SetIntersectingCenterCellsValue(fs.Features[1], "HabScore"));
        }
    }
}
