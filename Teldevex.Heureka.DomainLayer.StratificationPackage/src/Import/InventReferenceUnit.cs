/*
 * Defines post type 2, mapping columns 20–127 to plot-level integer and flag properties; columns
 * 54–56, 63–68 and 82–84 are not mapped to any property. Each field is read only when its end
 * column fits within the line, so a line that ends early leaves later properties at 0 or false.
 */
namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
    public class InventReferenceUnit : InventIdentity
    {
        public InventReferenceUnit(string data)
            : base(data)
        {
        }

        [InventField(20, 23)]
        public int NumberOfTreeRows { get; set; }

        [InventField(24, 26)]
        public int NumberOfSampleTrees { get; set; }

        /// <summary>
        /// Flag fields are trimmed before conversion, so "  1" in columns 27–29 gives true, while
        /// blank or "0" gives false.
        /// </summary>
        [InventField(27, 29)]
        public bool Klavgransyta { get; set; }

        [InventField(30, 32)]
        public int ImpedimentPercent { get; set; }

        [InventField(33, 35)]
        public int MeanAge { get; set; }

        [InventField(36, 38)]
        public int Likaldrighetsklass { get; set; }

        [InventField(39, 41)]
        public int ThinningHistory { get; set; }

        [InventField(42, 44)]
        public int MedelkvalitetTall { get; set; }

        [InventField(45, 47)]
        public int MedelkvalitetGran { get; set; }

        [InventField(48, 50)]
        public int Markslag { get; set; }

        [InventField(51, 53)]
        public int SoilMoistureCode { get; set; }

        [InventField(57, 59)]
        public int SiteIndex { get; set; }

        [InventField(60, 62)]
        public int SiteIndexSpecies { get; set; }

        [InventField(69, 70)]
        public bool SaplingPlot { get; set; }

        [InventField(71, 75)]
        public int Area { get; set; }

        [InventField(76, 78)]
        public int Ytstrukturklass { get; set; }

        [InventField(79, 81)]
        public int Slope { get; set; }

        [InventField(85, 87)]
        public int Texture { get; set; }

        [InventField(88, 90)]
        public int Damage { get; set; }

        [InventField(91, 97)]
        public int GPSEast { get; set; }

        [InventField(98, 104)]
        public int GPSNorth { get; set; }

        [InventField(105, 107)]
        public int Faltskikt { get; set; }

        [InventField(108, 110)]
        public int Bottenskikt { get; set; }

        [InventField(111, 113)]
        public int Markvatten { get; set; }

        [InventField(114, 116)]
        public int Jorddjup { get; set; }

        [InventField(117, 119)]
        public bool Ditch { get; set; }

        [InventField(120, 122)]
        public int Grundforhallanden { get; set; }

        [InventField(123, 125)]
        public bool Lav10 { get; set; }

        /// <summary>
        /// The last two flags are single columns, so the line must reach 126 and 127 characters
        /// respectively for them to be read.
        /// </summary>
        [InventField(126, 126)]
        public bool Naturvardesinventering { get; set; }

        [InventField(127, 127)]
        public bool Hanglavskog { get; set; }
    }
}
