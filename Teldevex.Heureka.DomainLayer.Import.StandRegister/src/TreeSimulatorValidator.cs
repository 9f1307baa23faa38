/*
 * Validates imported stand records before simulation by appending one CRLF-terminated message per
 * failed rule to a caller-owned errorMessage string and returning false if any rule failed. The
 * plant and tree checks build on the common site checks and on species-list helpers. Those helpers
 * scan every species key and collect the species whose per-species value is at least
 * double.Epsilon. The tree check accepts a missing basal area or stem count when other attributes
 * allow them to be derived. IsAreaLevelValid checks a whole list of records for consistent use of
 * area levels 2 and 3.
 */
using System;
using System.Collections.Generic;


using System.Data;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    public static class TreeSimulatorValidator
    {
        /// <summary>
        /// Runs every check without stopping early, so errorMessage collects all problems at once.
        /// The string is appended to and never cleared, so the caller decides what it starts with.
        /// Values at or below zero count as missing because the tests compare against
        /// double.Epsilon.
        /// </summary>
        public static bool InputIsValidPlant(StandObjectData data, double plotArea, int numberOfPlots, int coniferCriteria, ref string errorMessage, bool ignoreImportedHeightsForYoungStands = false)
        {
            bool retVal = true;
            if (!CommonInputIsValid(data, plotArea, numberOfPlots, ref errorMessage))
            {
                retVal = false;
            }

            List<SpeciesGroupCode> prop;
            if (!IsSpeciesProportionValid(data, ref errorMessage, out prop))
            {
                retVal = false;
            }

            if (data.Stems == null || data.Stems.Value < double.Epsilon)
            {
                errorMessage += "Value for stems is missing\r\n";
                retVal = false;
            }

            // Unknown is the value this check treats as an unresolved regeneration species.
            SpeciesGroupCode regenerationSpecies = StandObjectCalculator.GetRegenerationSpecies(data, coniferCriteria);
            if (regenerationSpecies == SpeciesGroupCode.Unknown)
            {
                errorMessage += "Regeneration species cannot be determined. Both value for regeneration species and dominant species is missing or invalid.\r\n";
                retVal = false;
            }

            // A negative result counts as a missing height here; a height of exactly zero passes
            // this check.
            double regenerationHeight = StandObjectCalculator.CalculateMeanHeight(data, coniferCriteria, ignoreImportedHeightsForYoungStands);
            if (regenerationHeight < 0.0d)
            {
                errorMessage += "Mean height is missing for regeneration species.\r\n";
                retVal = false;
            }
            
            return retVal;
        }

        /// <summary>
        /// Unlike the plant check, this clears errorMessage first. The common site checks run only
        /// when validateCommon is true; otherwise retVal starts as true.
        /// </summary>
        public static bool InputIsValidTree(StandObjectData data, double plotArea, int numberOfPlots, bool validateCommon, ref string errorMessage)
        {
            errorMessage = string.Empty;
            bool retVal = true;

            if (validateCommon)
            {
                retVal = CommonInputIsValid(data, plotArea, numberOfPlots, ref errorMessage);
            }


            List<SpeciesGroupCode> prop;
            bool propOk = IsSpeciesProportionValid(data, ref errorMessage, out prop);

            // Messages from the mean diameter and mean height checks go to tmpErrorMessage, which
            // is never copied into errorMessage. Only the diameter check's boolean feeds the
            // decisions below.
            string tmpErrorMessage = string.Empty;
            List<SpeciesGroupCode> meanDiameter;
            bool meanDiameterOk = IsMeanDiameterSpeciesValid(data, ref tmpErrorMessage, out meanDiameter);

            List<SpeciesGroupCode> meanHeight;
            IsMeanHeightSpeciesValid(data, ref tmpErrorMessage, out meanHeight);

            // Basal area may be absent if volume, total mean height and at least one species
            // proportion are all present. Example: BasalArea null, Volume 150, MeanHeightTotal 18
            // and one species with proportion 1.0 passes; with Volume 0 it fails.
            bool simpleMeanDiameterOk = true;
            if ((data.BasalArea == null || data.BasalArea.Value < double.Epsilon) &&
                (data.Volume == null || data.Volume.Value < double.Epsilon ||
                 data.MeanHeightTotal == null || data.MeanHeightTotal.Value < double.Epsilon ||
                 !propOk))
            {
                simpleMeanDiameterOk = false;
                errorMessage += "Basal area is missing\r\n";
                retVal = false;
            }

            bool canCalculateStems = true;
            if (data.Stems == null || data.Stems.Value < double.Epsilon)
            {
                // A missing stem count is tolerated only when the basal-area route above passed
                // and at least one per-species mean diameter is present.
                if (!simpleMeanDiameterOk || !meanDiameterOk)
                {
                    canCalculateStems = false;
                    errorMessage += "Stems is missing, and so is basal area or dg which could have been used to compute number of stems. \r\n";
                    retVal = false;
                }
            }


            // canCalculateStems is cleared only together with retVal, so this block cannot make
            // the result true. It adds the DG and species-mismatch messages.
            if (!canCalculateStems)
            {
                List<SpeciesGroupCode> dg;
                bool dgOk = IsDGSpeciesValid(data, ref errorMessage, out dg);

                // This call only adds its message when the species differ; its result is used
                // below, where it decides retVal.
                bool sameSpecies = containsSameSpecies(prop, dg, ref errorMessage);

                if (propOk && dgOk)
                {
                    // If species for the different attributes
                    // (dg,
                    // stems - depends on dg,
                    // proportion)
                    // differs, we cannot handle plots at all.
                    retVal = retVal && sameSpecies;
                }
                else
                {
                    retVal = false;
                }
            }

            // Mean age has no derivation route, so a missing or non-positive value always fails.
            if (data.MeanAge == null || data.MeanAge.Value < double.Epsilon)
            {
                errorMessage += "Value for mean age total is missing\r\n";
                retVal = false;
            }
            
            
            return retVal;
                
        }


        /// <summary>
        /// Appends to errorMessage without clearing it. An altitude of zero passes because only
        /// negative values fail, while latitude and site index must be above zero.
        /// </summary>
        public static bool CommonInputIsValid(StandObjectData data, double plotArea, int numberOfPlots, ref string errorMessage)
        {
            bool retVal = true;

            if (plotArea <= 0)
            {
                errorMessage += "Plot area has to be > 0\r\n";
                retVal = false;
            }

            if (numberOfPlots <= 0)
            {
                errorMessage += "Number of plots has to be > 0\r\n";
                retVal = false;
            }

            if (data.Altitude == null || data.Altitude.Value < 0.0d)
            {
                errorMessage += "Value for altitude is missing\r\n";
                retVal = false;
            }

            if (data.CountyCode == null)
            {
                errorMessage += "Value for county code is missing\r\n";
                retVal = false;
            }

            if (data.Latitude == null || data.Latitude.Value < double.Epsilon)
            {
                errorMessage += "Value for latitude is missing\r\n";
                retVal = false;
            }

            if (data.SIS == null || data.SIS.Value < double.Epsilon)
            {
                errorMessage += "Value for site index is missing\r\n";
                retVal = false;
            }

            if (data.SiteIndexSpecies == null)
            {
                errorMessage += "Value for site index species is missing\r\n";
                retVal = false;
            }

            if (data.ClimateCode == null)
            {
                errorMessage += "Value for climate code is missing\r\n";
                retVal = false;
            }

            if (data.EvenAgedCode == null || data.EvenAgedCode.Value == AgeType.Unknown)
            {
                errorMessage += "Value for evenaged code is missing\r\n";
                retVal = false;
            }

            // A four-digit year means 1000 through 9999, so a year such as 999 fails.
            if (data.Date == null || data.Date.Value.Year.ToString().Length!=4)
            {
                errorMessage += "Inventory year is missing or invalid\r\n";
                retVal = false;
            }

            return retVal;
        }

        public static bool IsSpeciesProportionValid(StandObjectData data, ref string errorMessage, out List<SpeciesGroupCode> prop)
        {
            // Keeps each species key whose proportion is at least double.Epsilon. prop is assigned
            // even when it is empty, so callers can always read it.
            prop = SpeciesCollectionBase<double>.Keys.Where(delegate(SpeciesGroupCode species) { return (data.Proportion[species] >= double.Epsilon); }).ToList();
            if (!prop.Any())
            {
                errorMessage += "Species distribution is missing.\r\n";
                return false;
            }

            return true;
        }

        public static bool IsDGSpeciesValid(StandObjectData data, ref string errorMessage, out List<SpeciesGroupCode> dg)
        {
            dg = new List<SpeciesGroupCode>();
            // Per-species diameters count as DG only when DiameterType says so. A null
            // DiameterType becomes the enum's default value through GetValueOrDefault. In every
            // other case dg stays empty and the check fails.
            if (data.DiameterType.GetValueOrDefault() == StandObjectDiameterType.DG)
            {
                dg = SpeciesCollectionBase<double>.Keys.Where(delegate(SpeciesGroupCode species) { return (data.MeanDiameter[species] >= double.Epsilon); }).ToList();
            }

            if (!dg.Any())
            {
                errorMessage += "'DG for species' is missing.\r\n";
                return false;
            }

            return true;
        }
        public static bool IsMeanDiameterSpeciesValid(StandObjectData data, ref string errorMessage, out List<SpeciesGroupCode> meanDiameter)
        {
            // Runs the same scan as the DG check but ignores DiameterType, so any positive
            // per-species diameter qualifies.
            meanDiameter = SpeciesCollectionBase<double>.Keys.Where(delegate(SpeciesGroupCode species) { return (data.MeanDiameter[species] >= double.Epsilon); }).ToList();

            if (!meanDiameter.Any())
            {
                errorMessage += "'Mean diameter for species' is missing.\r\n";
                return false;
            }

            return true;
        }
        public static bool IsMeanHeightSpeciesValid(StandObjectData data, ref string errorMessage, out List<SpeciesGroupCode> meanHeight)
        {
            meanHeight = SpeciesCollectionBase<double>.Keys.Where(delegate(SpeciesGroupCode species) { return (data.MeanHeight[species] >= double.Epsilon); }).ToList();

            if (!meanHeight.Any())
            {
                errorMessage += "'Mean height for species' is missing.\r\n";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when stems are present. When stems are absent, it returns true only if
        /// volume, total mean height and total mean diameter are all positive.
        /// </summary>
        private static bool isCalculationOfStemsPossible(StandObjectData data)
        {
            if (data.Stems == null || data.Stems.Value < double.Epsilon)
            {
                if (data.Volume != null && data.Volume.Value >= double.Epsilon &&
                    data.MeanHeightTotal != null && data.MeanHeightTotal.Value >= double.Epsilon &&
                    data.MeanDiameterTotal != null && data.MeanDiameterTotal.Value >= double.Epsilon)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Equal counts plus every dg species appearing in proportion make the two lists the same
        /// set, provided neither list holds duplicates. Example: proportion {A, B} and dg {A} fail
        /// on the count; {A, B} and {A, C} fail on C.
        /// </summary>
        private static bool containsSameSpecies(List<SpeciesGroupCode> proportion, List<SpeciesGroupCode> dg, ref string errorMessage)
        {
            if (proportion.Count != dg.Count)
            {
                errorMessage += "'DG' and 'Proportion' contains values for different species.\r\n";
                return false;
            }
            else if (dg.Any(t => !proportion.Contains(t)))
            {
                errorMessage += "'DG' and 'Proportion' contains values for different species.\r\n";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires AreaLevel2 to be set on every record or on none. Within each AreaLevel2 value,
        /// AreaLevel3 must be set on all of its records or on none. It stops at the first violation
        /// with one message, and values that are only whitespace count as unset. An empty list
        /// returns true.
        /// </summary>
        internal static bool IsAreaLevelValid(List<StandObjectData> standObjects, ref string errorMessage)
        {
            bool retVal = true;

            // Maps each trimmed AreaLevel2 value to whether its first record had AreaLevel3 set.
            Dictionary<string, bool> arDict = new Dictionary<string, bool>();
            foreach (StandObjectData standObject in standObjects)
            {
                string areaLevel2 = (standObject.AreaLevel2 != null && standObject.AreaLevel2.Trim().Length > 0) ? standObject.AreaLevel2.Trim() : string.Empty;

                // retVal works as a first-row flag here: the first record only seeds arDict, and
                // later records are compared against it. An empty dictionary after the first row
                // means the first record had no AreaLevel2.
                if (retVal == true)
                {
                    retVal = (false);
                }
                else if ((areaLevel2.Length > 0 && arDict.Count == 0) || (areaLevel2.Length == 0 && arDict.Count > 0))
                {
                    // AR2 is either set for al or for non of the objects.
                    errorMessage += "AreaLevel2 is only set for some rows. Has to be set for all or none.\r\n";
                    return false;
                }

                if (areaLevel2.Length > 0)
                {
                    bool isSet3 = (standObject.AreaLevel3 != null && standObject.AreaLevel3.Trim().Length > 0);
                    if (arDict.ContainsKey(areaLevel2))
                    {
                        // A later record with the same AreaLevel2 must match the AreaLevel3
                        // presence of the first such record.
                        if (arDict[areaLevel2] != isSet3)
                        {
                            errorMessage += string.Format("AreaLevel2 '{0}' has AreaLevel3 set only for some rows. Has to be set for all or none.\r\n", areaLevel2);
                            return false;
                        }
                    }
                    else
                    {
                        arDict.Add(areaLevel2, isSet3);
                    }
                }
            }

            // Reached only when no rule failed; retVal plays no part in the result.
            return true;
        }
    }
}
