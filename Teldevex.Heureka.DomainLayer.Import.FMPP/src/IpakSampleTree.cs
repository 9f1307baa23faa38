/*
 * Extends IpakTree with a set of read-write auto-properties. None of them has logic, validation or
 * an initialiser, so an unset int or double reads 0 and the unset string reads null. Because the
 * class derives from IpakTree, it also carries diameter, species, type code and dead-wood state,
 * and ConvertTreeType works on it just as on a plain tree.
 */
namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    /// <summary>
    /// The added properties are independent of one another; setting one never changes another, so
    /// consistency between them is left to whoever fills them.
    /// </summary>
    public class IpakSampleTree : IpakTree
    {
        public string DepartmentDescription
        {
            get; set;
        }
        public int PlotNo
        {
            get;set;
        }
        public int TreeNo
        {
            get;set;
        }
        public double HeightMeasured
        {
            get;set;
        }
        public double HeightCalculated
        {
            get;set;
        }
        public double AgeBH
        {
            get;set;
        }
        public int SampleTreeType
        {
            get;set;
        }
        public int SpeciesGroup
        {
            get;set;
        }
        public double H100
        {
            get;set;
        }
        public double H100Species
        {
            get;set;
        }
        public double MeanAge
        {
            get;set;
        }
        public int AgeStructure
        {
            get;set;
        }
        public double MeanDiameter
        {
            get;set;
        }
        public double MaxDiameter
        {
            get;set;
        }
        public double PropPineIncOverstory
        {
            get;set;
        }
        public double PropSpruceIncOverstory
        {
            get;set;
        }
        public double PropBirchIncOverstory
        {
            get;set;
        }
        public int Border
        {
            get;set;
        }
        public double BasalArea
        {
            get;set;
        }
        public double PropPineExclOverstory
        {
            get;set;
        }
        public double PropSpruceExclOverstory
        {
            get;set;
        }
        public double Latitude
        {
            get;
            set;
        }
        public double Altitude
        {
            get;
            set;
        }
        public int IpakRegion
        {
            get;
            set;
        }
        public int County
        {
            get;
            set;
        }
        public int StratumNo
        {
            get;
            set;
        }
        public double PInclusion
        {
            get;
            set;
        }
        public int P1
        {
            get;
            set;
        }
        public int P2
        {
            get;
            set;
        }
        public int P3
        {
            get;
            set;
        }
        public double RepresentativeArea
        {
            get;
            set;
        }
        public int Peat
        {
            get;
            set;
        }
        public double MeanQualityPine
        {
            get;
            set;
        }
        public double MeanQualitySpruce
        {
            get;
            set;
        }

        /// <summary>
        /// StratumIndex and StandIndex are separate from StratumNo; nothing here keeps these values
        /// in step.
        /// </summary>
        public int StratumIndex
        {
            get;
            set;
        }

        public int StandIndex
        {
            get;
            set;
        }

    }
}
