using System.ComponentModel;
using System.Data;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// This interface is implimented by parameters with preview support 
    /// </summary>
    public interface IPreviewableParameter
    {
        /// <summary>
        /// The DataTable to be visualize in the preview
        /// </summary>
        [Browsable(false)]
        DataTable PreviewDataTable { get; }
    }
}
