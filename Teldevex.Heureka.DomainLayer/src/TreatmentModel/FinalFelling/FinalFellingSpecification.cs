/*
 * Holds the settings for one final felling: a year offset, an optional minimum diameter, a tree
 * retention rule and whether harvest residues and stumps are extracted.
 */
using static Teldevex.Heureka.DomainLayer.Forest.Treatment;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling
{
    public class FinalFellingSpecification
    {
        private double _yearOffset;
        private double? _minDiameter;
        private TreeRetention _retention;

        public bool ExtractHarvestResidues { get; set; }
        public bool ExtractStumps { get; set; }
        public double YearOffset {
            get { return _yearOffset; }
            set {  _yearOffset = value; }
        }

        public TreeRetention TreeRetention {
            get { return _retention; }
            set { _retention = value; }
        }

        public double? MinDiameter {
            get { return _minDiameter; }
            set { _minDiameter = value; }
        }

        public FinalFellingSpecification(double yearOffset, bool extractHarvestResidues, bool extractStumps = false) {
            _yearOffset = yearOffset;
            ExtractHarvestResidues = extractHarvestResidues;
            // Stumps count as extracted only when residues are too, so (extractHarvestResidues
            // false, extractStumps true) stores false for both.
            ExtractStumps = extractHarvestResidues & extractStumps;
        }

        /// <summary>
        /// Delegates to the main constructor with a year offset of 0.
        /// </summary>
        public FinalFellingSpecification(bool extractHarvestResidues, bool extractStumps = false) : this(0, extractHarvestResidues, extractStumps) {
        }
   }
}
