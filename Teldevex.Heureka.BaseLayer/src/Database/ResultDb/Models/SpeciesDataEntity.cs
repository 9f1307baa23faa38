/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Per-species stand values for one result, with at most one row: ResultGuid is both the key and
/// the foreign key from ResultEntity.ResultSpeciesData. Eight measures each appear for the same ten
/// species. Unlike MortalityDataEntity, there is no Total member.
/// </summary>
public class SpeciesDataEntity
{
    /// <summary>
    /// Members follow alphabetical order. Within each group the species run Aspen, Beech, Birch,
    /// Contorta, Larch, Oak, OtherBroadleaf, Pine, SouthernBroadleaf, Spruce. Adding a species
    /// means adding one member to each of the eight groups.
    /// </summary>
    public float? ArithmeticMeanHeightPlantPlotsAspenBefore { get; set; }
    public float? ArithmeticMeanHeightPlantPlotsBeechBefore { get; set; }
    public float? ArithmeticMeanHeightPlantPlotsBirchBefore { get; set; }
    public float? ArithmeticMeanHeightPlantPlotsContortaBefore { get; set; }
    public float? ArithmeticMeanHeightPlantPlotsLarchBefore { get; set; }
    public float? ArithmeticMeanHeightPlantPlotsOakBefore { get; set; }
    public float? ArithmeticMeanHeightPlantPlotsOtherBroadleafBefore { get; set; }
    public float? ArithmeticMeanHeightPlantPlotsPineBefore { get; set; }
    public float? ArithmeticMeanHeightPlantPlotsSouthernBroadleafBefore { get; set; }
    public float? ArithmeticMeanHeightPlantPlotsSpruceBefore { get; set; }
    /// <summary>
    /// All measures are nullable floats. A value that is not set is saved as NULL, which readers
    /// can tell apart from zero.
    /// </summary>
    public float? BasalAreaAspenBefore { get; set; }
    public float? BasalAreaBeechBefore { get; set; }
    public float? BasalAreaBirchBefore { get; set; }
    public float? BasalAreaContortaBefore { get; set; }
    public float? BasalAreaLarchBefore { get; set; }
    public float? BasalAreaOakBefore { get; set; }
    public float? BasalAreaOtherBroadleafBefore { get; set; }
    public float? BasalAreaPineBefore { get; set; }
    public float? BasalAreaSouthernBroadleafBefore { get; set; }
    public float? BasalAreaSpruceBefore { get; set; }
    public float? MeanAgeAspenBefore { get; set; }
    public float? MeanAgeBeechBefore { get; set; }
    public float? MeanAgeBirchBefore { get; set; }
    public float? MeanAgeContortaBefore { get; set; }
    public float? MeanAgeLarchBefore { get; set; }
    public float? MeanAgeOakBefore { get; set; }
    public float? MeanAgeOtherBroadleafBefore { get; set; }
    public float? MeanAgePineBefore { get; set; }
    public float? MeanAgeSouthernBroadleafBefore { get; set; }
    public float? MeanAgeSpruceBefore { get; set; }
    public float? MeanDiameterAspenBefore { get; set; }
    public float? MeanDiameterBeechBefore { get; set; }
    public float? MeanDiameterBirchBefore { get; set; }
    public float? MeanDiameterContortaBefore { get; set; }
    public float? MeanDiameterLarchBefore { get; set; }
    public float? MeanDiameterOakBefore { get; set; }
    public float? MeanDiameterOtherBroadleafBefore { get; set; }
    public float? MeanDiameterPineBefore { get; set; }
    public float? MeanDiameterSouthernBroadleafBefore { get; set; }
    public float? MeanDiameterSpruceBefore { get; set; }
    /// <summary>
    /// MeanHeight is a separate group from the ArithmeticMeanHeightPlantPlots members at the top.
    /// The two are distinct columns, and neither is derived from the other here.
    /// </summary>
    public float? MeanHeightAspenBefore { get; set; }
    public float? MeanHeightBeechBefore { get; set; }
    public float? MeanHeightBirchBefore { get; set; }
    public float? MeanHeightContortaBefore { get; set; }
    public float? MeanHeightLarchBefore { get; set; }
    public float? MeanHeightOakBefore { get; set; }
    public float? MeanHeightOtherBroadleafBefore { get; set; }
    public float? MeanHeightPineBefore { get; set; }
    public float? MeanHeightSouthernBroadleafBefore { get; set; }
    public float? MeanHeightSpruceBefore { get; set; }
    /// <summary>
    /// NoOfStems is a float like the other measures, so fractional values fit.
    /// </summary>
    public float? NoOfStemsAspenBefore { get; set; }
    public float? NoOfStemsBeechBefore { get; set; }
    public float? NoOfStemsBirchBefore { get; set; }
    public float? NoOfStemsContortaBefore { get; set; }
    public float? NoOfStemsLarchBefore { get; set; }
    public float? NoOfStemsOakBefore { get; set; }
    public float? NoOfStemsOtherBroadleafBefore { get; set; }
    public float? NoOfStemsPineBefore { get; set; }
    public float? NoOfStemsSouthernBroadleafBefore { get; set; }
    public float? NoOfStemsSpruceBefore { get; set; }
    /// <summary>
    /// ResultGuid is the row's key and its reference to ResultEntity; deleting that result deletes
    /// this row by cascade.
    /// </summary>
    public long ResultGuid { get; set; }
    /// <summary>
    /// Alphabetical order splits the Volume group in two: Aspen to Contorta are here, and Larch to
    /// Spruce come after the VolumeExclOverstorey members.
    /// </summary>
    public float? VolumeAspenBefore { get; set; }
    public float? VolumeBeechBefore { get; set; }
    public float? VolumeBirchBefore { get; set; }
    public float? VolumeContortaBefore { get; set; }
    /// <summary>
    /// VolumeExclOverstorey is its own group of ten, placed between the two halves of Volume. Check
    /// both ranges when editing a species.
    /// </summary>
    public float? VolumeExclOverstoreyAspenBefore { get; set; }
    public float? VolumeExclOverstoreyBeechBefore { get; set; }
    public float? VolumeExclOverstoreyBirchBefore { get; set; }
    public float? VolumeExclOverstoreyContortaBefore { get; set; }
    public float? VolumeExclOverstoreyLarchBefore { get; set; }
    public float? VolumeExclOverstoreyOakBefore { get; set; }
    public float? VolumeExclOverstoreyOtherBroadleafBefore { get; set; }
    public float? VolumeExclOverstoreyPineBefore { get; set; }
    public float? VolumeExclOverstoreySouthernBroadleafBefore { get; set; }
    public float? VolumeExclOverstoreySpruceBefore { get; set; }
    /// <summary>
    /// Second half of the Volume group, continuing on from VolumeContortaBefore.
    /// </summary>
    public float? VolumeLarchBefore { get; set; }
    public float? VolumeOakBefore { get; set; }
    public float? VolumeOtherBroadleafBefore { get; set; }
    public float? VolumePineBefore { get; set; }
    public float? VolumeSouthernBroadleafBefore { get; set; }
    public float? VolumeSpruceBefore { get; set; }
}
