/*
 * Geographic codes: counties numbered 0 to 31 without gaps, two generations of region codes, a
 * three-way split of the country, coordinate reference systems and coordinate types. Several of
 * these start at 1 or skip numbers, so casting an arbitrary int can produce a value with no name.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    [TypeConverter(typeof(CountyCodeConverter))]
    public enum CountyCode
    {
        Undefined = 0,
        BDLappmark = 1,
        BDKust = 2,
        ACLappmark = 3,
        ACKust = 4,
        ZJamtland = 5,
        ZHarjedalen = 6,
        YAngermanland = 7,
        YMedelpad = 8,
        XHalsingland = 9,
        XGavleborg = 10,
        WSalenIdre = 11,
        W = 12,
        S = 13,
        T = 14,
        U = 15,
        C = 16,
        AB = 17,
        D = 18,
        E = 19,
        R = 20,
        PDalsland = 21,
        PVastergotland = 22,
        F = 23,
        G = 24,
        H = 25,
        O = 26,
        N = 27,
        L = 28,
        M = 29,
        K = 30,
        I = 31
    }

    /// <summary>
    /// Values are sparse (1, 3, 4, 5, 21, 22), so casting 2 gives an unnamed RegionCode2009.
    /// </summary>
    public enum RegionCode2009
    {
        Reg1 = 1,
        Reg3 = 3,
        Reg4 = 4,
        Reg5 = 5,
        Reg21 = 21,
        Reg22 = 22
    }

    public enum RegionCode2022
    {
        Undefined = 0,
        NorrlandNorth = 1,
        NorrlandSouth = 2,
        Mid = 3,
        South = 4
    }

    public enum PartOfSweden
    {
        North,
        Middle,
        South
    }

    public enum GeoRefSystem
    {
        RT90,
        SWEREF99
    }

    /// <summary>
    /// Starts at 1, so default(CoordinateType) is 0 and matches no member.
    /// </summary>
    public enum CoordinateType
    {
        GPS = 1,
        Other = 2
    }
}
