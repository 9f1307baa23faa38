/*
 * Maps each kind of forest result to where it is stored on a ResultEntity and reads single
 * property values from those stored rows. Callers pass a PropertyInfo from a domain class, and the
 * name of the class that declares it picks the matching entity table. Alternatively, the runtime
 * type of an entity object picks the table. Every read ends in the generic GetValueFromTable,
 * which gets an expression for the property and optional species group from the result mapper
 * registry, compiles it and applies it to one entity row. Most tables hold one row per result.
 * TreatmentData, ValueData, DiameterClassCuttingsData and MortalityPerDiameterClassData hold
 * collections, so they are read through GetValuesFromTable for all rows or
 * GetIndexedValueFromTable for one row.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.EcosystemServices;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.LandUse;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.Statistics;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.UserDefined;
using Teldevex.Heureka.DomainLayer.UserMortality;
using Teldevex.Heureka.DomainLayer.ValueModel;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings
{
    using HarvestedWoodProducts = Teldevex.Heureka.DomainLayer.HarvestedWoodProducts.HarvestedWoodProducts;

    /// <summary>
    /// Stateless, so the lookups hold nothing between calls and the same input always takes the
    /// same switch arm.
    /// </summary>
    public static class ResultDatabaseTableMapping
    {
        /// <summary>
        /// Gets an expression that retrieves a table from the result database given a domain class name.
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<ResultEntity, object>> GetEntityTableExpression(string domainClass)
        {
            // Returns an uncompiled expression tree, so the caller decides whether to compile or
            // translate it. SiteData, StandObjectData, TreatmentUnit and TreatmentUnitExternalData
            // are reached through the TreatmentUnit navigation; every other table is a direct
            // member of ResultEntity. Any name not listed, including a differently spelled class
            // name, throws KeyNotFoundException carrying that name.
            return domainClass switch
            {
                nameof(AlternativeSummaryData) => result => result.ResultAlternativeSummaryData,
                nameof(BiomassData) => result => result.ResultBiomassData,
                nameof(CarbonAndNitrogenData) => result => result.ResultCarbonAndNitrogenData,
                nameof(DamageRiskData) => result => result.ResultDamageRiskData,
                nameof(DeadWoodData) => result => result.ResultDeadWoodData,
                nameof(DiameterClassCuttingsData) => result => result.ResultDiameterClassCuttingsData,
                nameof(EvenAgedData) => result => result.ResultEvenAgedData,
                nameof(ForestData) => result => result.ResultForestData,
                nameof(ForestDomainData) => result => result.ResultForestDomainData,
                nameof(GrowthData) => result => result.ResultGrowthData,
                nameof(HarvestedWoodProducts) => result => result.ResultHarvestedWoodProduct,
                nameof(LandUseData) => result => result.ResultLandUseData,
                nameof(MortalityData) => result => result.ResultMortalityData,
                nameof(MortalityPerDiameterClassData) => result => result.ResultMortalityPerDiameterClassData,
                nameof(RecreationData) => result => result.ResultRecreationData,
                nameof(SiteData) => result => result.TreatmentUnit.SiteData,
                nameof(SpeciesData) => result => result.ResultSpeciesData,
                nameof(StandObjectData) => result => result.TreatmentUnit.StandObjectData,
                nameof(StatisticsData) => result => result.ResultStatisticsData,
                nameof(TreatmentData) => result => result.ResultTreatmentData,
                nameof(TreatmentUnit) => result => result.TreatmentUnit,
                nameof(TreatmentUnitExternalData) => result => result.TreatmentUnit.ExternalData,
                nameof(UserResultData) => result => result.ResultUserResultData,
                nameof(ValueData) => result => result.ResultValueData,
                _ => throw new KeyNotFoundException(domainClass)
            };
        }

        /// <summary>
        /// Gets a value from a result table given a PropertyInfo and species.
        /// </summary>
        public static object? GetValueFromTable(ResultEntity result, PropertyInfo property, SpeciesGroupCode? species)
        {
            // Dispatches on the class that declares the property, not the class it was read from.
            // A property inherited from a base class therefore reports the base class and ends in
            // KeyNotFoundException. The four collection tables are absent here and also throw, so
            // they must go through GetValuesFromTable or GetIndexedValueFromTable. The
            // null-conditional TreatmentUnit accesses hand a null entity to the generic reader,
            // which returns null for a missing treatment unit. If DeclaringType is null,
            // ArgumentNullException is thrown with the property name as its parameter name.
            return (property.DeclaringType?.Name) switch
            {
                nameof(AlternativeSummaryData) => GetValueFromTable<AlternativeSummaryData, AlternativeSummaryDataEntity>(result.ResultAlternativeSummaryData, property, species),
                nameof(BiomassData) => GetValueFromTable<BiomassData, BiomassDataEntity>(result.ResultBiomassData, property, species),
                nameof(CarbonAndNitrogenData) => GetValueFromTable<CarbonAndNitrogenData, CarbonAndNitrogenDataEntity>(result.ResultCarbonAndNitrogenData, property, species),
                nameof(DamageRiskData) => GetValueFromTable<DamageRiskData, DamageRiskDataEntity>(result.ResultDamageRiskData, property, species),
                nameof(DeadWoodData) => GetValueFromTable<DeadWoodData, DeadwoodDataEntity>(result.ResultDeadWoodData, property, species),
                nameof(EvenAgedData) => GetValueFromTable<EvenAgedData, EvenAgedResultEntity>(result.ResultEvenAgedData, property, species),
                nameof(ForestData) => GetValueFromTable<ForestData, ForestDataResultEntity>(result.ResultForestData, property, species),
                nameof(ForestDomainData) => GetValueFromTable<ForestDomainData, ForestDomainDataEntity>(result.ResultForestDomainData, property, species),
                nameof(GrowthData) => GetValueFromTable<GrowthData, GrowthDataEntity>(result.ResultGrowthData, property, species),
                nameof(HarvestedWoodProducts) => GetValueFromTable<HarvestedWoodProducts, HarvestedWoodProductEntity>(result.ResultHarvestedWoodProduct, property, species),
                nameof(LandUseData) => GetValueFromTable<LandUseData, LandUseDataEntity>(result.ResultLandUseData, property, species),
                nameof(MortalityData) => GetValueFromTable<MortalityData, MortalityDataEntity>(result.ResultMortalityData, property, species),
                nameof(RecreationData) => GetValueFromTable<RecreationData, RecreationDataEntity>(result.ResultRecreationData, property, species),
                nameof(SpeciesData) => GetValueFromTable<SpeciesData, SpeciesDataEntity>(result.ResultSpeciesData, property, species),
                nameof(SiteData) => GetValueFromTable<SiteData, SiteDataResultEntity>(result.TreatmentUnit?.SiteData, property, species),
                nameof(StandObjectData) => GetValueFromTable<StandObjectData, StandObjectResultEntity>(result.TreatmentUnit?.StandObjectData, property, species),
                nameof(StatisticsData) => GetValueFromTable<StatisticsData, StatisticsDataEntity>(result.ResultStatisticsData, property, species),
                nameof(TreatmentUnit) => GetValueFromTable<TreatmentUnit, TreatmentUnitResultEntity>(result.TreatmentUnit, property, species),
                nameof(TreatmentUnitExternalData) => GetValueFromTable<TreatmentUnitExternalData, TreatmentUnitExternalDataEntity>(result.TreatmentUnit?.ExternalData, property, species),
                nameof(UserResultData) => GetValueFromTable<UserResultData, UserResultDataEntity>(result.ResultUserResultData, property, species),
                null => throw new ArgumentNullException(property.Name),
                _ => throw new KeyNotFoundException(property.DeclaringType?.Name),
            };
        }

        /// <summary>
        /// Gets a value from a result table given a PropertyInfo and species.
        /// </summary>
        public static object? GetValueFromTable(object result, PropertyInfo property, SpeciesGroupCode? species)
        {
            // Picks the table from the runtime type of the entity object instead of from the
            // property. The property must still be one the matching domain map knows, otherwise
            // the generic reader throws. A null entity throws ArgumentNullException named after
            // the property, and an unlisted entity type throws KeyNotFoundException with that
            // type's name.
            return result switch
            {
                AlternativeSummaryDataEntity entity1 => GetValueFromTable<AlternativeSummaryData, AlternativeSummaryDataEntity>(entity1, property, species),
                BiomassDataEntity entity2 => GetValueFromTable<BiomassData, BiomassDataEntity>(entity2, property, species),
                CarbonAndNitrogenDataEntity entity3 => GetValueFromTable<CarbonAndNitrogenData, CarbonAndNitrogenDataEntity>(entity3, property, species),
                DamageRiskDataEntity entity4 => GetValueFromTable<DamageRiskData, DamageRiskDataEntity>(entity4, property, species),
                DeadwoodDataEntity entity5 => GetValueFromTable<DeadWoodData, DeadwoodDataEntity>(entity5, property, species),
                EvenAgedResultEntity entity6 => GetValueFromTable<EvenAgedData, EvenAgedResultEntity>(entity6, property, species),
                ForestDataResultEntity entity7 => GetValueFromTable<ForestData, ForestDataResultEntity>(entity7, property, species),
                ForestDomainDataEntity entity8 => GetValueFromTable<ForestDomainData, ForestDomainDataEntity>(entity8, property, species),
                GrowthDataEntity entity9 => GetValueFromTable<GrowthData, GrowthDataEntity>(entity9, property, species),
                HarvestedWoodProductEntity entity10 => GetValueFromTable<HarvestedWoodProducts, HarvestedWoodProductEntity>(entity10, property, species),
                LandUseDataEntity entity11 => GetValueFromTable<LandUseData, LandUseDataEntity>(entity11, property, species),
                MortalityDataEntity entity12 => GetValueFromTable<MortalityData, MortalityDataEntity>(entity12, property, species),
                RecreationDataEntity entity13 => GetValueFromTable<RecreationData, RecreationDataEntity>(entity13, property, species),
                SpeciesDataEntity entity14 => GetValueFromTable<SpeciesData, SpeciesDataEntity>(entity14, property, species),
                SiteDataResultEntity entity15 => GetValueFromTable<SiteData, SiteDataResultEntity>(entity15, property, species),
                StandObjectResultEntity entity16 => GetValueFromTable<StandObjectData, StandObjectResultEntity>(entity16, property, species),
                StatisticsDataEntity entity17 => GetValueFromTable<StatisticsData, StatisticsDataEntity>(entity17, property, species),
                TreatmentUnitExternalDataEntity entity18 => GetValueFromTable<TreatmentUnitExternalData, TreatmentUnitExternalDataEntity>(entity18, property, species),
                TreatmentUnitResultEntity entity19 => GetValueFromTable<TreatmentUnit, TreatmentUnitResultEntity>(entity19, property, species),
                UserResultDataEntity entity20 => GetValueFromTable<UserResultData, UserResultDataEntity>(entity20, property, species),
                null => throw new ArgumentNullException(property.Name),
                _ => throw new KeyNotFoundException(result.GetType().Name)
            };
        }

        /// <summary>
        /// Gets a list of values from a result table given a PropertyInfo and species.
        /// </summary>
        public static List<object> GetValuesFromTable(ResultEntity result, PropertyInfo property, SpeciesGroupCode? species)
        {
            // For the four collection tables, one value is read per row, in the collection's
            // order. For example, three ValueData rows give a list of three values, and an empty
            // collection gives an empty list. Any other declaring class is read once through the
            // ResultEntity overload and wrapped in a one-element list. The null-forgiving
            // operators do not filter anything, so the list can contain null entries.
            return (property.DeclaringType?.Name) switch
            {
                nameof(DiameterClassCuttingsData) => result.ResultDiameterClassCuttingsData.Select(row => GetValueFromTable<DiameterClassCuttingsData, DiameterClassCuttingsDataEntity>(row, property, species)).ToList()!,
                nameof(MortalityPerDiameterClassData) => result.ResultMortalityPerDiameterClassData.Select(row => GetValueFromTable<MortalityPerDiameterClassData, MortalityPerDiameterClassEntity>(row, property, species)).ToList()!,
                nameof(TreatmentData) => result.ResultTreatmentData.Select(row => GetValueFromTable<TreatmentData, TreatmentDataEntity>(row, property, species)).ToList()!,
                nameof(ValueData) => result.ResultValueData.Select(row => GetValueFromTable<ValueData, ValueDataEntity>(row, property, species)).ToList()!,
                null => throw new ArgumentNullException(property.Name),
                _ => [GetValueFromTable(result, property, species)!],
            };
        }

        /// <summary>
        /// Gets a list of values from a result table given a PropertyInfo and species.
        /// </summary>
        public static List<object> GetValuesFromTable(object result, PropertyInfo property, SpeciesGroupCode? species)
        {
            // Lets the caller pass either one collection-table row or a whole collection of rows.
            // A non-enumerable object is wrapped in a one-element array, so both shapes go through
            // the same Cast and Select.
            var enumerator = result as System.Collections.IEnumerable;
            // Cast throws InvalidCastException when an element is not the entity type expected for
            // the declaring class. For the other tables, the object is passed unchanged to the
            // object overload, so the runtime type of that object decides the table.
            return (property.DeclaringType?.Name) switch
            {
                nameof(DiameterClassCuttingsData) => (enumerator ?? new[] { result }).Cast<DiameterClassCuttingsDataEntity>().Select(row => GetValueFromTable<DiameterClassCuttingsData, DiameterClassCuttingsDataEntity>(row, property, species)).ToList()!,
                nameof(MortalityPerDiameterClassData) => (enumerator ?? new[] { result }).Cast<MortalityPerDiameterClassEntity>().Select(row => GetValueFromTable<MortalityPerDiameterClassData, MortalityPerDiameterClassEntity>(row, property, species)).ToList()!,
                nameof(TreatmentData) => (enumerator ?? new[] { result }).Cast<TreatmentDataEntity>().Select(row => GetValueFromTable<TreatmentData, TreatmentDataEntity>(row, property, species)).ToList()!,
                nameof(ValueData) => (enumerator ?? new[] { result }).Cast<ValueDataEntity>().Select(row => GetValueFromTable<ValueData, ValueDataEntity>(row, property, species)).ToList()!,
                null => throw new ArgumentNullException(property.Name),
                _ => [GetValueFromTable(result, property, species)!],
            };
        }

        /// <summary>
        /// Gets indexed value from result table given a PropertyInfo and species for multi values tables.
        /// Multi values tables being: TreatmentData, ValueData, DiameterClassCuttingsData, MortalityPerDiameterClassData
        /// May return null for failed extraction.
        /// </summary>
        public static object? GetIndexedValueFromTable(ResultEntity result, PropertyInfo property, SpeciesGroupCode? species, int index)
        {
            // A null DeclaringType becomes an empty string here. It then reaches the
            // ArgumentException below, with the message "Table '' is not a multi result table.",
            // rather than an ArgumentNullException as in the other readers.
            string table = property.DeclaringType?.Name ?? string.Empty;
            if (table == nameof(TreatmentData))
            {
                // Whether an index counts as valid is decided by TryGetIndex. When it reports no
                // row, null is returned instead of throwing. A null result can therefore mean
                // either a missing row or a stored null value.
                if (!result.ResultTreatmentData.TryGetIndex(index, out var row))
                {
                    return null;
                }
                return GetValueFromTable<TreatmentData, TreatmentDataEntity>(row, property, species);
            }
            else if (table == nameof(ValueData))
            {
                // Same pattern for ValueData rows: a missing index gives null, and a found row is
                // read through the generic reader.
                if (!result.ResultValueData.TryGetIndex(index, out var row))
                {
                    return null;
                }
                return GetValueFromTable<ValueData, ValueDataEntity>(row, property, species);
            }
            else if (table == nameof(DiameterClassCuttingsData))
            {
                // Same pattern for DiameterClassCuttingsData rows.
                if (!result.ResultDiameterClassCuttingsData.TryGetIndex(index, out var row))
                {
                    return null;
                }
                return GetValueFromTable<DiameterClassCuttingsData, DiameterClassCuttingsDataEntity>(row, property, species);
            }
            else if (table == nameof(MortalityPerDiameterClassData))
            {
                // Same pattern for MortalityPerDiameterClassData. Its entity type is
                // MortalityPerDiameterClassEntity, without the Data suffix.
                if (!result.ResultMortalityPerDiameterClassData.TryGetIndex(index, out var row))
                {
                    return null;
                }
                return GetValueFromTable<MortalityPerDiameterClassData, MortalityPerDiameterClassEntity>(row, property, species);
            }
            else
            {
                // Single-row tables such as GrowthData are rejected here, so callers must use
                // GetValueFromTable for them.
                throw new ArgumentException($"Table '{table}' is not a multi result table.");
            }
        }

        /// <summary>
        /// Every other reader in this class ends here. TDomain selects the mapping, and TEntity is
        /// the stored row it is applied to. The species group, which may be null, is passed to the
        /// map unchanged, and the map decides how it narrows the column.
        /// </summary>
        public static object? GetValueFromTable<TDomain, TEntity>(TEntity entityTable, PropertyInfo property, SpeciesGroupCode? species)
        {
            // The lookup happens before the null check on the row. A property the map cannot
            // resolve therefore throws KeyNotFoundException, naming the property and its declaring
            // class, even when the table itself is absent.
            var result = DatabaseEntityMapping.ResultMapperRegistry
                .GetMap<TDomain, TEntity>()
                .GetEntityExpression(property, species)
                ?? throw new KeyNotFoundException($"Could not find the property '{property.Name}' " +
                                                   $"from table '{property.DeclaringType?.Name}'.");
            // A missing table or row yields null rather than an exception. This is how absent
            // SiteData, StandObjectData or ExternalData reach the callers above.
            if (entityTable is null)
            {
                return null;
            }
            // The expression is compiled into a delegate on every call and then run against this
            // single entity row.
            return result.Compile()(entityTable);
        }
    }
}
