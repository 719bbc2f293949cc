/*
 * Trigger that, when run, activates the referenced enemy flagpole if it is still inactive. It sets
 * the flagpole's direction to -1 when the player is left of it and 1 otherwise, then destroys
 * itself, so later pulls find nothing.
 */
using UnityEngine;

namespace SA1 {
	public class ActivateFlagpole : UnityTriggerController {

		public Transform player;
		public GameObject flagpole;

		public override void Run() {
			EnemyFlagpoleController flagpoleController = flagpole.GetComponent<EnemyFlagpoleController>();
			if(flagpoleController.active == false) {
				flagpoleController.active = true;
				if(player.position.x < flagpole.transform.position.x){
					flagpoleController.direction = -1;
				} else {
					flagpoleController.direction = 1;
				}
				GameObject.Destroy(this.gameObject);
			}
	
		}
	}
}
