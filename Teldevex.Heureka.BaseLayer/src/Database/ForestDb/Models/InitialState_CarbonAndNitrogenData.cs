/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Every member is a non-nullable double except TotalCarbonStockTrees and the key, so an unset
/// value reads as 0 and cannot be told apart from a stored zero.
/// </summary>
public class InitialState_CarbonAndNitrogenData
{
    public double Alfa0 { get; set; }
    public double CarbonNitrogenRatio { get; set; }
    public double Css { get; set; }
    public double SoilCarbonInitial { get; set; }
    public double SoilCarbonInput { get; set; }
    public double SoilCarbonStock { get; set; }
    public double SoilNitrogenInitial { get; set; }
    public double SoilNitrogenInput { get; set; }
    public double SoilNitrogenStock { get; set; }
    public double TotalCarbonStock { get; set; }
    public double TotalCarbonStockDeadWood { get; set; }
    public double TotalCarbonStockStumpAndRoots { get; set; }
    /// <summary>
    /// float? among doubles: widening to double keeps the float rounding, e.g. 0.1f becomes about
    /// 0.10000000149, and null has to be handled before this is added to the double stocks.
    /// </summary>
    public float? TotalCarbonStockTrees { get; set; }
    public double TotalCarbonStockTreesAboveGround { get; set; }
    public double TotalCarbonStockTreeStems { get; set; }
    /// <summary>
    /// Same treatment-unit key as the other InitialState_ rows.
    /// </summary>
    public Guid TreatmentUnitGuid { get; set; }
}
