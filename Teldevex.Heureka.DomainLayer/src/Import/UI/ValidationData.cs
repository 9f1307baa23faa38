/*
 * Holds the input values for one plot check, set through the constructor and read by
 * TreeRegistrationValidation.IsPlotValid.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
	public class ValidationData
	{
        internal readonly double PlotArea;
        internal readonly double Latitude;
        internal readonly double Altitude;
        internal readonly double SiteIndexSis;
        internal readonly double TreatmentUnitArea;

        /// <summary>
        /// These inputs are nullable. A null second site index skips its check, and the coordinates
        /// must be both null or both set to avoid OneCoordinateMissing.
        /// </summary>
        internal readonly double? SiteIndexSih;
        internal readonly double? EastCoordinate;
        internal readonly double? NorthCoordinate;

        /// <summary>
        /// Unlike the other fields this one is not readonly, so code in the assembly can change it
        /// after construction.
        /// </summary>
        internal PlotTypes PlotType;

        public ValidationData(double plotArea, double latitude, double altitude, double siteIndexSis, double treatmentUnitArea, double? siteIndexSih, double? eastCoordinate, double? northCoordinate, PlotTypes plotType)
	    {
	        PlotArea = plotArea;
	        Latitude = latitude;
	        Altitude = altitude;
	        SiteIndexSis = siteIndexSis;
	        TreatmentUnitArea = treatmentUnitArea;
	        SiteIndexSih = siteIndexSih;
	        EastCoordinate = eastCoordinate;
	        NorthCoordinate = northCoordinate;
            PlotType = plotType;
	    }

	}
}
