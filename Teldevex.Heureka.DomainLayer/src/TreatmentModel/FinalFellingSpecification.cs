/*
 * Holds the settings for a final felling: the year offset, whether harvest residues are extracted,
 * an optional tree retention and an optional minimum diameter.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public class FinalFellingSpecification
    {
        private bool _extractHarvestResidues;
        public bool ExtractHarvestResidues
        {
            get { return _extractHarvestResidues; }
            set { _extractHarvestResidues = value; }
        }

        private double _yearOffset;
        public double YearOffset
        {
            get { return _yearOffset; }
            set { _yearOffset = value; }
        }
        private TreeRetention _retention;
        public TreeRetention TreeRetention
        {
            get { return _retention; }
            set { _retention = value; }
        }

        /// <summary>
        /// Null when no minimum diameter is set; neither constructor sets it or TreeRetention.
        /// </summary>
        private double? _minDiameter;
        public double? MinDiameter
        {
            get { return _minDiameter; }
            set { _minDiameter = value; }
        }

        public FinalFellingSpecification(double yearOffset, bool extractHarvestResidues)
        {
            _yearOffset = yearOffset;
            _extractHarvestResidues = extractHarvestResidues;
        }

        /// <summary>
        /// Same as the two-argument constructor with a year offset of 0.
        /// </summary>
        public FinalFellingSpecification(bool extractHarvestResidues)
            : this(0, extractHarvestResidues)
        {
        }
    }
}
