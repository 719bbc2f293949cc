/*
 * The two brick kinds: static and dynamic.
 */
namespace SA1 {
	public enum BrickType { staticBrick, dynamicBrick }
}
