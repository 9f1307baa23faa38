/*
 * Import validation result stored as a bit set. Each problem has its own power-of-two bit, so
 * several problems combine in one value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
  [TypeConverter(typeof(ValidationCodeConverter))]
  [Flags]
	public enum ValidationCode {
		/// <summary>
		/// Zero means no bit is set, and HasFlag(ValidationPass) is true for every value, so test
		/// for a pass with equality. Example: PlotAreaLessThanZero | LatitudeLow is 1 + 4 = 5.
		/// </summary>
		ValidationPass = 0,
		PlotAreaLessThanZero = 1,
		PlotAreaGreaterThanTu = 2,
		LatitudeLow = 4,
		LatitudeHigh = 8,
		AltitudeLow = 16,
		SiteIndexLow = 32,
		SiteIndexHigh = 64,
		EastCoordinateLow = 128,
		EastCoordinateHigh = 256,
		NorthCoordinateLow = 512,
		NorthCoordinateHigh = 1024,
		OneCoordinateMissing = 2048,
		PlotTypeImpediment = 4096,
		PlotTypeUnknown = 8192
	}
}
