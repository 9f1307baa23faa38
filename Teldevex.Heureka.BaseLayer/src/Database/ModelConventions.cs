/*
 * What the forest and the result model share: each entity is stored in a table named after its
 * class without the Entity suffix (TreatmentUnitEntity in TreatmentUnit), as the older database
 * code names them, unless OnModelCreating names its table; geometry columns are stored as
 * well-known binary, which every engine here holds without a spatial extension, and a DateOnly as the date's DateTime, which EF Core 3.1 maps.
 * On PostgreSQL tables and columns are named in lower case, as PostgreSQL folds the older code's
 * unquoted names (SELECT * FROM SCENARIO), so its SQL and the model name the same tables.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace Teldevex.Heureka.BaseLayer.Database;

public static class ModelConventions
{
    private static readonly ValueConverter<Geometry, byte[]> _geometryConverter =
        new ValueConverter<Geometry, byte[]>(g => new WKBWriter().Write(g), b => new WKBReader().Read(b));

    private static readonly ValueConverter<DateOnly, DateTime> _dateConverter =
        new ValueConverter<DateOnly, DateTime>(d => d.ToDateTime(TimeOnly.MinValue), t => DateOnly.FromDateTime(t));

    /// <summary>
    /// Called first in OnModelCreating, so that a geometry is taken as a column and not as an
    /// entity of its own.
    /// </summary>
    public static void ApplyColumnConventions(this ModelBuilder modelBuilder)
    {
        foreach (var entityType in modelBuilder.Model.GetEntityTypes().Where(t => !typeof(Geometry).IsAssignableFrom(t.ClrType)).ToList())
        {
            foreach (var property in entityType.ClrType.GetProperties().Where(p => typeof(Geometry).IsAssignableFrom(p.PropertyType)))
            {
                modelBuilder.Entity(entityType.ClrType).Property(property.Name).HasConversion(_geometryConverter);
            }
            foreach (var property in entityType.ClrType.GetProperties().Where(p => p.PropertyType == typeof(DateOnly) || p.PropertyType == typeof(DateOnly?)))
            {
                modelBuilder.Entity(entityType.ClrType).Property(property.Name).HasConversion(_dateConverter);
            }
        }
        foreach (var geometryType in modelBuilder.Model.GetEntityTypes().Where(t => typeof(Geometry).IsAssignableFrom(t.ClrType)).Select(t => t.ClrType).ToList())
        {
            modelBuilder.Ignore(geometryType);
        }
    }

    /// <summary>
    /// Called last in OnModelCreating, when every entity type is in the model.
    /// </summary>
    public static void ApplyTableConventions(this ModelBuilder modelBuilder, bool lowerCaseNames = false)
    {
        foreach (var entityType in modelBuilder.Model.GetEntityTypes())
        {
            var name = entityType.ClrType.Name;
            name = name.EndsWith("Entity", StringComparison.Ordinal) ? name.Substring(0, name.Length - "Entity".Length) : name;
            // A table named in OnModelCreating (ToTable) keeps that name.
            if (((IConventionEntityType)entityType).GetTableNameConfigurationSource() == ConfigurationSource.Explicit)
            {
                name = entityType.GetTableName();
            }
            entityType.SetTableName(lowerCaseNames ? name.ToLowerInvariant() : name);
            if (lowerCaseNames)
            {
                foreach (var property in entityType.GetProperties())
                {
                    property.SetColumnName(property.GetColumnName().ToLowerInvariant());
                }
            }
        }
    }
}
