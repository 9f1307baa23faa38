/*
 * Defines post type 1, with unit-level integer fields from column 21 to 66 and a creation date in
 * columns 67–72; column 20 is not mapped.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
    public class InventTreatmentUnit : InventIdentity
    {
        public InventTreatmentUnit(string data)
            : base(data)
        {
        }

        [InventField(21, 22)]
        public int NumberOfPlots { get; set; }

        [InventField(23, 24)]
        public int PlotRadiusTree { get; set; }

        [InventField(25, 26)]
        public int PlotRadiusPlant { get; set; }
        
        [InventField(27, 30)]
        public int P1 { get; set; }

        [InventField(31, 34)]
        public int P2 { get; set; }

        [InventField(35, 38)]
        public int P3 { get; set; }

        [InventField(39, 42)]
        public int SurveyorCode { get; set; }
        [InventField(43, 46)]
        public int Area { get; set; }

        [InventField(47, 50)]
        public int Latitude { get; set; }
        [InventField(51, 54)]
        public int Altitude { get; set; }
        [InventField(55, 58)]
        public int ProvyteForband { get; set; }

        [InventField(59, 62)]
        public int Region { get; set; }
        [InventField(63, 66)]
        public int FertilizationYear { get; set; }
        /// <summary>
        /// Parsed as YYMMDD with the 69 pivot in convertToType, so "990101" becomes 1 January 1999
        /// and "050101" becomes 1 January 2005.
        /// </summary>
        [InventField(67, 72)]
        public DateTime CreateDate { get; set; }
    }
}
