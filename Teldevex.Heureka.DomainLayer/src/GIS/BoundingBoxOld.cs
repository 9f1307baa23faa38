namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// The extent the old map (Map) draws from: minimum and maximum X and Y. A struct, so Map sets
    /// each bound on its fields without creating one first.
    /// </summary>
    public struct BoundingBoxOld
    {
        public double xMin;
        public double xMax;
        public double yMin;
        public double yMax;
    }
}
