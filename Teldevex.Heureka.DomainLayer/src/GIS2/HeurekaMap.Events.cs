/*
 * Declares the events the map raises to its host and the properties the rest of the class reads;
 * the host subscribes to these to react to stand selection, zoom requests, finished loads and the
 * domain menu choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.GIS.UI;

namespace Teldevex.Heureka.DomainLayer.GIS2
{
    public partial class HeurekaMap
    {
        #region Properties
        [DefaultValue(1.0)]
        [TypeConverter(typeof(BaseLayer.ComponentModel.PercentTypeConverter))]
        private double _opacityLevel { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Called when MapSettings has changed.
        /// </summary>
        public event MapSettingsEventHandler SimulationChanged;
        /// <summary>
        /// Called when user clicks on a polygon.
        /// </summary>
        public event MapSettingsEventHandler TreatmentUnitSelected;
        /// <summary>
        /// Called when when a zoom to fot operation is required.
        /// </summary>
        public event EventHandler ZoomToFitRequested;
        /// <summary>
        /// Used when thee user requests that a domain is created around the selected polygons.
        /// </summary>
        public event EventHandler<BaseLayer.ComponentModel.EventArgs<IList<Guid>>> CreateDomainClicked;
        /// <summary>
        /// Used when thee user requests that a domain is added the selected polygons.
        /// </summary>
        public event EventHandler<BaseLayer.ComponentModel.EventArgs<IList<Guid>>> AddToDomainClicked;
        /// <summary>
        /// Used when thee user requests that the selected polygons are removed from our domain.
        /// </summary>
        public event EventHandler<BaseLayer.ComponentModel.EventArgs<IList<Guid>>> RemoveFromDomainClicked;
        #endregion

        #region Properties
        /// <summary>
        /// Exposes the control itself to code that sees it only as an IMapComponent.
        /// </summary>
        public DotSpatial.Controls.Map Map
        {
            get { return this; }
        }

        /// <summary>
        /// Read by the loader, the draw and the selection report; while it is null the background
        /// loop fetches nothing.
        /// </summary>
        public MapSettings MapSettings { get; set; }

        #endregion
    }
}
