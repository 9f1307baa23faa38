/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Holds one result's soil carbon and nitrogen figures and its carbon stocks, keyed by the long
/// ResultGuid shared with the other result rows. The table is CarbonAndNitrogenData by the suffix
/// rule, and every figure is a nullable float stored as NULL when unset.
/// </summary>
public class CarbonAndNitrogenDataEntity
{
    public float? Alfa0 { get; set; }
    public float? CarbonNitrogenRatio { get; set; }
    public float? Css { get; set; }
    public long ResultGuid { get; set; }
    public float? SoilCarbonInitial { get; set; }
    public float? SoilCarbonInput { get; set; }
    public float? SoilCarbonStock { get; set; }
    public float? SoilNitrogenInitial { get; set; }
    public float? SoilNitrogenInput { get; set; }
    public float? SoilNitrogenStock { get; set; }
    /// <summary>
    /// TotalCarbonStock and its parts for dead wood, stump and roots, trees, above-ground trees and
    /// stems are separate columns; the entity derives none from another.
    /// </summary>
    public float? TotalCarbonStock { get; set; }
    public float? TotalCarbonStockDeadWood { get; set; }
    public float? TotalCarbonStockStumpAndRoots { get; set; }
    public float? TotalCarbonStockTrees { get; set; }
    public float? TotalCarbonStockTreesAboveGround { get; set; }
    public float? TotalCarbonStockTreeStems { get; set; }
}
