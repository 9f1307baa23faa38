/*
 * Holds an immutable breakdown of costs into forwarder, harvester, harvest residue extraction,
 * stump extraction and soil damage parts, with a total fixed at construction. The itemized
 * constructors sum their parts into the total. The single-value constructor stores only a total
 * and leaves every part at zero.
 */
namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public class Cost
    {
        /// <summary>
        /// No setters exist, so this stays whatever the chosen constructor stored.
        /// </summary>
        private double _total;
        private double _forwarderCost;
        private double _harvesterCost;
        private double _harvestResidueExtractionCost;
        private double _avoidSoilDamageCost;
        private double _stumpExtractionCost;

        public double Total
        {
            get { return _total; }
        }

        public double ForwarderCost
        {
            get { return _forwarderCost; }
        }

        public double HarvesterCost
        {
            get { return _harvesterCost; }
        }

        public double HarvestResidueExtractionCost
        {
            get { return _harvestResidueExtractionCost; }
        }

        public double AvoidSoilDamageCost
        {
            get { return _avoidSoilDamageCost; }
        }

        public double StumpExtractionCost
        {
            get { return _stumpExtractionCost; }
        }

        /// <summary>
        /// Passes 0 as the soil damage part, so Total is the sum of the four given parts.
        /// </summary>
        public Cost(double forwarderCost, double harvesterCost, double harvestResidueExtractionCost, double stumpExtractionCost)
            : this(forwarderCost, harvesterCost, harvestResidueExtractionCost, stumpExtractionCost, 0d)
        {
        }

        public Cost(double forwarderCost, double harvesterCost, double harvestResidueExtractionCost, double stumpExtractionCost, double soilDamageCost)
        {
            // For example, forwarder 100, harvester 200, residue 50, stump 30 and soil damage 20
            // give a total of 400.
            _total = forwarderCost + harvestResidueExtractionCost + harvesterCost + soilDamageCost + stumpExtractionCost;
            _forwarderCost = forwarderCost;
            _harvesterCost = harvesterCost;
            _harvestResidueExtractionCost = harvestResidueExtractionCost;
            _stumpExtractionCost = stumpExtractionCost;
            _avoidSoilDamageCost = soilDamageCost;
        }

        /// <summary>
        /// For use when only a sum is known; the parts then add up to Total only if it is zero.
        /// </summary>
        public Cost(double total)
        {
            _total = total;
            _forwarderCost = 0d;
            _harvesterCost = 0d;
            _harvestResidueExtractionCost = 0d;
            _avoidSoilDamageCost = 0d;
            _stumpExtractionCost = 0d;
        }
    }
}
