/*
 * Converts imported code values into the matching CommonForestModels enum values, with one
 * stateless static method per kind of code, so calls are independent and can come in any order.
 * Most methods use a switch and throw ArgumentOutOfRangeException for any value they do not list.
 * SoilMoisture and SlopeDirection instead fall back to a default value. MaturityClass and
 * ClimateCode match members by name through Enum.Parse. Several switches map many codes onto one
 * target, so a converted value does not always identify its source code.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
namespace Teldevex.Heureka.DomainLayer.Import.Xml
{
    public static class SisEnumConverter
    {
        /// <summary>
        /// Conversion goes through the SKS enum by member name. c.ToString() must name a member of
        /// MaturityClassSKSType, or Enum.Parse throws ArgumentException. A value of c that its enum
        /// does not define prints as digits, and Enum.Parse accepts numeric strings, so that value
        /// passes on as the same number instead of throwing. The SKS value is then handed to
        /// MaturityClassConverter, which produces the RIS value returned.
        /// </summary>
        public static MaturityClassRISType MaturityClass(Code_MaturityClass c)
        {
            var converted = ((MaturityClassSKSType)Enum.Parse(typeof(MaturityClassSKSType), c.ToString()));
            return MaturityClassConverter.GetMaturityClassRISType(converted, null);
        }

        /// <summary>
        /// PF_K becomes PF, while PG, NS and NO keep their names; any other value, including an
        /// undefined number, throws ArgumentOutOfRangeException.
        /// </summary>
        public static CommonForestModels.ManagementClassType ManagementClass(Code_ManagementClass c)
        {
            switch (c)
            {
                case Code_ManagementClass.PG:
                    return CommonForestModels.ManagementClassType.PG;
                case Code_ManagementClass.PF_K:
                    return CommonForestModels.ManagementClassType.PF;
                case Code_ManagementClass.NS:
                    return CommonForestModels.ManagementClassType.NS;
                case Code_ManagementClass.NO:
                    return CommonForestModels.ManagementClassType.NO;
                default:
                    // Because the default throws, a member added to Code_ManagementClass without a
                    // case here fails only at run time, when it is converted, not at compile time.
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        /// <summary>
        /// As in MaturityClass, an undefined numeric value of c reaches Enum.Parse as digits and
        /// comes back as the same number cast to ClimateCode, rather than throwing.
        /// </summary>
        public static ClimateCode ClimateCode(Code_Climate c)
        {
            // alfy is the one climate code whose name does not exist in ClimateCode, so it is
            // mapped to Other (the default code) explicitly. Every other code must have a ClimateCode member of
            // exactly the same name, or Enum.Parse throws ArgumentException.
            return c == Code_Climate.alfy
                ? CommonForestModels.ClimateCode.Other
                : (ClimateCode)Enum.Parse(typeof(ClimateCode), c.ToString());
        }

        public static SoilMoistureType SoilMoisture(Code_SoilMoisture c)
        {
            // Unlike its siblings, this method does not throw. Any code other than E1 to E5
            // becomes Unknown, so unexpected input passes silently.
            switch (c)
            {
                // E1 to E5 map one-to-one, in order from Dry to Wet, so each of these results
                // identifies its source code.
                case Code_SoilMoisture.E1:
                    return SoilMoistureType.Dry;
                case Code_SoilMoisture.E2:
                    return SoilMoistureType.Mesic;
                case Code_SoilMoisture.E3:
                    return SoilMoistureType.MesicMoist;
                case Code_SoilMoisture.E4:
                    return SoilMoistureType.Moist;
                case Code_SoilMoisture.E5:
                    return SoilMoistureType.Wet;
                default:
                    return SoilMoistureType.Unknown;
            }
        }

        public static VegetationType VegetationType(Code_Vegetation c)
        {
            // Many-to-one mapping. For example, E1_0 and E1_1 both give HerbHigh, so the source
            // code cannot be recovered from the result.
            switch (c)
            {
                case Code_Vegetation.E1_0:
                case Code_Vegetation.E1_1:
                    // The CommonForestModels prefix is required on these member accesses because,
                    // inside this class, the bare name VegetationType refers to this method and
                    // not to the enum. The same holds in the other methods named after their
                    // result type.
                    return CommonForestModels.VegetationType.HerbHigh;
                case Code_Vegetation.E1_2:
                    return CommonForestModels.VegetationType.HerbHighBilberry;
                case Code_Vegetation.E1_3:
                    return CommonForestModels.VegetationType.HerbHighCowberry;
                case Code_Vegetation.E2_0:
                case Code_Vegetation.E2_1:
                    return CommonForestModels.VegetationType.HerbLow;
                case Code_Vegetation.E2_2:
                    return CommonForestModels.VegetationType.HerbLowBilberry;
                case Code_Vegetation.E2_3:
                    return CommonForestModels.VegetationType.HerbLowCowberry;
                case Code_Vegetation.E3_0:
                    // E3_0 and E6_0 are the only codes listed under E3 and E6; anything this
                    // switch does not list reaches the default and throws.
                    return CommonForestModels.VegetationType.NoVegetation;
                case Code_Vegetation.E4_0:
                case Code_Vegetation.E4_1:
                    return CommonForestModels.VegetationType.GrassBroad;
                case Code_Vegetation.E4_2:
                    return CommonForestModels.VegetationType.GrassThin;
                case Code_Vegetation.E5_0:
                case Code_Vegetation.E5_1:
                    return CommonForestModels.VegetationType.SedgeHigh;
                case Code_Vegetation.E5_2:
                    return CommonForestModels.VegetationType.SedgeLow;
                case Code_Vegetation.E6_0:
                    return CommonForestModels.VegetationType.Horsetail;
                case Code_Vegetation.E7_0:
                case Code_Vegetation.E7_1:
                    return CommonForestModels.VegetationType.Bilberry;
                case Code_Vegetation.E7_2:
                    return CommonForestModels.VegetationType.Lingonberry;
                case Code_Vegetation.E7_3:
                    return CommonForestModels.VegetationType.Crowberry;
                case Code_Vegetation.E7_4:
                    return CommonForestModels.VegetationType.Shrub;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static GroundLayerType GroundLayer(Code_GroundLayer c)
        {
            switch (c)
            {
                // E1 to E6 map one-to-one, so each result identifies its source code; any other
                // value throws ArgumentOutOfRangeException.
                case Code_GroundLayer.E1:
                    return GroundLayerType.Lichen;
                case Code_GroundLayer.E2:
                    return GroundLayerType.LichenRichBogMoss;
                case Code_GroundLayer.E3:
                    return GroundLayerType.LichenRich;
                case Code_GroundLayer.E4:
                    return GroundLayerType.BogMoss;
                case Code_GroundLayer.E5:
                    return GroundLayerType.SwampMoss;
                case Code_GroundLayer.E6:
                    return GroundLayerType.FreshMoss;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static SlopeDirection SlopeDirection(Code_SlopeDirection c)
        {
            // Only E12 (north-east) yields NorthEast. Every other value, including ones the enum does
            // not define, yields Other, and this never throws.
            return c == Code_SlopeDirection.E12 ? CommonForestModels.SlopeDirection.NorthEast : CommonForestModels.SlopeDirection.Other;
        }

        public static LandUseForestand LandUse(Code_LandUseTrad c)
        {
            // Every kind of forest the traditional code names (conifer, broadleaf, mixed, clear-cut)
            // is productive forest land; the others are impediment, infield and other land.
            switch (c)
            {
                case Code_LandUseTrad.barr:
                case Code_LandUseTrad.lov:
                case Code_LandUseTrad.bland:
                case Code_LandUseTrad.kal:
                    // The four forest codes collapse into the plain E1 value, so which of them was
                    // given is lost, while impediment, inago and ovrig each get their own _0
                    // subvalue.
                    return LandUseForestand.E1;
                case Code_LandUseTrad.impediment:
                    return LandUseForestand.E2_0;
                case Code_LandUseTrad.inago:
                    return LandUseForestand.E4_0;
                case Code_LandUseTrad.ovrig:
                    return LandUseForestand.E5_0;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static SoilDepth SoilDepth(Code_SoilDepth c)
        {
            // E4 maps to Varied, which is not a depth step like E1 to E3.
            switch (c)
            {
                // E1 to E3 run from Deep to Shallow; any value not listed here throws
                // ArgumentOutOfRangeException.
                case Code_SoilDepth.E1:
                    return CommonForestModels.SoilDepth.Deep;
                case Code_SoilDepth.E2:
                    return CommonForestModels.SoilDepth.RatherShallow;
                case Code_SoilDepth.E3:
                    return CommonForestModels.SoilDepth.Shallow;
                case Code_SoilDepth.E4:
                    return CommonForestModels.SoilDepth.Varied;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static SpeciesCode SpeciesCode(Code_Species c)
        {
            // Several source codes collapse onto one species. For example, E1_3_1 to E1_3_4 all
            // become OtherConifer (douglas fir), so the mapping is not reversible.
            switch (c)
            {
                case Code_Species.E1_1_1:
                    return CommonForestModels.SpeciesCode.PinusContorta;
                case Code_Species.E1_1_2:
                    return CommonForestModels.SpeciesCode.LarixSibirica;
                // E1_1_2 is listed apart from E1_1_3 and E1_1_4 but returns the same
                // LarixSibirica, so all three give one result. The same happens across E2_5 and
                // E2_6 (PiceaAbies), E2_7 and E2_8 (LarixSibirica) and the E2_10 codes (Querqus).
                // Merging such adjacent case groups would not change behaviour.
                case Code_Species.E1_1_3:
                case Code_Species.E1_1_4:
                    return CommonForestModels.SpeciesCode.LarixSibirica;
                case Code_Species.E1_2_1:
                    return CommonForestModels.SpeciesCode.PiceaOther;
                case Code_Species.E1_2_2:
                case Code_Species.E1_2_3:
                    return CommonForestModels.SpeciesCode.Abies;
                case Code_Species.E1_3_1:
                case Code_Species.E1_3_2:
                case Code_Species.E1_3_3:
                case Code_Species.E1_3_4:
                    return CommonForestModels.SpeciesCode.OtherConifer;
                case Code_Species.E1_4_1:
                case Code_Species.E1_5_1:
                case Code_Species.E1_6_1:
                    return CommonForestModels.SpeciesCode.OtherConifer;
                // E1_6_2 differs from E1_6_1, which gives OtherConifer; instead it gives Abies,
                // the same result as E1_2_2 and E1_2_3.
                case Code_Species.E1_6_2:
                    return CommonForestModels.SpeciesCode.Abies;
                case Code_Species.E2_1_1:
                case Code_Species.E2_1_2:
                case Code_Species.E2_1_3:
                    return CommonForestModels.SpeciesCode.PinusSylvestris;
                case Code_Species.E2_2_1:
                    return CommonForestModels.SpeciesCode.PinusSylvestris;
                case Code_Species.E2_3_1:
                    return CommonForestModels.SpeciesCode.OtherBroadleaf;
                case Code_Species.E2_4_1:
                    return CommonForestModels.SpeciesCode.AcerPlatanoides;
                case Code_Species.E2_5_1:
                case Code_Species.E2_5_2:
                    return CommonForestModels.SpeciesCode.PiceaAbies;
                case Code_Species.E2_6_1:
                case Code_Species.E2_6_2:
                    return CommonForestModels.SpeciesCode.PiceaAbies;
                case Code_Species.E2_7_1:
                case Code_Species.E2_7_2:
                case Code_Species.E2_7_3:
                    return CommonForestModels.SpeciesCode.LarixSibirica;
                case Code_Species.E2_8_1:
                case Code_Species.E2_8_2:
                    return CommonForestModels.SpeciesCode.LarixSibirica;
                case Code_Species.E2_8_3:
                    return CommonForestModels.SpeciesCode.LarixSibirica;
                // E2_9 and E2_11 are split by their last digit, with _1 and _2 giving different
                // Betula and Alnus species respectively.
                case Code_Species.E2_9_1:
                    return CommonForestModels.SpeciesCode.BetulaPendula;
                case Code_Species.E2_9_2:
                    return CommonForestModels.SpeciesCode.BetulaPubescens;
                case Code_Species.E2_10_1:
                    return CommonForestModels.SpeciesCode.Querqus;
                case Code_Species.E2_10_2:
                case Code_Species.E2_10_3:
                    return CommonForestModels.SpeciesCode.Querqus;
                case Code_Species.E2_11_1:
                    return CommonForestModels.SpeciesCode.AlnusGlutinosa;
                case Code_Species.E2_11_2:
                    return CommonForestModels.SpeciesCode.AlnusIncana;
                // Within E2_12, the first three codes give PopulusTremula and only E2_12_4 gives
                // SorbusAria, so E2_12 does not map to a single species.
                case Code_Species.E2_12_1:
                    return CommonForestModels.SpeciesCode.PopulusTremula;
                case Code_Species.E2_12_2:
                    return CommonForestModels.SpeciesCode.PopulusTremula;
                case Code_Species.E2_12_3:
                    return CommonForestModels.SpeciesCode.PopulusTremula;
                case Code_Species.E2_12_4:
                    return CommonForestModels.SpeciesCode.SorbusAria;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static TreeLayerTypeCode TreeLayer(Code_TreeLayer c)
        {
            // All five overstorey variants collapse into OverstoreyLayer, so the finer distinction is
            // lost after import.
            switch (c)
            {
                // produktionsskikt is the only value that gives MainLayerOrOneLayer, and
                // underskikt the only one that gives OtherLowerLayer.
                case Code_TreeLayer.produktionsskikt:
                    return TreeLayerTypeCode.MainLayerOrOneLayer;
                case Code_TreeLayer.frotrad:
                case Code_TreeLayer.overstandare_ospecificerat:
                case Code_TreeLayer.skarmstallning:
                case Code_TreeLayer.hogskarm:
                case Code_TreeLayer.lagskarm:
                    return TreeLayerTypeCode.OverstoreyLayer;
                case Code_TreeLayer.underskikt:
                    return TreeLayerTypeCode.OtherLowerLayer;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static SurfaceType Surface(Code_SurfaceStructure c)
        {
            // E3 maps to ScatteredBoulders. Undefined codes still throw instead of taking that value.
            switch (c)
            {
                // E1 to E5 map one-to-one, from NoSurfaceBoulders up to LargeBoulders.
                case Code_SurfaceStructure.E1:
                    return CommonForestModels.SurfaceType.NoSurfaceBoulders;
                case Code_SurfaceStructure.E2:
                    return CommonForestModels.SurfaceType.FewBoulders;
                case Code_SurfaceStructure.E3:
                    return CommonForestModels.SurfaceType.ScatteredBoulders;
                case Code_SurfaceStructure.E4:
                    return CommonForestModels.SurfaceType.FrequentBoulders;
                case Code_SurfaceStructure.E5:
                    return CommonForestModels.SurfaceType.LargeBoulders;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

    }
}
