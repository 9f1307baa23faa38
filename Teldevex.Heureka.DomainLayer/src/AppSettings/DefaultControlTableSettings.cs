/*
 * Holds the user's choice of default control tables. The choice is stored as one
 * semicolon-separated string under the key "TypeList" in the "DefaultControlTableSettings"
 * configuration store. Stored names are application-neutral: on load they are mapped to the names
 * the running application type uses, and on save they are mapped back, so one stored list serves
 * regional, stand-wise and other applications. The list is loaded lazily on first read of
 * SelectedControlTables, handed to the editing control in getControl, and read back in Save, which
 * then writes and saves the store.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings.UI;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.AppSettings;

public class DefaultControlTableSettings : AppSettingsCategory {
    #region Private fields
    private ConfigurationStore _store;
    private IList<string> _controlTableList;
    #endregion

    #region Constructor
    public DefaultControlTableSettings() {
        _store = Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore("DefaultControlTableSettings");
    }
    #endregion

    #region Methods
    public override string GetCategoryName() {
        return Resources.DefaultControlTableSettings_GetCategoryName;
    }
    /// <summary>
    /// Reuses one control instance and refreshes its selection from the current list on every call,
    /// so reopening shows the last loaded or saved state.
    /// </summary>
    protected override Control getControl() {
        if (CurrentControl == null)
        {
            CurrentControl = new DefaultControlTableControl();
        }
        ((DefaultControlTableControl)CurrentControl).SelectedTypes = SelectedControlTables;
        return CurrentControl;
    }
    public override bool IsValid() {
        return true;
    }
    /// <summary>
    /// Does nothing if the control was never created, leaving the stored list untouched.
    /// </summary>
    public override void Save() {
        if (CurrentControl != null)
        {
            SelectedControlTables = ((DefaultControlTableControl)CurrentControl).SelectedTypes;
            saveSettings();
        }
    }
    public override object Configuration {
        get { return this; }
    }
    #endregion

    #region Properties
    /// <summary>
    /// The first read triggers loadSettings, and setting null makes the next read reload from the
    /// store.
    /// </summary>
    public IList<string> SelectedControlTables {
        get {
            if (_controlTableList == null)
            {
                loadSettings();
            }
            return _controlTableList;
        }
        set { _controlTableList = value; }
    }
    #endregion

    #region Privates
    private void loadSettings() {
        string list = _store.GetString("TypeList", AppSettingsResources.DefaultControlTableSelection);
        // An empty or missing stored value yields an empty list rather than a list with one empty
        // entry.
        SelectedControlTables = String.IsNullOrEmpty(list) ? new List<string>() : new List<string>(list.Split(';'));
        toAppSpecificList(SelectedControlTables);
    }

    private void saveSettings() {
        // Works on a copy so the in-memory list keeps the application-specific names after saving.
        List<string> list = new List<string>(SelectedControlTables);
        toAppNeutralList(list);
        string save = string.Join(";", list);
        _store.SetString("TypeList", save);
        _store.Save();
    }
    
    /// <summary>
    /// Example: "StandVisTreatmentControlTable" becomes "TreatmentModelControlTable" and
    /// "StandVisControlTable" becomes "ProductionModelControlTable"; all other names pass through
    /// unchanged.
    /// </summary>
    private void toAppNeutralList(List<string> list) {
        if (list == null) return;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == "RegVisTreatmentModelControlTable" || list[i] == "PlanVisTreatmentControlTable" || list[i] == "StandVisTreatmentControlTable")
                 list[i] = "TreatmentModelControlTable";
            if (list[i] == "StandVisControlTable")
                 list[i] = "ProductionModelControlTable";
        }
    }
    
    private void toAppSpecificList(IList<string> list) {
        if (list == null) return;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == "TreatmentModelControlTable")
            {
                // Regional is checked before stand-wise, so an application reporting both gets the
                // regional name.
                if (ProgramBase.IsRegionalApplication())
                    list[i] = "RegVisTreatmentModelControlTable";
                else if (ProgramBase.IsStandWise())
                    list[i] = "StandVisTreatmentControlTable";
                else
                    list[i] = "PlanVisTreatmentControlTable";
            }
            // Outside stand-wise applications the production model name stays neutral.
            if (list[i] == "ProductionModelControlTable" && ProgramBase.IsStandWise())
                 list[i] = "StandVisControlTable";
        }
    }
    #endregion
}
