/*
 * Picks a basal area calculator for the Hugin thinning model and gets back target basal areas
 * before and after thinning. There is one calculator per species group, plus mixed calculators for
 * conifer and default stands. Each species-level calculator evaluates a linear equation in site
 * index and dominant height for every coefficient set of its configuration and keeps the smallest
 * result. The mixed calculators build species-level calculators and weight their results by
 * species proportions. Dominant height, site indices and proportions come from the base class, and
 * the three overrides combine them with the coefficient tables in the settings.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
  /// <summary>
  /// Hugin model for calculating thinning intensity.
  /// </summary>
  public class HuginThinningGuide : BasalAreaThinningGuideBase
  {
    /// <summary>
    /// Passes only the minimum diameter and settings to the base; the constructor below also passes
    /// a treatment unit and dominant height.
    /// </summary>
    internal HuginThinningGuide(double minThinningDiameter, TreatmentModelControlTable settings)
      : base(minThinningDiameter, settings)
    {

    }

    /// <summary>
    /// Determine thinning intensity according to Hugin thinning model.
    /// </summary>
    /// <param name="treatmentUnit"></param>
    /// <param name="domHeight"></param>
    /// <param name="minThinningDiameter"></param>
    /// <param name="settings"></param>
    public HuginThinningGuide(TreatmentUnit treatmentUnit, double domHeight, double minThinningDiameter, TreatmentModelControlTable settings)
      : base(treatmentUnit, domHeight, minThinningDiameter, settings)
    {
    }

    /// <summary>
    /// Get a calculator for the species group.
    /// </summary>
    /// <param name="speciesGroup"></param>
    /// <returns></returns>
    protected override IBasalAreaCalculator GetBasalAreaCalculator(SpeciesGroupCode speciesGroup)
    {
      // Pine and larch share the pine coefficients, and only spruce uses the spruce site index.
      // Every other group uses the pine site index with its own coefficients. Any group not listed
      // throws ArgumentOutOfRangeException.
      switch (speciesGroup)
      {
        case SpeciesGroupCode.Pine:
        case SpeciesGroupCode.Larch:
          return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficients.Pine);
        case SpeciesGroupCode.Spruce:
          return new BasalAreaCalculator(DomHeight, SiteIndexSpruce, Settings.ThinningGuideCoefficients.Spruce);
        case SpeciesGroupCode.Oak:
          return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficients.Oak);
        case SpeciesGroupCode.Beech:
          return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficients.Beech);
        case SpeciesGroupCode.Contorta:
          return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficients.Contorta);
        case SpeciesGroupCode.OtherBroadleaf:
          return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficients.Deciduous);
        default:
          throw new ArgumentOutOfRangeException("speciesGroup");
      }
    }

    /// <summary>
    /// Gets a calculator for coniferous site.
    /// </summary>
    /// <returns></returns>
    protected override IBasalAreaCalculator GetConiferBasalAreaCalculator()
    {
      // Divides the spruce share and the pine-plus-contorta share by the conifer share so both
      // weights refer to conifers only; for example spruce 0.6, pine 0.15, contorta 0.05 and
      // conifer 0.8 give weights 0.75 and 0.25.
      return new ConiferCalculator(DomHeight, SiteIndexPine, SiteIndexSpruce, ProportionSpruce / ProportionConifer,
                                   (ProportionPine + ProportionContorta) / ProportionConifer, Settings.ThinningGuideCoefficients);
    }

    /// <summary>
    /// Get calculator for sites where none of the above cases apply.
    /// </summary>
    /// <returns></returns>
    protected override IBasalAreaCalculator GetDefaultBasalAreaCalculator()
    {
      // Unlike the conifer case, the raw stand proportions are passed without normalising, so the
      // weighted result scales with how much of the stand spruce, pine, contorta and deciduous
      // cover.
      return new DefaultCalculator(DomHeight, SiteIndexPine, SiteIndexSpruce, ProportionSpruce, ProportionPine + ProportionContorta,
                                   ProportionDeciduous, Settings.ThinningGuideCoefficients);
    }

    /// <summary>
    /// Evaluates one species configuration: each property runs the equation for every coefficient
    /// set in its list and returns the minimum, so the most restrictive set decides.
    /// </summary>
    private class BasalAreaCalculator : IBasalAreaCalculator
    {
      readonly HuginThinningGuideSpeciesConfiguration _basalAreaSettings;
      readonly double _domHeight;
      readonly double _siteIndex;

      internal BasalAreaCalculator(double domHeight, double siteIndex, HuginThinningGuideSpeciesConfiguration settings)
      {
        _domHeight = domHeight;
        _siteIndex = siteIndex;
        _basalAreaSettings = settings;

      }

      /// <summary>
      /// With two sets giving 47 and 40 the result is 40; an empty list leaves double.MaxValue.
      /// </summary>
      private double calculateBasalArea(IEnumerable<HuginThinningGuideCoefficients> basalAreaSettings)
      {
        double result = double.MaxValue;
        foreach (var basalAreaSetting in basalAreaSettings)
        {

          var basalArea = calculateBasalArea(basalAreaSetting.CSiteIndex, basalAreaSetting.CDominantHeight, basalAreaSetting.Constant);
          result = Math.Min(result, basalArea);
        }
        return result;
      }

      /// <summary>
      /// Dominant height is multiplied by 10 before its coefficient is applied; for example coa
      /// 0.5, site index 24, cob 0.3, height 15 and coc -10 give 12 + 45 - 10 = 47.
      /// </summary>
      private double calculateBasalArea(double coa, double cob, double coc)
      {
        return (coa * _siteIndex) + (cob * 10.0 * _domHeight) + coc;
      }

      /// <summary>
      /// Recomputed on every read; nothing is cached.
      /// </summary>
      public double BasalAreaBefore
      {
        get { return calculateBasalArea(_basalAreaSettings.CoefficientsBefore); }
      }

      public double BasalAreaAfter
      {
        get { return calculateBasalArea(_basalAreaSettings.CoefficientsAfter); }
      }
    }


    /// <summary>
    /// Blends pine and spruce results linearly; the pine calculator also stands in for contorta,
    /// since the pine weight covers both.
    /// </summary>
    private class ConiferCalculator : IBasalAreaCalculator
    {
      readonly BasalAreaCalculator _spruceCalculator;
      readonly BasalAreaCalculator _pineCalculator;
      readonly double _allPinePConiferP;
      readonly double _sprucePConfierP;

      internal ConiferCalculator(double domHeight, double siteIndexPine, double siteIndexSpruce, double sprucePConfierP, double allPinePConiferP, TreatmentModelControlTable.HuginThinningGuideSettings settings)
      {
        _spruceCalculator = new BasalAreaCalculator(domHeight, siteIndexSpruce, settings.Spruce);
        _pineCalculator = new BasalAreaCalculator(domHeight, siteIndexPine, settings.Pine);
        _sprucePConfierP = sprucePConfierP;
        _allPinePConiferP = allPinePConiferP;
      }

      /// <summary>
      /// Example: weights 0.25 and 0.75 with pine 20 and spruce 28 give 5 + 21 = 26.
      /// </summary>
      public double BasalAreaBefore
      {
        get { return _allPinePConiferP * _pineCalculator.BasalAreaBefore + _sprucePConfierP * _spruceCalculator.BasalAreaBefore; }
      }

      public double BasalAreaAfter
      {
        get { return _allPinePConiferP * _pineCalculator.BasalAreaAfter + _sprucePConfierP * _spruceCalculator.BasalAreaAfter; }
      }
    }

    /// <summary>
    /// Weighted sum of pine, spruce and deciduous calculators; the deciduous one uses the pine site
    /// index with the Deciduous coefficients, as OtherBroadleaf does in the species switch.
    /// </summary>
    private class DefaultCalculator : IBasalAreaCalculator
    {
      readonly BasalAreaCalculator _spruceCalculator;
      readonly BasalAreaCalculator _pineCalculator;
      readonly BasalAreaCalculator _deciduousCalculator;
      readonly double _pineP;
      readonly double _spruceP;
      readonly double _deciduousP;

      internal DefaultCalculator(double domHeight, double siteIndexPine, double siteIndexSpruce, double spruceP, double pineP, double deciduousP,
        TreatmentModelControlTable.HuginThinningGuideSettings settings)
      {
        _spruceCalculator = new BasalAreaCalculator(domHeight, siteIndexSpruce, settings.Spruce);
        _pineCalculator = new BasalAreaCalculator(domHeight, siteIndexPine, settings.Pine);
        _deciduousCalculator = new BasalAreaCalculator(domHeight, siteIndexPine, settings.Deciduous);
        _pineP = pineP;
        _spruceP = spruceP;
        _deciduousP = deciduousP;
      }

      public double BasalAreaBefore
      {
        get
        {
          return _pineP * _pineCalculator.BasalAreaBefore + _spruceP * _spruceCalculator.BasalAreaBefore +
                 _deciduousP * _deciduousCalculator.BasalAreaBefore;
        }
      }

      public double BasalAreaAfter
      {
        get
        { 
          return _pineP * _pineCalculator.BasalAreaAfter + _spruceP * _spruceCalculator.BasalAreaAfter +
                 _deciduousP * _deciduousCalculator.BasalAreaAfter;
        }
      }
    }
  }
}
