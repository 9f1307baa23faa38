/*
 * Maps land-use codes between three enumerations with two switch-based extension methods: forest
 * stand codes become inventory categories, and inventory categories become reporting classes.
 * Neither method throws; null and unmatched values fall to fixed results. Passing the first
 * method's result to the second gives a stand code's reporting class, so a null stand code ends as
 * ForestProductive.
 */
using DotSpatial.Symbology;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.ComponentModel.Design;

namespace Teldevex.Heureka.DomainLayer.LandUse;

public static class LandUseCodeTranslator
{
    /// <summary>
    /// Null is replaced by NFILandUse.ProduktivSkogsmark before matching, so a missing category
    /// reports as ForestProductive, not NotReported.
    /// </summary>
    public static LandUseCode ToFAOLandUse(this NFILandUse? landUse)
    {
        switch (landUse ?? NFILandUse.ProduktivSkogsmark)
        {
            case NFILandUse.Obestamt:
                //Andel  forskningsmark = 2,7742379849335994E-05
                //Andel  obestämd = 0.00014943186931297588
                return LandUseCode.NotReported;

            case NFILandUse.ProduktivSkogsmark:
                //Andel  impediment mark som kan bli skog = 0.016045196409712903
                //Andel  produktiv skogsmark =0.65195412277629
                return LandUseCode.ForestProductive;

            case NFILandUse.Bete:
                //Andel  bete = 0.0057449086030117678
                return LandUseCode.Grassland;

            case NFILandUse.Aker:
                // Andel  åkermark = 0.068156760202950886
                //Andel  åkermark, trädor = 0.0018016765398820963
                return LandUseCode.Cropland;
            
            case NFILandUse.Myr:
                //Andel  impediment myr = 0.080781434850251833
                //Andel  impediment myrtaxerad = 0.00040005437214268362
                //Andel  impediment sank = 0.014811448724009005
                //Andel  impediment torvtäkt = 0.00026470370306683575
                return LandUseCode.Wetlands;

            // Berg has no statements of its own, because the comment below it is not a statement,
            // so it shares the Fjallbarrskog result.
            case NFILandUse.Berg:
                // Andel  impediment berg = 0.0093926324690208713
            case NFILandUse.Fjallbarrskog:
                return LandUseCode.ForestNonProductive;
            
            case NFILandUse.BebyggdMark:
                // Andel  bebyggd mark, skolskog = 2.1275051045733367E-05
                // Andel  bebyggd mark = 0.0044197512443817177
                return LandUseCode.Settlements;
            
            case NFILandUse.AnnanMark:
                //Andel  impediment industrimark = 0.00050969769889323706
                //Andel  annan mark = 0.0023226220401143785
                return LandUseCode.OtherLand;

            // Sotvatten and Saltvatten are stacked labels and both give NotReported, the same
            // result as the default.
            case NFILandUse.Sotvatten:
                //Andel  impediment bäckravin = 0.00032279350116409291
                //Andel  impediment vatten = 0.00031105237854189107
                //Andel  Hav = 0.00069169139272951796
                //Andel  sötvatten = 0.02013581749024144
                //Andel  hav = 0.0056139665343199967
                
            case NFILandUse.Saltvatten:
                return LandUseCode.NotReported;
            // Fjall, Vag, Kraftledning and Fridlyst stack onto the single return below, so all
            // four give OtherLand, as AnnanMark does.
            case NFILandUse.Fjall:
                //Andel  fjäll = 0.024317329770850268
                //Andel  fjäll bar = 0.0074925250334282871
                //Andel  fjällbjörk = 0.0010591356849986186
            case NFILandUse.Vag:
                // Andel  väg = 0.0036306550795441306
            case NFILandUse.Kraftledning:
                //Andel  kraftlinje = 0.0005506148233015386
            case NFILandUse.Fridlyst:
                //Andel  naturvård = 0.0071240967087009343
                return LandUseCode.OtherLand;

            // Any category with no label lands here, for example NFILandUse.Vatten, which
            // ToNFILandUse returns for E3_0.
            default: //"not reported"
                return LandUseCode.NotReported;

        }
    }

    /// <summary>
    /// Null has no case label, so it reaches the default, as does any value not listed.
    /// </summary>
    public static NFILandUse ToNFILandUse(this LandUseForestand?  landUse)
    {
        switch (landUse)
        {
            case LandUseForestand.E1:
                return NFILandUse.ProduktivSkogsmark;

            case LandUseForestand.E2_0:
                return NFILandUse.Obestamt;

            case LandUseForestand.E2_1:
                return NFILandUse.Myr;

            case LandUseForestand.E2_2:
                return NFILandUse.Berg;

            case LandUseForestand.E2_3:
                return NFILandUse.Fjallbarrskog;

            case LandUseForestand.E2_4:
                return NFILandUse.Fjall;

            case LandUseForestand.E3_0:
                return NFILandUse.Vatten;

            case LandUseForestand.E3_1:
                return NFILandUse.Sotvatten;

            case LandUseForestand.E3_2:
                return NFILandUse.Saltvatten;

            // Both E4 codes give Aker, so the mapping is many-to-one and cannot be reversed from
            // the result.
            case LandUseForestand.E4_0:
            case LandUseForestand.E4_1:
                return NFILandUse.Aker;

            case LandUseForestand.E4_2:
                return NFILandUse.Bete;

            case LandUseForestand.E5_0:
                return NFILandUse.AnnanMark;

            case LandUseForestand.E5_1:
                return NFILandUse.BebyggdMark;

            case LandUseForestand.E5_2:
                return NFILandUse.Vag;

            // E5_3 gives the same category as E5_0, so the two codes are indistinguishable after
            // translation.
            case LandUseForestand.E5_3:
                return NFILandUse.AnnanMark;

            case LandUseForestand.E5_4:
                return NFILandUse.Kraftledning;
                
            // Null and unlisted codes count as ProduktivSkogsmark, so an unknown stand code is
            // treated as productive forest, not left unreported.
            default:
                return NFILandUse.ProduktivSkogsmark;
        }
    }
}
