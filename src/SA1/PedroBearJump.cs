/*
 * Trigger that loads the Pedro_Bear prefab from Resources, spawns it at the origin transform and
 * launches it with the configured velocity.
 */
using UnityEngine;

namespace SA1 {
	public class PedroBearJump : UnityTriggerController {

		public Transform origin;
		public Vector2 velocity;

		public override void Run() {
			GameObject pedrobear = GameObject.Instantiate(Resources.Load("Prefabs/Pedro_Bear", typeof(GameObject)), origin.position, Quaternion.identity) as GameObject;
			PedroBearController pedrobearController = pedrobear.GetComponent<PedroBearController>();
			pedrobearController.velocity.y = this.velocity.y;
			// The vertical velocity is used as given, while x is split into a speed and a sign;
			// for example, x = -3 gives speed 3 and direction -1, and Mathf.Sign makes x = 0 give
			// direction 1.
			pedrobearController.speed = Mathf.Abs(this.velocity.x);
			pedrobearController.direction = (int)Mathf.Sign(this.velocity.x);
		}
	}
}
