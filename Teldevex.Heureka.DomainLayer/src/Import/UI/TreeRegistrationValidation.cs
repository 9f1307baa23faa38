/*
 * Checks one plot's survey values against fixed ranges and ORs every check's ValidationCode into
 * one result. The caller builds a ValidationData, and IsPlotValid reads it and runs the area,
 * latitude, altitude, site index, plot type and coordinate checks in turn. Each single check
 * returns on its first failure. The exception is the coordinate check, which can set an east flag
 * and a north flag together. No state is shared between calls, so the checks are independent and
 * their order doesn't change the combined result.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Import;




namespace Teldevex.Heureka.DomainLayer.Import.UI {
    public static class TreeRegistrationValidation {

        /// <summary>
        /// Checks data args for plot
        /// </summary>
        public static ValidationCode IsPlotValid(ValidationData data) {

            // Each check below is ORed in rather than returned, so one failing check doesn't hide
            // later ones and the result carries every flag raised.
            ValidationCode valCode = ValidationCode.ValidationPass;

            // Validate plot area
            valCode |= ValidatePlotArea(data.PlotArea, data.TreatmentUnitArea);

            // Is latitude valid?
            valCode |= ValidateLatitude(data.Latitude);

            // Is altitude valid?
            valCode |= ValidateAltitude(data.Altitude);

            // Is site index valid?
            valCode |= ValidateGenericSiteIndex(data.SiteIndexSis);

            // Validate plottype
            valCode |= ValidatePlotType(data.PlotType);

            // The second site index is optional and is checked only when present. It uses the same
            // range and the same SiteIndexLow and SiteIndexHigh flags as the first, so the result
            // doesn't show which index set them.
            if (data.SiteIndexSih.HasValue) {
                valCode |= ValidateGenericSiteIndex(data.SiteIndexSih.Value);
            }

            // Validate coordinates
            valCode |= ValidateGpsCoordinates(data.EastCoordinate, data.NorthCoordinate);

            return valCode;
        }

        /// <summary>
        /// Validates that plot area given by US is valid,
        /// does not consider partout option active or not.
        /// </summary>
        /// <param name="plotArea">Plot area as given by us</param>
        /// <param name="treatmentUnitArea">Area of treatment unit</param>
        public static ValidationCode ValidatePlotArea(double plotArea, double treatmentUnitArea) {

            // Plot area must be greater than zero
            if (plotArea <= double.Epsilon) {
                // Zero, negative values and double.Epsilon itself all land here.
                return ValidationCode.PlotAreaLessThanZero;
            }

            // The treatment unit area is scaled by 10000 before the comparison. For example, a
            // unit area of 2.5 allows plot areas up to 25000, so 30000 returns
            // PlotAreaGreaterThanTu, while an area exactly at the limit passes.
            if (plotArea > treatmentUnitArea * 10000) {
                return ValidationCode.PlotAreaGreaterThanTu;
            }

            return ValidationCode.ValidationPass;
        }

        /// <summary>
        /// Validates latitudinal value
        /// </summary>
        public static ValidationCode ValidateLatitude(double latitude) {

            // Is latitude valid?
            if (latitude < 54) {
                return ValidationCode.LatitudeLow;
            } 
            
            // Both bounds pass: 54 and 70 are valid. Only one of the two flags can ever be
            // returned.
            if (latitude > 70) {
                return ValidationCode.LatitudeHigh;
            }
            

            return ValidationCode.ValidationPass;    
        }

        /// <summary>
        /// Validates altitudonal value
        /// </summary>
        public static ValidationCode ValidateAltitude(double altitude) {

            // Altitude must be greater than zero
            if (altitude < double.Epsilon) {
                // Zero and negative altitudes fail. Any positive altitude passes, since no upper
                // bound is checked.
                return ValidationCode.AltitudeLow;
            } 
            
            return ValidationCode.ValidationPass;
        }

        /// <summary>
        /// Validates generic site index value
        /// </summary>
        public static ValidationCode ValidateGenericSiteIndex(double siteIndexSis) {
            // Is site index valid?
            if (siteIndexSis <= double.Epsilon) {
                return ValidationCode.SiteIndexLow;
            }
            else if (siteIndexSis > 50) {
                // A value passes if it is above double.Epsilon and no more than 50. For example,
                // 50 passes and 50.1 returns SiteIndexHigh.
                return ValidationCode.SiteIndexHigh;
            }

            return ValidationCode.ValidationPass;
        }

        public static ValidationCode ValidateGpsCoordinates(double? east, double? north) {
            // The optional coordinates must be given as a pair or not at all.
            if (!east.HasValue && !north.HasValue) {
                // Coordinates are allowed to be missing both
                return ValidationCode.ValidationPass;

            } else if (east.HasValue && north.HasValue) {
                // With both values present, this resolves to the double overload, which checks the
                // ranges.
                return ValidateGpsCoordinates(east.Value, north.Value);

            } else {
                return ValidationCode.OneCoordinateMissing;

            }
        }

        /// <summary>
        /// Validates plot gps coordinates
        /// </summary>
        /// <param name="east">Eastern coordinate</param>
        /// <param name="north">Northern coordinate</param>
        public static ValidationCode ValidateGpsCoordinates(double east, double north) {
            // Are coordinates valid?
            ValidationCode res = ValidationCode.ValidationPass;

            // The four bounds are checked independently and accumulated. For example, east 200000
            // with north 8000000 returns EastCoordinateLow | NorthCoordinateHigh. Values exactly
            // on a bound pass.
            if (east < 280000d) {
                res |= ValidationCode.EastCoordinateLow;
            }

            if (east > 950000d) {
                res |= ValidationCode.EastCoordinateHigh;
            }

            if (north < 6100000d) {
                res |= ValidationCode.NorthCoordinateLow;
            }

            if (north > 7700000d) {
                res |= ValidationCode.NorthCoordinateHigh;
            }

            return res;
        }

        /// <summary>
        /// Validates plot type
        /// </summary>
        public static ValidationCode ValidatePlotType(PlotTypes plotType) {
            // Impediment and Unknown plots are rejected, and every other PlotTypes value passes.
            if (plotType == PlotTypes.Impediment) {
                return ValidationCode.PlotTypeImpediment;
            } else if (plotType == PlotTypes.Unknown) {
                return ValidationCode.PlotTypeUnknown;
            }

            return ValidationCode.ValidationPass;
        }
    }



    /// <summary>
    /// Holds the values that IsPlotValid reads. The fields are internal, so only code in this
    /// assembly reads them. A null in SiteIndexSih, EastCoordinate or NorthCoordinate marks a value
    /// that wasn't given.
    /// </summary>
    public class ValidationData {
        internal readonly double PlotArea;
        internal readonly double Latitude;
        internal readonly double Altitude;
        internal readonly double SiteIndexSis;
        internal readonly double TreatmentUnitArea;
        internal readonly double? SiteIndexSih;
        internal readonly double? EastCoordinate;
        internal readonly double? NorthCoordinate;
        internal PlotTypes PlotType;

        public ValidationData(double plotArea, double latitude, double altitude, double siteIndexSis, double treatmentUnitArea, double? siteIndexSih, double? eastCoordinate, double? northCoordinate, PlotTypes plotType) {
            this.PlotArea = plotArea;
            this.Latitude = latitude;
            this.Altitude = altitude;
            this.SiteIndexSis = siteIndexSis;
            this.TreatmentUnitArea = treatmentUnitArea;
            this.SiteIndexSih = siteIndexSih;
            this.EastCoordinate = eastCoordinate;
            this.NorthCoordinate = northCoordinate;
            this.PlotType = plotType;
        }
    }
}
