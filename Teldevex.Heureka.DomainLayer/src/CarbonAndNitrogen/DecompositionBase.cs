/*
 * Computes site-dependent decomposition rates for pine and spruce and keeps per-year tables built
 * from them, which callers read through the Get methods. initialize runs in a fixed order. It
 * first computes coefficients from site latitude, longitude, altitude and soil moisture, with the
 * settings overriding Css and Alfa0 when they are set. It then allocates arrays of numYears + 1
 * entries, and the subclass's initValueArrays fills years 0 to numYears. Each Get call grows the
 * tables on demand and fills only the new years, and Clone relies on CloneVariables to give the
 * copy its own tables.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
  public abstract class DecompositionBase : ICloneable
  {
    protected const double litC = 0.5;

    /// <summary>
    /// All five arrays always share one length, and every slot of the four species tables holds its
    /// own collection.
    /// </summary>
    private double[] C0;
    private SpeciesCollection[] Gn;
    private SpeciesCollection[] Gb;
    private SpeciesCollection[] Gs;
    private SpeciesCollection[] Gf;

    private double _css;
    private double _alfa0;
    private SpeciesCollection _alfaN;
    private SpeciesCollection _alfaW;
    private SpeciesCollection _alfaF;

    private SoilModelControlTable _settings;

    /// <summary>
    /// This list is shared by every instance, and only these two species are ever filled.
    /// </summary>
    private static IList<SpeciesGroupCode> _modelSpecies =
      new List<SpeciesGroupCode>() { SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce };

    public IList<SpeciesGroupCode> ModelSpecies
    {
      get { return _modelSpecies; }
    }

    public double Css
    {
      get { return _css; }
      private set { _css = value; }
    }

    public double Alfa0
    {
      get { return _alfa0; }
      private set { _alfa0 = value; }
    }

    protected SpeciesCollection AlfaN
    {
      get { return _alfaN; }
      private set { _alfaN = value; }
    }

    protected SpeciesCollection AlfaW
    {
      get { return _alfaW; }
      private set { _alfaW = value; }
    }

    protected SpeciesCollection AlfaF
    {
      get { return _alfaF; }
      private set { _alfaF = value; }
    }

    /// <summary>
    /// Z is read from the settings on each use, so years filled later by checkArraySize use the
    /// settings' current value.
    /// </summary>
    protected double Z
    {
      get { return _settings.Z; }
    }

    protected int TmaxB
    {
      get { return _settings.TmaxB; }
    }

    protected int TmaxS
    {
      get { return _settings.TmaxS; }
    }

    /// <summary>
    /// The arrays stay null here, so initialize must run before any Get method or checkArraySize
    /// fails on C0.
    /// </summary>
    protected DecompositionBase(SoilModelControlTable settings)
    {
      _settings = settings;
    }

    protected DecompositionBase(SoilModelControlTable settings, PredictionUnit predictionUnit, int numYears)
    {
      _settings = settings;

      initialize(predictionUnit, numYears);
    }

    protected void initialize(PredictionUnit predictionUnit, int numYears)
    {
      calculateCommonVariables(predictionUnit);

      // One extra slot lets the inclusive range 0..numYears fit; for example, 10 gives 11 entries.
      initArrays(numYears + 1);

      initValueArrays(0, numYears, _css, C0, Gn, Gf, Gb, Gs);
    }

    private void calculateCommonVariables(PredictionUnit predictionUnit)
    {
      double lat = predictionUnit.SiteData.Latitude;
      // In the base equations this default only matters for mesic or dry sites at or south of
      // latitude 59.5, where longitude drives Css and Alfa0.
      double lon = predictionUnit.SiteData.Longitude.HasValue ? predictionUnit.SiteData.Longitude.Value : 16.525;
      double altitude = predictionUnit.SiteData.Altitude;

      double temp = getTemp(lat, altitude);
      SoilMoistureType soilMoist = predictionUnit.SiteData.SoilMoistCode;

      _css = _settings.Css.HasValue ? _settings.Css.Value : getCss(lat, lon, temp, soilMoist);
      // u0 and gamma scale every species rate alike. Example: latitude 60 and altitude 0 give temp
      // 5.16 and u0 ≈ 0.1665. On a site that is neither mesic nor dry, the combined factor is
      // 0.1665 × 0.670 ≈ 0.1116.
      var u0 = getU0(temp);
      var gamma = getGamma(soilMoist);
      Alfa0 = _settings.Alfa0.HasValue ? _settings.Alfa0.Value : getAlfa0(lat, lon, temp, soilMoist);
      AlfaN = new SpeciesCollection();
      AlfaN[SpeciesGroupCode.Pine] = getCoefAlfaN(SpeciesGroupCode.Pine, soilMoist) * u0 * gamma;
      AlfaN[SpeciesGroupCode.Spruce] = getCoefAlfaN(SpeciesGroupCode.Spruce, soilMoist) * u0 * gamma;
      AlfaW = new SpeciesCollection();
      AlfaW[SpeciesGroupCode.Pine] = getCoefAlfaW(SpeciesGroupCode.Pine, soilMoist) * u0 * gamma;
      AlfaW[SpeciesGroupCode.Spruce] = getCoefAlfaW(SpeciesGroupCode.Spruce, soilMoist) * u0 * gamma;
      AlfaF = new SpeciesCollection();
      AlfaF[SpeciesGroupCode.Pine] = getCoefAlfaF(SpeciesGroupCode.Pine, soilMoist) * u0 * gamma;
      AlfaF[SpeciesGroupCode.Spruce] = getCoefAlfaF(SpeciesGroupCode.Spruce, soilMoist) * u0 * gamma;
    }

    private void initArrays(int numYears)
    {
      C0 = new double[numYears];
      Gn = new SpeciesCollection[numYears];
      Gb = new SpeciesCollection[numYears];
      Gs = new SpeciesCollection[numYears];
      Gf = new SpeciesCollection[numYears];

      for (int i = 0; i < numYears; i++)
      {
        Gn[i] = new SpeciesCollection();
        Gb[i] = new SpeciesCollection();
        Gs[i] = new SpeciesCollection();
        Gf[i] = new SpeciesCollection();
      }
    }
#region Virtual functions
    /// <summary>
    /// Example: latitude 60 and altitude 200 give 43.5 - 38.34 - 0.948 = 4.212.
    /// </summary>
    protected virtual double getTemp(double latitude, double altitude)
    {
      return 43.5 - 0.639 * latitude - 0.00474 * altitude;
    }

    /// <summary>
    /// Mesic and dry soils use temperature north of latitude 59.5 and longitude south of
    /// it. All other moisture classes use temperature alone. Example: mesic, latitude 60, temp
    /// 4.212 gives 10 * (4.25 + 1.727) ≈ 59.77.
    /// </summary>
    protected virtual double getCss(double latitude, double longitude, double temperature, SoilMoistureType soilMoist)
    {
      if (soilMoist == SoilMoistureType.Mesic || soilMoist == SoilMoistureType.Dry)
      {
        if (latitude > 59.5)
        {
          return 10.0 * (4.25 + 0.41 * temperature);
        }
        else
        {
          return 10.0 * (15.7 - 0.582 * longitude);
        }
      }
      else
      {
        return 10.0 * (5.9 + 0.789 * temperature);
      }
    }

    /// <summary>
    /// Gamma is applied only to the AlfaN, AlfaW and AlfaF rates, not to Css or Alfa0.
    /// </summary>
    protected virtual double getGamma(SoilMoistureType soilMoist)
    {
      if (soilMoist == SoilMoistureType.Mesic || soilMoist == SoilMoistureType.Dry)
      {
        return 1.0;
      }
      else
      {
        return 0.670;
      }
    }

    /// <summary>
    /// This uses the same branches as getCss. Example: mesic, latitude 60 and temp 4.212 give about
    /// 0.1644, while south of 59.5 at longitude 16 it gives 0.2016.
    /// </summary>
    protected virtual double getAlfa0(double latitude, double longitude, double temp, SoilMoistureType soilMoist)
    {
      if (soilMoist == SoilMoistureType.Mesic || soilMoist == SoilMoistureType.Dry)
      {
        if (latitude > 59.5)
        {
          return 0.135 + 0.00699 * temp;
        }
        else
        {
          return -0.0176 + 0.0137 * longitude;
        }
      }
      else
      {
        return 0.558 - 0.00735 * latitude;

      }
    }

    /// <summary>
    /// The base version ignores soilMoist, and any species other than Pine gets the Spruce
    /// coefficient. getCoefAlfaW and getCoefAlfaF follow the same rule.
    /// </summary>
    protected virtual double getCoefAlfaN(SpeciesGroupCode species, SoilMoistureType soilMoist)
    {
      if (species == SpeciesGroupCode.Pine)
      {
        return _settings.AlfaN.Pine;
      }
      else
      {
        return _settings.AlfaN.Spruce;
      }
    }

    protected virtual double getCoefAlfaW(SpeciesGroupCode species, SoilMoistureType soilMoist)
    {
      if (species == SpeciesGroupCode.Pine)
      {
        return _settings.AlfaW.Pine;
      }
      else
      {
        return _settings.AlfaW.Spruce;
      }
    }
    protected virtual double getCoefAlfaF(SpeciesGroupCode species, SoilMoistureType soilMoist)
    {
      if (species == SpeciesGroupCode.Pine)
      {
        return _settings.AlfaF.Pine;
      }
      else
      {
        return _settings.AlfaF.Spruce;
      }
    }

    /// <summary>
    /// Receives the inclusive range to fill as first year, then last year: 0..numYears from
    /// initialize and oldLength..numYears from checkArraySize. Css and the rate properties are
    /// already set when it runs.
    /// </summary>
    protected abstract void initValueArrays(int numYears, int startYear, double Css, double[] C0,
                                               SpeciesCollection[] Gn, SpeciesCollection[] Gf, SpeciesCollection[] Gb, SpeciesCollection[] Gs);
#endregion
    private static double getU0(double temp)
    {
      return 0.0855 + 0.0157 * temp;
    }

    /// <summary>
    /// Grows the tables when the requested index is at or past the end. Example: with length 11
    /// (years 0..10), a request for 15 resizes to 16 and fills years 11..15 only, while a request
    /// of 10 or less does nothing.
    /// </summary>
    private void checkArraySize(int numYears)
    {
      if (numYears >= C0.Length)
      {
        var oldLength = C0.Length;
        // Array.Resize allocates new arrays and keeps existing entries, so earlier years are not
        // recomputed. Arrays returned by earlier Get calls keep their old length.
        Array.Resize(ref C0, numYears + 1);
        Array.Resize(ref Gn, numYears + 1);
        Array.Resize(ref Gb, numYears + 1);
        Array.Resize(ref Gs, numYears + 1);
        Array.Resize(ref Gf, numYears + 1);

        // New slots are null after resizing and need collections before initValueArrays writes
        // into them.
        for (int i = oldLength; i <= numYears; i++)
        {
          Gn[i] = new SpeciesCollection();
          Gb[i] = new SpeciesCollection();
          Gs[i] = new SpeciesCollection();
          Gf[i] = new SpeciesCollection();
        }

        initValueArrays(oldLength, numYears, _css, C0, Gn, Gf, Gb, Gs);
      }
    }

    /// <summary>
    /// Returns the internal array itself after ensuring that index numYears exists, and the other
    /// Get methods work the same way.
    /// </summary>
    public double[] GetC0(int numYears)
    {
      checkArraySize(numYears);

      return C0;
    }

    public SpeciesCollection[] GetGN(int numYears)
    {
      checkArraySize(numYears);

      return Gn;
    }

    public SpeciesCollection[] GetGB(int numYears)
    {
      checkArraySize(numYears);

      return Gb;
    }

    public SpeciesCollection[] GetGS(int numYears)
    {
      checkArraySize(numYears);

      return Gs;
    }

    public SpeciesCollection[] GetGF(int numYears)
    {
      checkArraySize(numYears);

      return Gf;
    }

    /// <summary>
    /// Both coarse tables use this formula. At i 0 both bracketed differences are 0 and the result
    /// is 1, and once i reaches tmax the last term is 0. z must differ from 1 and 2, because those
    /// values make a divisor zero.
    /// </summary>
    protected double CoarseDecomposition(int i, double alpha, int tmax, double z)
    {
      // Because it is a double, the divisions by tmax are floating-point.
      double startOfDecomposition = Math.Min(i, tmax);
      return 2 / (alpha * (1 - z) * tmax) *
             (Math.Pow(1 + alpha * i, 1 - z) - Math.Pow(1 + alpha * (i - startOfDecomposition), 1 - z) *
              (1 - startOfDecomposition / tmax)) +
             2 / (alpha * alpha * (1 - z) * (2 - z) * tmax * tmax) *
             (Math.Pow(1 + alpha * (i - startOfDecomposition), 2 - z) - Math.Pow(1 + alpha * i, 2 - z)) +
             Math.Pow(1 - startOfDecomposition / tmax, 2);
    }

#region ICloneable Members

    public abstract object Clone();

    /// <summary>
    /// Copies the decomposition arrays and coefficients into the given clone.
    /// </summary>
    protected void CloneVariables(DecompositionBase clone)
    {
      // Replaces the references that MemberwiseClone would share with the results of
      // CloneHelper.Clone.
      clone.C0 = CloneHelper.Clone(C0);
      clone.Gn = CloneHelper.Clone(Gn);
      clone.Gb = CloneHelper.Clone(Gb);
      clone.Gs = CloneHelper.Clone(Gs);
      clone.Gf = CloneHelper.Clone(Gf);
      clone.Gf = CloneHelper.Clone(Gf);

      clone._css = _css;
      clone._alfa0 = _alfa0;
      clone.AlfaN = CloneHelper.Clone(AlfaN);
      clone.AlfaW = CloneHelper.Clone(AlfaW);
      clone.AlfaF = CloneHelper.Clone(AlfaF);
    }
#endregion
  }
}
