/*
 * Bit-flag codes produced by the plot validation checks, with a type converter that supplies their
 * display text through the project's resource manager.
 */
using System;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
    /// <summary>
    /// Each code owns one bit so results can be ORed together. ValidationPass is a bit as well, so
    /// it can appear alongside errors, and only NoValidationMade is zero. The long base leaves room
    /// for further bits.
    /// </summary>
    [Flags]
	[TypeConverter(typeof(ValidationCodeConverter))]
    public enum ValidationCode : long
    {
        NoValidationMade = 0,
        PlotAreaLessThanZero = 0x0001,
        PlotAreaGreaterThanTu = 0x0002,
        LatitudeLow = 0x0004,
        LatitudeHigh = 0x0008,
        AltitudeLow = 0x0010,
        SiteIndexLow = 0x0020,
        SiteIndexHigh = 0x0040,
        PlotTypeUnknown = 0x0080,
        PlotTypeImpediment = 0x0100,
        EastCoordinateLow = 0x0200,
        EastCoordinateHigh = 0x0400,
        NorthCoordinateLow = 0x0800,
        NorthCoordinateHigh = 0x1000,
        OneCoordinateMissing = 0x2000,
        TreesermentPlotError = 0x4000,
        PlotWithoutPlotRaius = 0x8000,
        ValidationPass = 0x10000,
    }

	/// <summary>
	/// Converter to use with bitwise representation of the validation codes
	/// </summary>
	public class ValidationCodeConverter : ResourceEnumConverter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationCodeConverter"/> class.
		/// </summary>
		public ValidationCodeConverter()
			: base(typeof(ValidationCode), Resources.ResourceManager)
		{
		}
	}
}
