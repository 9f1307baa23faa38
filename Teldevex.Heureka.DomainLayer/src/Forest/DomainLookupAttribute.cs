/*
 * Attributes that link a result property to a lookup table. The abstract base stores the table
 * name, alias, join column, display column and restriction. Each sealed subclass lists the
 * navigations that must be loaded with the result entity and reads the display name through those
 * same navigations. GetValue therefore needs the entities in Includes to have been loaded first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

namespace Teldevex.Heureka.DomainLayer.Forest;

/// <summary>
/// Set up for ResultEntity properties to find a reference value in another table.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
[CLSCompliant(true)]
public abstract class LookUpPropertyAttribute : Attribute
{
    protected LookUpPropertyAttribute(string tableName, string tableNameAlias, string joinColumnName, string valueColumnName, string restriction)
    {
        TableName = tableName;
        TableNameAlias = tableNameAlias;
        JoinColumnName = joinColumnName;
        // The value column argument is stored as the display column.
        DisplayColumnName = valueColumnName;
        Restriction = restriction;
    }

    /// <summary>
    /// The actual table name of the table.
    /// </summary>
    public string TableName { get; }
    public string TableNameAlias { get; }
    public string JoinColumnName { get; }
    public string DisplayColumnName { get; }
    public string Restriction { get; }
    /// <summary>
    /// These expressions name the navigations that GetValue dereferences.
    /// </summary>
    public abstract List<Expression<Func<ResultEntity, object>>> Includes { get; }
    public abstract object GetValue(ResultEntity entity);
}

public sealed class ControlCategoryLookUpAttribute() : LookUpPropertyAttribute("CONTROLCATEGORY", "TREATMENTCONTROLCATEGORY", "CONTROLCATEGORYNO", "CONTROLCATEGORYNAME", "")
{
    public override List<Expression<Func<ResultEntity, object>>> Includes =>
    [
        e => e.Simulation.Controlcategories,
        e => e.ResultForestDomainData
    ];

    /// <summary>
    /// Matches the simulation's control categories on the treatment control category number. No
    /// match gives a null name, while two categories with the same number make SingleOrDefault
    /// throw.
    /// </summary>
    public override object GetValue(ResultEntity e) => e.Simulation.Controlcategories.SingleOrDefault(cc => cc.ControlCategoryNo == e.ResultForestDomainData!.TreatmentControlCategory)?.ControlCategoryName;
}

public sealed class ForestDomainLookUpAttribute() : LookUpPropertyAttribute("FORESTDOMAIN", "FORESTDOMAIN", "FORESTDOMAINNO", "FORESTDOMAINNAME", "")
{
    public override List<Expression<Func<ResultEntity, object>>> Includes =>
    [
        e => e.Simulation.Forestdomains,
        e => e.TreatmentUnit
    ];

    /// <summary>
    /// Matches the simulation's forest domains on the treatment unit's domain number. No match
    /// gives null, and duplicate numbers make SingleOrDefault throw.
    /// </summary>
    public override object GetValue(ResultEntity e) => e.Simulation.Forestdomains.SingleOrDefault(fd => fd.ForestDomainNo == e.TreatmentUnit!.ForestDomainNo)?.ForestDomainName;
}
