using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Tools and utilities concerning a running application.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// A truncated product name (up untill " " or "_"), useful for applications that
        /// has its own GUI application for a Update/Install agent.
        /// </summary>
        public static string TruncProductName
        {
            get
            {
                string assmblyProdName = Application.ProductName;
                if (assmblyProdName.Contains(" "))
                    assmblyProdName = assmblyProdName.Substring(0, assmblyProdName.IndexOf(" "));
                if (assmblyProdName.Contains("_"))
                    assmblyProdName = assmblyProdName.Substring(0, assmblyProdName.IndexOf("_"));
                return assmblyProdName;
            }
        }
    }
}
