using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Controls.Header;
using Teldevex.Heureka.Geoprocessing.BufferZones;

namespace Teldevex.Heureka.Geoprocessing.UI.BufferZones
{
    /// <summary>
    /// The buffer-zone tool as a plug-in of a map application. A host map binds it by its name
    /// (HeurekaMap.ConfigureBufferZoneTool): it listens to OnNewResult and turns PromptAddNewLayer
    /// off, to offer the import of the new stand register and map itself.
    /// </summary>
    public class BufferZonesExtension : Extension
    {
        private IList<BufferFileItem> _bufferFileItems;

        /// <summary>
        /// Raised after a run that saved its files, with the new shapefile, the new stand register
        /// (csv) and the shapefile's stand id column.
        /// </summary>
        public event EventHandler<string[]> OnNewResult;

        /// <summary>
        /// When set, the new shapefile is offered as a layer of the map the dialog was opened from.
        /// </summary>
        public bool PromptAddNewLayer { get; set; } = true;

        /// <summary>
        /// Opens the buffer-zone dialog in the map's projection. The buffer layers chosen are kept
        /// for the next time.
        /// </summary>
        public void ShowBufferZonesDialog(Map map, IStatusControl progressHandler)
        {
            using (var dialog = new BufferZonesDialog(progressHandler, _bufferFileItems, map?.Projection))
            {
                dialog.ShowDialog();
                _bufferFileItems = new List<BufferFileItem>(dialog.GetBufferFileItems());
                if (string.IsNullOrEmpty(dialog.NewShapeFileName))
                {
                    return;
                }
                if (PromptAddNewLayer && map != null &&
                    MessageBox.Show("Add the new stand map to the map?", "Buffer zones", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    map.AddLayer(dialog.NewShapeFileName);
                }
                OnNewResult?.Invoke(this, new[] { dialog.NewShapeFileName, dialog.NewHeurekaCsvFileName, dialog.ShapeFileStandIdColumnName });
            }
        }
    }
}
