/*
 * Pairs a blue target class type, fixed once constructed, with a default buffer width that can
 * still be changed; Clone returns a member-wise shallow copy.
 */
using System;

namespace Teldevex.Heureka.Geoprocessing.BufferZones
{
    [Serializable]
    public class BlueTargetClass
    {
        public BlueTargetClassEnum BlueTargetClassType { get; private set; }

        public double DefaultWidth { get; set; }

        public BlueTargetClass(BlueTargetClassEnum blueTargetClass, double defaultWidth)
        {
            BlueTargetClassType = blueTargetClass;
            DefaultWidth = defaultWidth;
        }

        public BlueTargetClass Clone()
        {
            return (BlueTargetClass)MemberwiseClone();
        }
    }
}
