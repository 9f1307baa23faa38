using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
  /// <summary>
  /// Offers functionalities to convert diameter to basal are and the oposite.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The conversion is always dependent on a growth and therefor always outputs the growth.
  /// e.g. diameter to basal area - output will be the basal area growth
  /// </para>
  /// </remarks>
  public sealed class GrowthConverter
  {
    #region Constructors
    private GrowthConverter()
    { }
    #endregion

    #region Methods
    /// <summary>
    /// Calculates the diameter growth from the diameter and the basal area growth.
    /// </summary>
    /// <param name="diameter">The diameter of the tree (in cm).</param>
    /// <param name="basalAreaGrowth">The basal area growth of the tree.</param>
    public static double BasalAreaToDiameter(double diameter, double basalAreaGrowth)
    {
      // The new basal area equals the old basal area plus the growth. Solving for the new diameter
      // and subtracting the old one gives the diameter growth. Example: d = 10 and growth 0.7854 *
      // 21 give sqrt(21 + 100) - 10 = 1.
      return (Math.Sqrt(basalAreaGrowth * 4.0 / Math.PI + Math.Pow(diameter, 2)) - diameter);
    }
    /// <summary>
    /// Calculates the diameter growth from the diameter and the basal area growth.
    /// </summary>
    /// <param name="diameter">The diameter of the tree (in cm).</param>
    /// <param name="basalAreaGrowth">The basal area growth of the tree.</param>
    public static float BasalAreaToDiameter(float diameter, double basalAreaGrowth)
    {
      return (float)GrowthConverter.BasalAreaToDiameter((double)diameter, basalAreaGrowth);
    }
    /// <summary>
    /// Calculates the diameter growth from the diameter and the basal area growth.
    /// </summary>
    /// <param name="diameter">The diameter of the tree (in cm).</param>
    /// <param name="basalAreaGrowth">The basal area growth of the tree.</param>
    public static float BasalAreaToDiameter(float diameter, float basalAreaGrowth)
    {
      return (float)GrowthConverter.BasalAreaToDiameter((double)diameter, (double)basalAreaGrowth);
    }
    
    /// <summary>
    /// Calculates the basal area growth of a tree from the diameter and the diameter growth.
    /// </summary>
    /// <param name="diameter">The diameter of the tree (in cm).</param>
    /// <param name="diameterGrowth">The diameter growth of the tree.</param>
    public static double DiameterToBasalArea(double diameter, double diameterGrowth)
    {
      // Difference of the two circle areas. Example: d = 10 and growth 1 give pi / 4 * (121 -
      // 100), about 16.49.
      return Math.PI / 4.0 * (Math.Pow(diameter + diameterGrowth, 2) - Math.Pow(diameter, 2));



    }

    #endregion
  }
}
