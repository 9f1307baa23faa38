/*
 * Checks stand input records before simulation and collects a readable reason for each failure.
 * The public checks append lines to a shared errorMessage string, return false on failure and keep
 * going, so one call can report several problems. InputIsValidPlant and InputIsValidTree build on
 * CommonInputIsValid and the per-species checks. The per-species checks return, through out lists,
 * the species that have a positive value so that callers can compare them. IsAreaLevelValid checks
 * a whole batch of records for consistent area levels.
 */
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreeListSimulation
{
    public static class TreeSimulatorValidator
    {
		/// <summary>
		/// Appends to errorMessage without clearing it first. Besides the common and proportion
		/// checks, it needs a positive stem count, a regeneration species other than Unknown and a
		/// non-negative mean height for that species. Both of the last two are worked out by
		/// StandObjectCalculator using the given conifer criteria.
		/// </summary>
		public static bool InputIsValidPlant(StandObjectData data, double plotArea, int numberOfPlots, int coniferCriteria, ref string errorMessage, bool ignoreImportedHeightsForYoungStands = false)
        {
            bool result = CommonInputIsValid(data, plotArea, numberOfPlots, ref errorMessage);

            List<SpeciesGroupCode> proportionSpeciesValid;
            if (!IsSpeciesProportionValid(data, ref errorMessage, out proportionSpeciesValid))
            {
                result = false;
            }

            // A value below double.Epsilon, that is zero or negative, counts as missing here and
            // in the similar checks below.
            if (!data.Stems.HasValue || data.Stems.Value < double.Epsilon)
            {
                errorMessage += "Value for stems is missing\r\n";
                result = false;
            }

            if (StandObjectCalculator.GetRegenerationSpecies(data, coniferCriteria) == SpeciesGroupCode.Unknown)
            {
                errorMessage += "Regeneration species cannot be determined. Both value for regeneration species and dominant species is missing or invalid.\r\n";
                result = false;
            }

            if (StandObjectCalculator.CalculateMeanHeight(data, coniferCriteria, ignoreImportedHeightsForYoungStands) < 0)
            {
                errorMessage += "Mean height is missing for regeneration species.\r\n";
                result = false;
            }

		  return result;
		}

        /// <summary>
        /// Validates if plot is valid for simulation
        /// </summary>
        /// <param name="data"></param>
        /// <param name="plotArea"></param>
        /// <param name="numberOfPlots"></param>
        /// <param name="validateCommon"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool InputIsValidTree(StandObjectData data, double plotArea, int numberOfPlots, bool validateCommon, ref string errorMessage)
        {
            // errorMessage is cleared on entry, so text from earlier calls is lost. With
            // validateCommon false the common checks are skipped and result starts as true.
            errorMessage = string.Empty;
            bool result = true;
            if (validateCommon)
            {
                result = CommonInputIsValid(data, plotArea, numberOfPlots, ref errorMessage);
            }

            List<SpeciesGroupCode> proportionSpeciesValid;
            var proportionIsValid = IsSpeciesProportionValid(data, ref errorMessage, out proportionSpeciesValid);

            var meanDiameterMessage = string.Empty;
            // Mean diameter and mean height write to a separate message string, so their failures
            // never reach errorMessage. Their species lists are kept apart from proportionSpeciesValid.
            List<SpeciesGroupCode> meanDiameterSpeciesValid;
            List<SpeciesGroupCode> meanHeightSpeciesValid;
            var meanDiameterIsValid = IsMeanDiameterSpeciesValid(data, ref meanDiameterMessage, out meanDiameterSpeciesValid);

            IsMeanHeightSpeciesValid(data, ref meanDiameterMessage, out meanHeightSpeciesValid);
            

            var basalAreaIsValid = true;
            // A missing basal area is accepted when volume and total mean height are positive and
            // the proportions are valid. For example, no basal area with volume 120 and total mean
            // height 18 still passes.
            if (!data.BasalArea.HasValue || data.BasalArea.Value < double.Epsilon)
            {
                if (!data.Volume.HasValue || data.Volume.Value < double.Epsilon || !data.MeanHeightTotal.HasValue || data.MeanHeightTotal.Value < double.Epsilon || !proportionIsValid)
                {
                    basalAreaIsValid = false;
                    errorMessage += "Basal area is missing\r\n";
                    result = false;
                }
            }
           

            var stemsIsValid = true;
            // Missing stems fail only when basal area was judged invalid or no species has a mean
            // diameter. For example, stems of 0 with a valid basal area and some mean diameters
            // still pass.
            if (!data.Stems.HasValue || data.Stems.Value < double.Epsilon)
            {
                if (!basalAreaIsValid || !meanDiameterIsValid)
                {
                    stemsIsValid = false;
					errorMessage += "Stems is missing, and so is basal area or dg which could have been used to compute number of stems. \r\n";
					result = false;
                }
            }

			// When stems cannot be derived, the DG and proportion species must match.
			// containsSameSpecies is called once; its result is combined with earlier failures,
			// so an earlier error is kept.
			if (!stemsIsValid)
            {
                List<SpeciesGroupCode> dgSpeciesValid;
                var dgIsValid = IsDGSpeciesValid(data, ref errorMessage, out dgSpeciesValid);

                var sameSpecies = containsSameSpecies(proportionSpeciesValid, dgSpeciesValid, ref errorMessage);
                if (proportionIsValid && dgIsValid)
                {
                    result = result && sameSpecies;
                }
                else
                {
                    result = false;
                }
            }
            // Mean age is required in every case.
            if (!data.MeanAge.HasValue || data.MeanAge.Value < double.Epsilon)
            {
                errorMessage += "Value for mean age total is missing\r\n";
                result = false;
            }
            return result;
        }

        public static bool CommonInputIsValid(StandObjectData data, double plotArea, int numberOfPlots, ref string errorMessage)
        {
            // Plot area and plot count must be positive. Altitude may be zero but latitude may
            // not, and the checks in the block below apply only when LandUse is E1.
            var result = true;

            var isManualOrPlanted = data.LandUse == LandUseForestand.E1;

            if (plotArea <= 0)
            {
                errorMessage += "Plot area has to be > 0\r\n";
                result = false;
            }

            if (numberOfPlots <= 0)
            {
                errorMessage += "Number of plots has to be > 0\r\n";
                result = false;
            }

            if (!data.Altitude.HasValue || data.Altitude.Value < 0)
            {
                errorMessage += "Value for altitude is missing\r\n";
                result = false;
            }

            if (!data.Latitude.HasValue || data.Latitude.Value < double.Epsilon)
            {
                errorMessage += "Value for latitude is missing\r\n";
                result = false;
            }

            if (isManualOrPlanted)
            {
                if (!data.CountyCode.HasValue)
                {
                    errorMessage += "Value for county code is missing\r\n";
                    result = false;
                }
                if (!data.SIS.HasValue || data.SIS.Value < double.Epsilon)
                {
                    errorMessage += "Value for site index is missing\r\n";
                    result = false;
                }

                if (!data.SiteIndexSpecies.HasValue)
                {
                    errorMessage += "Value for site index species is missing\r\n";
                    result = false;
                }

                if (!data.EvenAgedCode.HasValue || data.EvenAgedCode.Value == AgeType.Unknown)
                {
                    errorMessage += "Value for evenaged code is missing\r\n";
                    result = false;
                }

                if (!data.Date.HasValue)
                {
                    errorMessage += "Date is missing or invalid\r\n";
                    result = false;
                }

                if (!data.ClimateCode.HasValue)
                {
                    errorMessage += "Value for climate code is missing\r\n";
                    result = false;
                }
            }
            return result;
        }

        public static bool IsSpeciesProportionValid(StandObjectData data, ref string errorMessage, out List<SpeciesGroupCode> prop)
        {
            // Keeps each species whose proportion is at least double.Epsilon. The list is empty,
            // and the check fails, when no proportion is positive.
            prop = SpeciesCollectionBase<double>.Keys.Where(species => data.Proportion[species] >= double.Epsilon).ToList();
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
            // A null DiameterType counts as DG. Any other type leaves the list empty, so the check
            // fails even when mean diameters are present.
            if (data.DiameterType.GetValueOrDefault(StandObjectDiameterType.DG) == StandObjectDiameterType.DG)
            {
                dg = SpeciesCollectionBase<double>.Keys.Where(species => data.MeanDiameter[species] >= double.Epsilon).ToList();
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
            // Applies the same per-species test as IsDGSpeciesValid but ignores the diameter type.
            meanDiameter = SpeciesCollectionBase<double>.Keys.Where(species => data.MeanDiameter[species] >= double.Epsilon).ToList();
            if (!meanDiameter.Any())
            {
                errorMessage += "'Mean diameter for species' is missing.\r\n";
                return false;
            }
            return true;
        }

        public static bool IsMeanHeightSpeciesValid(StandObjectData data, ref string errorMessage, out List<SpeciesGroupCode> meanHeight)
        {
            meanHeight = SpeciesCollectionBase<double>.Keys.Where(species => data.MeanHeight[species] >= double.Epsilon).ToList();
            if (!meanHeight.Any())
            {
                errorMessage += "'Mean height for species' is missing.\r\n";
                return false;
            }
            return true;
        }

		/// <summary>
		/// Returns true when stems are positive, or otherwise when volume, total mean height and
		/// total mean diameter are all positive.
		/// </summary>
		private static bool isCalculationOfStemsPossible(StandObjectData data)
        {
            if (!data.Stems.HasValue || data.Stems.Value < double.Epsilon)
            {
                if (!data.Volume.HasValue || data.Volume.Value < double.Epsilon || !data.MeanHeightTotal.HasValue
                    || data.MeanHeightTotal.Value < double.Epsilon || !data.MeanDiameterTotal.HasValue || data.MeanDiameterTotal.Value < double.Epsilon)
                {
                    return false;
                }
            }
            return true;
        }
		

        /// <summary>
        /// Passes when both lists have the same count and every DG species appears among the
        /// proportion species. Example: two proportion species and one DG species fail on the
        /// count, while equal counts with a DG species missing from the proportions fail on
        /// membership.
        /// </summary>
        private static bool containsSameSpecies(List<SpeciesGroupCode> proportion, List<SpeciesGroupCode> dg, ref string errorMessage)
        {
			if (proportion.Count != dg.Count)
			{
                errorMessage += "'DG' and 'Proportion' contains values for different species.\r\n";
				return false;
			}
			if (dg.Any(t => !proportion.Contains(t)))
			{
				errorMessage += "'DG' and 'Proportion' contains values for different species.\r\n";
				return false;
			}
			return true;
		}

        /// <summary>
        /// Enforces two rules. AreaLevel2 must be set on every row or on none, and for each
        /// AreaLevel2 value, AreaLevel3 must be set on all of that value's rows or on none of them.
        /// It stops at the first breach, appends one message and returns false; an empty list
        /// passes.
        /// </summary>
        public static bool IsAreaLevelValid(List<StandObjectData> standObjects, ref string errorMessage)
        {
            bool isSameForAll = true;
            // Key: AreaLevel2, Value is True: AreaLevel3 is specified for all rows with this AreaLevel2. Is set
            // for none false.
            Dictionary<string, bool> areaValues = new Dictionary<string,bool>();

            foreach (StandObjectData standObject in standObjects)
            {
                // Null or whitespace-only AreaLevel2 becomes an empty string, so both count as
                // unset.
                string currentAreaLevel2 = (standObject.AreaLevel2 != null && standObject.AreaLevel2.Trim().Length > 0) ?
                    standObject.AreaLevel2.Trim() : string.Empty;

                // The first row only flips isSameForAll. From the second row on, whether the
                // dictionary is empty shows whether earlier rows had AreaLevel2. Example: a row
                // with 'A' followed by a blank row fails on the blank one, and a blank row
                // followed by 'A' fails on the 'A' row.
                if (!isSameForAll)
                {
                    if ((currentAreaLevel2.Length > 0 && areaValues.Count < 1) || (currentAreaLevel2.Length < 1 && areaValues.Count > 0))
                    {
                        errorMessage += "AreaLevel2 is only set for some rows. Has to be set for all or none.\r\n";
                        return false;
                    }
                }
                else
                {
                    isSameForAll = false;
                }

                if (currentAreaLevel2.Length > 0)
                {
                    bool isAreaLevel3SpecifiedForCurrentRow = standObject.AreaLevel3 != null && standObject.AreaLevel3.Trim().Length > 0;

                    // The first row seen for an AreaLevel2 value decides whether AreaLevel3 must
                    // be set on the rest. For example, 'A' with 'x' followed by 'A' with a blank
                    // AreaLevel3 fails.
                    if (areaValues.ContainsKey(currentAreaLevel2))
                    {
                        if (areaValues[currentAreaLevel2] != isAreaLevel3SpecifiedForCurrentRow)
                        {
                            errorMessage += string.Format(
                                "AreaLevel2 '{0}' has AreaLevel3 set only for some rows. Has to be set for all or" +
                                    " none.\r\n", currentAreaLevel2);
                            return false;
                        }
                    }
                    else
                    {
                        areaValues.Add(currentAreaLevel2, isAreaLevel3SpecifiedForCurrentRow);
                    }
                }
            }

            return true;
        }
    }
}
