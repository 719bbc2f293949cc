/*
 * Trigger that moves on to the next level only after the player has input ignored and has hit the
 * flagpole block. The player is found once, in Start.
 */
using UnityEngine;

namespace SA1 {
    public class TriggeredEndLevel : UnityTriggerController {

        Player player;

        private void Start() {
            player = GameObject.FindObjectOfType<Player>();
        }

	    public override void Run() {
            if (player.ignoreInput && player.hitFlagPoleBlock) { // Player is down flag pole.
                GameState.instance.RunNextLevel();
            }
		}
	}
}
