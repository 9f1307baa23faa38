using System;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// The data type
    /// </summary>
    public enum DataType
    {
        String,
        Integer
    }

    /// <summary>
    /// The data mode
    /// </summary>
    public enum DataMode
    {
        /// <summary>
        /// The values are explicit and start at 1, so the default value 0 is not a valid DataMode.
        /// </summary>
        SpannedInteger = 1,
        DataSource = 2
    }
}
