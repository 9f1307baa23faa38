/*
 * Exposes map preferences kept in the "MapAppSettings" configuration store: the default
 * projection, the automatic background layer, a selected web map index and the previous background
 * layer name. Every property reads straight from the store, and every setter writes and saves the
 * store at once, so no state is cached here. getControl copies three of these values into a
 * MapSettingsControl, and IsValid checks that the control holds a projection. Save copies the
 * values back, and each assignment persists separately.
 */
using System;
using System.Windows.Forms;
using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.AppSettings.UI;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.AppSettings;

public class MapAppSettings : AppSettingsCategory {
    #region Constant data
    /// <summary>
    /// ESRI projection text for SWEREF99 TM, parsed by DefaultProjectionInfo when the store has no
    /// saved projection.
    /// </summary>
    private const string DefaultProjectionEsri = "PROJCS[\"SWEREF99_TM\"," +
                                                 "GEOGCS[\"GCS_SWEREF99\"," +
                                                 "DATUM[\"D_SWEREF99\"," +
                                                 "SPHEROID[\"GRS_1980\",6378137,298.257222101004]]," +
                                                 "PRIMEM[\"Greenwich\",0]," +
                                                 "UNIT[\"Degree\",0.0174532925199433]], " +
                                                 "PROJECTION[\"Transverse_Mercator\"]," +
                                                 "PARAMETER[\"False_Easting\",500000]," +
                                                 "PARAMETER[\"False_Northing\",0]," +
                                                 "PARAMETER[\"Central_Meridian\",15]," +
                                                 "PARAMETER[\"Scale_Factor\",0.9996]," +
                                                 "UNIT[\"Meter\",1]]";
    #endregion

    #region Private variables
    private ConfigurationStore _store;
    #endregion

    #region Constructor
    public MapAppSettings() {
        _store = Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore("MapAppSettings");
    }
    #endregion

    #region Methods
    public override string GetCategoryName() {
        return Resources.MapAppSettings_CategoryName;
    }
    protected override Control getControl() {
        if (CurrentControl == null)
        {
            CurrentControl = new MapSettingsControl();
        }
        // The as-cast with its null check skips the copying if CurrentControl is of another type.
        MapSettingsControl c = CurrentControl as MapSettingsControl;
        if (c != null)
        {
            c.DefaultProjectionInfo = DefaultProjectionInfo;
            c.AutoBackgroundLayer = AutoBackgroundLayer;
            c.SelectedWebMap = SpecificBackgroundLayerIndex;
        }
        return CurrentControl;
    }
    public override bool IsValid() {
        // Valid when no control exists yet, since nothing has been edited, or when the control has
        // a projection. Save relies on this, because the DefaultProjectionInfo setter calls
        // ToEsriString on its value.
        return CurrentControl == null || ((MapSettingsControl)CurrentControl).DefaultProjectionInfo != null;
    }
    public override void Save() {
        MapSettingsControl c = CurrentControl as MapSettingsControl;
        if (c != null)
        {
            DefaultProjectionInfo = c.DefaultProjectionInfo;
            AutoBackgroundLayer = c.AutoBackgroundLayer;
            SpecificBackgroundLayerIndex = c.SelectedWebMap;
        }
    }
    #endregion

    #region Properties

    public override object Configuration { get { return this; } }

    public ProjectionInfo DefaultProjectionInfo {
        // Parses the stored text on every read, so each call yields a freshly parsed
        // ProjectionInfo.
        get { return ProjectionInfo.FromEsriString(_store.GetString("DefaultProjectionInfo", DefaultProjectionEsri)); }
        set {
            _store.SetString("DefaultProjectionInfo", value.ToEsriString());
            _store.Save(); 
        }
    }
    public WebMapSetting AutoBackgroundLayer {
        // The enum is stored as its integer value, and an integer that matches no member is cast
        // through unchanged.
        get { return (WebMapSetting)_store.GetInt32("AutoBackgroundLayer", (int)WebMapSetting.LantmaterietOrtoBilder); }
        set {
            _store.SetInt32("AutoBackgroundLayer", (int)value);
            _store.Save(); 
        }
    }
    public int SpecificBackgroundLayerIndex {
        get { return _store.GetInt32("SpecificBackgroundLayerIndex", 0); }
        set {
            _store.SetInt32("SpecificBackgroundLayerIndex", value);
            _store.Save();
        }
    }
    public string PreviousBackgroundLayerName {
        get { return _store.GetString("PreviousBackgroundLayerName", String.Empty); }
        set {
            // Null is stored as an empty string, matching the getter's default.
            _store.SetString("PreviousBackgroundLayerName", value?? string.Empty);
            _store.Save();
        }
    }
    #endregion
}
