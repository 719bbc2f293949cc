/*
 * The four directional inputs: up, down, left and right.
 */
namespace SA1 {
	enum InputDirection { UP, DOWN, LEFT, RIGHT }
}
