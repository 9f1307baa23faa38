/*
 * Dead wood species groups, numbered 0, 1 and 2 in declaration order.
 */
namespace Teldevex.Heureka.DomainLayer.DeadWoodModel {
	public enum DeadWoodSpecies {
		Pine = 0,
		Spruce,
		Deciduous
	}
}
