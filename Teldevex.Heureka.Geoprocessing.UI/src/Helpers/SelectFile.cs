using System.Windows.Forms;

namespace Teldevex.Heureka.Geoprocessing.UI.Helpers
{
    /// <summary>
    /// Asks the user for a file to open.
    /// </summary>
    public static class SelectFile
    {
        /// <summary>
        /// Returns the chosen path, or an empty string when the user cancels.
        /// </summary>
        public static string GetFileName(string defaultExtension, bool mustExist, string filter, string title)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.DefaultExt = defaultExtension;
                dialog.CheckFileExists = mustExist;
                dialog.Filter = filter;
                dialog.Title = title;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
            }
        }
    }
}
