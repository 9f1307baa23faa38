/*
 * Holds one tree parsed from a tree line and maps the file's tree type to an external tree type
 * code. ConvertTreeType must run after InputSpeciesCode is set. Under the Fmpp species definition,
 * a species mapped to null makes the tree standing dead wood with raw decay, whatever its type.
 * Otherwise the switch on the tree type sets TypeCode and, for the three dead types, IsDead,
 * position and decay class.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    public class IpakTree
    {
        public int InputSpeciesCode
        {
            get; 
            set;
        }
        public SpeciesCode SpeciesCode
        {
            get; 
            set;
        }
        public Guid ReferenceUnitGUID
        {
            get;
            set;
        }
        public int TypeCode
        {
            get;
            set;
        }
        public double Diameter
        {
            get;
            set;
        }
        public int Stems
        {
            get;
            set;
        }
        public int GPSEast
        {
            get;
            set;
        }
        public int GPSNorth
        {
            get;
            set;
        }
        public int Height
        {
            get;
            set;
        }
        public int OriginalId
        {
            get;
            set;
        }
        public int Age
        {
            get;
            set;
        }

        public bool IsDead
        {
            get;
            set;
        }

        /// <summary>
        /// These stay null for living trees; only ConvertTreeType sets them, together with IsDead.
        /// </summary>
        public DeadWoodPositionType? DeadTreePosition = null;
        public DecayClassType? DecayClass = null;

        //MAP FROM IPAK TreeType TO HEUREKA TreeType
        public void ConvertTreeType(int ipakTreeType, FMPPImportConfigParameters config)
        {
            if (config.SpeciesDef == FMPPSpeciesCodeDefinition.Fmpp)
            {
                if (!config.SpeciesMap.ContainsKey(InputSpeciesCode))
                {
                    System.Console.WriteLine();
                }

                // A species code missing from the map is converted by its tree type below.
                if (config.SpeciesMap.ContainsKey(InputSpeciesCode) && config.SpeciesMap[InputSpeciesCode] == null)
                {
                    DeadTreePosition = DeadWoodPositionType.Standing;
                    IsDead = true;
                    DecayClass = DecayClassType.Raw;
                    TypeCode = (int) ExternalTreeType.Dead;
                    return;
                } 
            }

            ExternalTreeType externalTreeSampleType;
            switch (ipakTreeType)
            {
                case (int)IpakTreeType.Default:
                    externalTreeSampleType = ExternalTreeType.OrdinaryTree;
                    break;
                case (int)IpakTreeType.RegenTree:
                    externalTreeSampleType = ExternalTreeType.MainSapling;
                    break;
                case (int)IpakTreeType.Overstory:
                    externalTreeSampleType = ExternalTreeType.OverstoreyTree;
                    break;
                case (int)IpakTreeType.StandingDead:
                    externalTreeSampleType = ExternalTreeType.Dead;
                    IsDead = true;
                    DeadTreePosition = DeadWoodPositionType.Standing;
                    DecayClass = DecayClassType.Raw;
                    break;

                // The two fallen types differ only in decay class: Raw for FallenHwood and Hard
                // for FallenHwoodDeadTopHigh.
                case (int)IpakTreeType.FallenHwood:
                    externalTreeSampleType = ExternalTreeType.Dead;
                    IsDead = true;
                    DeadTreePosition = DeadWoodPositionType.Lying;
                    DecayClass = DecayClassType.Raw;
                    break;

                case (int)IpakTreeType.FallenHwoodDeadTopHigh:
                    externalTreeSampleType = ExternalTreeType.Dead;
                    IsDead = true;
                    DeadTreePosition = DeadWoodPositionType.Lying;
                    DecayClass = DecayClassType.Hard;
                    break;

                // Any unlisted type number is treated like Default and becomes an ordinary tree.
                default:
                    externalTreeSampleType = ExternalTreeType.OrdinaryTree;
                    break;

            }
            // IsDead is set only to true, so converting a tree that is already marked dead keeps
            // it dead even if the new type is a living one.
            TypeCode = (int)externalTreeSampleType;
        }
    }
}
