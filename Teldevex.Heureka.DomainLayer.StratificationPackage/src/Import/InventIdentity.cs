/*
 * Supplies the key columns shared by every top-level record type. Identity holds columns 1–19 as
 * text, while the five integer properties split those same columns into parts, and PostType covers
 * the columns Import dispatches on.
 */
namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
    public abstract class InventIdentity : InventBase
    {
        protected InventIdentity(string data)
            : base(data)
        {
        }
        [InventField(1, 19)]
        public string Identity { get; set; }

        [InventField(1, 6)]
        public int MapId { get; set; }
        [InventField(7, 12)]
        public int DeptId { get; set; }
        [InventField(13, 14)]
        public int TreatmentUnitId { get; set; }
        [InventField(15, 17)]
        public int PlotId { get; set; }
        [InventField(18, 19)]
        public int PostType { get; set; }

    }
}
