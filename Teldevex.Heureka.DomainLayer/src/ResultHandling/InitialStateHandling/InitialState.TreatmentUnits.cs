/*
 * Which of the initial state's treatment units have a stored initial state, and which have no
 * productive area (their adjusted area factor, less impediment, is zero), so that generation gives
 * them no rows and the existence check counts them as done.
 */
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

public partial class InitialState
{
    public ISet<Guid> TreatmentUnitsWithInitialState()
    {
        var treatmentUnitGuids = _treatmentUnitGuids.ToList();
        using var context = TargetDatabase.CreateForestContext();
        return context.InitialState_TreatmentUnits.Where(t => treatmentUnitGuids.Contains(t.TreatmentUnitGuid))
                      .Select(t => t.TreatmentUnitGuid).ToList().ToHashSet();
    }

    public ISet<Guid> TreatmentUnitsWithNoArea()
    {
        var treatmentUnitGuids = new HashSet<Guid>(_treatmentUnitGuids);
        return AnalysisArea.SelectedTreatmentUnits
                           .Where(t => treatmentUnitGuids.Contains(t.TreatmentUnitGuid) && t.AdjustedAreaFactor * (1.0 - t.Impediment) < double.Epsilon)
                           .Select(t => t.TreatmentUnitGuid).ToHashSet();
    }
}
