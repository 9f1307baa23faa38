/*
 * Event data carrying the ProjectionInfo of a changed map projection, as given to the constructor
 * and replaceable afterwards.
 */
using System;
using DotSpatial.Projections;

namespace Teldevex.Heureka.Geoprocessing.Helpers
{
    public class MapProjectionChangedEventArgs : EventArgs
    {
        public ProjectionInfo ProjectionInfo { get; set; }

        public MapProjectionChangedEventArgs(ProjectionInfo projectionInfo)
        {
            ProjectionInfo = projectionInfo;
        }
    }
}
