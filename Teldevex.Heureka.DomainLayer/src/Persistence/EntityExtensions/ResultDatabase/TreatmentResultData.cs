/*
 * Holds one treatment result row; the net present value may be absent.
 */
namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

public record TreatmentResultData(int AlternativeNo, int Period, string ControlCategoryName, int Treatment, int RowNo, float? NetPresentValue);
