/*
 * Range checks on a plot's registration values, each returning ValidationCode flags. IsPlotValid
 * runs every check on one ValidationData and ORs the results, so a plot can report several
 * problems at once. Because the accumulator starts as ValidationPass, that bit is present in every
 * result, even alongside error bits. A result with no problems equals ValidationPass exactly.
 */
namespace Teldevex.Heureka.DomainLayer.Import.UI
{
	public static class TreeRegistrationValidation
	{
		/// <summary>
		/// Validates a plot with the specified input parameter and returns the result as
		/// a specific enum type ValidationCode
		/// </summary>
		/// <param name="data">Input parameters to define a plot</param>
		/// <returns></returns>
		public static ValidationCode IsPlotValid(ValidationData data)
		{
		    ValidationCode errors = ValidationCode.ValidationPass;

		    errors |= ValidatePlotArea(data.PlotArea, data.TreatmentUnitArea);
		    errors |= ValidateLatitude(data.Latitude);
			errors |= ValidateAltitude(data.Altitude);
			errors |= ValidateGenericSiteIndex(data.SiteIndexSis);
            errors |= ValidatePlotType(data.PlotType);
            // The second site index is optional and is checked only when present.
            if (data.SiteIndexSih.HasValue)
            {
                errors |= ValidateGenericSiteIndex(data.SiteIndexSih.Value);
            }
            errors |= ValidateGpsCoordinates(data.EastCoordinate, data.NorthCoordinate);

            return errors;
		}

	    /// <summary>
	    /// Zero fails as well as negative values. The upper limit is treatmentUnitArea times 10000:
	    /// with a treatment unit area of 0.5 the plot may be up to 5000, so 6000 returns
	    /// PlotAreaGreaterThanTu. Only the first failing rule is reported.
	    /// </summary>
	    public static ValidationCode ValidatePlotArea(double plotArea, double treatmentUnitArea)
	    {
	        if (plotArea <= double.Epsilon)
	        {
	            return ValidationCode.PlotAreaLessThanZero;
	        }
	        if (plotArea > treatmentUnitArea*10000.0)
	        {
	            return ValidationCode.PlotAreaGreaterThanTu;
	        }
	        return ValidationCode.ValidationPass;
	    }

        /// <summary>
        /// Accepts 54 to 70 inclusive; 53.9 gives LatitudeLow and 70.1 gives LatitudeHigh.
        /// </summary>
        public static ValidationCode ValidateLatitude(double latitude)
	    {
	        if (latitude < 54)
	        {
	            return ValidationCode.LatitudeLow;
	        }
	        if (latitude > 70)
	        {
	            return ValidationCode.LatitudeHigh;		    
	        }
	        return ValidationCode.ValidationPass;
	    }

        /// <summary>
        /// Only a zero or negative altitude fails; there is no upper bound.
        /// </summary>
        public static ValidationCode ValidateAltitude(double altitude)
        {
            if (altitude < double.Epsilon)
            {
                return ValidationCode.AltitudeLow;
            }
            return ValidationCode.ValidationPass;
        }

        /// <summary>
        /// Used for both site indices; a value passes when it is above zero and at most 50.
        /// </summary>
        public static ValidationCode ValidateGenericSiteIndex(double siteIndexSis)
        {
            if (siteIndexSis <= double.Epsilon)
            {
                return ValidationCode.SiteIndexLow;
            }
            if (siteIndexSis > 50)
            {
                return ValidationCode.SiteIndexHigh;
            }
            return ValidationCode.ValidationPass;
        }

        /// <summary>
        /// If both coordinates are absent the check passes, if exactly one is absent it gives
        /// OneCoordinateMissing, and if both are present the range check decides.
        /// </summary>
        public static ValidationCode ValidateGpsCoordinates(double? east, double? north)
        {
            if (!(east.HasValue || north.HasValue))
            {
                return ValidationCode.ValidationPass;
            }
            if (east.HasValue && north.HasValue )
            {
                return ValidateGpsCoordinates(east.Value, north.Value);
            }
            return ValidationCode.OneCoordinateMissing;
        }

        /// <summary>
        /// Unlike the other checks, each bound is tested separately and ORed in, so east 100000
        /// with north 8000000 returns EastCoordinateLow | NorthCoordinateHigh | ValidationPass.
        /// </summary>
        public static ValidationCode ValidateGpsCoordinates(double east, double north)
        {
            var errors = ValidationCode.ValidationPass;
            if (east < 280000)
            {
                errors = errors | ValidationCode.EastCoordinateLow;
            }
            if (east > 950000)
            {
                errors = errors | ValidationCode.EastCoordinateHigh;
            }
            if (north < 6100000)
            {
                errors = errors | ValidationCode.NorthCoordinateLow;
            }
            if (north > 7700000)
            {
                errors = errors | ValidationCode.NorthCoordinateHigh;
            }

            return errors;
        }

        /// <summary>
        /// Impediment and Undefined plot types fail; every other PlotTypes value passes.
        /// </summary>
        public static ValidationCode ValidatePlotType(CommonForestModels.PlotTypes plotType)
        {
            if (plotType == CommonForestModels.PlotTypes.Impediment)
            {
                return ValidationCode.PlotTypeImpediment;
            }
            if (plotType == CommonForestModels.PlotTypes.Undefined)
            {
                return ValidationCode.PlotTypeUnknown;
            }
            return ValidationCode.ValidationPass;
        }

	}
}
