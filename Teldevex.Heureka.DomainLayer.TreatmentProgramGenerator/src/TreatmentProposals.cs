/*
 * Defines a class with no fields and only an empty public constructor.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator {
  public class TreatmentProposals {
    public TreatmentProposals() {
    }
  }
}
