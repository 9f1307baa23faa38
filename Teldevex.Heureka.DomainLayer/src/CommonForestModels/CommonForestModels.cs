/*
 * Gathers forest-domain conversion helpers: a site index lookup table with interpolation, formulas
 * that move site index between species, maturity class mapping in both directions, mean diameter
 * and stem number from basal area, period numbers from years, county-to-region lookups, vegetation
 * and climate checks, species group sets, and enum converters tied to the shared resource manager.
 * Every method is static or a constructor, and none changes shared state, so calls can come in any
 * order. Bonitet.GetJonsonIndex builds on GetSiteIndexM3SK, which picks a row of _siteIndexes from
 * species, region, altitude and vegetation and reads two neighbouring columns. SpeciesTypeFor and
 * the Is* species checks all rest on the read-only species sets. The dictionary overloads of
 * MeanDiameterConverter call the scalar formulas once per species.
 */
using System;
using SysMath = System.Math;

using H = Teldevex.Heureka.BaseLayer.HeurekaMath.HMath;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
  /// <summary>Class that imlements the Bonitet function</summary>
  public class Bonitet
  {
    /// <summary>
    /// Picks one of eight rows of _siteIndexes, then reads the two columns around the site index.
    /// Every species other than Pine takes the second branch, not only spruce. The vegetation tests
    /// compare enum ordinals, so they depend on the declaration order of VegetationType: any type
    /// declared at or after Lingonberry (for pine) or Bilberry (for the rest) takes the first row
    /// of its pair. Any part of Sweden other than North or Middle lands in row 7.
    /// </summary>
    public static double GetSiteIndexM3SK(SpeciesGroupCode siteIndexSpecies, double siteIndex,
      PartOfSweden partOfSweden, double altitude, VegetationType vegType)
    {
      // Hugin PM 5 (2001) och hugin BI, SkogsbrukarnasBilagor 1.1/1.12
      int tableIndex;
      if (siteIndexSpecies == SpeciesGroupCode.Pine)
      {
        // Altitude matters only for pine in the north, and only above 200; exactly 200 goes on to
        // the vegetation test.
        if (partOfSweden == PartOfSweden.North && altitude > 200.0)
          tableIndex = 0;
        else if ((int)vegType >= (int)VegetationType.Lingonberry)
          tableIndex = 1;
        else
          tableIndex = 2;
      }
      else
      {
        if (partOfSweden == PartOfSweden.North)
        {
          if ((int)vegType >= (int)VegetationType.Bilberry)
            tableIndex = 3;
          else
            tableIndex = 4;
        }
        else if (partOfSweden == PartOfSweden.Middle)
        {
          if ((int)vegType >= (int)VegetationType.Bilberry)
            tableIndex = 5;
          else
            tableIndex = 6;
        }
        else
          tableIndex = 7;
      }
      // The bounds 10 and 36 match the table width, since the column index (floor - 10) / 2 runs
      // over 0..13, one column per even site index from 10 to 36.
      double value = H.MinMax(10.0, siteIndex, 36.0);
      // floor is the even integer at or below value, and ceil is the next even integer capped at
      // 36. Example: site index 23.4 gives floor 22, ceil 24, ifloor 6 and iceil 7, so the call
      // receives columns 6 and 7, span 2 and offset 1.4.
      int floor = (int)(value / 2.0) * 2;
      // At the top bound, floor and ceil are both 36 and both indices are 13, so the span passed
      // on is 0 and both table values are the same.
      int ceil = SysMath.Min(floor + 2, 36);
      // These MinMax calls keep the column indices within 0..13 as well, so the array access
      // cannot go past the 14 columns of a row.
      int ifloor = H.MinMax(0, (floor - 10) / 2, 13);
      int iceil = H.MinMax(0, ifloor + 1, 13);
#pragma warning disable CS0618 // Type or member is obsolete
      // The arguments are the lower and upper column values, the width between the two even site
      // indexes, and how far value lies above floor.
      return H.InterpolateLinear(_siteIndexes[tableIndex, ifloor], _siteIndexes[tableIndex, iceil], 
                                 ceil - floor, value - floor, false);
#pragma warning restore CS0618 // Type or member is obsolete
    }

    /// <summary>
    /// Reads the after-state of the prediction unit (its dominant pine-or-spruce species, bred site
    /// index and vegetation type) plus part of Sweden and altitude from its site data. A null unit
    /// fails on the first member access.
    /// </summary>
    public static double GetSiteIndexM3SK(PredictionUnit predictionUnit)
    {
      return GetSiteIndexM3SK(predictionUnit.After.DominantPineOrSpruce, predictionUnit.After.SiteIndexBreeded,
        predictionUnit.SiteData.PartOfSweden, predictionUnit.SiteData.Altitude,
        predictionUnit.After.VegetationType);
    }

    /// <summary>
    /// Sorts the table value into classes 8 down to 1, so a higher value gives a lower class. Each
    /// class includes its upper bound. Example: 4.5 fails the 3.93 test and passes 5.24, giving 4.
    /// Exactly 5.24 still gives 4, and anything above 9.24 gives 1.
    /// </summary>
    public static double GetJonsonIndex(PredictionUnit predictionUnit)
    {
      double value = GetSiteIndexM3SK(predictionUnit);
      if (value >0 && value <= 1.57)
        return 8;
      if (value <= 2.18)
        return 7;
      if (value <= 2.97)
        return 6;
      if (value <= 3.93)
        return 5;
      if (value <= 5.24)
        return 4;
      if (value <= 6.99)
        return 3;
      if (value <= 9.24)
        return 2;

      return 1;
    }

    #region Private
    /// <summary>
    /// Eight rows, one for each tableIndex chosen in GetSiteIndexM3SK, each with 14 columns indexed
    /// by (even site index - 10) / 2. Every row must keep exactly 14 entries because the column
    /// index is bounded to 13.
    /// </summary>
    private static readonly double[,] _siteIndexes ={
                                                  {1.1, 1.6, 1.9, 2.5, 3.1, 3.7, 4.4, 5.2, 6,   7.1, 7.1,  7.1,  7.1 , 7.1},
                                                  {1.1, 1.6, 1.9, 2.5, 3.1, 3.7, 4.4, 5.2, 6,   7.1, 7.1,  7.1,  7.1 , 7.1},
                                                  {1.4, 1.9, 2.4, 2.9, 3.6, 4.3, 5.1, 5.9, 6.8, 7.7, 8.8,  8.8,  8.8 , 8.8},
                                                  {1.4, 2   , 2.4, 3  , 3.6, 4.2, 4.9, 5.5, 6.3, 7.1, 7.1,  7.1,  7.1 , 7.1},
                                                  {1.4, 1.8, 2.3, 2.8, 3.3, 3.8, 4.3, 5  , 5  , 5  , 5  ,  5  ,  5   , 5},
                                                  {1.5, 2.2, 2.9, 3.6, 4.3, 5  , 5.8, 6.6, 7.5, 8.4, 9.3,  10.4, 10.4, 10.4},
                                                  {1.5, 2   , 2.6, 3.1, 3.8, 4.5, 5.3, 6.1, 7  , 8  , 8    ,  8  ,  8   , 8},
                                                  {1.5, 2.1, 2.8, 3.6, 4.4, 5.2, 6  , 6.9, 7.9, 9,   10.1,  11.3, 12.6, 13.9}
};
    #endregion
  }
  /// <summary>
  /// Maps between the two maturity class schemes. The mapping is not one-to-one, so a round trip
  /// can change the value: K2 becomes A1_BareForestland and comes back as K1, and G1 becomes
  /// C2_ThinnedMidAgeFineStand and comes back as G2.
  /// </summary>
  public static class MaturityClassConverter
  {
    public static MaturityClassRISType GetMaturityClassRISType(MaturityClassSKSType maturityClassSKSType, double? meanHeightTotal = null)
    {
      switch (maturityClassSKSType)
      {
        case MaturityClassSKSType.Unknown:
          return MaturityClassRISType.Unknown;
        case MaturityClassSKSType.K1:
        case MaturityClassSKSType.K2:
          return MaturityClassRISType.A1_BareForestland;
        case MaturityClassSKSType.R1:
          return MaturityClassRISType.B1_Plantation;
        case MaturityClassSKSType.R2:
          // R2 is split by mean height. Below 1.3 gives B1, from 1.3 up to but not including 3
          // gives B2, and 3 or more gives B3; for example, 2.0 gives B2_YoungStand.
          if (meanHeightTotal != null) 
          {
            if ( (double) meanHeightTotal < 1.3)
              return MaturityClassRISType.B1_Plantation;
            if ((double)meanHeightTotal < 3)
              return MaturityClassRISType.B2_YoungStand;
            else
              return MaturityClassRISType.B3_YoungStand;
          }
          else
          {
            // Without a height the method cannot split R2 and falls back to the lowest class,
            // B1_Plantation.
            return MaturityClassRISType.B1_Plantation;
          }
        case MaturityClassSKSType.G1:
        case MaturityClassSKSType.G2:
          return MaturityClassRISType.C2_ThinnedMidAgeFineStand;
        case MaturityClassSKSType.S1:
        // S1 and any value not listed above both end at D2_FinalFellingAllowed.
        default :
          return MaturityClassRISType.D2_FinalFellingAllowed;
      }
    }

    /// <summary>
    /// Several RIS classes collapse into one SKS class: A1 and A2 become K1, B2 and B3 become R2,
    /// and the four classes C2, C3, C4 and D1 all become G2. Unlisted values end at S1, the same as
    /// D2.
    /// </summary>
    public static MaturityClassSKSType GetMaturityClassSKSType(MaturityClassRISType maturityClassRISType, double? meanHeightTotal = null)
    {
      switch (maturityClassRISType)
      {
        case MaturityClassRISType.Unknown:
          return MaturityClassSKSType.Unknown;
        case MaturityClassRISType.A1_BareForestland:
        case MaturityClassRISType.A2_ThicketForest:
          return MaturityClassSKSType.K1;
        case MaturityClassRISType.B1_Plantation:
          return MaturityClassSKSType.R1;
        case MaturityClassRISType.B2_YoungStand:
        case MaturityClassRISType.B3_YoungStand:
          return MaturityClassSKSType.R2;
        case MaturityClassRISType.C1_UnthinnedMidAgeStand:
          return MaturityClassSKSType.G1;
        case MaturityClassRISType.C2_ThinnedMidAgeFineStand:
        case MaturityClassRISType.C3_ThinnedMidAgeCoarseStand:
        case MaturityClassRISType.C4_LastThinningStand:
        case MaturityClassRISType.D1_FinalFellingAgeNotReached:
          return MaturityClassSKSType.G2;
        case MaturityClassRISType.D2_FinalFellingAllowed:
          return MaturityClassSKSType.S1;
        default:
          return MaturityClassSKSType.S1;
      }
    }
  }

  /// <summary>
  /// Converts between basal area, stem number and quadratic mean diameter Dg. For positive inputs
  /// the two scalar formulas undo each other, and zero or negative inputs give 0 instead of NaN or
  /// infinity.
  /// </summary>
  public static class MeanDiameterConverter
  {
    public static double CalculateMeanDiameterDg(double basalArea, double nOfStems)
    {
      //Dg = sqrt((basal Area m2 * 4)/(3.14*sklammor)) 
      if (basalArea <= Double.Epsilon || nOfStems <= Double.Epsilon) 
        return 0.0;
      // Basal area divided by stems is the mean area per stem, and this takes the diameter of a
      // circle with that area. With basal area in m2, the factor 100 turns metres into
      // centimetres. Example: basal area 20 and 1000 stems give 4*20/pi/1000 = 0.02546, whose
      // square root is 0.1596, so Dg is 15.96.
      return 100.0 * SysMath.Sqrt(basalArea*4 / SysMath.PI / nOfStems);
    }

    public static SpeciesDict CalculateMeanDiameterDg(SpeciesDict basalArea, SpeciesDict stems)
    {
      // Only species that are keys in both dictionaries get an entry. A species in basalArea but
      // missing from stems is left out of the result, and species found only in stems are ignored.
      // A new dictionary is returned and the inputs are only read.
      SpeciesDict dg = new SpeciesDict();
      foreach (var specie in basalArea.Keys)
      {
        if (stems.ContainsKey(specie))
        {
          dg[specie] = MeanDiameterConverter.CalculateMeanDiameterDg(basalArea[specie], stems[specie]);
        }
      }
      return dg;
    }

    public static double CalculateStemsFromDg(double basalArea, double dg)
    {
      //Dg = sqrt((basal Area m2 * 4)/(3.14*sklammor)) 
      //Sklammor = BasalArea*4/3.14 / dg*dg *10000
      if (basalArea <= Double.Epsilon || dg <= Double.Epsilon)
        return 0.0;
      // The inverse of the Dg formula: the factor 10000 undoes the squared 100 of the forward
      // formula. Example: basal area 20 and dg 15.96 give 80/pi = 25.46, divided by 254.7 that is
      // 0.09998, and times 10000 about 1000 stems, matching the forward example.
      return  basalArea * 4 / SysMath.PI / (dg*dg) *10000;
    }

    public static SpeciesDict CalculateStemsFromDg(SpeciesDict basalAreaPerSpecies, SpeciesDict dg)
    {
      // The same key rule as the Dg overload: the result holds only species keyed in both
      // basalAreaPerSpecies and dg.
      SpeciesDict stemsDict = new SpeciesDict();
      foreach (var specie in basalAreaPerSpecies.Keys)
      {
        if (dg.ContainsKey(specie))
        {
          stemsDict[specie] = MeanDiameterConverter.CalculateStemsFromDg(basalAreaPerSpecies[specie], dg[specie]);
        }
      }
      return stemsDict;
    }

  }

  /// <summary>
  /// Class that handles calculation of a specific period for a specific year.
  /// </summary>
  public static class PeriodCalculator
  {
    /// <summary>
    /// Calculate the five year period that contains the specified year.
    /// </summary>
    /// <param name="year">A specific year</param>
    /// <param name="periodMid"><c>true</c> gives the middle of the period, <c>false</c> gives the start.</param>
    /// <returns>The period.</returns>
    public static int CalculatePeriodForYear(double year, bool periodMid)
    {
      // 2*year counts half-years. Convert.ToInt32 rounds to the nearest integer with ties to even,
      // and integer division by 10 then groups the result into five-year periods. Adding 5 moves
      // the boundaries by 2.5 years. Example: year 13 gives 26/10 = 2 for the start, but 31/10 = 3
      // with periodMid; year 12 gives 2 either way.
      return (Convert.ToInt32(2.0 * year) + (periodMid ? 5 : 0)) / 10;
    }

    /// <summary>
    /// Calculate the five year period closest to the specified year.
    /// </summary>
    /// <param name="year">A specific year</param>
    /// <param name="periodMid"><c>true</c> gives the middle of the period, <c>false</c> gives the start.</param>
    /// <returns>The period.</returns>
    public static int CalculateClosestPeriodForYear(double year, bool periodMid)
    {
      // Uses the same year code as CalculatePeriodForYear, but the remainder decides whether to
      // round up. A remainder above 5, meaning more than 2.5 years into the period, moves to the
      // next period. Example: year 13 gives 26, remainder 6, so period 3; year 12.5 gives exactly
      // 25, remainder 5, so it stays at 2.
      int yearCode = Convert.ToInt32(2.0 * year) + (periodMid ? 5 : 0);
      int iPeriod = yearCode / 10;
      return yearCode % 10 <= 5 ? iPeriod : iPeriod + 1;
    }
  }

  public sealed class RegionConverter
  {
    /// <summary>
    /// Reg3 becomes Middle and Reg4 and Reg5 become South. Every other value, including Reg1,
    /// Reg21, Reg22 or anything unlisted, becomes North.
    /// </summary>
    public static PartOfSweden ConvertRegionToPartOfSweden(RegionCode2009 region)
    {
      switch (region)
      {
        case RegionCode2009.Reg3:
          return PartOfSweden.Middle;
        case RegionCode2009.Reg4:
        case RegionCode2009.Reg5:
          return PartOfSweden.South;
        default:
          return PartOfSweden.North;
      }
    }

    /// <summary>
    /// Gives the same region to the same counties as CountyCodeExtensions.ToRegionCode2009, so the
    /// two lists must change together to keep agreeing. Any county not listed, Undefined included,
    /// throws HeurekaConfigurationErrorException.
    /// </summary>
    public static RegionCode2009 ConvertCountyCodeToRegion(CountyCode county)
    {
      RegionCode2009 region;
      switch (county)
      {
        case CountyCode.ACLappmark:
        case CountyCode.BDLappmark:
          region = RegionCode2009.Reg1;
          break;
        case CountyCode.ACKust:
        case CountyCode.BDKust:
        case CountyCode.ZHarjedalen:
        case CountyCode.WSalenIdre:
          region = RegionCode2009.Reg21;
          break;
        case CountyCode.ZJamtland:
        case CountyCode.YAngermanland:
        case CountyCode.YMedelpad:
          region = RegionCode2009.Reg22;
          break;
        case CountyCode.XHalsingland:
        case CountyCode.XGavleborg:
        case CountyCode.S:
        case CountyCode.W:
          region = RegionCode2009.Reg3;
          break;
        case CountyCode.H:
        case CountyCode.G:
        case CountyCode.F:
        case CountyCode.PVastergotland:
        case CountyCode.PDalsland:
        case CountyCode.R:
        case CountyCode.E:
        case CountyCode.D:
        case CountyCode.AB:
        case CountyCode.C:
        case CountyCode.U:
        case CountyCode.T:
          region = RegionCode2009.Reg4;
          break;
        case CountyCode.O:
        case CountyCode.N:
        case CountyCode.L:
        case CountyCode.M:
        case CountyCode.K:
        case CountyCode.I:
          region = RegionCode2009.Reg5;
          break;
        default:
          throw new HeurekaConfigurationErrorException("Unexpected county code for conversion to region");
      }
      return region;
    }
  }

  /// <summary>
  /// Converts the site index from pine to spruce and vice versa.
  /// 
  /// This converter is restricted to work with the following species only:
  /// Spruce
  /// Pine
  /// Contorta
  /// Birch
  /// Beech
  /// Oak
  /// </summary>
  public static class SiteIndexConversion
  {
    /// <summary>
    /// Converts spruce site index to pine site index
    /// </summary>
    /// <param name="siteIndexSpruce">Spruce site index</param>
    /// <param name="latitude">latitude</param>
    /// <param name="altitude">altitude</param>
    /// <param name="continentalClimate">climate</param>
    /// <param name="soilMoisture">SoilMoisture</param>
    /// <param name="herb">Herb</param>
    /// <returns>pine site index</returns>
    public static double ConvertSiteIndexToPineFromSpruce(double siteIndexSpruce, double latitude, double altitude, bool continentalClimate, SoilMoistureType soilMoisture, bool herb)
    {
      // A log-linear model: result is the natural log of the pine value in decimetres, so the
      // final exp and division by 10 give metres. Log needs a positive spruce site index; zero
      // gives negative infinity and a negative value gives NaN.
      double[] csiConvert = new double[] { 0.3637, -0.002846, 1.0612, -0.002673, -0.00999, 0.04383, 0.03433, 0.05197 };

      double result = csiConvert[0] + csiConvert[1] * siteIndexSpruce * 10.0 + csiConvert[2] * SysMath.Log(siteIndexSpruce * 10 /* m /dm */);

      // x + |x| is 2x above the threshold and 0 at or below it, so this term acts only north of
      // latitude 60. The square times 2.5 * 0.1 turns 4d^2 into d^2. Example: latitude 64 adds 16
      // times the coefficient, and latitude 58 adds nothing.
      result += csiConvert[3] * (SysMath.Pow(latitude - 60.0 + SysMath.Abs(latitude - 60.0), 2) * 2.5 * 0.1);
      // The same hinge applies to altitude above 200. Here 4a^2 * 2.5e-5 equals (a / 100)^2, so
      // altitude 300 adds 1 times the coefficient and 400 adds 4 times.
      result += csiConvert[4] * (SysMath.Pow(altitude - 200.0 + SysMath.Abs(altitude - 200.0), 2) * 2.5 * 0.00001);
      // The remaining terms are 0/1 switches that add their coefficient only when the condition
      // holds. For soil moisture, only Dry counts.
      result += csiConvert[5] * (continentalClimate ? 1.0 : 0.0);
      result += csiConvert[6] * (soilMoisture == SoilMoistureType.Dry ? 1.0 : 0.0);
      result += csiConvert[7] * (herb ? 1.0 : 0.0);

      return SysMath.Exp(result) / 10.0; /* dm / m*/
    }

    /// <summary>
    /// Converts pine site index to spruce site index
    /// </summary>
    /// <param name="siteIndexPine">Pine site index</param>
    /// <param name="latitude">latitude</param>
    /// <param name="altitude">altitude</param>
    /// <param name="continentalClimate">climate</param>
    /// <param name="soilMoisture">SoilMoisture</param>
    /// <param name="herb">Herb</param>
    /// <returns>spruce site index</returns>
    public static double ConvertSiteIndexToSpruceFromPine(double siteIndexPine, double latitude, double altitude, bool continentalClimate, SoilMoistureType soilMoisture, bool herb)
    {
      // Unlike the spruce-to-pine model, latitude enters through its logarithm and altitude enters
      // linearly per 100 metres, with no thresholds. Latitude must be positive for Log.
      double[] csiConvert = new double[] { 10.8375, 0.005099, -1.5904, -0.01122, -0.08112, -0.08125, 0.01447 };

      double result = csiConvert[0] + csiConvert[1] * siteIndexPine * 10.0 + csiConvert[2] * SysMath.Log(latitude);
      result += csiConvert[3] * altitude * 0.01;
      result += csiConvert[4] * (continentalClimate ? 1.0 : 0.0);
      result += csiConvert[5] * (soilMoisture == SoilMoistureType.Dry ? 1.0 : 0.0);
      result += csiConvert[6] * (herb ? 1.0 : 0.0);

      return SysMath.Exp(result) / 10.0; /* dm / m*/
    }

    /// <summary>
    /// Converts pine site index to contorta site index
    /// </summary>
    /// <param name="siteIndexPine">pine site index</param>
    /// <returns>contorta site index</returns>
    public static double ConvertSiteIndexToContortaFromPine(double siteIndexPine)
    {
      // A fixed offset of 3 in the unit of the input, whatever the site conditions.
      return siteIndexPine + 3;
    }

    /// <summary>
    /// Converts site index for birch, beech, oak or contorta to pine or spruce site index.
    /// The species is changed to the species the returned site index refers to
    /// (for birch only when <paramref name="changeSpecies"/> is set).
    /// Other species keep their site index unchanged.
    /// </summary>
    /// <param name="species">Current tree species</param>
    /// <param name="fromSpeciesSiteIndex">site index for current species</param>
    /// <param name="changeSpecies">Whether birch is changed to spruce</param>
    /// <returns></returns>
    public static double ConvertToPineOrSpruceFromOther(ref SpeciesGroupCode species, double fromSpeciesSiteIndex, bool changeSpecies = false)
    {
      // The birch formula is applied whether or not changeSpecies is set, so with the flag off the
      // caller gets a converted value while species still reads Birch. Example: contorta 20
      // returns 0.9*20 + 4 = 22 and species becomes Pine. Pine, spruce and every other species
      // come back with both value and species untouched.
      switch (species)
      {
        case SpeciesGroupCode.Birch:
        {
          if (changeSpecies)
          {
            species = SpeciesGroupCode.Spruce;
          }
          return 1.15 * fromSpeciesSiteIndex - 1.0;
        }
        case SpeciesGroupCode.Beech:
        {
          species = SpeciesGroupCode.Spruce;
          return 0.43 * fromSpeciesSiteIndex + 21.1;
        }
        case SpeciesGroupCode.Oak:
        {
          species = SpeciesGroupCode.Spruce;
          return 0.60 * fromSpeciesSiteIndex + 15.0;
        }
        case SpeciesGroupCode.Contorta:
        {
          species = SpeciesGroupCode.Pine;
          return 0.9 * fromSpeciesSiteIndex + 4.0;
        }
        default:
          return fromSpeciesSiteIndex;
      }
    }


    /// <summary>
    /// Convert from Sis to Sih.
    /// 
    /// Sammanställning av formler från Skogsstyrelsens projekt
    /// med omsättning av Sis(BonH40)-värden till ostadardiserande Sih(BonH100)-värden på teoretisk bonitetsväxling
    /// mellan tall och gran.
    /// </summary>
    /// <param name="species"></param>
    /// <param name="sis"></param>
    /// <returns></returns>
    public static double ConvertSisToSih(SpeciesGroupCode species, double sis)
    {
      // Only spruce and pine are accepted; any other species throws ApplicationException before
      // the range check.
      if (species != SpeciesGroupCode.Spruce && species != SpeciesGroupCode.Pine)
        throw new ApplicationException("Can only convert Sis to Sih for spruce and pine");

      double[] calcs;
      // Outside the range of the formula the input comes back unchanged. Both ends are inclusive,
      // so exactly 15 and 35 are converted for spruce.
      if (species == SpeciesGroupCode.Spruce)
      {
        // Talldjup = 2.8432+1.4586*höjdböö+-0.0158*höjdböö^2
        if (sis > 35.0 || sis < 15.0)
          return sis;
        calcs = new double[] { 2.8432, 1.4586, -0.0158 };
      }
      else
      {
        // 15 <=höjdböö <= 28
        // Grandjup = 1.7688+1.3066*höjdböö+-0.0122*höjdböö^2
        if (sis > 28.0 || sis < 15.0)
          return sis;
        // The pine range is narrower, 15 to 28 inclusive, so a pine value of 30 is returned as 30.
        calcs = new double[] { 1.7688, 1.3066, -0.0122 };
      }
      // A quadratic in sis. Example: spruce 20 gives 2.8432 + 29.172 - 6.32 = 25.6952, and pine 20
      // gives 1.7688 + 26.132 - 4.88 = 23.0208.
      return calcs[0] + calcs[1] * sis + calcs[2] * sis * sis;
    }
  }

  internal static class SiteIndexValidation
  {
    /// <summary>
    /// The same six species that SiteIndexConversion handles. IsValidOriginalSiteIndexSpecies does
    /// a linear Contains over this list, so its order does not matter.
    /// </summary>
    public static List<SpeciesGroupCode> ValidOriginalSiteIndexSpecies = new List<SpeciesGroupCode>
    {
      SpeciesGroupCode.Pine,
      SpeciesGroupCode.Spruce,
      SpeciesGroupCode.Birch,
      SpeciesGroupCode.Oak,
      SpeciesGroupCode.Beech,
      SpeciesGroupCode.Contorta
    };

    /// <summary>
    /// Checks if species group code has a original site index
    /// </summary>
    /// <param name="speciesGroup"></param>
    /// <returns></returns>
    public static bool IsValidOriginalSiteIndexSpecies(SpeciesGroupCode speciesGroup)
    {
      return ValidOriginalSiteIndexSpecies.Contains(speciesGroup);
    }
  }

  /// <summary>
  /// Site settings converter, used to convert site settings to CR settings and such.
  /// </summary>
  public static class SiteSettingsConverter
  {
    /// <summary>
    /// Check in attribute is herb
    /// </summary>
    /// <param name="vegetationType"></param>
    /// <returns></returns>
    public static bool IsHerb(VegetationType vegetationType)
    {
      // The six herb types, each of which IsRich also counts; any other type is not herb.
      switch (vegetationType)
      {
        case VegetationType.HerbHigh:
        case VegetationType.HerbHighBilberry:
        case VegetationType.HerbHighCowberry:
        case VegetationType.HerbLow:
        case VegetationType.HerbLowBilberry:
        case VegetationType.HerbLowCowberry:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Check if attribute is rich
    /// </summary>
    /// <param name="vegetationType"></param>
    /// <returns></returns>
    public static bool IsRich(VegetationType vegetationType)
    {
      // Rich means the six herb types plus NoVegetation, the two grass types and Horsetail. Every
      // herb type is therefore rich, but not every rich type is herb.
      switch (vegetationType)
      {
        case VegetationType.HerbHigh:
        case VegetationType.HerbHighBilberry:
        case VegetationType.HerbHighCowberry:
        case VegetationType.HerbLow:
        case VegetationType.HerbLowBilberry:
        case VegetationType.HerbLowCowberry:
        case VegetationType.NoVegetation:
        case VegetationType.GrassBroad:
        case VegetationType.GrassThin:
        case VegetationType.Horsetail:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Check if attribute is poor
    /// </summary>
    /// <param name="vegetationType"></param>
    /// <returns></returns>
    public static bool IsPoor(VegetationType vegetationType)
    {
      // None of the poor types appears in IsRich, so no type is both. Types in neither list, such
      // as Bilberry, are neither rich nor poor.
      switch (vegetationType)
      {
        case VegetationType.Lingonberry:
        case VegetationType.Crowberry:
        case VegetationType.Shrub:
        case VegetationType.LichenRich:
        case VegetationType.Lichen:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Check if attribute is maritime
    /// </summary>
    /// <param name="climate"></param>
    /// <returns></returns>
    public static bool IsMaritime(ClimateCode climate)
    {
      // M1 to M3 are maritime and K1 to K3 are continental. Any other code is neither, so
      // IsMaritime and IsContinentalClimate can both be false for the same code, but never both
      // true.
      switch (climate)
      {
        case ClimateCode.M1:
        case ClimateCode.M2:
        case ClimateCode.M3:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Check if attribute is continental climate
    /// </summary>
    /// <param name="climate"></param>
    /// <returns></returns>
    public static bool IsContinentalClimate(ClimateCode climate)
    {
      switch (climate)
      {
        case ClimateCode.K1:
        case ClimateCode.K2:
        case ClimateCode.K3:
          return true;

      }
      return false;
    }
  }

  /// <summary>
  /// Converter class for converting SpeciesGroupCode to SpeciesTypeCode.
  /// </summary>
  public static class SpeciesCodeConverter
  {
    /// <summary>
    /// All species group codes 
    /// </summary>
    public static readonly ISet<SpeciesGroupCode> All = new HashSet<SpeciesGroupCode>()
    {
      SpeciesGroupCode.Pine,
      SpeciesGroupCode.Contorta,
      SpeciesGroupCode.Spruce,
      SpeciesGroupCode.Birch,
      SpeciesGroupCode.Aspen,
      SpeciesGroupCode.Oak,
      SpeciesGroupCode.Beech,
      SpeciesGroupCode.OtherBroadleaf,
      SpeciesGroupCode.SouthernBroadleaf,
      SpeciesGroupCode.Larch
    };

    /// <summary>
    /// Deciduous species
    /// </summary>
    public static readonly ISet<SpeciesGroupCode> Deciduous = new HashSet<SpeciesGroupCode>()
    {
      SpeciesGroupCode.Birch,
      SpeciesGroupCode.Aspen,
      SpeciesGroupCode.Oak,
      SpeciesGroupCode.Beech,
      SpeciesGroupCode.OtherBroadleaf,
      SpeciesGroupCode.SouthernBroadleaf,
    };

    /// <summary>
    /// Deciduous species that is considered special in some appaches (eg ThinningControl)
    /// </summary>
    public static readonly ISet<SpeciesGroupCode> DeciduousSpecial = new HashSet<SpeciesGroupCode>()
    {
      SpeciesGroupCode.Oak,
      SpeciesGroupCode.Beech,
      SpeciesGroupCode.SouthernBroadleaf
    };

    /// <summary>
    /// Conifers
    /// </summary>
    public static readonly ISet<SpeciesGroupCode> Conifers = new HashSet<SpeciesGroupCode>()
    {
      SpeciesGroupCode.Contorta,
      SpeciesGroupCode.Pine,
      SpeciesGroupCode.Spruce,
      SpeciesGroupCode.Larch
    };

    /// <summary>
    /// Pines and larch
    /// </summary>
    public static readonly ISet<SpeciesGroupCode> Pines = new HashSet<SpeciesGroupCode>()
    {
      SpeciesGroupCode.Pine,
      SpeciesGroupCode.Contorta,
      SpeciesGroupCode.Larch
    };

    /// <summary>
    /// Get the specificSpeciesCode for the specified class of species.
    /// </summary>
    /// <param name="species"></param>
    /// <returns></returns>
    public static SpeciesCode GetSpeciesCode(this SpeciesGroupCode species)
    {
      // Each of the ten groups in All maps to one representative species code, and Unknown or any
      // other group gives SpeciesCode.Unknown. GetSpeciesGroupCode maps each of these ten codes
      // back to the group it came from, so group-to-code-to-group returns the starting group.
      switch (species)
      {
        case SpeciesGroupCode.Aspen:
          return SpeciesCode.PopulusTremula;
        case SpeciesGroupCode.Beech:
          return SpeciesCode.FagusSylvatica;
        case SpeciesGroupCode.Birch:
          return SpeciesCode.Betula;
        case SpeciesGroupCode.OtherBroadleaf:
          return SpeciesCode.OtherBroadleafExcludingAspen;
        case SpeciesGroupCode.Contorta:
          return SpeciesCode.PinusContorta;
        case SpeciesGroupCode.SouthernBroadleaf:
          return SpeciesCode.SouthernBroadleaf;
        case SpeciesGroupCode.Oak:
          return SpeciesCode.Querqus;
        case SpeciesGroupCode.Pine:
          return SpeciesCode.PinusSylvestris;
        case SpeciesGroupCode.Spruce:
          return SpeciesCode.PiceaAbies;
        case SpeciesGroupCode.Larch:
          return SpeciesCode.LarixSibirica;
        default:
          return SpeciesCode.Unknown;
      }
    }

    /// <summary>
    /// Get the specificSpeciesCode for the specified class of species.
    /// </summary>
    /// <param name="species"></param>
    /// <returns></returns>
    public static SpeciesGroupCode GetSpeciesGroupCode(this SpeciesCode species)
    {
      // Many codes collapse into one group: Abies and OtherConifer count as Spruce, and six named
      // southern broadleaves count as SouthernBroadleaf. The default also catches
      // SpeciesCode.Unknown and OtherBroadleafExcludingAspen and returns OtherBroadleaf, so this
      // method never reports an unmapped code.
      switch (species)
      {
        case SpeciesCode.Pinus:
        case SpeciesCode.PinusSylvestris:
        case SpeciesCode.PinusMugo:
        case SpeciesCode.PinusOther:
          return SpeciesGroupCode.Pine;
        case SpeciesCode.LarixSibirica:
          return SpeciesGroupCode.Larch;
        case SpeciesCode.PinusContorta:
          return SpeciesGroupCode.Contorta;
        case SpeciesCode.Picea:
        case SpeciesCode.PiceaAbies:
        case SpeciesCode.PiceaOther:
        case SpeciesCode.Abies:
        case SpeciesCode.OtherConifer:
          return SpeciesGroupCode.Spruce;
        case SpeciesCode.Betula:
        case SpeciesCode.BetulaPendula:
        case SpeciesCode.BetulaPubescens:
          return SpeciesGroupCode.Birch;
        case SpeciesCode.PopulusTremula:
          return SpeciesGroupCode.Aspen;
        case SpeciesCode.Querqus:
          return SpeciesGroupCode.Oak;
        case SpeciesCode.FagusSylvatica:
          return SpeciesGroupCode.Beech;
        case SpeciesCode.SouthernBroadleaf:
        case SpeciesCode.FraxinusExcelsior:
        case SpeciesCode.UlmusGlabra:
        case SpeciesCode.TiliaCordata:
        case SpeciesCode.AcerPlatanoides:
        case SpeciesCode.CarpinusBetulus:
        case SpeciesCode.PrunusAvium:
          return SpeciesGroupCode.SouthernBroadleaf;
        case SpeciesCode.OtherBroadleafIncludingAspen:
          return SpeciesGroupCode.OtherBroadleaf;
        default:
          return SpeciesGroupCode.OtherBroadleaf;
      }
    }

    /// <summary>
    /// The type of species
    /// </summary>
    /// <param name="speciesGroupCode">must be one of Coniferous, Leaf -> Indeterminate or Conifer and Leaf.</param>
    /// <returns>The speciesType for the provided speciesGroupCode.</returns>
    public static SpeciesType SpeciesTypeFor(SpeciesGroupCode speciesGroupCode)
    {
      // Conifers and Deciduous together cover all ten groups of All without overlap, so only a
      // value outside All other than Unknown reaches the exception. Unknown is reported as Leaf.
      if (IsConiferous(speciesGroupCode))
      {
        return SpeciesType.Coniferous;
      }
      if (IsBroadLeaf(speciesGroupCode) || speciesGroupCode == SpeciesGroupCode.Unknown)
      {
        return SpeciesType.Leaf;
      }
      throw new ArgumentException(string.Format("Can not convert speciesGroupCode without a corresponding SpeciesType. {0}", speciesGroupCode));
    }

    /// <summary>
    /// Check if species group code is a broadleaf
    /// </summary>
    /// <param name="speciesGroupCode"></param>
    /// <returns></returns>
    public static bool IsBroadLeaf(SpeciesGroupCode speciesGroupCode)
    {
      // Checks membership in Deciduous. Unknown is not in that set, so IsBroadLeaf(Unknown) is
      // false even though SpeciesTypeFor(Unknown) gives Leaf.
      return Deciduous.Contains(speciesGroupCode);
    }

    /// <summary>
    /// Check if species group code is a conifer
    /// </summary>
    /// <param name="speciesGroupCode"></param>
    /// <returns></returns>
    public static bool IsConiferous(SpeciesGroupCode speciesGroupCode)
    {
      return Conifers.Contains(speciesGroupCode);
    }

    /// <summary>
    /// Check if species group code is of a deciduous species special class
    /// </summary>
    /// <param name="speciesGroupCode"></param>
    /// <returns></returns>
    public static bool IsDeciduousSpeciesSpecial(SpeciesGroupCode speciesGroupCode)
    {
      // DeciduousSpecial contains only oak, beech and southern broadleaf, so every group that
      // passes here also passes IsBroadLeaf.
      return DeciduousSpecial.Contains(speciesGroupCode);
    }
  }

  /// <summary>
  /// Extensions for CountyCode
  /// </summary>
  public static class CountyCodeExtensions
  {
    /// <summary>
    /// Convert from CountyCode to RegionCode2022
    /// </summary>
    /// <param name="countyCode"></param>
    /// <returns>RegionCode2022</returns>
    public static RegionCode2022 ToRegionCode2022(this CountyCode countyCode)
    {
      // Undefined maps to RegionCode2022.Undefined instead of failing; only a value outside the
      // listed cases reaches the ArgumentOutOfRangeException. The grouping differs from the 2009
      // regions: WSalenIdre, T, U, C, AB and D are Mid here, and the X counties are NorrlandSouth.
      switch (countyCode)
      {
        case CountyCode.Undefined:
          return RegionCode2022.Undefined;
        case CountyCode.BDLappmark:
        case CountyCode.BDKust:
        case CountyCode.ACLappmark:
        case CountyCode.ACKust:
          return RegionCode2022.NorrlandNorth;
        case CountyCode.ZJamtland:
        case CountyCode.ZHarjedalen:
        case CountyCode.YAngermanland:
        case CountyCode.YMedelpad:
        case CountyCode.XHalsingland:
        case CountyCode.XGavleborg:
          return RegionCode2022.NorrlandSouth;
        case CountyCode.WSalenIdre:
        case CountyCode.W:
        case CountyCode.S:
        case CountyCode.T:
        case CountyCode.U:
        case CountyCode.C:
        case CountyCode.AB:
        case CountyCode.D:
          return RegionCode2022.Mid;
        case CountyCode.E:
        case CountyCode.R:
        case CountyCode.PDalsland:
        case CountyCode.PVastergotland:
        case CountyCode.F:
        case CountyCode.G:
        case CountyCode.H:
        case CountyCode.O:
        case CountyCode.N:
        case CountyCode.L:
        case CountyCode.M:
        case CountyCode.K:
        case CountyCode.I:
          return RegionCode2022.South;
      }
      throw new ArgumentOutOfRangeException(nameof(countyCode), countyCode, null);
    }

    /// <summary>
    /// Convert from CountyCode to RegionCode2009
    /// </summary>
    /// <param name="countyCode"></param>
    /// <returns>RegionCode2009</returns>
    public static RegionCode2009 ToRegionCode2009(this CountyCode countyCode)
    {
      // Unlike ToRegionCode2022, Undefined throws HeurekaConfigurationErrorException here, as does
      // any unlisted value. The county lists match RegionConverter.ConvertCountyCodeToRegion case
      // for case.
      switch (countyCode)
      {
        case CountyCode.BDLappmark:
        case CountyCode.ACLappmark:
          return RegionCode2009.Reg1;
        case CountyCode.BDKust:
        case CountyCode.ACKust:
        case CountyCode.ZHarjedalen:
        case CountyCode.WSalenIdre:
          return RegionCode2009.Reg21;
        case CountyCode.ZJamtland:
        case CountyCode.YAngermanland:
        case CountyCode.YMedelpad:
          return RegionCode2009.Reg22;
        case CountyCode.XHalsingland:
        case CountyCode.XGavleborg:
        case CountyCode.W:
        case CountyCode.S:
          return RegionCode2009.Reg3;
        case CountyCode.T:
        case CountyCode.U:
        case CountyCode.C:
        case CountyCode.AB:
        case CountyCode.D:
        case CountyCode.E:
        case CountyCode.R:
        case CountyCode.PDalsland:
        case CountyCode.PVastergotland:
        case CountyCode.F:
        case CountyCode.G:
        case CountyCode.H:
          return RegionCode2009.Reg4;
        case CountyCode.O:
        case CountyCode.N:
        case CountyCode.L:
        case CountyCode.M:
        case CountyCode.K:
        case CountyCode.I:
          return RegionCode2009.Reg5;
        case CountyCode.Undefined:
        default:
          throw new HeurekaConfigurationErrorException("Unexpected county code for conversion to region");
      }
    }
  }

  /// <summary>Converter that converts ID:s to the corresponding string.</summary>
  public class SpeciesGroupCodeConverter : ResourceEnumConverter
  {
    /// <summary>Creates a new instance of the SpeciesGroupCodeConverter class.</summary>
    public SpeciesGroupCodeConverter()
      : base(typeof(SpeciesGroupCode), Resources.ResourceManager)
    { }
  }

  /// <summary>
  /// Like SpeciesGroupCodeConverter, this converter and each one below contains only a constructor
  /// that passes its enum type and the shared Resources.ResourceManager to ResourceEnumConverter.
  /// All conversion behaviour comes from that base class.
  /// </summary>
  internal class SpeciesCodeNameConverter : ResourceEnumConverter
  {
    public SpeciesCodeNameConverter()
      : base(typeof(SpeciesCode), Resources.ResourceManager)
    { }
  }

  internal class TreeTypeConverter : ResourceEnumConverter
  {
    public TreeTypeConverter()
      : base(typeof(TreeType), Resources.ResourceManager)
    { }
  }

  internal class TreeOriginConverter : ResourceEnumConverter
  {
    public TreeOriginConverter()
      : base(typeof(TreeOrigin), Resources.ResourceManager)
    { }
  }

  internal class ExternalTreeTypeConverter : ResourceEnumConverter
  {
    public ExternalTreeTypeConverter()
      : base(typeof(ExternalTreeType), Resources.ResourceManager)
    { }
  }


  internal class PlotTypesConverter : ResourceEnumConverter
  {
    public PlotTypesConverter()
      : base(typeof(PlotTypes), Resources.ResourceManager)
    { }
  }

  internal class AgeTypeConverter : ResourceEnumConverter
  {
    public AgeTypeConverter()
      : base(typeof(AgeType), Resources.ResourceManager)
    { }
  }

  internal class VegetationTypeConverter : ResourceEnumConverter
  {
    public VegetationTypeConverter()
      : base(typeof(VegetationType), Resources.ResourceManager)
    { }
  }

  internal class SoilMoistureTypeConverter : ResourceEnumConverter
  {
    public SoilMoistureTypeConverter()
      : base(typeof(SoilMoistureType), Resources.ResourceManager)
    { }
  }

  internal class CountyCodeConverter : ResourceEnumConverter
  {
    public CountyCodeConverter()
      : base(typeof(CountyCode), Resources.ResourceManager)
    { }
  }

  internal class TreatmentTypeConverter : ResourceEnumConverter
  {
    public TreatmentTypeConverter()
      : base(typeof(TreatmentType), Resources.ResourceManager)
    { }
  }

  internal class TreatmentCostTrendTypeConverter : ResourceEnumConverter
  {
    public TreatmentCostTrendTypeConverter()
      : base(typeof(TreatmentCostTrendType), Resources.ResourceManager)
    { }
  }

  internal class TextureTypeConverter : ResourceEnumConverter
  {
    public TextureTypeConverter()
      : base(typeof(TextureType), Resources.ResourceManager)
    { }
  }

  internal class GroundLayerTypeConverter : ResourceEnumConverter
  {
    public GroundLayerTypeConverter()
      : base(typeof(GroundLayerType), Resources.ResourceManager)
    { }
  }

  internal class LandUseForestandConverter : ResourceEnumConverter
  {
    public LandUseForestandConverter()
      : base(typeof(LandUseForestand), Resources.ResourceManager)
    { }
  }

  internal class MaturityClassRISTypeConverter : ResourceEnumConverter
  {
    public MaturityClassRISTypeConverter()
      : base(typeof(MaturityClassRISType), Resources.ResourceManager)
    { }
  }

  internal class MaturityClassSKSTypeConverter : ResourceEnumConverter
  {
    public MaturityClassSKSTypeConverter()
      : base(typeof(MaturityClassSKSType), Resources.ResourceManager)
    { }
  }

  internal class DecayClassTypeTypeConverter : ResourceEnumConverter
  {
    public DecayClassTypeTypeConverter()
      : base(typeof(DecayClassType), Resources.ResourceManager)
    { }
  }
  /// <summary>
  /// The EnumConverter suffix here and in the classes below changes nothing; the body is the same
  /// base-constructor call as in the other converters.
  /// </summary>
  internal class SlopeTypeEnumConverter : ResourceEnumConverter
  {
    public SlopeTypeEnumConverter()
      : base(typeof(SlopeType), Resources.ResourceManager)
    { }
  }

  internal class SurfaceTypeEnumConverter : ResourceEnumConverter
  {
    public SurfaceTypeEnumConverter()
      : base(typeof(SurfaceType), Resources.ResourceManager)
    { }
  }


  internal class SoilWaterCodeConverter : ResourceEnumConverter
  {
    public SoilWaterCodeConverter()
      : base(typeof(SoilWaterCode), Resources.ResourceManager)
    { }
  }

  internal class SoilDepthConverter : ResourceEnumConverter
  {
    public SoilDepthConverter()
      : base(typeof(SoilDepth), Resources.ResourceManager)
    { }
  }

  internal class SlopeDirectionTypeEnumConverter : ResourceEnumConverter
  {
    public SlopeDirectionTypeEnumConverter()
      : base(typeof(SlopeDirection), Resources.ResourceManager)
    { }
  }

  internal class ThinningFormTypeConverter : ResourceEnumConverter
  {
    public ThinningFormTypeConverter()
      : base(typeof(ThinningFormType), Resources.ResourceManager)
    { }
  }

  /// <summary>
  /// Adding another enum to this set means one more class of the same shape, with that enum's type
  /// passed to the base constructor.
  /// </summary>
  internal class LandUseCodeConverter : ResourceEnumConverter
  {
    public LandUseCodeConverter()
      : base(typeof(LandUseCode), Resources.ResourceManager)
    { }
  }
}
