// Replacement for DotSpatial.Analysis' buffer, written from the program's calls, over
// NetTopologySuite's buffer operation.
using DotSpatial.Data;

namespace DotSpatial.Analysis
{
    public static class Buffer
    {
        /// <summary>
        /// Adds to output one feature per input feature, its geometry grown by distance (shrunk when
        /// negative), with the input's attributes. Returns false when cancelled.
        /// </summary>
        public static bool AddBuffer(IFeatureSet input, double distance, IFeatureSet output, ICancelProgressHandler cancelProgressHandler)
        {
            output.CopyTableSchema(input);
            var n = input.Features.Count;
            for (var i = 0; i < n; i++)
            {
                if (cancelProgressHandler?.Cancel == true) return false;
                input.Features[i].Buffer(distance, output);
                cancelProgressHandler?.Progress((i + 1) * 100 / n, "Buffer");
            }
            return true;
        }
    }
}
