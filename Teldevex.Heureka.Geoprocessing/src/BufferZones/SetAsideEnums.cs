/*
 * Declares the buffer-zone categories, power-of-two blue target class flags that combine bitwise,
 * and the area column kinds that the CSV manager indexes.
 */
using System;
namespace Teldevex.Heureka.Geoprocessing.BufferZones {
    public enum BufferType {
        NotAffected=0,
        IsBorderZone=2,
        ParentToBorderZone=3
    }

    [Flags]
    public enum BlueTargetClassEnum {
        None = 0,
        VG = 1,
        VF = 2,
        VS = 4,
        VO = 8
    }
    public enum AreaType {
        TotalArea,
        ProdArea,
        NcArea,
        ImpArea
    }
}
