/*
 * Stand age structure, displayed through AgeTypeConverter; Unknown is 0 and the default.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    [TypeConverter(typeof(AgeTypeConverter))]
    public enum AgeType
    {
        Unknown,
        EvenAged,
        MostlyEvenAged,
        UnevenAged

    }
}
