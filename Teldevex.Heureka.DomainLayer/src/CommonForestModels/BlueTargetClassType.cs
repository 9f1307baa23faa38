/*
 * Bit-flag set of target classes; combine with |, e.g. VG|VS is 5, and None is 0.
 */
using System;
using Teldevex.Heureka.BaseLayer.Services;


namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    [Flags]
    public enum BlueTargetClassType
    {
        None = 0, VG = 1, VF = 2, VS = 4, VO = 8
    }
}
