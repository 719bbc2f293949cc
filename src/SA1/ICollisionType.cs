/*
 * Lets an entity report its CollisionType so that triggers can match it.
 */
namespace SA1 {
	public interface ICollisionType {
		CollisionType CollisionType();
	}
}
