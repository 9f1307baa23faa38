using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
namespace Teldevex.Heureka.DomainLayer.Import.Xml
{
    /// <summary>
    /// Maps codes from the exchange standard to the planning system's categories. Most methods
    /// throw ArgumentOutOfRangeException for a code they do not list. SoilMoisture and
    /// SlopeDirection never throw: they fall back to a default value. Inside this class a method
    /// shares its name with the target enum, so the simple name means the method. That is why
    /// return values are qualified with CommonForestModels.
    /// </summary>
    public static class SisEnumConverter
    {
        /// <summary>
        /// Converts by member name, not by numeric value, so the two enums must keep matching
        /// names.
        /// </summary>
        public static MaturityClassRISType MaturityClass(Code_MaturityClass c)
        {
            // Enum.Parse is case-sensitive here. If a Code_MaturityClass member has no
            // MaturityClassSKSType member of the same name, it throws ArgumentException, so
            // renaming either enum breaks this.
            var converted = ((MaturityClassSKSType)Enum.Parse(typeof(MaturityClassSKSType), c.ToString()));
            return MaturityClassConverter.GetMaturityClassRISType(converted);
        }

        public static ManagementClassType ManagementClass(Code_ManagementClass c)
        {
            // Only these four codes are accepted. Any other value throws.
            switch (c)
            {
                case Code_ManagementClass.PG:
                    return ManagementClassType.betesfrielovskog;
                case Code_ManagementClass.PF_K:
                    return ManagementClassType.naturvardsskog;
                case Code_ManagementClass.NS:
                    return ManagementClassType.hansynsskog;
                case Code_ManagementClass.NO:
                    return ManagementClassType.normalskog;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static ClimateCode ClimateCode(Code_Climate c)
        {
            // alfy is the one climate code whose name does not exist in ClimateCode, so it is
            // mapped to FONA explicitly. Every other code must have a ClimateCode member of
            // exactly the same name, or Enum.Parse throws ArgumentException.
            return c == Code_Climate.alfy
                ? CommonForestModels.ClimateCode.FONA
                : (ClimateCode)Enum.Parse(typeof(ClimateCode), c.ToString());
        }

        public static SoilMoistureType SoilMoisture(Code_SoilMoisture c)
        {
            // Unlike its siblings, this method does not throw. Any code other than E1 to E5
            // becomes ospecificerad, so unexpected input passes silently.
            switch (c)
            {
                case Code_SoilMoisture.E1:
                    return SoilMoistureType.torr;
                case Code_SoilMoisture.E2:
                    return SoilMoistureType.frisk;
                case Code_SoilMoisture.E3:
                    return SoilMoistureType.fuktig;
                case Code_SoilMoisture.E4:
                    return SoilMoistureType.vat;
                case Code_SoilMoisture.E5:
                    return SoilMoistureType.blot;
                default:
                    return SoilMoistureType.ospecificerad;
            }
        }

        public static VegetationType VegetationType(Code_Vegetation c)
        {
            // Many-to-one mapping. For example, E1_0 and E1_1 both give grostWix, so the source
            // code cannot be recovered from the result.
            switch (c)
            {
                case Code_Vegetation.E1_0:
                case Code_Vegetation.E1_1:
                    return CommonForestModels.VegetationType.grostWix;
                case Code_Vegetation.E1_2:
                    return CommonForestModels.VegetationType.grostNyx;
                case Code_Vegetation.E1_3:
                    return CommonForestModels.VegetationType.grostUrt;
                case Code_Vegetation.E2_0:
                case Code_Vegetation.E2_1:
                    return CommonForestModels.VegetationType.bargrWix;
                case Code_Vegetation.E2_2:
                    return CommonForestModels.VegetationType.bargrNyx;
                case Code_Vegetation.E2_3:
                    return CommonForestModels.VegetationType.bargrUrt;
                case Code_Vegetation.E3_0:
                    return CommonForestModels.VegetationType.vagbr;
                case Code_Vegetation.E4_0:
                case Code_Vegetation.E4_1:
                    return CommonForestModels.VegetationType.stallkrWix;
                case Code_Vegetation.E4_2:
                    return CommonForestModels.VegetationType.stallkrNyx;
                case Code_Vegetation.E5_0:
                case Code_Vegetation.E5_1:
                    return CommonForestModels.VegetationType.storbrWix;
                case Code_Vegetation.E5_2:
                    return CommonForestModels.VegetationType.storbrNyx;
                case Code_Vegetation.E6_0:
                    return CommonForestModels.VegetationType.rished;
                case Code_Vegetation.E7_0:
                case Code_Vegetation.E7_1:
                    return CommonForestModels.VegetationType.ovrl_sakl_Wix;
                case Code_Vegetation.E7_2:
                    return CommonForestModels.VegetationType.ovrl_sakl_Nyx;
                case Code_Vegetation.E7_3:
                    return CommonForestModels.VegetationType.ovrl_sakl_Urt;
                case Code_Vegetation.E7_4:
                    return CommonForestModels.VegetationType.hojdris;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static GroundLayerType GroundLayer(Code_GroundLayer c)
        {
            // E1 to E6 are the only accepted codes. Anything else throws.
            switch (c)
            {
                case Code_GroundLayer.E1:
                    return GroundLayerType.inte_vald;
                case Code_GroundLayer.E2:
                    return GroundLayerType.blockrat;
                case Code_GroundLayer.E3:
                    return GroundLayerType.osprickigt;
                case Code_GroundLayer.E4:
                    return GroundLayerType.sprickigt;
                case Code_GroundLayer.E5:
                    return GroundLayerType.sparsam_IR_test;
                case Code_GroundLayer.E6:
                    return GroundLayerType.datasimulerat;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static SlopeDirection SlopeDirection(Code_SlopeDirection c)
        {
            // Only E12 yields flack. Every other value, including ones the enum does not define,
            // yields brant, and this never throws.
            return c == Code_SlopeDirection.E12 ? CommonForestModels.SlopeDirection.flack : CommonForestModels.SlopeDirection.brant;
        }

        public static SoilDepth SoilDepth(Code_SoilDepth c)
        {
            // E4 maps to osprickigt, which is not a depth step like E1 to E3.
            switch (c)
            {
                case Code_SoilDepth.E1:
                    return CommonForestModels.SoilDepth.daligt;
                case Code_SoilDepth.E2:
                    return CommonForestModels.SoilDepth.medel;
                case Code_SoilDepth.E3:
                    return CommonForestModels.SoilDepth.djupt;
                case Code_SoilDepth.E4:
                    return CommonForestModels.SoilDepth.osprickigt;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static SpeciesCode SpeciesCode(Code_Species c)
        {
            // Several source codes collapse onto one species. For example, E1_3_1 to E1_3_4 all
            // become douglas, so the mapping is not reversible.
            switch (c)
            {
                case Code_Species.E1_1_1:
                    return CommonForestModels.SpeciesCode.contortatall;
                case Code_Species.E1_1_2:
                    return CommonForestModels.SpeciesCode.svenskHybridlarkHellre_Lack;
                case Code_Species.E1_1_3:
                case Code_Species.E1_1_4:
                    return CommonForestModels.SpeciesCode.japanskLarkHellre_Lark;
                case Code_Species.E1_2_1:
                    return CommonForestModels.SpeciesCode.sitkagran;
                case Code_Species.E1_2_2:
                case Code_Species.E1_2_3:
                    return CommonForestModels.SpeciesCode.jattegran;
                case Code_Species.E1_3_1:
                case Code_Species.E1_3_2:
                case Code_Species.E1_3_3:
                case Code_Species.E1_3_4:
                    return CommonForestModels.SpeciesCode.douglas;
                case Code_Species.E1_4_1:
                case Code_Species.E1_5_1:
                case Code_Species.E1_6_1:
                    return CommonForestModels.SpeciesCode.korsnobb;
                case Code_Species.E1_6_2:
                    return CommonForestModels.SpeciesCode.vitbrostadEllerAmabilisgran;
                case Code_Species.E2_1_1:
                case Code_Species.E2_1_2:
                case Code_Species.E2_1_3:
                    return CommonForestModels.SpeciesCode.tallMedInvaxlad;
                case Code_Species.E2_2_1:
                    return CommonForestModels.SpeciesCode.tallUtanInvaxlad;
                case Code_Species.E2_3_1:
                    return CommonForestModels.SpeciesCode.lovtrad_UTAN_invaxlad;
                case Code_Species.E2_4_1:
                    return CommonForestModels.SpeciesCode.johannesnotsSplintlonn;
                case Code_Species.E2_5_1:
                case Code_Species.E2_5_2:
                    return CommonForestModels.SpeciesCode.gran_MED_invaxlad;
                case Code_Species.E2_6_1:
                case Code_Species.E2_6_2:
                    return CommonForestModels.SpeciesCode.gran_UTAN_invaxlad;
                case Code_Species.E2_7_1:
                case Code_Species.E2_7_2:
                case Code_Species.E2_7_3:
                    return CommonForestModels.SpeciesCode.hybridlarkSvenskt_Ursprung;
                case Code_Species.E2_8_1:
                case Code_Species.E2_8_2:
                    return CommonForestModels.SpeciesCode.hybridlarkJapanskt_Ursprung;
                case Code_Species.E2_8_3:
                    return CommonForestModels.SpeciesCode.jarvlaerk;
                case Code_Species.E2_9_1:
                    return CommonForestModels.SpeciesCode.brokbjork;
                case Code_Species.E2_9_2:
                    return CommonForestModels.SpeciesCode.glasbjork;
                case Code_Species.E2_10_1:
                    return CommonForestModels.SpeciesCode.ek;
                case Code_Species.E2_10_2:
                case Code_Species.E2_10_3:
                    return CommonForestModels.SpeciesCode.rodekAmerikanskEk;
                case Code_Species.E2_11_1:
                    return CommonForestModels.SpeciesCode.gronaHal;
                case Code_Species.E2_11_2:
                    return CommonForestModels.SpeciesCode.groketsbarrHal;
                case Code_Species.E2_12_1:
                    return CommonForestModels.SpeciesCode.odlad;
                case Code_Species.E2_12_2:
                    return CommonForestModels.SpeciesCode.popplar;
                case Code_Species.E2_12_3:
                    return CommonForestModels.SpeciesCode.svartpoppel;
                case Code_Species.E2_12_4:
                    return CommonForestModels.SpeciesCode.kallServicetrad;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static TreeLayerTypeCode TreeLayer(Code_TreeLayer c)
        {
            // All five overstorey variants collapse into over_stand, so the finer distinction is
            // lost after import.
            switch (c)
            {
                case Code_TreeLayer.produktionsskikt:
                    return TreeLayerTypeCode.produktionsskikt;
                case Code_TreeLayer.frotrad:
                case Code_TreeLayer.overstandare_ospecificerat:
                case Code_TreeLayer.skarmstallning:
                case Code_TreeLayer.hogskarm:
                case Code_TreeLayer.lagskarm:
                    return TreeLayerTypeCode.over_stand;
                case Code_TreeLayer.underskikt:
                    return TreeLayerTypeCode.understand;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

        public static SurfaceType Surface(Code_SurfaceStructure c)
        {
            // E3 maps to ospecificerad. Undefined codes still throw instead of taking that value.
            switch (c)
            {
                case Code_SurfaceStructure.E1:
                    return CommonForestModels.SurfaceType.slatad_horisont;
                case Code_SurfaceStructure.E2:
                    return CommonForestModels.SurfaceType.ejSlatad_horisont;
                case Code_SurfaceStructure.E3:
                    return CommonForestModels.SurfaceType.ospecificerad;
                case Code_SurfaceStructure.E4:
                    return CommonForestModels.SurfaceType.spot;
                case Code_SurfaceStructure.E5:
                    return CommonForestModels.SurfaceType.planterad;
                default:
                    throw new ArgumentOutOfRangeException("c");
            }
        }

    }
}
