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
		TotalRepresentativeArea = 3
	}
}
