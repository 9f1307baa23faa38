using System.Linq;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Imputation;
using Xunit;

namespace PlanStart.Tests
{
    /// <summary>
    /// Imputation, as its page's Impute button runs it: the stand objects of a stand register
    /// get the nearest reference unit of the reference database, stored as StandObjectCell rows.
    /// </summary>
    public class ImputationTests
    {
        /// <summary>
        /// Each stand object gets the reference unit nearest in age, basal area and height; one without
        /// any of them, and a reference unit that lacks a value, take no part.
        /// </summary>
        [Fact]
        public void StandObjectsGetTheNearestReferenceUnit_AndOnesWithoutValuesAreLeftOut()
        {
            var reference = ImportsTests.NewForestDb();
            var register = ImportsTests.NewForestDb();
            var young = Guid.NewGuid();
            var old = Guid.NewGuid();
            using (var db = reference.CreateForestContext())
            {
                db.ReferenceUnits.Add(new ReferenceUnitEntity { ReferenceUnitGuid = young, MeanAgeTotal = 20, TotalBasalArea = 8, MeanHeightArithmetic = 7, SiteIndex = 24 });
                db.ReferenceUnits.Add(new ReferenceUnitEntity { ReferenceUnitGuid = old, MeanAgeTotal = 90, TotalBasalArea = 28, MeanHeightArithmetic = 24, SiteIndex = 24 });
                db.ReferenceUnits.Add(new ReferenceUnitEntity { ReferenceUnitGuid = Guid.NewGuid(), MeanAgeTotal = 85, TotalBasalArea = 27 });
                db.SaveChanges();
            }
            Guid youngStand = Guid.NewGuid(), oldStand = Guid.NewGuid(), emptyStand = Guid.NewGuid();
            using (var db = register.CreateForestContext())
            {
                var standRegister = new StandRegisterEntity { Description = "Register" };
                standRegister.StandObjects.Add(new StandObjectEntity { StandObjectGuid = youngStand, StandId = "1", MeanAge = 25, BasalArea = 10, MeanHeightTotal = 8 });
                standRegister.StandObjects.Add(new StandObjectEntity { StandObjectGuid = oldStand, StandId = "2", MeanAge = 80 });
                standRegister.StandObjects.Add(new StandObjectEntity { StandObjectGuid = emptyStand, StandId = "3" });
                db.StandRegisters.Add(standRegister);
                db.SaveChanges();
            }

            var manager = new DatabaseManager(register);
            int id = manager.GetStandRegisters().Single().StandRegisterId;
            var imputer = new StandObjectImputer(reference);
            Assert.Equal(2, imputer.NumberOfReferenceUnits);
            Assert.Equal(2, manager.SaveResults(imputer.Impute(manager.GetStandRegisterData(id))));

            using (var db = register.CreateForestContext())
            {
                var cells = db.StandObjectCells.ToDictionary(c => c.StandObjectGuid, c => c.ReferenceUnitGuid);
                Assert.Equal(2, cells.Count);
                Assert.Equal(young, cells[youngStand]);
                Assert.Equal(old, cells[oldStand]);
            }
        }

        /// <summary>
        /// The page's Delete button: every stored result row is deleted from the database.
        /// </summary>
        [Fact]
        public void DeleteAllResultsDeletesEveryStoredRow()
        {
            var register = ImportsTests.NewForestDb();
            using (var db = register.CreateForestContext())
            {
                for (int i = 0; i < 2; i++)
                    db.StandObjectCells.Add(new StandObjectCellEntity { CellGuid = Guid.NewGuid(), StandObjectGuid = Guid.NewGuid(), ReferenceUnitGuid = Guid.NewGuid() });
                db.SaveChanges();
            }

            Assert.Equal(2, new DatabaseManager(register).DeleteAllResults());
            using (var db = register.CreateForestContext())
                Assert.Empty(db.StandObjectCells);
        }
    }
}
