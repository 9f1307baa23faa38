/*
 * Builds the text rows of a semicolon-separated stand register file from one fixed, ordered list
 * of column names. The header row joins those names, and the empty row is a string array of the
 * same length, so index i of a data row lines up with column name i. Callers fill the empty row by
 * position and pass it to CreateDataRow, which joins it with the same separator as the header.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
  /// <summary>
  /// Helper for creating Stand Register file
  /// </summary>
  internal static class StandRegisterFileCreator
  {
    /// <summary>
    /// The order here sets each column's position in every row, so inserting or moving a name
    /// shifts the meaning of all later indexes that callers write into.
    /// </summary>
    private static readonly string[] _colHeaders = new string[] {
        "AreaLevel2",
        "AreaLevel3",
        "StandId",
        "TotalArea",
        "ProdArea",
        "ImpArea",
        "NCArea",
        "Layer",
        "Register",
        "CountyCode",
        "Altitude",
        "Latitude",
        "CoordEast",
        "CoordNorth",
        "DistanceToCoast",
        "RoadId1",
        "RoadId2",
        "ClimateCode",
        "SKSManagementClass",
        "MaturityClass",
        "SiteIndexSpecies",
        "SIS",
        "SIH",
        "SI_Management",
        "SoilMoistureCode",
        "VegetationType",
        "BottomLayer",
        "SoilDepth",
        "SoilWater",
        "Texture",
        "SlopeDirectionNorthEast",
        "Ditch",
        "Peat",
        "SoilBearingCapacity",
        "Surface",
        "SlopeType",
        "TerrainSlopeType",
        "Date",
        "OwnerType",
        "EvenAgedCode",
        "DGV",
        "DG",
        "H",
        "MeanAge",
        "N",
        "G",
        "V",
        "CAI",
        "PropPine",
        "PropSpruce",
        "PropBirch",
        "PropAspen",
        "PropOak",
        "PropBeech",
        "PropSouthernBroadleaf",
        "PropContorta",
        "PropOtherBroadleaf",
        "PropLarch",
        "DiameterType",
        "DGPine",
        "DGSpruce",
        "DGBirch",
        "DGAspen",
        "DGOak",
        "DGBeech",
        "DGSouthernBroadleaf",
        "DGContorta",
        "DGOtherBroadleaf",
        "DGLarch",
        "HPine",
        "HSpruce",
        "HBirch",
        "HAspen",
        "HOak",
        "HBeech",
        "HSouthernBroadleaf",
        "HContorta",
        "HOtherBroadleaf",
        "HLarch",
        "SpeciesUser",
        "ProportionSpeciesUser",
        "MeanDiameterSpeciesUser",
        "MeanHeightSpeciesUser",
        "DeadWoodTotal",
        "DeadWoodDecayClass1",
        "DeadWoodDecayClass2",
        "DeadWoodDecayClass3",
        "DeadWoodDecayClass4",
        "DeadWoodDecayClass5",
        "TerrainTransportDistance",
        "LastClearcutYear",
        "LastThinningYear",
        "LastFertilizationYear",
        "LastRegenerationYear",
        "RegenerationMethod",
        "RegenerationSpecies",
        "RegenerationBreeded",
        "Note",
        "UserDefinedVariable1",
        "UserDefinedVariable2",
        "UserDefinedVariable3",
        "UserDefinedVariable4",
        "UserDefinedVariable5",
        "UserDefinedVariable6",
        "UserDefinedVariable7",
        "UserDefinedVariable8",
        "UserDefinedVariable9",
        "UserDefinedVariable10",
        "SetAsideWithinStandId",
        "SetAsideType",
        "TreatmentProposal",
        "TreatmentDescription",
        "TreatmentPriority",
        "BlueTargetClass",
        "LandUse",
      };

    /// <summary>
    /// Produces the first line of the file, for example "AreaLevel2;AreaLevel3;StandId;..." with no
    /// trailing separator.
    /// </summary>
    internal static string CreateHeaderRow()
    {
      return string.Join(";", _colHeaders);
    }

    /// <summary>
    /// Every element starts as null; string.Join writes null as an empty string, so unfilled
    /// columns come out as empty fields between separators.
    /// </summary>
    internal static string[] CreateEmptyRow()
    {
      return new string[(_colHeaders.Length)];
    }

    /// <summary>
    /// Joins the values in the order they are enumerated and does not compare their count with the
    /// header, so rows keep their alignment only when callers start from CreateEmptyRow.
    /// </summary>
    internal static string CreateDataRow(IEnumerable<string> rowContents)
    {
      return string.Join(";", rowContents);
    }
  }
}
