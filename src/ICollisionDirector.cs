/*
 * Lets an object inspect a 2D raycast hit before a collision step and answer with a flag.
 */
using UnityEngine;

public interface ICollisionDirector {
	bool CollisionPreStep(RaycastHit2D hit);
}
