/*
 * Defines post type 6, which has a post id and a count after the identity columns and then twelve
 * 5-character MainPlant slots spanning columns 24–83, each parsed from its own slice.
 */
namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
    public class InventMainPlants : InventIdentity
    {
        public InventMainPlants(string data)
            : base(data)
        {
        }

        [InventField(20, 21)]
        public int MainPlantsPostId { get; set; }

        [InventField(22, 23)]
        public int NumberOfMainPlants { get; set; }

        [InventField(24, 28)]
        public MainPlant MainPlant1 { get; set; }
        [InventField(29, 33)]
        public MainPlant MainPlant2 { get; set; }
        [InventField(34, 38)]
        public MainPlant MainPlant3 { get; set; }
        [InventField(39, 43)]
        public MainPlant MainPlant4 { get; set; }
        [InventField(44, 48)]
        public MainPlant MainPlant5 { get; set; }
        [InventField(49, 53)]
        public MainPlant MainPlant6 { get; set; }
        [InventField(54, 58)]
        public MainPlant MainPlant7 { get; set; }
        [InventField(59, 63)]
        public MainPlant MainPlant8 { get; set; }
        [InventField(64, 68)]
        public MainPlant MainPlant9 { get; set; }
        [InventField(69, 73)]
        public MainPlant MainPlant10 { get; set; }
        [InventField(74, 78)]
        public MainPlant MainPlant11 { get; set; }
        [InventField(79, 83)]
        public MainPlant MainPlant12 { get; set; }
    }

    /// <summary>
    /// Positions are relative to a 5-character slot, so for MainPlant3 at 34–38, SpeciesCode is
    /// line columns 34–35 and Height is 36–38. A slot that runs past the line's end stays null,
    /// while a blank slot inside the line gives zeros.
    /// </summary>
    public class MainPlant : InventBase
    {
        public MainPlant(string data)
            : base(data)
        {
        }

        [InventField(1, 2)]
        public int SpeciesCode { get; set; }

        [InventField(3, 5)]
        public int Height { get; set; }
    }
}
