/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Per-species stand figures: nine groups of eleven nullable doubles with the suffixes Aspen to
/// Unknown, keyed by TreatmentUnitGuid. Unlike InitialState_BiomassData there is no all-species
/// total here, so a stand figure has to be gathered from the eleven values of a group.
/// </summary>
public class InitialState_SpeciesData
{
    /// <summary>
    /// Plant-plot arithmetic mean height is kept apart from the MeanHeight_ group below.
    /// </summary>
    public double? ArithmeticMeanHeightPlantPlots_Aspen { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_Beech { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_Birch { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_Contorta { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_Larch { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_Oak { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_OtherBroadleaf { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_Pine { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_SouthernBroadleaf { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_Spruce { get; set; }
    public double? ArithmeticMeanHeightPlantPlots_Unknown { get; set; }
    /// <summary>
    /// Null and 0 differ: with BasalArea_Pine 12.0, BasalArea_Spruce 8.5 and the rest null,
    /// Enumerable.Sum gives 20.5, but chaining + over all eleven gives null.
    /// </summary>
    public double? BasalArea_Aspen { get; set; }
    public double? BasalArea_Beech { get; set; }
    public double? BasalArea_Birch { get; set; }
    public double? BasalArea_Contorta { get; set; }
    public double? BasalArea_Larch { get; set; }
    public double? BasalArea_Oak { get; set; }
    public double? BasalArea_OtherBroadleaf { get; set; }
    public double? BasalArea_Pine { get; set; }
    public double? BasalArea_SouthernBroadleaf { get; set; }
    public double? BasalArea_Spruce { get; set; }
    public double? BasalArea_Unknown { get; set; }
    /// <summary>
    /// MeanAge_ and RealMeanAge_ are both stored per species; nothing in this class relates one to
    /// the other.
    /// </summary>
    public double? MeanAge_Aspen { get; set; }
    public double? MeanAge_Beech { get; set; }
    public double? MeanAge_Birch { get; set; }
    public double? MeanAge_Contorta { get; set; }
    public double? MeanAge_Larch { get; set; }
    public double? MeanAge_Oak { get; set; }
    public double? MeanAge_OtherBroadleaf { get; set; }
    public double? MeanAge_Pine { get; set; }
    public double? MeanAge_SouthernBroadleaf { get; set; }
    public double? MeanAge_Spruce { get; set; }
    public double? MeanAge_Unknown { get; set; }
    /// <summary>
    /// Per-species mean diameter, nullable like every group here.
    /// </summary>
    public double? MeanDiameter_Aspen { get; set; }
    public double? MeanDiameter_Beech { get; set; }
    public double? MeanDiameter_Birch { get; set; }
    public double? MeanDiameter_Contorta { get; set; }
    public double? MeanDiameter_Larch { get; set; }
    public double? MeanDiameter_Oak { get; set; }
    public double? MeanDiameter_OtherBroadleaf { get; set; }
    public double? MeanDiameter_Pine { get; set; }
    public double? MeanDiameter_SouthernBroadleaf { get; set; }
    public double? MeanDiameter_Spruce { get; set; }
    public double? MeanDiameter_Unknown { get; set; }
    /// <summary>
    /// Per-species mean height; no stand-level mean height is stored in this class.
    /// </summary>
    public double? MeanHeight_Aspen { get; set; }
    public double? MeanHeight_Beech { get; set; }
    public double? MeanHeight_Birch { get; set; }
    public double? MeanHeight_Contorta { get; set; }
    public double? MeanHeight_Larch { get; set; }
    public double? MeanHeight_Oak { get; set; }
    public double? MeanHeight_OtherBroadleaf { get; set; }
    public double? MeanHeight_Pine { get; set; }
    public double? MeanHeight_SouthernBroadleaf { get; set; }
    public double? MeanHeight_Spruce { get; set; }
    public double? MeanHeight_Unknown { get; set; }
    /// <summary>
    /// Stem counts are double rather than int, so non-whole counts can be stored.
    /// </summary>
    public double? NoOfStems_Aspen { get; set; }
    public double? NoOfStems_Beech { get; set; }
    public double? NoOfStems_Birch { get; set; }
    public double? NoOfStems_Contorta { get; set; }
    public double? NoOfStems_Larch { get; set; }
    public double? NoOfStems_Oak { get; set; }
    public double? NoOfStems_OtherBroadleaf { get; set; }
    public double? NoOfStems_Pine { get; set; }
    public double? NoOfStems_SouthernBroadleaf { get; set; }
    public double? NoOfStems_Spruce { get; set; }
    public double? NoOfStems_Unknown { get; set; }
    /// <summary>
    /// Stored separately from MeanAge_, with the same species suffixes.
    /// </summary>
    public double? RealMeanAge_Aspen { get; set; }
    public double? RealMeanAge_Beech { get; set; }
    public double? RealMeanAge_Birch { get; set; }
    public double? RealMeanAge_Contorta { get; set; }
    public double? RealMeanAge_Larch { get; set; }
    public double? RealMeanAge_Oak { get; set; }
    public double? RealMeanAge_OtherBroadleaf { get; set; }
    public double? RealMeanAge_Pine { get; set; }
    public double? RealMeanAge_SouthernBroadleaf { get; set; }
    public double? RealMeanAge_Spruce { get; set; }
    public double? RealMeanAge_Unknown { get; set; }
    /// <summary>
    /// Volume_ and VolumeExclOverstorey_ are separate columns; the class does not check that one
    /// stays within the other.
    /// </summary>
    public double? Volume_Aspen { get; set; }
    public double? Volume_Beech { get; set; }
    public double? Volume_Birch { get; set; }
    public double? Volume_Contorta { get; set; }
    public double? Volume_Larch { get; set; }
    public double? Volume_Oak { get; set; }
    public double? Volume_OtherBroadleaf { get; set; }
    public double? Volume_Pine { get; set; }
    public double? Volume_SouthernBroadleaf { get; set; }
    public double? Volume_Spruce { get; set; }
    public double? Volume_Unknown { get; set; }
    /// <summary>
    /// Excluding-overstorey volumes per species, nullable like Volume_.
    /// </summary>
    public double? VolumeExclOverstorey_Aspen { get; set; }
    public double? VolumeExclOverstorey_Beech { get; set; }
    public double? VolumeExclOverstorey_Birch { get; set; }
    public double? VolumeExclOverstorey_Contorta { get; set; }
    public double? VolumeExclOverstorey_Larch { get; set; }
    public double? VolumeExclOverstorey_Oak { get; set; }
    public double? VolumeExclOverstorey_OtherBroadleaf { get; set; }
    public double? VolumeExclOverstorey_Pine { get; set; }
    public double? VolumeExclOverstorey_SouthernBroadleaf { get; set; }
    public double? VolumeExclOverstorey_Spruce { get; set; }
    public double? VolumeExclOverstorey_Unknown { get; set; }
    /// <summary>
    /// Treatment-unit key shared with the other InitialState_ rows.
    /// </summary>
    public Guid TreatmentUnitGuid { get; set; }
}
