using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Settings coresponds to user input from table in GUI
    /// </summary>
    [Serializable]
    public class AdjustmentFactorsSettings : ICloneable, ISerializable, IEquatable<AdjustmentFactorsSettings>
    {
        /// <summary>
        /// Factor 1 is neutral, since a growth value multiplied by it is unchanged; this is the
        /// value a parameterless instance fills every cell with.
        /// </summary>
        private const double DefaultValue = 1d;
        private double _userDefaultValue;
        /// <summary>
        /// Null means not yet computed. IsDefault fills it lazily and LoadFromBindingList
        /// recomputes it, so any other code that changes the factors must reset it or it goes
        /// stale.
        /// </summary>
        private bool? _isDefault;

        /// <summary>
        /// Initialize with the default settings
        /// </summary>
        public AdjustmentFactorsSettings() : this(DefaultValue) { _isDefault = true; }

        /// <summary>
        /// Initiate object with user define default value. This value will be used if speciesGroup isn't found in dictionary.
        /// 20 periods specified, this is the number of 5 year periods for which factors are saved.
        /// </summary>
        /// <param name="value"></param>
        public AdjustmentFactorsSettings(double value) : this(value, 20)
        { }

        /// <summary>
        /// One dictionary per five-year period, indexed by period number. Each dictionary maps a
        /// species group to its factor.
        /// </summary>
        private List<Dictionary <SpeciesGroupCode, double>> _adjustmentValues = new List<Dictionary<SpeciesGroupCode, double>>();
        /// <summary>
        /// Only these three groups get cells by default. Any other group falls back to
        /// _userDefaultValue in GetAdjustmentValue.
        /// </summary>
        private List<SpeciesGroupCode> _speciesGroupCodes = new List<SpeciesGroupCode> { SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce, SpeciesGroupCode.Birch };


        /// <summary>
        /// Construct objects with user define default value and the number of periods.
        /// Every period will have the same values, build in default object.
        /// </summary>
        /// <param name="value">Use define default value</param>
        /// <param name="periods">Number of period that will be saved</param>
        public AdjustmentFactorsSettings(double value, int periods)
        {
            // Every period starts with the same value, so IsConstantOverTime is true for a new
            // instance.
            _userDefaultValue = value;
            for (int i = 0; i < periods; i++) {
                _adjustmentValues.Add(new Dictionary<SpeciesGroupCode, double>());
                foreach(var speciegroupCode in _speciesGroupCodes) {
                    _adjustmentValues[i].Add(speciegroupCode, value);
                }
            }
        }

        /// <summary>
        /// Check if correction factor should be used.
        /// 
        /// Default values will not affect the result but will be used in calculations,
        /// therefore it is checked first.
        /// </summary>
        /// <returns>True if correction factor will be used in growth calculation</returns>
        public bool UseCorrectionFactor()
        {
            // The default check runs only when there are no species groups or no periods. With any
            // data present the correction factor is always reported as used, even if every value
            // is 1.
            if (_speciesGroupCodes.Count == 0 || _adjustmentValues.Count == 0) {
                //check if all factors are default, if so then don't use correction factor
                if (IsDefault()) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stores whether the settings equal the default settings
        /// </summary>
        private void setDefault()
        {
            // The result is compared against a fresh parameterless instance: 20 periods, three
            // groups and value 1. A different period count or group count therefore never counts
            // as default.
            _isDefault = Equals(new AdjustmentFactorsSettings());
        }

        /// <summary>
        /// Check if the settings equal the default settings
        /// </summary>
        /// <returns>True if the settings are the default ones</returns>
        public bool IsDefault()
        {
            if (_isDefault.HasValue) {
                return _isDefault.Value;
            }
            setDefault();
            return _isDefault.GetValueOrDefault();
        }

        /// <summary>
        /// Check if the factors are the same in all periods.
        /// </summary>
        /// <returns></returns>
        public bool IsConstantOverTime()
        {
            // A cached default flag or fewer than two periods counts as constant without looking
            // at the values.
            if (_isDefault == true || _adjustmentValues.Count < 2) {
                return true;
            }
            var firstValues = _adjustmentValues.First();
            return _adjustmentValues
                .Skip(1)
                .All(periodData => periodData
                    .All(kvp => firstValues.TryGetValue(kvp.Key, out var expected) && kvp.Value.Equals(expected)
                )
            );
        }

        /// <summary>
        /// Converts current AdjustmentFactorsSettings to a binding list with one row per period.
        /// </summary>
        /// <returns></returns>
        public BindingList<AdjustmentFactorsSettingsHelper> AsBindingList()
        {
            BindingList<AdjustmentFactorsSettingsHelper> tempList = new BindingList<AdjustmentFactorsSettingsHelper>() {
                AllowNew = true,
                AllowRemove = true,
                AllowEdit = true
            };
            foreach(Dictionary<SpeciesGroupCode, double> periodData in _adjustmentValues) {
                AdjustmentFactorsSettingsHelper temp = new AdjustmentFactorsSettingsHelper();
                foreach (var key in _speciesGroupCodes) {
                    // Each group is written to the helper property with the same name. A group
                    // with no matching property is silently skipped, and a group missing from
                    // periodData throws KeyNotFoundException.
                    temp.GetType().GetProperty(key.ToString())?.SetValue(temp, periodData[key]);
                }
                tempList.Add(temp);  
                
            }
            return tempList;
        }

        /// <summary>
        /// Returns the list of species groups
        /// </summary>
        public List<SpeciesGroupCode> SpeciesGroupCodesList
        {
            get { return _speciesGroupCodes; }
        }

        /// <summary>
        /// Returns the user defined default value
        /// </summary>
        public double UserDefaultValue
        {
            get { return _userDefaultValue; }
        }

        /// <summary>
        /// Loads the data from the given binding list and species group list, plus a default value
        /// </summary>
        /// <param name="bindingList"></param>
        /// <param name="speciesGroupCodes"></param>
        /// <param name="userDefaultValue"></param>
        public void LoadFromBindingList(BindingList<AdjustmentFactorsSettingsHelper> bindingList, List<SpeciesGroupCode> speciesGroupCodes, double userDefaultValue)
        {
            // The list is stored by reference, not copied, so later changes the caller makes to it
            // show up here.
            _speciesGroupCodes = speciesGroupCodes;
            _userDefaultValue = userDefaultValue;
            var tempList = new List<Dictionary<SpeciesGroupCode, double>>();
            foreach (AdjustmentFactorsSettingsHelper afs in bindingList)
            {
                Dictionary<SpeciesGroupCode, double> tempDict = new Dictionary<SpeciesGroupCode, double>();
                foreach (var key in _speciesGroupCodes)
                {
                    // The helper's properties are non-nullable doubles, so for any group with a
                    // matching property this is never null. The fallback only applies to groups
                    // without a property.
                    var temp = afs.GetType().GetProperty(key.ToString())?.GetValue(afs, null);
                    if (temp != null)
                    {
                        tempDict.Add(key, (double)temp);  
                    }
                    else
                    {
                        tempDict.Add(key, _userDefaultValue);
                    }
                    
                }
                tempList.Add(tempDict);
            }
            // The whole list is replaced, so the period count becomes the number of rows in the
            // binding list.
            _adjustmentValues = tempList;
            // Recomputed here because the loaded values may differ from the cached flag.
            setDefault();
        }

        /// <summary>
        /// Get the use define value for the species correction factor. 
        /// </summary>
        /// <param name="period">the current forcasting year/period</param>
        /// <param name="treeSpeciesGroup">species groups plus additon regarding broadleafed, coniferous</param>
        /// <returns>the users specied value or the default value</returns>
        public double GetAdjustmentValue(int period, SpeciesGroupCode treeSpeciesGroup)
        {
            if (_adjustmentValues.Count == 0){
                return _userDefaultValue;
            }
            // A period past the last stored one reuses the last period. For example, with 20
            // periods, period 25 reads index 19. A negative period is not clamped.
            if (period >= _adjustmentValues.Count) {
                period = _adjustmentValues.Count - 1;
            }
            if (!_adjustmentValues[period].TryGetValue(treeSpeciesGroup, out var val))
            {
                return _userDefaultValue;
            }
            return val;
            
        }

        /// <summary>
        /// Make a clone on demand.
        /// </summary>
        /// <returns></returns>
        public AdjustmentFactorsSettings Clone()
        {
            var target = new AdjustmentFactorsSettings();
            target._adjustmentValues = new List<Dictionary<SpeciesGroupCode, double>>();
            target._speciesGroupCodes = new List<SpeciesGroupCode>(_speciesGroupCodes.ToList());
            // The cached flag is copied together with the data it describes, so it stays valid for
            // the clone.
            target._isDefault = _isDefault;
            target._userDefaultValue = _userDefaultValue;
            for (int i = 0; i < _adjustmentValues.Count; i++)
            {
                target._adjustmentValues.Add(new Dictionary<SpeciesGroupCode, double>(_adjustmentValues[i]));
            }
            return target;
        }

        object ICloneable.Clone() { return Clone(); }




        #region ISerializable Members

        /// <summary>
        /// Object data for serializasion
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // This version number is written, but the reading constructor reads it and ignores it.
            info.AddValue("Version", 1);
            info.AddValue("_userDefaultValue", _userDefaultValue);
            using (SerializationWriter sw = SerializationWriter.GetWriter())
            {
                // The count is written first so the reader knows how many dictionaries follow
                // before the species list.
                sw.Write(_adjustmentValues.Count);
                foreach(var dict in _adjustmentValues)
                {
                    sw.Write(dict);
                }
                sw.Write(_speciesGroupCodes);
                sw.AddToInfo(info);
            }
        }

        /// <summary>
        /// Object data for serializasion
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected AdjustmentFactorsSettings(SerializationInfo info, StreamingContext context)
        {
            _adjustmentValues = new List<Dictionary<SpeciesGroupCode, double>>();
            // The read value is discarded. _isDefault stays null, so IsDefault recomputes it on
            // first use.
            info.GetInt32("Version");
            _userDefaultValue = info.GetDouble("_userDefaultValue");
            using (SerializationReader sr = SerializationReader.GetReader(info))
            {
                int numberOfDictionaries = sr.ReadInt32();
                for(int i = 0; i < numberOfDictionaries; i++)
                {
                    // Reads must follow exactly the order GetObjectData writes: count, then each
                    // dictionary, then the species list.
                    _adjustmentValues.Add(new Dictionary<SpeciesGroupCode, double>(sr.ReadDictionary<SpeciesGroupCode, double>()));
                }
                _speciesGroupCodes = new List<SpeciesGroupCode>(sr.ReadList<SpeciesGroupCode>());
            }
        }
        #endregion
        
        public override bool Equals(object obj)
        {
            AdjustmentFactorsSettings other = obj as AdjustmentFactorsSettings;
            if (other == null)
            {
                return false;
            }
            else { 
                return this.Equals(other);
            }
        }

        public bool Equals(AdjustmentFactorsSettings other)
        {
            
            // Only the number of species groups is compared, not which groups they are.
            if (_adjustmentValues.Count != other._adjustmentValues.Count || _speciesGroupCodes.Count != other._speciesGroupCodes.Count) {
                return false;
            }

            for (int i = 0; i < _adjustmentValues.Count; i++) {
                // Pairs are sorted by key so insertion order does not matter. Values must match
                // exactly.
                if (!_adjustmentValues[i].ToList().OrderBy(kv => kv.Key).ToList().SequenceEqual(other._adjustmentValues[i].ToList().OrderBy(kv => kv.Key).ToList()))
                {
                    return false;
                }
            }
            // This tolerance is double.Epsilon, so in practice the default values must be
            // bit-for-bit equal.
            return !(Math.Abs(_userDefaultValue - other._userDefaultValue) > double.Epsilon);
        }
    }

    /// <summary>
    /// Row type for the settings table. Property names must match SpeciesGroupCode names exactly,
    /// because values are read and written by reflection on those names.
    /// </summary>
    public class AdjustmentFactorsSettingsHelper
    {
        public double Pine { get; set; }
        public double Spruce { get; set; }
        public double Birch { get; set; }
        public double Aspen { get; set; }
        public double Oak { get; set; }
        public double Beech { get; set; }
        public double SouthernBroadleaf { get; set; }
        public double Contorta { get; set; }
        public double OtherBroadleaf { get; set; }
        public double Larch { get; set; }

        public AdjustmentFactorsSettingsHelper() { }

        public AdjustmentFactorsSettingsHelper(List<SpeciesGroupCode> speciesGroupCode, double defaultValue)
        {
            foreach (var sgc in speciesGroupCode)
            {
                // Groups with no property of the same name are ignored.
                this.GetType().GetProperty(sgc.ToString())?.SetValue(this, defaultValue);
            }
        }
    }

}
