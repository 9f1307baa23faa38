using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	/// <summary>
	/// The total values aggregate over all units rather than per unit.
	/// </summary>
	[TypeConverter(typeof(AreaTypeConverter))]
	public enum AreaType
	{
		ActualArea = 0,
		RepresentativeArea = 1,
		TotalActualArea = 2,
		TotalRepresentativeArea = 3,
		/// <summary>
		/// The area kinds of the older treatment unit tables that the LP model's treatment unit
		/// parameters read: standing forest, treated area and growing area, in this order,
		/// which the parameter's validation relies on.
		/// </summary>
		Standing = 4,
		Treated = 5,
		Growing = 6
	}
}
