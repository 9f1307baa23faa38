/*
 * Reads values of the initial forest state from a loaded TreatmentUnitEntity, given a domain
 * property found by reflection and an optional species group. A property is routed by the simple
 * name of its declaring class to the matching InitialState_ navigation on the entity. The generic
 * GetValueFromTable then takes that class's map from the initial-state registry in
 * DatabaseEntityMapping, gets an expression for the property and species, compiles it and runs it
 * on the row. PredictionUnit is the one class stored as many rows per treatment unit, so
 * GetValuesFromTable and GetIndexedValueFromTable serve it, while single-row classes go through
 * the non-generic GetValueFromTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.EcosystemServices;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.LandUse;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.Statistics;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;

/// <summary>
/// Class to connect the database table to the program model.
/// Done so each table model only need to be declared once, allowing for
/// easier maintainability.
/// </summary>
public static class InitialStateDatabaseTableMapping
{
    /// <summary>
    /// Returns an expression that picks out the part of the treatment unit
    /// given the database table.
    /// </summary>
    /// <param name="domainClass">Entity table from which to retrieve a value</param>
    /// <returns>An expression for the work to be done in the database</returns>
    public static Expression<Func<TreatmentUnitEntity, object?>> GetEntityTableExpression(string domainClass)
    {
        // The match is on the simple class name, so "ForestData" yields the lambda selecting
        // InitialState_ForestData, and an unknown name throws KeyNotFoundException carrying that
        // name. The result is an expression tree rather than a delegate, so a query provider can
        // inspect it instead of only running it.
        return domainClass switch
        {
            null => throw new ArgumentNullException(nameof(domainClass)),

            nameof(BiomassData) => treatmentUnit => treatmentUnit.InitialState_BiomassData,
            nameof(CarbonAndNitrogenData) => treatmentUnit => treatmentUnit.InitialState_CarbonAndNitrogenData,
            nameof(DamageRiskData) => treatmentUnit => treatmentUnit.InitialState_DamageRiskData,
            nameof(DeadWoodData) => treatmentUnit => treatmentUnit.InitialState_DeadWoodData,
            nameof(EvenAgedData) => treatmentUnit => treatmentUnit.InitialState_EvenAgedData,
            nameof(ForestData) => treatmentUnit => treatmentUnit.InitialState_ForestData,
            nameof(LandUseData) => treatmentUnit => treatmentUnit.InitialState_LandUseData,
            nameof(PredictionUnit) => treatmentUnit => treatmentUnit.InitialState_PredictionUnits,
            nameof(RecreationData) => treatmentUnit => treatmentUnit.InitialState_RecreationData,
            nameof(SiteData) => treatmentUnit => treatmentUnit.InitialState_SiteData,
            nameof(SpeciesData) => treatmentUnit => treatmentUnit.InitialState_SpeciesData,
            nameof(StatisticsData) => treatmentUnit => treatmentUnit.InitialState_StatisticsData,
            nameof(TreatmentUnit) => treatmentUnit => treatmentUnit.InitialState_TreatmentUnit,

            _ => throw new KeyNotFoundException(domainClass)
        };
    }

    /// <summary>
    /// Gets the corresponding value for a property from the data given.
    /// </summary>
    /// <param name="treatmentUnit">The treatment unit containing the data</param>
    /// <param name="property">The property which value to retrieve</param>
    /// <param name="species">Optional species parameter</param>
    /// <returns>The value for the property with the correct species selection</returns>
    /// <exception cref="ArgumentNullException">Thrown if one of the parameters is null.</exception>
    /// <exception cref="KeyNotFoundException">Thrown if the table does not exist, or if the value was not present under the table.</exception>
    public static object? GetValueFromTable(TreatmentUnitEntity treatmentUnit, PropertyInfo property, SpeciesGroupCode? species)
    {
        // DeclaringType is the class that declares the property, so a property inherited from a
        // base class is routed by the base class's name and reaches the default arm unless that
        // name is listed.
        string? table_name = property.DeclaringType?.Name;

        // PredictionUnit has no arm here, so its properties throw KeyNotFoundException and must be
        // read through GetValuesFromTable or GetIndexedValueFromTable. For a listed class whose
        // navigation is null the result is null rather than an exception, as long as the map knows
        // the property.
        return table_name switch
        {
            null => throw new ArgumentNullException(property.Name),

            nameof(BiomassData) => GetValueFromTable<BiomassData, InitialState_BiomassData>(treatmentUnit.InitialState_BiomassData, property, species),
            nameof(CarbonAndNitrogenData) => GetValueFromTable<CarbonAndNitrogenData, InitialState_CarbonAndNitrogenData>(treatmentUnit.InitialState_CarbonAndNitrogenData, property, species),
            nameof(DamageRiskData) => GetValueFromTable<DamageRiskData, InitialState_DamageRiskData>(treatmentUnit.InitialState_DamageRiskData, property, species),
            nameof(DeadWoodData) => GetValueFromTable<DeadWoodData, InitialState_DeadWoodData>(treatmentUnit.InitialState_DeadWoodData, property, species),
            nameof(EvenAgedData) => GetValueFromTable<EvenAgedData, InitialState_EvenAgedData>(treatmentUnit.InitialState_EvenAgedData, property, species),
            nameof(ForestData) => GetValueFromTable<ForestData, InitialState_ForestData>(treatmentUnit.InitialState_ForestData, property, species),
            nameof(LandUseData) => GetValueFromTable<LandUseData, InitialState_LandUseData>(treatmentUnit.InitialState_LandUseData, property, species),
            nameof(RecreationData) => GetValueFromTable<RecreationData, InitialState_RecreationData>(treatmentUnit.InitialState_RecreationData, property, species),
            nameof(SiteData) => GetValueFromTable<SiteData, InitialState_SiteData>(treatmentUnit.InitialState_SiteData, property, species),
            nameof(SpeciesData) => GetValueFromTable<SpeciesData, InitialState_SpeciesData>(treatmentUnit.InitialState_SpeciesData, property, species),
            nameof(StatisticsData) => GetValueFromTable<StatisticsData, InitialState_StatisticsData>(treatmentUnit.InitialState_StatisticsData, property, species),
            nameof(TreatmentUnit) => GetValueFromTable<TreatmentUnit, InitialState_TreatmentUnit>(treatmentUnit.InitialState_TreatmentUnit, property, species),

            _ => throw new KeyNotFoundException(table_name)
        };
    }

    /// <summary>
    /// Gets the corresponding value(s) for a property from the data given.
    /// </summary>
    /// <param name="treatmentUnit">The treatment unit containing the data</param>
    /// <param name="property">The property which value to retrieve</param>
    /// <param name="species">Optional species parameter</param>
    /// <returns>The value for the property with the correct species selection</returns>
    /// <exception cref="KeyNotFoundException">Thrown if the table does not exist, or if the value was not present under the table.</exception>
    public static List<object?> GetValuesFromTable(TreatmentUnitEntity treatmentUnit, PropertyInfo property, SpeciesGroupCode? species)
    {
        string? table_name = property.DeclaringType?.Name;

        // Single-row classes yield a one-element list. For PredictionUnit there is one value per
        // row in collection order, so three rows give a three-element list, and the same property
        // and species are passed for every row.
        return table_name switch
        {
            null => throw new ArgumentNullException(property.Name),

            nameof(PredictionUnit) => [.. treatmentUnit.InitialState_PredictionUnits.DefaultToEmpty().Select(row => GetValueFromTable<PredictionUnit, InitialState_PredictionUnit>(row, property, species))],

            _ => [GetValueFromTable(treatmentUnit, property, species)],
        };
    }

    /// <summary>
    /// Gets the corresponding value for a property from the data given.
    /// </summary>
    /// <param name="treatmentUnit">The treatment unit containing the data</param>
    /// <param name="property">The property which value to retrieve</param>
    /// <param name="species">Optional species parameter</param>
    /// <param name="index">Which index within the initial state to get.</param>
    /// <returns>The value for the property with the correct species selection</returns>
    /// <exception cref="KeyNotFoundException">Thrown if the table does not exist, or if the value was not present under the table.</exception>
    public static object? GetIndexedValueFromTable(TreatmentUnitEntity treatmentUnit, PropertyInfo property, SpeciesGroupCode? species, int index)
    {
        // A null declaring type becomes an empty name, which fails the PredictionUnit test and
        // reaches the ArgumentException below.
        string table_name = property.DeclaringType?.Name ?? string.Empty;

        if (table_name == nameof(PredictionUnit))
        {
            // A null row collection makes the conditional access yield null, which is not true.
            // Both a missing collection and an index that TryGetIndex rejects therefore return
            // null instead of throwing.
            if (treatmentUnit.InitialState_PredictionUnits?.TryGetIndex(index, out var row) != true)
            {
                return null;
            }

            return GetValueFromTable<PredictionUnit, InitialState_PredictionUnit>(row, property, species);
        }

        // Single-row classes are refused here because they have no index; GetValueFromTable serves
        // them.
        throw new ArgumentException($"Table '{table_name}' is not a multi treatmentUnit table.");
    }

    public static object GetValueFromTable<TDomain, TEntity>(TEntity? entityTable, PropertyInfo property, SpeciesGroupCode? species)
    {
        // GetMap throws KeyNotFoundException when this type pair is not registered in
        // InitialStateMapperRegistry. A registered map that has no expression for the property
        // returns null, which is turned into the KeyNotFoundException below.
        Expression<Func<TEntity, object>>? propMapper = DatabaseEntityMapping.InitialStateMapperRegistry
            .GetMap<TDomain, TEntity>().GetEntityExpression(property, species);

        if (propMapper == null)
            throw new KeyNotFoundException($"Could not find the property '{property.Name}' from table '{property.DeclaringType?.Name}'.");

        // The property lookup runs before the null check, so an unknown property fails even when
        // the row is missing. Otherwise the expression is compiled on each call and invoked on the
        // row, and a missing row gives null.
        return entityTable == null ? null! : propMapper.Compile().Invoke(entityTable);
    }
}
