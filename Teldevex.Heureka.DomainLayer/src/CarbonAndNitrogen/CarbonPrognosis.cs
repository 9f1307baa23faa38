using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
  /// <summary>
  /// Contains functions for calculating carbon sum, denoted Q in report
  /// HeurekaReportR8.pdf
  /// </summary>
  public static class CarbonPrognosis
  {
    private const double litC = 0.5;

    /// <summary>
    /// Gets the remaining carbon from the given litters using the decomposition functions.
    /// </summary>
    /// <param name="decomposition">Decomposition </param>
    /// <param name="litters">List of litters.</param>
    /// <param name="period">The number of periods that the litters must cover.</param>
    /// <param name="numYears">Number of years in carbon balance to consider.</param>
    /// <param name="spinUpYears">Number of spin-up years; when non-zero, fewer litters than periods are accepted.</param>
    /// <returns>Carbon content at the final year, which is numYears-1 after start.</returns>
    public static double GetTotal(DecompositionBase decomposition, List<Litter> litters, int period, int numYears, int spinUpYears = 0)
    {
      // With no spin-up, there must be at least one litter for each period. With spin-up, fewer
      // litters are accepted.
      if (litters.Count < period && spinUpYears==0)
      {
        throw new ArgumentException("Too few litter values provided for the given period");
      }

      if (!litters.Any())
      {
        return 0;
      }

      // Tables are requested up to index numYears - 1, the age of the first yearly litter entry.
      var Gn = decomposition.GetGN(numYears - 1);
      var Gb = decomposition.GetGB(numYears - 1);
      var Gs = decomposition.GetGS(numYears - 1);
      var Gf = decomposition.GetGF(numYears - 1);

      double total = 0;
      // The count of yearly entries already summed, across all litters in list order.
      int numYearsRechecked = 0;

      foreach (var litter in litters)
      {
        for (int i = 0; i < litter.LitterAmount[Litter.LitterGroup.Ln].Length; i++)
        {
          // The first entry has decayed for numYears - 1 years and each later entry for one year
          // less. The list must therefore run from oldest to newest.
          var yearsPassed = numYears - numYearsRechecked - 1;
          // Lc is weighted by the stem table and Lm by the branch table. Every litter amount is
          // scaled by litC.
          total += litC * Litter.ModelSpecies.Sum(s => 
            Gn[yearsPassed][s] * litter.LitterAmount[Litter.LitterGroup.Ln][i][s] +
            Gb[yearsPassed][s] * litter.LitterAmount[Litter.LitterGroup.Lb][i][s] +
            Gs[yearsPassed][s] * litter.LitterAmount[Litter.LitterGroup.Ls][i][s] +
            Gs[yearsPassed][s] * litter.LitterAmount[Litter.LitterGroup.Lc][i][s] +
            Gb[yearsPassed][s] * litter.LitterAmount[Litter.LitterGroup.Lm][i][s] +
            Gf[yearsPassed][s] * litter.LitterAmount[Litter.LitterGroup.Lf][i][s]);

          numYearsRechecked++;
        }
      }

      return total;
    }
  }
}
