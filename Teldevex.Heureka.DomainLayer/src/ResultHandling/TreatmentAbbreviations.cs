/*
 * Bit set of treatment codes with one power-of-two bit per abbreviation, so Pl | Th is 1 + 4 = 5
 * and None is zero.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	[Flags]
	public enum TreatmentAbbreviations
	{
    None = 0,
    Pl = 1,
    Cl = 2,
    Th = 4,
    FF = 8,
    Pr = 16,
    Fe = 32,
    Ot = 64,
    Di = 128,
    SF = 256,
    Bu = 512,
    Pu = 1024,
    Fc = 2048,
    NR = 4096,
    So = 8192,
    ST = 16384,
    RO = 32768,
    CD = 65536,
    SE = 131072,
    HRE = 262144,
    Ext = 524288,
    TNA = 1048576,
    CbF = 2097152,
    NCCl = 4194304
  }
}
