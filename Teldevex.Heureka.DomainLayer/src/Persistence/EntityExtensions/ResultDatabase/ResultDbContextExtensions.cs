/*
 * Queries of the result database that hand back domain records. GetTreatmentResultData lists the
 * treatments of one treatment unit in one simulation: each treatment row of each result, with the
 * name of the treatment control category that the result's forest domain data names and the
 * alternative's net present value where the alternative summary was saved, ordered by
 * alternative, period and row, as TreatmentProgramBuilder reads them.
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

public static class ResultDbContextExtensions
{
    public static List<TreatmentResultData> GetTreatmentResultData(this ResultDbContext context, Guid simulationGuid, Guid treatmentUnitGuid)
    {
        return (from result in context.Results.AsNoTracking()
                where result.SimulationGuid == simulationGuid && result.TreatmentUnitGuid == treatmentUnitGuid
                from treatment in result.ResultTreatmentData
                join category in context.ControlCategories
                    on new { result.SimulationGuid, No = result.ResultForestDomainData!.TreatmentControlCategory }
                    equals new { category.SimulationGuid, No = (int?)category.ControlCategoryNo }
                orderby result.AlternativeNo, result.Period, treatment.RowNo
                select new { result.AlternativeNo, result.Period, category.ControlCategoryName, treatment.Treatment, treatment.RowNo, result.ResultAlternativeSummaryData!.NetPresentValue })
            .AsEnumerable()
            .Select(r => new TreatmentResultData(r.AlternativeNo, r.Period, r.ControlCategoryName!, r.Treatment, r.RowNo, r.NetPresentValue))
            .ToList();
    }
}
