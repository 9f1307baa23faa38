/*
 * Holds a cleaning proposal as a type and delay pair and converts it to and from a numeric code.
 * The tens part of the code holds the type and the units digit holds the delay, so type 2 with
 * delay 3 becomes 23.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Utilities;
using System.Linq.Expressions;

namespace Teldevex.Heureka.DomainLayer.Forest;

public class CleaningProposal
{
    public readonly CleaningType CleaningType;
    public readonly CleaningDelay CleaningDelay;

    public CleaningProposal(CleaningType type, CleaningDelay delay)
    {
        CleaningType = type;
        CleaningDelay = delay;
    }

    public short ToIpakCode() => (short)((int)CleaningType * 10 + (int)CleaningDelay);

    /// <summary>
    /// Returns null instead of throwing when either part is zero or is not a defined value of its
    /// enum. For example, 20 gives null because its delay is 0.
    /// </summary>
    public static CleaningProposal FromIpakCode(int ipakCleaningCode)
    {
        var type = ipakCleaningCode / 10;
        var delay = ipakCleaningCode % 10;
        return type != 0 && delay != 0 && typeof(CleaningType).IsEnumDefined(type) 
            && typeof(CleaningDelay).IsEnumDefined(delay) 
            ? new CleaningProposal((CleaningType)type, (CleaningDelay)delay)
            : null;
    }
}
