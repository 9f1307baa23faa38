/*
 * Holds the values of one plot line after conversion to the program's codes and units, for
 * FMPPImporterBase to copy into the reference unit, cell, treatment unit and treatment history
 * rows. A value of -1 means the file gives none. The insert methods leave a column empty when its
 * value is negative, or below 1 for codes.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    /// <summary>
    /// One plot line of YTOR.DAT converted to the program's codes and units: the values of its
    /// reference unit, cell and treatment unit. -1 marks a value the file does not give.
    /// </summary>
    public class IpakPlot
    {
        public IpakPlot()
        {
            // Created here and never replaced (private setter), so InsertReferenceUnit and
            // InsertCell read its fields without a null check.
            AdditionalHeurekaVariables = new HeurekaVariables();
        }

        public double Latitude { get; set; }
        public double Altitude { get; set; }
        public double SiteIndex { get; set; }
        public double SiteIndexBestMethod { get; set; }
        public double SiteIndexH { get; set; }
        public double ImpedimentFraction { get; set; }
        public int SoilMoistCode { get; set; }
        public int VegetationTypeCode { get; set; }
        public int PlotTypeCode { get; set; }
        public int EvenAgedCode { get; set; }
        public int ClimateCode { get; set; }
        /// <summary>
        /// Peat, Ditch and Split are flags: any value above 0 stores true, and both 0 and -1 store
        /// false.
        /// </summary>
        public int Peat { get; set; }
        public double PlotArea { get; set; }
        public double TreatmentUnitArea { get; set; }
        public double TreatmentUnitRepresentativeArea { get; set; }
        public int DominantSpeciesCode { get; set; }
        /// <summary>
        /// Stored only when above 0, so an age of 0 is left empty, unlike the fields checked with
        /// &gt;= 0.
        /// </summary>
        public double MeanAgeTotal { get; set; }
        public double MeanAgeBreastHeight { get; set; }
        public int Ditch { get; set; }
        public double TotalBasalArea { get; set; }
        public double FieldEstimatedBasalArea { get; set; }
        public double MeanDiameterArithmetic { get; set; }
        public int DistanceToCoast { get; set; }
        public int GroundWaterCode { get; set; }
        public int GroundLayerCode { get; set; }
        public int TextureCode { get; set; }
        public int Stems { get; set; }
        public int DataTypeCode { get; set; }
        /// <summary>
        /// Also anchors the two-digit FertilizationYear: for a date in 2003 and year 98, 2003 - 3 +
        /// 98 = 2098 is later than 2003, so 1998 is used, which is 5 years since treatment.
        /// </summary>
        public DateTime Date { get; set; }
        public int Split { get; set; }
        public int MaturityClassCode { get; set; }
        public int SeedTrees { get; set; }
        public int Humidity { get; set; }
        public int Damaged { get; set; }
        public int CleaningProposal { get; set; }
        public int IpakRegion { get; set; }
        public int CountyCode { get; set; }
        public int ThinningHistory { get; set; }
        public int FertilizationYear { get; set; }

        /// <summary>
        /// The fields that newer files add after position 114; -1 where the line is shorter.
        /// </summary>
        public HeurekaVariables AdditionalHeurekaVariables { get; private set; }

        public class HeurekaVariables
        {
            /// <summary>
            /// A position is stored only when both coordinates are above 0. It is converted to
            /// SWEREF 99 TM only if it is detected as RT90.
            /// </summary>
            public int HeurekaEastCoordRt90 { get; set; }
            public int HeurekaNorthCoordRt90 { get; set; }
            public int HeurekaSlope { get; set; }
            public int HeurekaSoilDepth { get; set; }
            public int HeurekaSurface { get; set; }
            public int HeurekaSoilBearingCapacity { get; set; }
        }
    }
}
