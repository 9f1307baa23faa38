/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InitialState_PredictionUnit
{
    public double Altitude { get; set; }
    public double BasalArea { get; set; }
    public double? Bonitet { get; set; }
    public int Climate { get; set; }
    public int County { get; set; }
    public int? Damage { get; set; }
    public bool Ditch { get; set; }
    public int? GroundLayer { get; set; }
    public int? Humidity { get; set; }
    public double Latitude { get; set; }
    public int MaturityClass { get; set; }
    public double MaxDiameter { get; set; }
    public double MaxDiameterExclOverstorey { get; set; }
    public double MeanAgeTotal { get; set; }
    public double MeanDiameterArithmetic { get; set; }
    public double MeanDiameterDG { get; set; }
    public double MeanDiameterDGOverstorey { get; set; }
    public double MeanDiameterDGV { get; set; }
    public double MeanDiameterDGVOverstorey { get; set; }
    public double NoOfStems { get; set; }
    public int PartOfSweden { get; set; }
    public bool Peat { get; set; }
    public string? PredictionUnit { get; set; }
    public Guid PredictionUnitGuid { get; set; }
    public int RegenerationSpecies { get; set; }
    public int? Region { get; set; }
    public double SiteIndex { get; set; }
    public double SiteIndexPine { get; set; }
    public int SiteIndexSpecies { get; set; }
    public double SiteIndexSpruce { get; set; }
    public int SoilMoistCode { get; set; }
    public double TemperatureSum { get; set; }
    public int? Texture { get; set; }
    public double TotalBasalAreaSqr { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public int VegetationTypeCode { get; set; }
    public double Volume { get; set; }
}
