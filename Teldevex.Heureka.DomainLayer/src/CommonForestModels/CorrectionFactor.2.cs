/*
 * Holds one set of height and volume correction factors for a treatment unit, species and stratum.
 * The Species and SpeciesGroupCode setters each update the other field through
 * SpeciesCodeConverter, so the pair stays consistent whichever one is set last. All eight factors
 * start at 1, the value CorrectionFactorDbHandler treats as the default. Clone returns a
 * field-by-field copy, both typed and through ICloneable.
 */
using System;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    /// <summary>
    /// Holds species and strata dependent stand level correction factors.
    /// </summary>
    public class CorrectionFactor : ICloneable
    {
        private Guid _treatmentUnitGUID;
        /// <summary>
        /// Written by both the Species and SpeciesGroupCode setters, so it holds whatever value was
        /// set or derived most recently.
        /// </summary>
        private SpeciesGroupCode _speciesGroup;
        private SpeciesCode _species;
        private int _numberOfSampleTrees;
        private int _strata;
        private double _corrFactorHeightTreatmentUnit;
        private double _corrFactorHeightStrata;
        private double _corrFactorHeightArea;
        private double _corrFactorHeightCalculated;
        private double _corrFactorVolumeTreatmentUnit;
        private double _corrFactorVolumeStrata;
        private double _corrFactorVolumeArea;
        private double _corrFactorVolumeCalculated;

        public Guid TreatmentUnitGUID
        {
            get { return _treatmentUnitGUID; }
            set { _treatmentUnitGUID = value; }
        }

        public SpeciesCode Species
        {
            get { return _species; }
            // The group is recomputed on every assignment, even when the species does not change.
            set
            {
                _species = value;
                _speciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(_species);
            }
        }

        public SpeciesGroupCode SpeciesGroupCode
        {
            get { return _speciesGroup; }
            set
            {
                // The guard means that assigning the current group leaves _species untouched. Only
                // a real change replaces the species with the one the converter returns for that
                // group, so any species set earlier is lost.
                if (_speciesGroup != value)
                {
                    _speciesGroup = value;
                    _species = SpeciesCodeConverter.GetSpeciesCode(value);
                }
            }
        }

        public int NumberOfSampleTrees
        {
            get { return _numberOfSampleTrees; }
            set { _numberOfSampleTrees = value; }
        }

        public int Strata
        {
            get { return _strata; }
            set { _strata = value; }
        }

        public double CorrFactorHeightTreatmentUnit
        {
            get { return _corrFactorHeightTreatmentUnit; }
            set { _corrFactorHeightTreatmentUnit = value; }
        }

        public double CorrFactorHeightStrata
        {
            get { return _corrFactorHeightStrata; }
            set { _corrFactorHeightStrata = value; }
        }

        public double CorrFactorHeightArea
        {
            get { return _corrFactorHeightArea; }
            set { _corrFactorHeightArea = value; }
        }

        public double CorrFactorHeightCalculated
        {
            get { return _corrFactorHeightCalculated; }
            set { _corrFactorHeightCalculated = value; }
        }

        public double CorrFactorVolumeTreatmentUnit
        {
            get { return _corrFactorVolumeTreatmentUnit; }
            set { _corrFactorVolumeTreatmentUnit = value; }
        }

        public double CorrFactorVolumeStrata
        {
            get { return _corrFactorVolumeStrata; }
            set { _corrFactorVolumeStrata = value; }
        }

        public double CorrFactorVolumeArea
        {
            get { return _corrFactorVolumeArea; }
            set { _corrFactorVolumeArea = value; }
        }

        public double CorrFactorVolumeCalculated
        {
            get { return _corrFactorVolumeCalculated; }
            set { _corrFactorVolumeCalculated = value; }
        }

        /// <summary>
        /// Only the factors are set to 1. NumberOfSampleTrees and Strata keep the default zero of
        /// int, and the GUID and codes keep their default values.
        /// </summary>
        public CorrectionFactor()
        {
            _corrFactorHeightArea = 1;
            _corrFactorHeightCalculated = 1;
            _corrFactorHeightStrata = 1;
            _corrFactorHeightTreatmentUnit = 1;
            _corrFactorVolumeArea = 1;
            _corrFactorVolumeCalculated = 1;
            _corrFactorVolumeStrata = 1;
            _corrFactorVolumeTreatmentUnit = 1;
        }

        /// <summary>
        /// Creates a copy of this correction factor
        /// </summary>
        public CorrectionFactor Clone()
        {
            // MemberwiseClone copies every field as it is, so assigning to a property of the copy
            // does not touch the original.
            return (CorrectionFactor)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            // Explicit implementation, so callers holding a CorrectionFactor get the typed
            // overload without a cast.
            return Clone();
        }
    }
}
