/*
 * A thinning guide: for a treatment unit and its dominant height it gives the value (basal area
 * or stems) a stand must reach before thinning, the value a thinning leaves, the thinning grade
 * and whether a thinning is applicable. ThinningGuideBase holds the shared rules.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public interface IThinningGuide
    {
        double MinThinningDiameter { get; set; }

        double MinValueBeforeThinning { get; }

        double TargetValueAfterThinning { get; }

        double ThinningIntensity { get; }

        double ThinningIntensityUncorrected { get; }

        double DomHeight { get; }

        ThinningSimulatorBase.ThinningVariable ThinningVariable { get; }

        EnforcedThinningCriteria EnforcedThinningCriteria { get; }

        IList<double> PlotThinningGrade { get; set; }

        double StripRoadAreaProportion { get; set; }

        void SetThinningGuide(TreatmentUnit treatmentUnit, double domHeight);

        void SetThinningGrade(TreatmentUnit treatmentUnit);

        ThinningGuideStatus IsThinningApplicable();

        ThinningGuideStatus IsThinningApplicable(bool checkThinningGuide);

        ThinningGuideStatus IsThinningApplicable(double? minFinalFellingAge, double? relativeAge);

        ThinningGuideStatus IsThinningApplicable(bool checkThinningGuide, double? minFinalFellingAge, double? relativeAge);

        bool PlotShouldBeThinned(PredictionUnit predictionUnit);

        string GetThinningGuideMessage(ThinningGuideStatus code);
    }
}
