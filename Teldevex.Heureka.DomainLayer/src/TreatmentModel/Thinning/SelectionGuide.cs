/*
 * The selection-felling guide: the volume to leave after a selection felling is a0 + a1 * h +
 * a2 * h² of the stand's mean height (hgv, m) before the felling, with the coefficients of the
 * treatment model control table. The grade is the share of the standing volume above that level;
 * a selection felling is applicable when the grade reaches the table's minimum thinning grade.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public class SelectionGuide
    {
        public SelectionGuide(TreatmentUnit treatmentUnit, TreatmentModelControlTable settings)
        {
            TreatmentUnit = treatmentUnit;
            Settings = settings;
            var coefficients = settings.SelectionGuideCoefficients;
            double height = treatmentUnit.Before.MeanHeightExclOverstorey;
            TargetVolumeAfterHarvest = coefficients.A0 + coefficients.A1 * height + coefficients.A2 * height * height;
            double volume = treatmentUnit.Before.VolumeExclOverstorey;
            ThinningIntensity = volume > TargetVolumeAfterHarvest && volume > 0
                ? 1.0 - Math.Max(0.0, TargetVolumeAfterHarvest) / volume
                : 0.0;
        }

        public TreatmentUnit TreatmentUnit { get; }

        public TreatmentModelControlTable Settings { get; }

        public double TargetVolumeAfterHarvest { get; }

        public double ThinningIntensity { get; }

        public bool IsSelectionApplicable()
        {
            return ThinningIntensity > 0 && ThinningIntensity >= Settings.MinThinningIntensity;
        }
    }
}
