/*
 * Region codes with explicit integer values, so stored numbers cast directly to a member.
 */
namespace Teldevex.Heureka.DomainLayer.CommonForestModels {
	public enum RegionCode {
		Reg1 = 1,
		Reg3 = 3,
		Reg4 = 4,
		Reg5 = 5,
		Reg21 = 21,
		Reg22 = 22,
	}
}
