/*
 * Builds chart data for a forest graph. An X-axis template splits treatment-unit result rows into
 * classes, and a Y-axis template supplies the value summed into each class. CalculateValues asks
 * the X axis for its classes and may put a missing-value class in front at X = -1. It then either
 * sums per-species volume straight into the classes or runs insertValuesFromInitialState, which
 * loads the axes' properties through a ResultReader, keeps only rows of the analysis area's
 * selected treatment units that pass includeRow, and adds each row's Y value to the class the X
 * axis picks. Y axes with a MeanValueOverAxis turn those sums into weighted means, while
 * CalculateValuesForVolumeClass repeats the summing once per species in parallel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.LandUse;

namespace Teldevex.Heureka.DomainLayer.ResultHandling {
    #region XAxisClassTemplate Definitions
    /// <summary>
    /// Holds the initial state that feeds the result reader, the selected treatment units and the
    /// domain filter, plus the OnlyProductiveArea switch read by both the reader setup and
    /// includeRow.
    /// </summary>
    public class CustomizableGraphCalculator {
        /// <summary>
        /// X axis that classes rows by mean age excluding the overstorey, taken from the ForestData
        /// property of that name.
        /// </summary>
        public class AgeClass : AdditionalZeroClassAxisTemplate {
            public override string Name => DomainLayer.Properties.Resources.AgeClass_Name;

            public override object GetValue(DataRow row) {
                // A missing age is returned as 0 rather than as missing, so such rows are classed
                // as if their age were 0.
                return row.IsNull("MeanAgeTotalExclOverstorey") ? 0d : Convert.ToDouble(row["MeanAgeTotalExclOverstorey"]);
            }

            /// <summary>
            /// Names the property the reader is asked to load for this axis; GetValue reads the
            /// column of the same name.
            /// </summary>
            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(ForestData);
                    return new[] { p.GetProperty("MeanAgeTotalExclOverstorey") };
                }
            }

            public override string AxisLabel => DomainLayer.Properties.Resources.AgeClass_Label;

            public override string Unit => DomainLayer.Properties.Resources.AgeClass_Unit;
        }

        /// <summary>
        /// X axis on stand age; unlike AgeClass it returns null for a missing value instead of 0,
        /// leaving the class choice for null to the base template.
        /// </summary>
        public class StandAgeClass : AdditionalZeroClassAxisTemplate {
            public override string Name => DomainLayer.Properties.Resources.StandAgeClass_Name;

            public override object GetValue(DataRow row) {
                return row.IsNull("StandAge") ? (double?)null : Convert.ToDouble(row["StandAge"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(ForestData);
                    return new[] { p.GetProperty("StandAge") };
                }
            }

            public override string AxisLabel => DomainLayer.Properties.Resources.StandAgeClass_Label;

            public override string Unit => DomainLayer.Properties.Resources.AgeClass_Unit;
        }

        /// <summary>
        /// X axis with one class per forest domain of the active domain template. Calls must come
        /// in order: SetupDomainClass supplies the domains, GetClasses builds the
        /// DomainNo-to-position lookup, and CalculateTreatmentUnitDomains fills the unit-to-domain
        /// map that GetValue reads; until then GetValue and GetIndexForClassValue return -1.
        /// </summary>
        public class DomainClass : XAxisClassTemplate {
            private IList<ForestDomain> _domains;
            private ForestDomainTemplate _template;
            /// <summary>
            /// Maps a DomainNo to its position in the array last returned by GetClasses.
            /// </summary>
            private IDictionary<int, int> _indexLookup;
            /// <summary>
            /// Maps a treatment unit guid to the domain it falls in; replaced as a whole by
            /// CalculateTreatmentUnitDomains and read by GetValue, both under _concLock.
            /// </summary>
            private IDictionary<Guid, ForestDomain> _domainsPerTreatmentUnit;
            private readonly object _concLock;

            public DomainClass() {
                _concLock = new object();
            }

            /// <summary>
            /// Stores the template and its domain list, which GetClasses and
            /// CalculateTreatmentUnitDomains read, so this has to run before them.
            /// </summary>
            public void SetupDomainClass(ForestDomainTemplate template) {
                _template = template;
                _domains = template.ForestDomains;
            }

            public void CalculateTreatmentUnitDomains() {
                // Without a template or project there is nothing to evaluate, and any earlier map
                // stays in place.
                if (_template?.Project == null) return;
                // Evaluates which treatment units belong to which domain; FlipDictionary then
                // inverts that domain-to-units result so each unit guid looks up its domain
                // directly.
                IDictionary<ForestDomain, IList<TreatmentUnitInfo>> byDomains = _template.EvaluateForestDomains(_template.Project, true, false, null);
                // The finished map is assigned under the lock, so a concurrent GetValue sees
                // either the old dictionary or the complete new one.
                lock (_concLock) {
                    _domainsPerTreatmentUnit = _template.FlipDictionary(byDomains);
                }
            }

            public override string Name => DomainLayer.Properties.Resources.DomainClass_Name;

            /// <summary>
            /// Returns the DomainNo of the row's treatment unit, or -1 when the row has no unit
            /// guid, no map has been built yet or the unit is in no domain.
            /// </summary>
            public override object GetValue(DataRow row) {
                if (row.IsNull("TreatmentUnitGuid")) return -1;
                var tu = (Guid)row["TreatmentUnitGuid"];
                lock (_concLock) {
                    ForestDomain dom;
                    return _domainsPerTreatmentUnit != null && _domainsPerTreatmentUnit.TryGetValue(tu, out dom) ? dom.DomainNo : -1;
                }
            }

            /// <summary>
            /// No extra property is requested: the value comes from the TreatmentUnitGuid column
            /// and the precomputed domain map.
            /// </summary>
            public override PropertyInfo[] Properties => new PropertyInfo[0];

            public override string AxisLabel => DomainLayer.Properties.Resources.DomainClass_Label;

            /// <summary>
            /// Builds the classes in the template's domain order with X set to DomainNo, and
            /// records each DomainNo's position; the settings are ignored. For example, domains
            /// numbered 3 and 7 give classes X = 3 and X = 7 and the lookup {3 → 0, 7 → 1}, so a
            /// row in domain 7 lands in the second class.
            /// </summary>
            public override AxisClass[] GetClasses(ClassWidthSettings settings) {
                // Until SetupDomainClass has run there are no classes, and CalculateValues then
                // returns without summing.
                if (_domains == null) return new AxisClass[0];
                var classes = new AxisClass[_domains.Count];
                var lookup = new Dictionary<int, int>();
                for (int i = 0; i < _domains.Count; i++) {
                    ForestDomain domain = _domains[i];
                    lookup[domain.DomainNo] = i;
                    classes[i] = new AxisClass {
                        AxisLabel = domain.Name,
                        X = domain.DomainNo
                    };
                }
                // The lookup is assigned only once it is complete, replacing the one from any
                // earlier call.
                _indexLookup = lookup;
                return classes;
            }

            public override bool CustomizableClassWidth => false;

            /// <summary>
            /// Turns a DomainNo into a class position through the lookup; the cast expects the
            /// boxed int GetValue returns. DBNull, a missing lookup or an unknown number such as -1
            /// gives -1, which insertValuesFromInitialState skips unless the axis has a
            /// missing-value class that moves it to position 0.
            /// </summary>
            public override int GetIndexForClassValue(object value, ClassWidthSettings settings) {
                return !(value is DBNull) && _indexLookup != null && _indexLookup.TryGetValue((int)value, out var index) ? index : -1;
            }

            public override int DefaultMinValue => 0;
            public override int DefaultClassWidth => 1;
            public override int DefaultNumClasses => 1;
            public override string Unit => null;
        }

        /// <summary>
        /// X axis on site index from SiteData; a missing index is returned as null.
        /// </summary>
        public class SIClass : XAxisClassTemplate {
            public override string Name => DomainLayer.Properties.Resources.SIClass_Name;

            public override object GetValue(DataRow row) {
                return row.IsNull("SiteIndex") ? null : (object)Convert.ToDouble(row["SiteIndex"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(SiteData);
                    return new[] { p.GetProperty("SiteIndex") };
                }
            }

            public override string AxisLabel => DomainLayer.Properties.Resources.SIClass_Label;

            /// <summary>
            /// Defaults used when no ClassWidthSettings are passed: start at 10 with 12 classes of
            /// width 2.
            /// </summary>
            public override int DefaultMinValue => 10;
            public override int DefaultClassWidth => 2;
            public override int DefaultNumClasses => 12;
        }
        /// <summary>
        /// X axis with one class per species. CalculateValues sends this axis to
        /// loadSpeciesOnXAxisGraph, which adds each species' volume to the class at the same
        /// position, so rows are not classed through GetValue.
        /// </summary>
        public class SpeciesClass : XAxisClassTemplate {
            public override int DefaultMinValue => 0;
            public override int DefaultClassWidth => 1;
            public override int DefaultNumClasses => 1;
            public override bool CustomizableClassWidth => false;

            public override string Name => DomainLayer.Properties.Resources.SpeciesClass_Name;

            /// <summary>
            /// Constant, because the species split comes from per-species columns rather than from
            /// one row value.
            /// </summary>
            public override object GetValue(DataRow row) {
                return 0d;
            }

            /// <summary>
            /// No property list; loadSpeciesOnXAxisGraph requests the per-species volumes itself
            /// and does not read this.
            /// </summary>
            public override PropertyInfo[] Properties => null;

            public override string AxisLabel => Name;

            public override AxisClass[] GetClasses(ClassWidthSettings settings) {
                // Skips the first species key, so classes are numbered 0, 1, … over the remaining
                // keys and labelled through the resource converter.
                var speciesCodes = SpeciesCollectionBase<double>.Keys.Skip(1).ToList();
                var speciesClasses = new AxisClass[speciesCodes.Count];
                for (int i = 0; i < speciesCodes.Count; i++) {
                    speciesClasses[i] = new AxisClass {
                        X = i,
                        AxisLabel = ResourceEnumConverter.ConvertToString(speciesCodes[i])
                    };
                }
                return speciesClasses;
            }
        }
        /// <summary>
        /// X axis on the maturity class stored in SiteData, with one fixed class per
        /// MaturityClassRISType value; width settings are not used.
        /// </summary>
        public class MaturityClass : XAxisClassTemplate {
            public override int DefaultMinValue => 0;
            public override int DefaultClassWidth => 1;
            public override int DefaultNumClasses => 1;
            public override bool CustomizableClassWidth => false;

            public override string Name => DomainLayer.Properties.Resources.MaturityClass_Name;

            public override object GetValue(DataRow row) {
                return row.IsNull("MaturityClass") ? -1 : Convert.ToInt32(row["MaturityClass"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var t = typeof(SiteData);
                    return new[] {
                        t.GetProperty("MaturityClass")
                    };
                }
            }

            public override string AxisLabel => Name;

            public override AxisClass[] GetClasses(ClassWidthSettings settings) {
                // Takes the enum values in the order Enum.GetValues returns them; position i
                // becomes the class with X = i.
                var values = ((MaturityClassRISType[])Enum.GetValues(typeof(MaturityClassRISType))).Cast<MaturityClassRISType>().ToArray();
                var classes = new AxisClass[values.Length];
                for (int i = 0; i < classes.Length; i++) {
                    classes[i] = new AxisClass {
                        X = i
                    };
                    // Only the first value takes its label from resources; the others use their
                    // enum name passed through Truncate("_").
                    classes[i].AxisLabel = i == 0 ? ResourceEnumConverter.ConvertToString(values[i]) : values[i].ToString().Truncate("_");
                }
                return classes;
            }

            /// <summary>
            /// Uses the stored maturity integer directly as the class position, so a stored value v
            /// lands in the class for values[v]; the -1 GetValue returns for a missing value, or
            /// any non-int, gives -1.
            /// </summary>
            public override int GetIndexForClassValue(object value, ClassWidthSettings settings) {
                return value is DBNull || !(value is int) ? -1 : (int)value;
            }
        }
        /// <summary>
        /// Same scheme as MaturityClass, but on the stand object's maturity class and the
        /// MaturityClassSKSType values.
        /// </summary>
        public class MaturitySKSClass : XAxisClassTemplate {
            public override int DefaultMinValue => 0;
            public override int DefaultClassWidth => 1;
            public override int DefaultNumClasses => 1;
            public override bool CustomizableClassWidth => false;

            public override string Name => DomainLayer.Properties.Resources.MaturitySKSClass_Name;

            public override object GetValue(DataRow row) {
                return row.IsNull("MaturityClass") ? -1 : Convert.ToInt32(row["MaturityClass"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var t = typeof(StandObjectData);
                    return new[] {
                        t.GetProperty("MaturityClass")
                    };
                }
            }

            public override string AxisLabel => Name;

            public override AxisClass[] GetClasses(ClassWidthSettings settings) {
                var values = ((MaturityClassSKSType[])Enum.GetValues(typeof(MaturityClassSKSType))).Cast<MaturityClassSKSType>().ToArray();
                var classes = new AxisClass[values.Length];
                for (var i = 0; i < classes.Length; i++) {
                    classes[i] = new AxisClass {
                        X = i
                    };
                    // Labels after the first are the first two characters of the enum name.
                    classes[i].AxisLabel = i == 0 ? ResourceEnumConverter.ConvertToString(values[i]) : values[i].ToString().Substring(0, 2);
                }
                return classes;
            }

            public override int GetIndexForClassValue(object value, ClassWidthSettings settings) {
                return value is DBNull || !(value is int) ? -1 : (int)value;
            }
        }
        /// <summary>
        /// X axis on the Bonitet value from SiteData, with a missing-value class in front.
        /// </summary>
        public class BonitetClass : XAxisClassTemplate {
            public override string Name => DomainLayer.Properties.Resources.BonitetClass_Name;

            public override object GetValue(DataRow row) {
                // A missing value becomes the boxed int -1 while present values are doubles;
                // classing is left to the base template's GetIndexForClassValue.
                return row.IsNull("Bonitet") ? -1 : (object)Convert.ToDouble(row["Bonitet"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(SiteData);
                    return new[] {
                        p.GetProperty("Bonitet")
                    };
                }
            }

            public override string AxisLabel => Name;

            public override int DefaultMinValue => 0;

            public override int DefaultClassWidth => 2;

            public override int DefaultNumClasses => 8;

            /// <summary>
            /// Makes CalculateValues put a missing-value class at X = -1 in front and shift every
            /// other index by one; CalculateValues drops that class again if its sum stays zero.
            /// </summary>
            public override bool IncludeMissingValuesClass => true;
        }
        /// <summary>
        /// X axis with one class per LandUseCode entry from the resource converter, plus a
        /// missing-value class.
        /// </summary>
        public class LandUseClass : XAxisClassTemplate {
            public override string Name => DomainLayer.Properties.Resources.LandUseClass_Name;

            public override object GetValue(DataRow row) {
                return row.IsNull("LandUse") ? -1 : Convert.ToInt32(row["LandUse"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(LandUseData);
                    return new[] {
                        p.GetProperty("LandUse")
                    };
                }
            }

            public override string AxisLabel => Name;

            public override int DefaultMinValue => 0;
            public override int DefaultClassWidth => 1;
            public override int DefaultNumClasses => 8;

            /// <summary>
            /// Returns the land-use code itself as the position, so each code must equal its
            /// position in the list GetClasses builds. A missing code comes back from GetValue as
            /// -1 and, after the missing-class shift, lands at position 0.
            /// </summary>
            public override int GetIndexForClassValue(object value, ClassWidthSettings settings) {
                return !(value is int) ? -1 : (int)value;
            }

            public override bool IncludeMissingValuesClass => true;
            /// <summary>
            /// X is each entry's key as a number and the label is its resource text.
            /// </summary>
            public override AxisClass[] GetClasses(ClassWidthSettings settings) {
                var landUses = ResourceEnumConverter.GetValues(typeof(LandUseCode));
                var classes = new AxisClass[landUses.Count];
                for (int i = 0; i < classes.Length; i++) {
                    classes[i] = new AxisClass { AxisLabel = landUses[i].Value, X = Convert.ToDouble(landUses[i].Key) };
                }
                return classes;
            }
        }
        public class ManagementClass : XAxisClassTemplate {
            public override string Name => DomainLayer.Properties.Resources.ManagementClass_Name;

            public override object GetValue(DataRow row) {
                return row.IsNull("ManagementClass") ? -1 : Convert.ToInt32(row["ManagementClass"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(StandObjectData);
                    return new[] {
                        p.GetProperty("ManagementClass")
                    };
                }
            }

            public override string AxisLabel => Name;

            public override int DefaultMinValue => 0;
            public override int DefaultClassWidth => 1;
            public override int DefaultNumClasses => 5;

            /// <summary>
            /// As with land use, the management class integer is used directly as the class
            /// position; -1 for a missing or non-int value drops the row unless the axis has a
            /// missing-value class.
            /// </summary>
            public override int GetIndexForClassValue(object value, ClassWidthSettings settings) {
                return !(value is int) ? -1 : (int)value;
            }

            public override AxisClass[] GetClasses(ClassWidthSettings settings) {
                var classes = ResourceEnumConverter.GetValues(typeof(ManagementClassType));
                var axisClasses = new AxisClass[classes.Count];
                for (int i = 0; i < axisClasses.Length; i++) {
                    axisClasses[i] = new AxisClass { AxisLabel = classes[i].Value, X = Convert.ToDouble(classes[i].Key) };
                }
                return axisClasses;
            }
        }
        #endregion

        #region YAxisClassTemplate Definitions
        /// <summary>
        /// Y axis summing each row's area factor, which makes the class total an area in hectares;
        /// MeanVolumeClass also uses it as its weight.
        /// </summary>
        public class AreaClass : YAxisClassTemplate {
            public override string Name => DomainLayer.Properties.Resources.AreaClass_Name;

            public override object GetValue(DataRow row, SpeciesGroupCode? species) {
                return row.IsNull("AreaFactor") ? (double?)null : Convert.ToDouble(row["AreaFactor"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(TreatmentUnit);
                    return new[] { p.GetProperty("AreaFactor") };
                }
            }

            public override string AxisLabel => Name;

            public override string ToString() {
                return Name;
            }

            public override string Unit => "ha";

            public override IAxisTemplate MeanValueOverAxis => null;
        }

        /// <summary>
        /// Y axis for total volume, summing volume times area factor per row, so 150 on an area
        /// factor of 2.5 adds 375 m³sk.
        /// </summary>
        public class VolumeClass : YAxisClassTemplate {
            public override string Name => DomainLayer.Properties.Resources.VolumeClass_Name;

            public override object GetValue(DataRow row, SpeciesGroupCode? species) {
                // Null when either column is missing, which adds 0 to the class.
                return row.IsNull("Volume") || row.IsNull("AreaFactor") ? (object)null : Convert.ToDouble(row["Volume"]) * Convert.ToDouble(row["AreaFactor"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(ForestData);
                    return new[] { p.GetProperty("Volume") };
                }
            }

            public override string AxisLabel => Name;

            public override string ToString() {
                return Name;
            }

            public override string Unit => "m³sk";

            public override IAxisTemplate MeanValueOverAxis => null;
        }

        /// <summary>
        /// Y axis for the area-weighted mean volume. It sums volume × area factor like VolumeClass,
        /// and because MeanValueOverAxis is an AreaClass, the calculator divides each class total
        /// by that class's summed area. Rows of 100 on 2 ha and 200 on 1 ha give (200 + 200) / 3 ≈
        /// 133.3 m³sk/ha.
        /// </summary>
        public class MeanVolumeClass : YAxisClassTemplate {
            public override string Name => DomainLayer.Properties.Resources.MeanVolumeClass_Name;

            public override object GetValue(DataRow row, SpeciesGroupCode? species) {
                return row.IsNull("Volume") || row.IsNull("AreaFactor") ? (object)null : Convert.ToDouble(row["Volume"]) * Convert.ToDouble(row["AreaFactor"]);
            }

            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(ForestData);
                    return new[] { p.GetProperty("Volume") };
                }
            }

            public override string AxisLabel => Name;

            public override string ToString() {
                return Name;
            }

            public override string Unit => "m³sk/ha";

            /// <summary>
            /// Creates a new AreaClass on each read; the calculator uses only its GetValue, as the
            /// weight per row.
            /// </summary>
            public override IAxisTemplate MeanValueOverAxis => new AreaClass();
        }

        /// <summary>
        /// Y axis for one species' volume. The species code passed by CalculateValuesForVolumeClass
        /// picks the column Volume_ plus the species name, and insertValuesFromInitialState asks
        /// the reader for that species' volume.
        /// </summary>
        public class VolumeSpeciesClass : YAxisClassTemplate {
            public override string Name => DomainLayer.Properties.Resources.VolumeSpeciesClass_Name;

            public override object GetValue(DataRow row, SpeciesGroupCode? species) {
                // A missing species column adds 0; an exception from the conversion is swallowed
                // for that row by insertValuesFromInitialState.
                return row.IsNull("Volume_" + species) ? 0 : (object)(Convert.ToDouble(row["Volume_" + species]) * Convert.ToDouble(row["AreaFactor"]));
            }

            /// <summary>
            /// Only the plain volume property is listed; the species column is requested separately
            /// when a species code is passed.
            /// </summary>
            public override PropertyInfo[] Properties {
                get {
                    var p = typeof(ForestData);
                    return new[] { p.GetProperty("Volume") };
                }
            }

            public override string AxisLabel => Name;

            public override string ToString() {
                return Name;
            }

            public override string Unit => "m³sk";

            public override IAxisTemplate MeanValueOverAxis => null;
        }
        #endregion

        /// <summary>
        /// Supplies the result reader, the analysis area with its selected treatment units, and the
        /// project with its domain templates and domain filter.
        /// </summary>
        private readonly InitialState _initialState;

        /// <summary>
        /// When set, the reader also loads land use and includeRow skips rows whose land use is
        /// known and not productive.
        /// </summary>
        public bool OnlyProductiveArea { get; set; }

        public CustomizableGraphCalculator(InitialState initialState) {
            _initialState = initialState;
        }

        /// <summary>
        /// Calculates the values from the items in the initialstate using the settings given
        /// </summary>
        /// <param name="xAxis">Class used to determine xAxis data</param>
        /// <param name="yAxis">Class used to determine yAxis data</param>
        /// <param name="cwSettings">User given settings for graph</param>
        /// <param name="cancelToken">Token that can be used to cancel the calculation</param>
        /// <returns>List of axis-classes</returns>
        public async Task<AxisClass[]> CalculateValues(XAxisClassTemplate xAxis, YAxisClassTemplate yAxis, ClassWidthSettings? cwSettings = null, CancellationToken? cancelToken = null) {
            // Without settings, the X axis defaults decide the start, number and width of the
            // classes.
            if (cwSettings == null) {
                cwSettings = new ClassWidthSettings(xAxis.DefaultMinValue, xAxis.DefaultNumClasses, xAxis.DefaultClassWidth);
            }

            var classes = new AxisClass[] { };
            // All reading and summing runs on a thread-pool thread; classes is reassigned inside
            // the lambda and returned after the await.
            await Task.Run(() => {
                DomainClass domainClass = xAxis as DomainClass;
                // For a domain axis, the project's first active domain template supplies the
                // domains before GetClasses runs; if none is active, any earlier setup stays.
                if (domainClass != null && _initialState.InitialStateManager.Project != null) {
                    var domain = _initialState.InitialStateManager.Project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>().FirstOrDefault(t => t.Active == true);
                    if (domain != null) domainClass.SetupDomainClass(domain);
                }
                // A domain axis without a project returns the empty array.
                if (domainClass != null && _initialState.InitialStateManager.Project == null) return;
                classes = xAxis.GetClasses((ClassWidthSettings)cwSettings);
                // No domains means no classes to fill, so the empty array is returned.
                if (domainClass != null && classes.Length == 0) return;
                // The missing-value class goes first at X = -1 with Y = 0, shifting the other
                // classes by one to match the index++ in insertValuesFromInitialState.
                if (xAxis.IncludeMissingValuesClass) {
                    AxisClass[] newClasses = new AxisClass[classes.Length + 1];
                    Array.Copy(classes, 0, newClasses, 1, classes.Length);
                    newClasses[0] = new AxisClass { AxisLabel = capitalize(Properties.Resources.ForestDataChartControl_missing_value), X = -1, Y = 0 };
                    classes = newClasses;
                }
                // The species axis bypasses yAxis and sums species volumes directly into classes,
                // so those classes must line up with KeysWithoutUnknown.
                if (xAxis is SpeciesClass) {
                    loadSpeciesOnXAxisGraph(classes, cancelToken);
                } else {
                    insertValuesFromInitialState(classes, xAxis, yAxis, (ClassWidthSettings)cwSettings, cancelToken);
                    // An unused missing-value class is removed. If no row had a missing X value,
                    // its Y is still 0, so four classes plus the missing one become four again;
                    // the species branch above never removes it.
                    if (xAxis.IncludeMissingValuesClass && Math.Abs(classes[0].Y) < double.Epsilon) {
                        AxisClass[] newClasses = new AxisClass[classes.Length - 1];
                        Array.Copy(classes, 1, newClasses, 0, classes.Length - 1);
                        classes = newClasses;
                    }
                }
            });
            return classes;
        }

        /// <summary>
        /// Calculates an axis for each species based on the items in the initialstate using the settings given
        /// </summary>
        /// <param name="xAxis">Class used to determine xAxis data</param>
        /// <param name="yAxis">Class used to determine yAxis data</param>
        /// <param name="cwSettings">User given settings for graph</param>
        /// <param name="cancelToken">Token that can be used to cancel the calculation</param>
        /// <returns>List of axis-classes</returns>
        public async Task<AxisClass[][]> CalculateValuesForVolumeClass(XAxisClassTemplate xAxis, YAxisClassTemplate yAxis, ClassWidthSettings? cwSettings = null, CancellationToken? cancelToken = null) {
            if (!cwSettings.HasValue) {
                cwSettings = new ClassWidthSettings(xAxis.DefaultMinValue, xAxis.DefaultNumClasses, xAxis.DefaultClassWidth);
            }
            // One class array per species, in KeysWithoutUnknown order.
            AxisClass[][] speciesClasses = new AxisClass[SpeciesCollectionBase<double>.KeysWithoutUnknown.Length][];
            await Task.Run(() => {
                // Species run in parallel, each iteration writing only to its own slot of
                // speciesClasses.
                Parallel.For(0, speciesClasses.Length, spi => {
                    SpeciesGroupCode code = SpeciesCollectionBase<double>.KeysWithoutUnknown[spi];
                    // GetClasses runs once per species. Unlike CalculateValues, no domain template
                    // is set up here, and an empty missing-value class is not removed.
                    var spClasses = xAxis.GetClasses(cwSettings.Value);
                    if (xAxis.IncludeMissingValuesClass) {
                        var withMissing = new AxisClass[spClasses.Length + 1];
                        Array.Copy(spClasses, 0, withMissing, 1, spClasses.Length);
                        withMissing[0] = new AxisClass { AxisLabel = capitalize(Properties.Resources.ForestDataChartControl_missing_value), X = -1, Y = 0 };
                        spClasses = withMissing;
                    }
                    speciesClasses[spi] = spClasses;
                    // The species code adds that species' volume to the reader request and is
                    // passed on to yAxis.GetValue.
                    insertValuesFromInitialState(speciesClasses[spi], xAxis, yAxis, cwSettings.Value, cancelToken, code);
                });
            });
            return speciesClasses;
        }

        /// <summary>
        /// Fills one class per species with that species' total volume times area factor over the
        /// selected, included treatment units; classes[spi] must correspond to specList[spi].
        /// </summary>
        private void loadSpeciesOnXAxisGraph(AxisClass[] classes, CancellationToken? cancelToken) {
            ResultReader reader = _initialState.GetResultReader();
            reader.ReadArea = true;

            var volProp = typeof(SpeciesData).GetProperty("Volume");
            var specList = SpeciesCollectionBase<double>.KeysWithoutUnknown;
            // Requests the SpeciesData volume for every species in specList at the Before result
            // stage; the loop below reads them as Volume_ columns.
            var propSpecDict = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>
            {
                [volProp] = specList.ToList()
            };
            reader.AddProperty(propSpecDict, TreatmentUnitResultType.Before);

            if (OnlyProductiveArea) {
                var luProp = typeof(LandUseData).GetProperty("LandUse");
                reader.AddProperty(luProp, null, TreatmentUnitResultType.Before);
            }
            DataTable treatmentUnitResults = reader.GetBeforeAndAfterResults();
            // Without results the classes keep the sums they started with.
            if (treatmentUnitResults == null) {
                return;
            }

            // Empty copy with the same columns, filled below with only the selected units' rows.
            DataTable treatmentUnitResultFiltered = treatmentUnitResults.Clone();

            if (_initialState.AnalysisArea == null) {
                return;
            }

            // The selected guids are copied under the analysis area's read lock, so the loops
            // below work on a snapshot.
            List<Guid> tuGuids;
            try {
                _initialState.AnalysisArea?.ReadWriteLock.EnterReadLock();
                tuGuids = _initialState.AnalysisArea?.SelectedTreatmentUnitGuids.ToList();
            } finally {
                _initialState.AnalysisArea?.ReadWriteLock.ExitReadLock();
            }

            // Each selected unit's rows are found with a DataTable filter expression on its guid;
            // a cancellation returns and leaves the classes unchanged.
            foreach (Guid guid in tuGuids) {
                if (cancelToken?.IsCancellationRequested == true) {
                    return;
                }
                foreach (DataRow row in treatmentUnitResults.Select($"TreatmentUnitGuid = '{guid}'")) {
                    treatmentUnitResultFiltered.ImportRow(row);
                }
            }

            // The unit-to-domain map is built only when a domain filter is set; otherwise
            // includeRow skips the domain test.
            var filterDomainDictionary = _initialState.InitialStateManager.FilterDomain == null ? null : getTreatmentUnitDomains();
            var filterDomainGuids = _initialState.InitialStateManager.FilterDomainGuids;
            foreach (DataRow row in treatmentUnitResultFiltered.Rows) {
                // A cancellation here leaves the sums added so far in the classes.
                if (cancelToken?.IsCancellationRequested == true) {
                    return;
                }
                if (includeRow(row, filterDomainDictionary, filterDomainGuids)) {
                    for (int spi = 0; spi < specList.Length; spi++) {
                        string columnName = "Volume_" + Enum.GetName(typeof(SpeciesGroupCode), specList[spi]);
                        if (!row.IsNull(columnName) && !row.IsNull("AreaFactor")) {
                            // A row missing either value adds nothing for that species.
                            classes[spi].Y += Convert.ToDouble(row[columnName]) * Convert.ToDouble(row["AreaFactor"]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the axes' properties, keeps the selected and included rows, and adds each row's Y
        /// value to the class its X value maps to; with a MeanValueOverAxis the sums end as
        /// weighted means. An early return leaves classes with the sums reached so far.
        /// </summary>
        private void insertValuesFromInitialState(AxisClass[] classes, XAxisClassTemplate xAxis, YAxisClassTemplate yAxis, ClassWidthSettings settings, CancellationToken? cancelToken, SpeciesGroupCode? speciesCode = null) {
            ResultReader reader = _initialState.GetResultReader();
            reader.ReadArea = true;
            if (xAxis == null || yAxis == null) {
                return;
            }

            // A domain axis needs its unit-to-domain map before any row is classed.
            DomainClass domainClass = xAxis as DomainClass;
            if (domainClass != null) {
                domainClass.CalculateTreatmentUnitDomains();
            }

            // Each axis property is requested at the Before result stage; foreach requires both
            // Properties arrays to be non-null here.
            foreach (var pi in xAxis.Properties) {
                reader.AddProperty(pi, null, TreatmentUnitResultType.Before);
            }

            foreach (var pi in yAxis.Properties) {
                reader.AddProperty(pi, null, TreatmentUnitResultType.Before);
            }

            // Land use is loaded only when includeRow needs it for the productive-area filter.
            if (OnlyProductiveArea) {
                var luProp = typeof(LandUseData).GetProperty("LandUse");
                reader.AddProperty(luProp, null, TreatmentUnitResultType.Before);
            }

            // For a species run, only that species' volume is added to the request.
            if (speciesCode != null) {
                PropertyInfo si = typeof(SpeciesData).GetProperty("Volume");
                var dict = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>
                {
                    [si] = new List<SpeciesGroupCode>
                    {
                        speciesCode.Value
                    }
                };
                reader.AddProperty(dict, TreatmentUnitResultType.Before);
            }

            // A failing or null read returns quietly and leaves the classes unchanged instead of
            // throwing to the caller.
            DataTable treatmentUnitResults;
            try {
                treatmentUnitResults = reader.GetBeforeAndAfterResults();
                if (treatmentUnitResults == null) {
                    return;
                }
            } catch (Exception) {
                return;
            }
            

            // Schema-only copy that receives just the selected units' rows.
            DataTable treatmentUnitResultFiltered = treatmentUnitResults.Clone();

            if (_initialState.AnalysisArea == null) {
                return;
            }
            // The guids are copied under the read lock, which the finally block releases even if
            // the copy throws.
            _initialState.AnalysisArea.ReadWriteLock.EnterReadLock();
            List<Guid> tuGuids;
            try {
                tuGuids = _initialState.AnalysisArea.SelectedTreatmentUnitGuids.ToList();
            } finally {
                _initialState.AnalysisArea.ReadWriteLock.ExitReadLock();
            }

            foreach (var guid in tuGuids) {
                if (cancelToken?.IsCancellationRequested == true) {
                    return;
                }
                foreach (var row in treatmentUnitResults.Select($"TreatmentUnitGuid = '{guid}'")) {
                    treatmentUnitResultFiltered.ImportRow(row);
                }
            }

            // A Y axis with a weighting axis produces per-class means. The first pass sums the
            // weights into values, the second sums the Y values, and the last loop divides one by
            // the other.
            var isMeanValues = yAxis.MeanValueOverAxis != null;
            // values[i] holds the summed weight of class i, at the same positions as classes.
            var values = new double[classes.Length];
            var filterDomainDictionary = _initialState.InitialStateManager.FilterDomain == null ? null : getTreatmentUnitDomains();
            var filterDomainGuids = _initialState.InitialStateManager.FilterDomainGuids;
            if (isMeanValues) {
                var axis = yAxis.MeanValueOverAxis;
                foreach (DataRow row in treatmentUnitResultFiltered.Rows) {
                    if (cancelToken?.IsCancellationRequested == true) {
                        return;
                    }
                    if (includeRow(row, filterDomainDictionary, filterDomainGuids)) {
                        var xIndex = xAxis.GetIndexForClassValue(xAxis.GetValue(row), settings);
                        // The shift by one maps a -1 (missing) index to the missing-value class at
                        // position 0 and moves every other index past it.
                        if (xAxis.IncludeMissingValuesClass) xIndex++;
                        // A row whose X maps to no class adds no weight.
                        if (xIndex > -1) values[xIndex] += Convert.ToDouble(axis.GetValue(row));
                    }
                }
            }
            foreach (DataRow row in treatmentUnitResultFiltered.Rows) {
                if (cancelToken?.IsCancellationRequested == true) {
                    return;
                }
                if (includeRow(row, filterDomainDictionary, filterDomainGuids)) {
                    var index = xAxis.GetIndexForClassValue(xAxis.GetValue(row), settings);
                    if (xAxis.IncludeMissingValuesClass) index++;
                    if (index > -1) {
                        // A Y value that cannot be converted is skipped for that row without
                        // stopping the sum; a null Y counts as 0.
                        try {
                            classes[index].Y += Convert.ToDouble(yAxis.GetValue(row, speciesCode));
                        } catch (Exception) {
                        }
                    }
                }
            }
            if (isMeanValues) {
                for (var i = 0; i < classes.Length; i++) {
                    // A class with no weight gets 0 instead of a division by zero.
                    if (values[i].Equals(0.0)) {
                        classes[i].Y = 0;
                        continue;
                    }
                    classes[i].Y /= values[i];
                }
            }
        }

        /// <summary>
        /// Evaluates the project's active domain template and inverts its domain-to-units result
        /// into a unit guid → domain map for includeRow; First requires an active template to
        /// exist.
        /// </summary>
        private IDictionary<Guid, ForestDomain> getTreatmentUnitDomains() {
            var template = _initialState.InitialStateManager.Project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>().First(t => t.Active == true);
            if (template != null) {
                IDictionary<ForestDomain, IList<TreatmentUnitInfo>> byDomain = template.EvaluateForestDomains(template.Project, true, false, null);
                return template.FlipDictionary(byDomain);
            }
            return null;
        }

        /// <summary>
        /// Decides whether a result row counts. It must pass the productive-area test and, when a
        /// domain filter is set and both filter arguments are given, belong to one of the selected
        /// domains.
        /// </summary>
        private bool includeRow(DataRow row, IDictionary<Guid, ForestDomain> domains = null, ISet<Guid> domainIdsToInclude = null) {
            bool include = true;
            // A row with no land use value is kept; only a known non-productive land use excludes
            // it.
            if (OnlyProductiveArea && !row.IsNull("LandUse") && (LandUseCode)row["LandUse"] != LandUseCode.LandUseProductive) {
                include = false;
            }
            // The domain test runs only if the row passed the land-use test.
            if (include && _initialState.InitialStateManager.FilterDomain != null && domains != null && domainIdsToInclude != null) {
                ForestDomain dom;
                // A unit in no domain is excluded; otherwise its domain's Id must be in the filter
                // set.
                include = domains.TryGetValue((Guid)row["TreatmentUnitGuid"], out dom) && domainIdsToInclude.Contains(dom.Id);
            }
            return include;
        }

        /// <summary>
        /// Uppercases the first character, so "missing value" becomes "Missing value"; null or
        /// empty input comes back unchanged.
        /// </summary>
        private string capitalize(string input) {
            if (string.IsNullOrEmpty(input)) return input;
            if (input.Length == 1) return input.ToUpper();
            return input.Substring(0, 1).ToUpper() + input.Substring(1);
        }
    }
}
