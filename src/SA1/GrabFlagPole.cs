/*
 * Trigger that passes the flagpole to the grabby component to grab and throw. It then gives
 * control back to the player by clearing the input-ignore and flagpole flags.
 */
using UnityEngine;

namespace SA1 {
	public class GrabFlagPole : UnityTriggerController {

		public GameObject grabbyGO;
		public GameObject flagPole;
		public GameObject playerGO;

		Grabby grabby;
		Player player;

		/// <summary>
		/// Caches both components once, so Run depends on Start having already run.
		/// </summary>
		public void Start() {
			this.grabby = this.grabbyGO.GetComponent<Grabby>();
			this.player = this.playerGO.GetComponent<Player>();
		}

		public override void Run() {
			this.grabby.GrabAndThrowFlagPole(this.flagPole);
			this.player.ignoreInput = false;
			this.player.goingDownFlagPole = false;
			this.player.hitFlagPoleBlock = false;
		}
	}
}
