/*
 * Fills the pine and spruce decomposition tables for an inclusive year range whenever the base
 * class asks, either at construction or when a later Get call needs more years. C0 comes from Css
 * and Alfa0, the two fine-litter tables from their own rates, and the two coarse tables from the
 * woody rate through CoarseDecomposition.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
  /// <summary>
  /// Decomposition functions for the soil carbon model.
  /// </summary>
  public class CarbonDecomposition : DecompositionBase
  {
    /// <summary>
    /// Leaves the tables unset, so initialize must run before any Get method.
    /// </summary>
    protected CarbonDecomposition(SoilModelControlTable settings) : base(settings)
    {
      // nothing to do
    }

    public CarbonDecomposition(SoilModelControlTable settings, PredictionUnit predictionUnit, Int32 numYears)
      : base(settings, predictionUnit, numYears)
    {
      // nothing to do
    }

    protected override void initValueArrays(int startYear, int numYears, double Css, double[] C0,
                                                SpeciesCollection[] Gn, SpeciesCollection[] Gf, SpeciesCollection[] Gb, SpeciesCollection[] Gs)
    {
      for (int i = startYear; i <= numYears; i++)
      {
        // At year 0 the power term is 1, so C0[0] equals Css.
        C0[i] = Css * Math.Pow(1 + Alfa0 * i, 1 - Z);
      }

      fineLitterCarbonDecomposition(Gn, startYear, numYears, AlfaN, Z);
      fineLitterCarbonDecomposition(Gf, startYear, numYears, AlfaF, Z);

      coarseDecomposition(Gb, startYear, numYears, AlfaW, TmaxB, Z);
      // Gb and Gs share AlfaW and differ only in their tmax.
      coarseDecomposition(Gs, startYear, numYears, AlfaW, TmaxS, Z);
    }

    private void fineLitterCarbonDecomposition(SpeciesCollection[] g, int startYear, int numYears, SpeciesCollection alfa, double z)
    {
      foreach (var species in ModelSpecies)
      {
        for (int t = startYear; t <= numYears; t++)
        {
          // Example: alfa 0.5, z 2 and t 2 give 1 / 4 = 0.25, and t 0 gives 1.
          g[t][species] = 1 / Math.Pow(1 + alfa[species] * t, z);
        }
      }
    }

    private void coarseDecomposition(SpeciesCollection[] g, int startYear, int numYears, SpeciesCollection alfa, int tmax, double z)
    {
      foreach (var species in ModelSpecies)
      {
        for (int i = startYear; i <= numYears; i++)
        {
          g[i][species] = CoarseDecomposition(i, alfa[species], tmax, z);
        }
      }

    }

    public override object Clone()
    {
      // MemberwiseClone leaves the clone sharing this instance's arrays, and CloneVariables then
      // reassigns them on the clone.
      var clone = (CarbonDecomposition)this.MemberwiseClone();
      CloneVariables(clone);
      return clone;
    }
  }
}
