/*
 * Stores one species' height and volume correction factors at the treatment-unit, strata and area
 * levels, plus a calculated value, each starting at 1.0. The factor setters store values as given,
 * and no factor is derived from another here. The species and species-group setters keep those two
 * codes consistent through SpeciesCodeConverter. Clone returns a field-by-field copy.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public class CorrectionFactor : ICloneable
    {
        private Guid _treatmentUnitGUID;
        /// <summary>
        /// Written only through the Species and SpeciesGroupCode setters, which keep it paired with
        /// _species.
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
            set
            {
                // Setting Species always recomputes the group, even when the species is unchanged.
                _species = value;
                _speciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(_species);
            }
        }
        public SpeciesGroupCode SpeciesGroupCode
        {
            get { return _speciesGroup; }
            set
            {
                // Setting the group the entry already has keeps the current species. For example,
                // with species X in group G, assigning G again keeps X rather than replacing it
                // with GetSpeciesCode(G).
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
        /// Species, group, GUID, sample-tree count and strata keep their default values until set.
        /// </summary>
        public CorrectionFactor()
        {
            _corrFactorHeightArea = 1.0;
            _corrFactorHeightCalculated = 1.0;
            _corrFactorHeightStrata = 1.0;
            _corrFactorHeightTreatmentUnit = 1.0;
            _corrFactorVolumeArea = 1.0;
            _corrFactorVolumeCalculated = 1.0;
            _corrFactorVolumeStrata = 1.0;
            _corrFactorVolumeTreatmentUnit = 1.0;
        }
        /// <summary>
        /// MemberwiseClone copies every field, so changes to the Guid, int and double values of the
        /// copy leave the original untouched.
        /// </summary>
        public CorrectionFactor Clone()
        {
            return (CorrectionFactor)this.MemberwiseClone();
        }

        /// <summary>
        /// Implemented explicitly so ICloneable callers get an object, while direct callers get a
        /// typed CorrectionFactor from the public Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

    }
}
