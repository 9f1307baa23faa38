/*
 * Totals a per-unit quantity into chart classes at the starting state. CalculateValues builds the
 * x axis classes and may put a missing-value class first. Species charts then read species columns
 * by reflection; other charts load the selected units in chunks, and the x axis picks each unit's
 * class while the y axis supplies the amount to add. CalculateValuesForVolumeClass repeats the
 * second path once per species, in parallel, on the same axis objects, so the domain axis guards
 * its shared lookup with a lock. Both paths copy the selected unit GUIDs under the analysis area's
 * read lock and drop units that fail the productive-land and domain filters.
 */
namespace Teldevex.Heureka.DomainLayer.ResultHandling;

using BaseLayer.ComponentModel;
using BaseLayer.Database.ForestDb;
using BaseLayer.Database.ForestDb.Models;
using BaseLayer.Logging;
using BaseLayer.Utilities.Extensions;
using DomainLayer.Forest;
using DomainLayer.ForestDomainHandling;
using InitialStateHandling;
using CommonForestModels;
using Persistence.EntityExtensions;
using Properties;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore;

/// <summary>
/// Holds only the initial state and the productive-area switch. Each calculation reads its data
/// anew from the target database, so one instance can be reused for different axes.
/// </summary>
public class CustomizableGraphCalculator
{
    public CustomizableGraphCalculator(InitialState initialState)
    {
        _initialState = initialState;
    }

    /// <summary>
    /// When true, a unit whose land use is known and is not productive forest is skipped, while a
    /// unit with no land use data is kept. Land use data is then also eager-loaded, so the check
    /// needs no extra query.
    /// </summary>
    public bool OnlyProductiveArea { get; set; }

    private readonly InitialState _initialState;

    public async Task<AxisClass[]> CalculateValues(
        XAxisClassTemplate xAxis,
        YAxisClassTemplate yAxis,
        ClassWidthSettings? cwSettings = null,
        CancellationToken? cancelToken = null)
    {
        // Falls back to the axis defaults when the caller gives no settings. The same settings are
        // used later to map values to class indexes, so class building and class lookup agree.
        cwSettings ??= new ClassWidthSettings(xAxis.DefaultMinValue, xAxis.DefaultNumClasses, xAxis.DefaultClassWidth);
        var classes = Array.Empty<AxisClass>();
        await Task.Run(() =>
        {
            // The domain axis needs the active domain template before GetClasses, because its
            // classes come from the template's domains. With no project the task returns early and
            // the caller gets an empty array. With no active template the axis keeps whatever
            // domains it already had, or none.
            if (xAxis is DomainClass domainClass)
            {
                if (_initialState.InitialStateManager.Project == null)
                {
                    return;
                }

                var template = _initialState.InitialStateManager.Project.GetItems<ForestDomainTemplate>()
                    .FirstOrDefault(t => t.Active);
                if (template != null)
                {
                    domainClass.SetupDomainClass(template);
                }
            }

            classes = xAxis.GetClasses(cwSettings.Value);

            // Add a class for missing height values, if flag is set
            if (xAxis.IncludeMissingValuesClass)
            {
                // The missing-value class takes position 0 and every real class moves up by one.
                // insertValuesFromInitialState shifts its indexes to match, and the X of -1 keeps
                // this class apart from real class values.
                var newClasses = new AxisClass[classes.Length + 1];
                Array.Copy(classes, 0, newClasses, 1, classes.Length);
                newClasses[0] = new AxisClass
                {
                    AxisLabel = capitalize(Resources.ForestDataChartControl_missing_value), X = -1, Y = 0
                };
                classes = newClasses;
            }

            // Species charts take a separate path that fills classes by species position. It
            // returns before the cleanup below, so an empty missing-value class is not removed on
            // this path.
            if (xAxis is SpeciesClass)
            {
                loadSpeciesOnXAxisGraph(classes, yAxis, cancelToken);
                return;
            }

            insertValuesFromInitialState(classes, xAxis, yAxis, cwSettings.Value, cancelToken);

            // Comparing the absolute value with double.Epsilon is in effect a test for exactly
            // zero, so the extra class is dropped only when nothing at all was added to it.
            if (xAxis.IncludeMissingValuesClass && Math.Abs(classes[0].Y) < double.Epsilon)
            {
                // No missing values found. Remove the additional first class.
                var tempClasses = new AxisClass[classes.Length - 1];
                Array.Copy(classes, 1, tempClasses, 0, classes.Length - 1);
                classes = tempClasses;
            }
        });
        return classes;
    }

    /// <summary>
    /// Returns one class array per species, in the order of SpeciesCollection.KeysWithoutUnknown.
    /// Each array holds the values the y axis gives for that species code.
    /// </summary>
    public async Task<AxisClass[][]> CalculateValuesForVolumeClass(XAxisClassTemplate xAxis, YAxisClassTemplate yAxis,
        ClassWidthSettings? cwSettings = null, CancellationToken? cancelToken = null)
    {
        cwSettings ??= new ClassWidthSettings(xAxis.DefaultMinValue, xAxis.DefaultNumClasses, xAxis.DefaultClassWidth);
        var speciesClasses = new AxisClass[SpeciesCollection.KeysWithoutUnknown.Length][];
        await Task.Run(() =>
        {
            // Each iteration writes only its own slot and its own class array, so the results need
            // no locking. The shared x axis is read by all iterations at once, which the domain
            // axis covers with its lock.
            Parallel.For(0, speciesClasses.Length, spi =>
            {
                var species = SpeciesCollection.KeysWithoutUnknown[spi];
                speciesClasses[spi] = xAxis.GetClasses(cwSettings.Value);
                if (xAxis.IncludeMissingValuesClass)
                {
                    speciesClasses[spi] = speciesClasses[spi].Prepend(new AxisClass
                    {
                        AxisLabel = capitalize(Resources.ForestDataChartControl_missing_value), X = -1, Y = 0
                    }).ToArray();
                }
                insertValuesFromInitialState(speciesClasses[spi], xAxis, yAxis, cwSettings.Value, cancelToken, species);
            });
        });
        return speciesClasses;
    }

    /// <summary>
    /// Adds the value of the i-th species code into classes[i], so the class array must list
    /// species in the same order as KeysWithoutUnknown. The y axis is used only for its label here.
    /// </summary>
    private void loadSpeciesOnXAxisGraph(AxisClass[] classes, YAxisClassTemplate yAxis, CancellationToken? cancelToken)
    {
        _initialState.GetResultReader().ReadArea = true;
        var speciesCodes = SpeciesCollection.KeysWithoutUnknown;

        // Only species data, the unit's area and, when the productive filter is on, land use are
        // needed here, so the axes' own property lists are not used.
        var includes = new List<Expression<Func<TreatmentUnitEntity, object?>>>
        {
            e => e.InitialState_SpeciesData,
            e => e.InitialState_TreatmentUnit
        };
        if (OnlyProductiveArea)
        {
            includes.Add(e => e.InitialState_LandUseData);
        }

        // The selected GUIDs are copied into a new set while the read lock is held, so the
        // database query below runs without holding the lock.
        var tuGuids = new HashSet<Guid>();
        try
        {
            var analysisArea = _initialState.AnalysisArea;
            if (analysisArea != null)
            {
                analysisArea.ReadWriteLock.EnterReadLock();
                tuGuids = analysisArea.SelectedTreatmentUnitGuids.ToHashSet();
            }
        }
        finally
        {
            _initialState.AnalysisArea?.ReadWriteLock.ExitReadLock();
        }

        // All selected units are fetched in a single query here, unlike the chunked queries in
        // insertValuesFromInitialState.
        var treatmentUnits = _initialState.TargetDatabase.UsingForestContext(context =>
            context.TreatmentUnits
                .AsNoTracking()
                .Where(treatmentUnit => tuGuids.Contains(treatmentUnit.TreatmentUnitGuid))
                .ApplyDistinctIncludes(includes)
                .ToList()
        );

        // Without an analysis area the GUID set stays empty, and the method returns with every
        // class left unchanged.
        if (_initialState.AnalysisArea == null)
        {
            return;
        }

        if (cancelToken is { IsCancellationRequested: true })
        {
            return;
        }

        // A unit-to-domain lookup is built only when a filter domain is set. FilterDomainGuids
        // holds the ids of the domains to keep.
        var filterDomain = _initialState.InitialStateManager.FilterDomain == null
            ? null
            : getTreatmentUnitDomains();
        var domainIdsToInclude = _initialState.InitialStateManager.FilterDomainGuids;

        foreach (var treatmentUnit in treatmentUnits)
        {
            // Cancellation is checked before each unit, so a cancelled run returns with the
            // classes only partly filled.
            if (cancelToken is { IsCancellationRequested: true })
            {
                return;
            }

            if (!includeTreatmentUnit(treatmentUnit, filterDomain, domainIdsToInclude) ||
                treatmentUnit.InitialState_SpeciesData is null) continue;
            // A unit without an area factor adds nothing, because every species value is scaled by
            // the area.
            if (treatmentUnit.InitialState_TreatmentUnit?.AreaFactor is not { } area) continue;

            for (var i = 0; i < speciesCodes.Length; i++)
            {
                // The property name is the y axis label and the species code joined by an
                // underscore. A missing property throws rather than silently skipping that
                // species.
                var propName = $"{yAxis.AxisLabel}_{speciesCodes[i]}";
                var prop = treatmentUnit.InitialState_SpeciesData.GetType().GetProperty(propName);
                ArgumentNullException.ThrowIfNull(prop, nameof(prop));
                var value = prop.GetValue(treatmentUnit.InitialState_SpeciesData);
                if (value == null) continue;
                // Example: a stored value of 120 on a unit with an area factor of 2.5 adds 300 to
                // that species' class.
                classes[i].Y += Convert.ToDouble(value) * Convert.ToDouble(area);
            }
        }
    }

    /// <summary>
    /// Fills classes in place. When speciesCode is given, it is passed to the y axis so the axis
    /// can read a per-species column, and species data is loaded as well.
    /// </summary>
    private void insertValuesFromInitialState(AxisClass[] classes, XAxisClassTemplate xAxis, YAxisClassTemplate yAxis,
        ClassWidthSettings settings, CancellationToken? cancelToken,
        SpeciesGroupCode? speciesCode = null)
    {
        _initialState.GetResultReader().ReadArea = true;

        var tuGuids = new HashSet<Guid>();
        try
        {
            var analysisArea = _initialState.AnalysisArea;
            if (analysisArea != null)
            {
                analysisArea.ReadWriteLock.EnterReadLock();
                tuGuids = analysisArea.SelectedTreatmentUnitGuids.ToHashSet();
            }
        }
        finally
        {
            _initialState.AnalysisArea?.ReadWriteLock.ExitReadLock();
        }

        if (xAxis == null || yAxis == null)
        {
            return;
        }

        // Domain membership is worked out afresh on every call before any GetValue, because the
        // domain axis looks units up in the map built here.
        if (xAxis is DomainClass domainClass)
        {
            domainClass.CalculateTreatmentUnitDomains();
        }

        // We need to pull in relevant properties for all classes as defined by the axes, so that insertion values
        // can be extracted by the axis without an extra db query
        var properties = xAxis.Properties.Concat(yAxis.Properties).ToList();
        // Land use data is needed only for the productive-area check in includeTreatmentUnit.
        if (OnlyProductiveArea)
        {
            properties.Add(e => e.InitialState_LandUseData);
        }

        // Species data is needed only when a per-species value is asked of the y axis.
        if (speciesCode != null)
        {
            properties.Add(e => e.InitialState_SpeciesData);
        }

        if (_initialState.AnalysisArea == null)
        {
            return;
        }

        // Selected GUIDs are queried in chunks of 3000, so each Contains list stays bounded.
        // Select and SelectMany are lazy, so each chunk is queried only when the loop reaches it,
        // and a cancellation stops any later queries. Example: 7000 GUIDs give three queries, of
        // 3000, 3000 and 1000 units.
        var treatmentUnits = tuGuids.Chunk(3000).Select(chunk => _initialState.TargetDatabase.UsingForestContext(
            context =>
                context.TreatmentUnits
                    .AsNoTracking()
                    .Where(treatmentUnit => ((IEnumerable<Guid>)chunk).Contains(treatmentUnit.TreatmentUnitGuid))
                    .ApplyDistinctIncludes(properties)
                    .ToList()
        )).SelectMany(tu => tu);

        // When the y axis has a mean-over axis, Y collects a sum and meanValueDivisor collects
        // that axis's sum for the same class. The two are divided once all units are in.
        var meanValuesExist = yAxis.MeanValueOverAxis != null;
        var meanValueDivisor = new double[classes.Length];

        var filterDomain = _initialState.InitialStateManager.FilterDomain == null
            ? null
            : getTreatmentUnitDomains();
        var domainIdsToInclude = _initialState.InitialStateManager.FilterDomainGuids;

        foreach (var treatmentUnit in treatmentUnits)
        {
            if (cancelToken is { IsCancellationRequested: true })
            {
                return;
            }

            if (!includeTreatmentUnit(treatmentUnit, filterDomain, domainIdsToInclude)) continue;
            // Call insertion logic from axis, which specifies target class and inserted value
            var index = xAxis.GetIndexForClassValue(xAxis.GetValue(treatmentUnit), settings);
            // With the extra class at position 0, an axis index of -1 becomes 0. Units the axis
            // marks with -1 are therefore counted in the missing-value class instead of being
            // skipped.
            if (xAxis.IncludeMissingValuesClass)
            {
                // We need to shift the index by one as we've added a class at position zero
                index++;
            }

            // Units that fit no class are left out of both the sum and the divisor.
            if (index <= -1) continue;
            classes[index].Y += Convert.ToDouble(yAxis.GetValue(treatmentUnit, speciesCode));

            if (meanValuesExist)
            {
                meanValueDivisor[index] += Convert.ToDouble(yAxis.MeanValueOverAxis.GetValue(treatmentUnit));
            }
        }

        if (!meanValuesExist) return;
        for (var i = 0; i < classes.Length; i++)
        {
            // A class with no divisor is set to 0 instead of being divided, which would give NaN
            // or infinity. Example: units of 100 and 200 per hectare on 2 and 3 ha sum to 800 over
            // a divisor of 5, which gives 160.
            if (meanValueDivisor[i].Equals(0))
            {
                classes[i].Y = 0;
            }
            else
            {
                classes[i].Y /= meanValueDivisor[i];
            }
        }
    }

    /// <summary>
    /// Returns a lookup from unit GUID to domain for the active template, or null when there is
    /// none. A null result turns off the domain filter in includeTreatmentUnit.
    /// </summary>
    private IDictionary<Guid, ForestDomain>? getTreatmentUnitDomains()
    {
        var template = _initialState.InitialStateManager.Project.GetItems<ForestDomainTemplate>()
            .FirstOrDefault(t => t.Active);
        if (template == null)
        {
            return null;
        }

        var domains = template.EvaluateForestDomains(template.Project);
        return template.FlipDictionary(domains);
    }

    /// <summary>
    /// The productive-land check runs first. The domain check applies only when a filter domain is
    /// set and both the lookup and the id set exist. A unit missing from the lookup is then
    /// excluded.
    /// </summary>
    private bool includeTreatmentUnit(TreatmentUnitEntity treatmentUnit,
        IDictionary<Guid, ForestDomain>? domains = null,
        ISet<Guid>? domainIdsToInclude = null)
    {
        var include = true;
        if (OnlyProductiveArea)
        {
            var areaCodeValue = treatmentUnit.InitialState_LandUseData?.LandUse;
            if (areaCodeValue.HasValue)
            {
                // A land use value that is not a valid LandUseCode becomes null, which is not
                // ForestProductive, so such a unit is excluded as well.
                var areaCode = areaCodeValue.Value.ToValidEnumOrNull<LandUseCode>();
                if (areaCode != LandUseCode.ForestProductive)
                {
                    include = false;
                }
            }
        }

        if (!include || _initialState.InitialStateManager.FilterDomain == null || domains == null ||
            domainIdsToInclude == null) return include;
        if (domains.TryGetValue(treatmentUnit.TreatmentUnitGuid, out var currDomain))
        {
            include = domainIdsToInclude.Contains(currDomain.Id);
        }
        else
        {
            include = false;
        }

        return include;
    }

    /// <summary>
    /// Upper-cases only the first character, so "missing value" becomes "Missing value". Null or
    /// empty input comes back unchanged.
    /// </summary>
    private string capitalize(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }

        if (input.Length == 1)
        {
            return input.ToUpper();
        }

        return input.Substring(0, 1).ToUpper() + input.Substring(1);
    }

    #region XAxis Possibilities

    public class AgeClass : AdditionalZeroClassAxisTemplate
    {
        public override string Name => Resources.AgeClass_Name;

        /// <summary>
        /// Returns null when forest data is absent. Properties makes sure the forest data is loaded
        /// along with the unit.
        /// </summary>
        public override object? GetValue(TreatmentUnitEntity treatmentUnit)
        {
            return treatmentUnit.InitialState_ForestData?.MeanAgeTotalExclOverstorey;
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_ForestData
        ];

        public override string AxisLabel => Resources.AgeClass_Label;
        public override string Unit => Resources.AgeClass_Unit;
    }

    public class StandAgeClass : AdditionalZeroClassAxisTemplate
    {
        public override string Name => Resources.StandAgeClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit)
        {
            return treatmentUnit.InitialState_ForestData?.StandAge;
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_ForestData
        ];

        public override string AxisLabel => Resources.StandAgeClass_Label;
        public override string Unit => Resources.AgeClass_Unit;
    }

    /// <summary>
    /// Classes are the active template's domains, in template order. The calls must come in order:
    /// SetupDomainClass before GetClasses, GetClasses before GetIndexForClassValue, and
    /// CalculateTreatmentUnitDomains before GetValue.
    /// </summary>
    public class DomainClass : XAxisClassTemplate
    {
        private IList<ForestDomain> _domains;
        private ForestDomainTemplate? _template;
        /// <summary>
        /// Maps a domain number to its class position. It is rebuilt together with the class array
        /// on every GetClasses call, so its positions always match the latest array.
        /// </summary>
        private IDictionary<int, int> _indexLookup;
        /// <summary>
        /// Guards _domainsPerTreatmentUnit, which parallel per-species runs both rebuild and read.
        /// </summary>
        private readonly object _concLock;
        private IDictionary<Guid, ForestDomain>? _domainsPerTreatmentUnit;
        
        public DomainClass()
        {
            _concLock = new object();
        }
        
        public void SetupDomainClass(ForestDomainTemplate template)
        {
            _template = template;
            _domains = template.ForestDomains;
        }

        public void CalculateTreatmentUnitDomains()
        {
            if (_template?.Project == null)
            {
                return;
            }
            // The template is evaluated outside the lock, and only the swap of the finished map is
            // locked, so readers never see a half-built map.
            var domainsPerTu = _template.EvaluateForestDomains(_template.Project);
            lock (_concLock)
            {
                _domainsPerTreatmentUnit = _template.FlipDictionary(domainsPerTu);
            }
        }

        public override string Name => Resources.DomainClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit)
        {
            var tuGuid = treatmentUnit.TreatmentUnitGuid;
            lock (_concLock)
            {
                // A unit in no domain yields -1 rather than a domain number.
                return _domainsPerTreatmentUnit != null && _domainsPerTreatmentUnit.TryGetValue(tuGuid, out var domain) ? domain?.DomainNo : -1;
            }
        }

        /// <summary>
        /// No extra includes are needed, because membership comes from the template rather than
        /// from unit data.
        /// </summary>
        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties => [];
        public override string AxisLabel => Resources.DomainClass_Label;

        public override AxisClass[] GetClasses(ClassWidthSettings settings)
        {
            if (_domains == null)
            {
                return Array.Empty<AxisClass>();
            }

            var classes = new AxisClass[_domains.Count];
            var indexLookup = new Dictionary<int, int>();
            for (var i = 0; i < _domains.Count; i++)
            {
                var domain = _domains[i];
                indexLookup[domain.DomainNo] = i;
                classes[i] = new AxisClass
                {
                    AxisLabel = domain.Name,
                    X = domain.DomainNo
                };
            }
            _indexLookup = indexLookup;
            return classes;
        }

        public override bool CustomizableClassWidth => false;

        public override int GetIndexForClassValue(object? value, ClassWidthSettings settings)
        {
            // Example: with domains numbered 5 and 9 in that order, a value of 9 maps to index 1.
            // A number with no domain gives -1.
            if (value is not DBNull && _indexLookup != null && _indexLookup.TryGetValue((int) value, out var index))
            {
                return index;
            }

            return -1;
        }

        public override int DefaultMinValue => 0;
        public override int DefaultClassWidth => 1;
        public override int DefaultNumClasses => 1;
        public override string? Unit => null;
    }
    
    public class SIClass : XAxisClassTemplate
    {
        public override string Name => Resources.SIClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit)
        {
            return treatmentUnit.InitialState_SiteData?.SiteIndex;
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_SiteData
        ];

        public override string AxisLabel => Resources.SIClass_Label;

        public override int DefaultMinValue => 10;
        public override int DefaultClassWidth => 2;
        public override int DefaultNumClasses => 12;
    }

    public class SpeciesClass : XAxisClassTemplate
    {
        public override int DefaultMinValue => 0;
        public override int DefaultClassWidth => 1;
        public override int DefaultNumClasses => 1;
        public override bool CustomizableClassWidth => false;
        public override string Name => Resources.SpeciesClass_Name;

        /// <summary>
        /// Returns a constant, because species charts are filled by loadSpeciesOnXAxisGraph rather
        /// than through GetValue.
        /// </summary>
        public override object GetValue(TreatmentUnitEntity treatmentUnit) => 0.0;

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties => [];
        public override string AxisLabel => Name;

        public override AxisClass[] GetClasses(ClassWidthSettings settings)
        {
            // Skips the first key of SpeciesCollection.Keys. X is the species position, which
            // matches the index that loadSpeciesOnXAxisGraph writes to.
            var speciesToInclude = SpeciesCollection.Keys.Skip(1).ToList();
            var classes = new AxisClass[speciesToInclude.Count];
            for (var i = 0; i < speciesToInclude.Count; i++)
            {
                classes[i] = new AxisClass
                {
                    X = i,
                    AxisLabel = ResourceEnumConverter.ConvertToString(speciesToInclude[i])
                };
            }

            return classes;
        }
    }

    public class MaturityClass : XAxisClassTemplate
    {
        public override int DefaultMinValue => 0;
        public override int DefaultClassWidth => 1;
        public override int DefaultNumClasses => 1;
        public override bool CustomizableClassWidth => false;
        public override string Name => Resources.MaturityClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit)
        {
            // Missing site data yields -1. GetIndexForClassValue passes it through unchanged, so
            // the unit is skipped unless a missing-value class is in use.
            return treatmentUnit.InitialState_SiteData?.MaturityClass ?? -1;
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_SiteData
        ];

        public override string AxisLabel => Name;

        public override AxisClass[] GetClasses(ClassWidthSettings settings)
        {
            // Builds one class per MaturityClassRISType value, in enum order. The first label
            // comes from resources and the rest from the enum names.
            var includedMaturities = Enum.GetValues(typeof(MaturityClassRISType)).Cast<MaturityClassRISType>().ToArray();
            var classes = new AxisClass[includedMaturities.Length];
            for (var i = 0; i < classes.Length; i++)
            {
                classes[i] = new AxisClass
                {
                    X = i,
                    AxisLabel = i == 0 ? ResourceEnumConverter.ConvertToString(includedMaturities[i]) : includedMaturities[i].ToString().Truncate("_")
                };
            }
            return classes;
        }

        public override int GetIndexForClassValue(object? value, ClassWidthSettings settings)
        {
            // The stored value is used directly as the class position, so it must equal that enum
            // value's position in GetValues order. A value that is not an int gives -1.
            if (value is DBNull || value is not int)
            {
                return -1;
            }
            return (int) value;
        }
    }

    public class MaturitySKSClass : XAxisClassTemplate
    {
        public override int DefaultMinValue => 0;
        public override int DefaultClassWidth => 1;
        public override int DefaultNumClasses => 1;
        public override bool CustomizableClassWidth => false;
        public override string Name => Resources.MaturitySKSClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit)
        {
            return treatmentUnit.StandObject?.MaturityClass ?? -1;
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.StandObject
        ];

        public override string AxisLabel => Name;

        public override AxisClass[] GetClasses(ClassWidthSettings settings)
        {
            var includedMaturities = Enum.GetValues(typeof(MaturityClassSKSType)).Cast<MaturityClassSKSType>().ToArray();
            var classes = new AxisClass[includedMaturities.Length];
            for (var i = 0; i < classes.Length; i++)
            {
                classes[i] = new AxisClass
                {
                    X = i,
                    AxisLabel = i == 0 ? ResourceEnumConverter.ConvertToString(includedMaturities[0]) : includedMaturities[i].ToString().Substring(0,2)
                };
            }
            return classes;
        }

        public override int GetIndexForClassValue(object? value, ClassWidthSettings settings)
        {
            if (value is DBNull || value is not int)
            {
                return -1;
            }
            return (int) value;
        }
    }

    public class BonitetClass : XAxisClassTemplate
    {
        public override string Name => Resources.BonitetClass_Name;

        /// <summary>
        /// Missing site data yields -1 instead of null.
        /// </summary>
        public override object? GetValue(TreatmentUnitEntity treatmentUnit) =>
            treatmentUnit.InitialState_SiteData?.Bonitet ?? -1;

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_SiteData
        ];

        public override string AxisLabel => Name;

        public override int DefaultMinValue => 0;
        public override int DefaultClassWidth => 2;
        public override int DefaultNumClasses => 8;
        /// <summary>
        /// The extra class at position 0 collects units mapped to index -1, and CalculateValues
        /// removes it again if it stays empty.
        /// </summary>
        public override bool IncludeMissingValuesClass => true;
    }

    public class LandUseClass : XAxisClassTemplate
    {
        public override string Name => Resources.LandUseClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit)
        {
            return treatmentUnit.InitialState_LandUseData?.LandUse ?? -1;
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_LandUseData
        ];

        public override string AxisLabel => Name;

        public override int DefaultMinValue => 0;
        public override int DefaultClassWidth => 1;
        public override int DefaultNumClasses => 8;

        public override int GetIndexForClassValue(object? value, ClassWidthSettings settings)
        {
            // The land use code is used directly as the index, and the extra class at 0 then moves
            // it up by one, so code 3 lands at position 4. Missing land use gives -1 and lands in
            // the extra class.
            return (int?) value ?? -1;
        }

        public override bool IncludeMissingValuesClass => true;

        public override AxisClass[] GetClasses(ClassWidthSettings settings)
        {
            // Classes follow the order returned by ResourceEnumConverter.GetValues, and X keeps
            // the code value itself.
            var landUses = ResourceEnumConverter.GetValues(typeof(LandUseCode));
            var classes = new AxisClass[landUses.Count];
            for (var i = 0; i < classes.Length; i++)
            {
                classes[i] = new AxisClass
                {
                    AxisLabel = landUses[i].Value,
                    X = Convert.ToDouble(landUses[i].Key)
                };
            }

            return classes;
        }
    }

    public class ManagementClass : XAxisClassTemplate
    {
        public override string Name => Resources.ManagementClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit) =>
            treatmentUnit.StandObject?.ManagementClass ?? -1;

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties => [e => e.StandObject];

        public override string AxisLabel => Name;

        public override int DefaultMinValue => 0;
        public override int DefaultClassWidth => 1;
        public override int DefaultNumClasses => 5;

        public override int GetIndexForClassValue(object? value, ClassWidthSettings settings)
        {
            // Missing stand data yields -1 from GetValue, which is returned here, so the unit is
            // skipped. Any value that is not an int is skipped too.
            if (value is not int intValue)
            {
                return -1;
            }

            return intValue;
        }

        public override AxisClass[] GetClasses(ClassWidthSettings settings)
        {
            var maturityTypes = ResourceEnumConverter.GetValues(typeof(ManagementClassType));
            // One class per ManagementClassType value, and the value is used directly as the index
            // in GetIndexForClassValue.
            var classes = new AxisClass[maturityTypes.Count];
            for (var i = 0; i < classes.Length; i++)
            {
                classes[i] = new AxisClass
                {
                    AxisLabel = maturityTypes[i].Value,
                    X = Convert.ToDouble(maturityTypes[i].Key)
                };
            }

            return classes;
        }
    }

    #endregion XAxis Possibilities

    #region YAxis Possibilities

    public class AreaClass : YAxisClassTemplate
    {
        public override string Name => Resources.AreaClass_Name;

        /// <summary>
        /// Returns the area factor as a double, or null when the unit has none. The species
        /// argument is not used.
        /// </summary>
        public override object? GetValue(TreatmentUnitEntity treatmentUnit, SpeciesGroupCode? species)
        {
            float? area = treatmentUnit.InitialState_TreatmentUnit?.AreaFactor;
            return area == null ? null : Convert.ToDouble(area);
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_TreatmentUnit
        ];

        public override string AxisLabel => Name;

        public override string? ToString() => Name;
        public override string? Unit => "ha";
        /// <summary>
        /// With no mean-over axis, the summed areas are reported as totals.
        /// </summary>
        public override IAxisTemplate MeanValueOverAxis => null;
    }

    public class VolumeClass : YAxisClassTemplate
    {
        public override string Name => Resources.VolumeClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit, SpeciesGroupCode? species)
        {
            // Multiplies the per-hectare volume by the area factor to give the unit's total
            // volume. Returns null if either one is missing.
            var volumePerHa = treatmentUnit.InitialState_ForestData?.Volume;
            var area = treatmentUnit.InitialState_TreatmentUnit?.AreaFactor;
            if (volumePerHa == null || area == null)
            {
                return null;
            }

            return Convert.ToDouble(volumePerHa) * Convert.ToDouble(area);
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_TreatmentUnit,
            e => e.InitialState_ForestData,
        ];

        public override string AxisLabel => Name;

        public override string? ToString() => Name;
        public override string? Unit => "m³sk";
        public override IAxisTemplate MeanValueOverAxis => null;
    }

    /// <summary>
    /// Sums the same volume totals as VolumeClass. MeanValueOverAxis then makes
    /// insertValuesFromInitialState divide each class by its summed area, which gives an
    /// area-weighted mean per hectare.
    /// </summary>
    public class MeanVolumeClass : YAxisClassTemplate
    {
        public override string Name => Resources.MeanVolumeClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit, SpeciesGroupCode? species)
        {
            var volumePerHa = treatmentUnit.InitialState_ForestData?.Volume;
            var area = treatmentUnit.InitialState_TreatmentUnit?.AreaFactor;
            if (volumePerHa == null || area == null)
            {
                return null;
            }

            return Convert.ToDouble(volumePerHa) * Convert.ToDouble(area);
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_TreatmentUnit,
            e => e.InitialState_ForestData,
        ];

        public override string AxisLabel => Name;

        public override string? ToString() => Name;
        public override string? Unit => "m³sk/ha";

        /// <summary>
        /// A new AreaClass is returned on each access, and its GetValue supplies the area divisor
        /// for each unit.
        /// </summary>
        public override IAxisTemplate MeanValueOverAxis => new AreaClass();
    }

    public class VolumeSpeciesClass : YAxisClassTemplate
    {
        public override string Name => Resources.VolumeSpeciesClass_Name;

        public override object? GetValue(TreatmentUnitEntity treatmentUnit, SpeciesGroupCode? species)
        {
            // Reads the species column named "Volume_" plus the species code by reflection. It
            // throws when species data or that column is missing, returns 0 when the column is
            // null, and throws when the area factor is missing.
            var prop = treatmentUnit.InitialState_SpeciesData?.GetType().GetProperty("Volume_" + species);
            ArgumentNullException.ThrowIfNull(prop, nameof(prop));
            var value = prop.GetValue(treatmentUnit.InitialState_SpeciesData);
            if (value == null)
            {
                return 0;
            }

            var area = treatmentUnit.InitialState_TreatmentUnit?.AreaFactor ??
                       throw new ArgumentNullException("AreaFactor");
            return Convert.ToDouble(value) * Convert.ToDouble(area);
        }

        public override Expression<Func<TreatmentUnitEntity, object?>>[] Properties =>
        [
            e => e.InitialState_SpeciesData,
            e => e.InitialState_TreatmentUnit
        ];

        public override string AxisLabel => Name;

        public override string? ToString() => Name;
        public override string? Unit => "m³sk";
        public override IAxisTemplate MeanValueOverAxis => null;
    }

    #endregion YAxis Possibilities
}
