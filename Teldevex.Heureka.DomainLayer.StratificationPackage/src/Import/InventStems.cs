/*
 * Defines post type 3, which has a post id and a count after the identity columns, followed by
 * nine 7-character StemData slots spanning columns 24–86.
 */
namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
    public class InventStems : InventIdentity
    {
        public InventStems(string data)
            : base(data)
        {
        }

        [InventField(20, 21)]
        public int StemsPostId { get; set; }

        [InventField(22, 23)]
        public int NumberOfStems { get; set; }

        [InventField(24, 30)]
        public StemData Stem1 { get; set; }

        [InventField(31, 37)]
        public StemData Stem2 { get; set; }
        [InventField(38, 44)]
        public StemData Stem3 { get; set; }
        [InventField(45, 51)]
        public StemData Stem4 { get; set; }
        [InventField(52, 58)]
        public StemData Stem5 { get; set; }
        [InventField(59, 65)]
        public StemData Stem6 { get; set; }
        [InventField(66, 72)]
        public StemData Stem7 { get; set; }
        [InventField(73, 79)]
        public StemData Stem8 { get; set; }
        [InventField(80, 86)]
        public StemData Stem9 { get; set; }
    }

    /// <summary>
    /// Each slot holds species in positions 1–2, status in 3 and diameter in 4–6. Its seventh
    /// character sets SampleTree when it is 'P'; for Stem1 that is line column 30.
    /// </summary>
    public class StemData : InventBase
    {
        public StemData(string data) : base(data)
        {
            SampleTree = data[6] == 'P';
        }

        [InventField(1, 2)]
        public int SpeciesCode { get; set; }

        [InventField(3, 3)]
        public int Status { get; set; }

        [InventField(4, 6)]
        public int Diameter { get; set; }

        /// <summary>
        /// This property has no InventField, so the constructor's value stands unless
        /// InventConfig.txt gives StemData a range for it.
        /// </summary>
        public bool SampleTree { get; set; }

    }
}
