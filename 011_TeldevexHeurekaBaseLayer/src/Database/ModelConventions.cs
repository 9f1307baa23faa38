/*
 * What the forest and the result model share: each entity is stored in a table named after its
 * class without the Entity suffix (TreatmentUnitEntity in TreatmentUnit), as the older database
 * code names them, and geometry columns are stored as well-known binary, which every engine here
 * holds without a spatial extension.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace Teldevex.Heureka.BaseLayer.Database;

public static class ModelConventions
{
    private static readonly ValueConverter<Geometry, byte[]> _geometryConverter =
        new ValueConverter<Geometry, byte[]>(g => new WKBWriter().Write(g), b => new WKBReader().Read(b));

    public static void ApplyTableAndColumnConventions(this ModelBuilder modelBuilder)
    {
        foreach (var entityType in modelBuilder.Model.GetEntityTypes().ToList())
        {
            var name = entityType.ClrType.Name;
            entityType.SetTableName(name.EndsWith("Entity", StringComparison.Ordinal) ? name.Substring(0, name.Length - "Entity".Length) : name);

            foreach (var property in entityType.ClrType.GetProperties().Where(p => typeof(Geometry).IsAssignableFrom(p.PropertyType)))
            {
                modelBuilder.Entity(entityType.ClrType).Property(property.Name).HasConversion(_geometryConverter);
            }
        }
    }
}
