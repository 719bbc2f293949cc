/*
 * Explicitly numbered entity kinds that UnityTriggerController compares to decide whether a
 * trigger fires.
 */
namespace SA1 {
	public enum CollisionType {
		Player = 7,
		Enemy = 10,
		Bow = 17,
		Grabby = 18
	}
}
