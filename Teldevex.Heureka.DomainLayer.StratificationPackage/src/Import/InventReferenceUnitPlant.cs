/*
 * Defines post type 5, mapping contiguous columns 20–47 to integers: a four-column row count at
 * 20–23 followed by three-column fields. Blank fields become 0, and any field ending past the
 * line's end is left unset.
 */
namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
    public class InventReferenceUnitPlant : InventIdentity
    {
        public InventReferenceUnitPlant(string data)
            : base(data)
        {
        }

        [InventField(20, 23)]
        public int NumberOfRows { get; set; }

        [InventField(24, 26)]
        public int NumberOfBiPlantGroups { get; set; }

        [InventField(27, 29)]
        public int ImpedimentPercent { get; set; }

        [InventField(30, 32)]
        public int NumberOfMainPlants { get; set; }

        [InventField(33, 35)]
        public int DistanceToMainPlant { get; set; }

        [InventField(36, 38)]
        public int RegenerationTreatment { get; set; }

        [InventField(39, 41)]
        public int CleaningTreatment { get; set; }

        [InventField(42, 44)]
        public int CleaningPeriod { get; set; }

        [InventField(45, 47)]
        public int AntalDodaHuvudplantor { get; set; }

    }
}
