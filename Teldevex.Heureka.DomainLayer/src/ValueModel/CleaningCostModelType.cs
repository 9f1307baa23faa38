/*
 * Chooses whether cleaning costs are fixed or variable, with Fixed as the default value.
 */
namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public enum CleaningCostModelType { Fixed, Variable }
}
