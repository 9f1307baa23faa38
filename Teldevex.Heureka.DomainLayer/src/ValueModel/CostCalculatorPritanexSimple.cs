using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;



namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    /// <summary>
    /// Class used for calculations made in Gamla Indelningspaketet
    /// </summary>
    public class CostCalculatorPritanexSimple : CostCalculatorHarvestBase
    {
        #region Constructor and destructor
        /// <summary>
        /// indelningspaketet
        /// </summary>
        public CostCalculatorPritanexSimple(IControlCategory us)
            : base(us)
        {
        }
        public CostCalculatorPritanexSimple(): base()
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Calculated according to thinning model. This type is used
        /// independently if it is a thinning or a final felling that 
        /// it is calculating for
        /// </summary>
        protected override double ForwarderCostFinalFelling()
        {  
            if (HarvestedStemsPulpAndTimber <= 0)
                return 0.0;
            // The thinning forwarder does not check volume, and only final felling returns 0 for
            // zero volume.
            if (ForwardedVolumeM3f <= 0)
                return 0;
            double forwarderCapacity = GetForwarderCapacityFinalFelling();
            return forwardingCost(Configuration.ForwarderCostFinalFellingCoefficients.B0,
                Configuration.ForwarderCostFinalFellingCoefficients.B1, Configuration.ForwarderCostFinalFelling, forwarderCapacity);
        }

        /// <summary>
        /// Forwarder for thinnings. The forwarder capacity depends on what thinning number it is.
        /// </summary>
        protected override double ForwarderCostThinning()
        {
            if (HarvestedStemsPulpAndTimber <= 0)
                return 0.0;
            double forwarderCapacity = GetForwarderCapacityThinning(ThinningNo);
            return forwardingCost(Configuration.ForwarderCostThinningCoefficients.B0,
                Configuration.ForwarderCostThinningCoefficients.B1, Configuration.ForwarderCostThin, forwarderCapacity);
        }

        /// <summary>
        /// Harvester for final felling. Includes the felling cost, costs for leaving 
        /// unharvested trees, nature conservation and checkerboard felling costs
        /// </summary>
        protected override double HarvesterCostFinalFelling()
        {
            if (HarvestedStemsTot <= 0)
                return 0.0;
            // A final felling with stems but no felled volume costs nothing, including the
            // left-tree, conservation and checkerboard terms.
            if (FelledVolumeM3f <= 0)
                return 0;    
            return fellingCost(Configuration.HarvesterCostFinalFellingCoefficients.A0,
                Configuration.HarvesterCostFinalFellingCoefficients.A1, Configuration.HarvesterCostFinalFellingCoefficients.A2, 0.0, 0.0,Configuration.HarvesterCostFinalFelling);
        }

        /// <summary>
        /// Harvester for thinning.
        /// </summary>
        /// <returns>Harvester cost</returns>
        protected override double HarvesterCostThinning()
        {


            if (HarvestedStemsTot <= 0)
                return 0.0;



            return fellingCost(Configuration.HarvesterCostThinningCoefficients.A0,Configuration.HarvesterCostThinningCoefficients.A1,Configuration.HarvesterCostThinningCoefficients.A2,Configuration.HarvesterCostThinningCoefficients.A3,Configuration.HarvesterCostThinningCoefficients.A4,Configuration.HarvesterCostThin);
        }

        /// <summary>
        /// Initializes commonly used values from the first cutting treatment of the period.
        /// </summary>
        protected override void Initialize(TreatmentUnit tUnit, int period, Treatment treatment, System.Collections.Generic.IList<Result> results, FellingValue value)
        {
            base.Initialize(tUnit, period, treatment, results, value);
            // Period 0 maps to the first result. Other periods are offset from the unit's start
            // period, so a period before StartPeriod would give a negative index.
            int idx = (period == 0) ? 0 : period - tUnit.StartPeriod;
            Result r = results[idx];

            object[] treatmentData = r.Treatment(typeof(TreatmentData)); 
            // Only the first cutting treatment of the period sets the basic variables used by all
            // cost methods.
            int trtIdx = this.FindFirstCuttingTreatment(treatmentData);
            this.CalculateBasicVariables((TreatmentData)treatmentData[trtIdx], value);

        }
        #endregion
        #region Variables and properties

        /// <summary>
        /// Name of this method for display purposes
        /// </summary>
        override public string Name
        {
            get
            {
                return "Indelningspaketet";
            }
        }

        #endregion Variables and properties

        #region private functions

        
        /// <summary>
        /// Harvester calculations based on Gamla indelningspaketets formulas
        /// </summary>
        private double fellingCost(double A0, double A1, double A2, double A3, double A4, double harvesterCost)
        {
            // Every term below divides by PropAreaHarvested, so zero must return before any
            // division.
            if (PropAreaHarvested == 0) //ei avverkning => ei kostnad
                return 0.0;
            // Harvester time per hectare in minutes, turned into cost through harvesterCost / 60.
            // Stem counts are divided by PropAreaHarvested to get density on the harvested part.
            // The A3 term adds per-1000 small stems below 8 cm dbh, and A4 is a flat addition
            // whenever any such stem exists. Final felling passes 0 for A3 and A4, so small stems
            // add nothing there.
            double t1 = (A0 + A1 / (HarvestedStemsTot / PropAreaHarvested) + A2 * AverageVolumeOfForwardedTrees + A3 * 0.001 * StemsLessThan8cmDbh / PropAreaHarvested + A4 * (StemsLessThan8cmDbh > 0 ? 1 : 0)) * HarvestedStemsTot / PropAreaHarvested * harvesterCost / 60;
            // Trees felled but left on site are costed at a fixed number of seconds each, so
            // dividing by 3600 gives hours, which are priced at the hourly harvesterCost below.
            double t2 = StemsCutNotHarvested * Configuration.HarvesterTimeToFellAndLeave / 3600;
            double t3 = GetNatureConservationCost();
            double t4 = GetCheckerboardFellingCost();
            return t1 + t2 * harvesterCost + t3 + t4;
        }

        /// <summary>
        /// Calculates the forwarding costs according to Gamla indelningspaketets formulas
        /// </summary>
        private double forwardingCost(double B0, double B1, double forwarderCost, double forwarderCapacity)
        {
            // ForwardedVolumeM3f is divided by PropAreaHarvested, so zero returns first.
            if (PropAreaHarvested == 0)
                return 0.0;
            double forwarderSpeed = ForwarderDrivingSpeed(this.Treatment.TreatmentType, Surface, this.TerrainRoadSlope);
            // Minutes per m3: fixed B1 plus driving time for a round trip (hence 2 *) over the
            // terrain transport distance for each full load.
            double t1 = B1 + 2 * TerrainTransportDistance / (forwarderSpeed * forwarderCapacity);
            // Volume is scaled up to harvested-area density and the result scaled back down by
            // PropAreaHarvested, so only the B0 term is reduced by a partial harvest. For example,
            // with B0 = 10, volume 50, share 0.5 and t1 = 2: (10 + 100 * 2) * cost / 60 * 0.5.
            return (B0 + ForwardedVolumeM3f / PropAreaHarvested * t1) * forwarderCost / 60.0 * PropAreaHarvested;
        }
        #endregion private functions
    }
}
