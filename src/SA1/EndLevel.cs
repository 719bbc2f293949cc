/*
 * Runs the next level only when the triggering Player has ignoreInput set; the trigger may fire
 * repeatedly.
 */
using UnityEngine;

namespace SA1 {
public class EndLevel : TriggeredScript {

	// Use this for initialization
	void Start () {
		Player player = this.triggeringEntity.GetComponent<Player>();
		if (player.ignoreInput) {
			GameState.instance.RunNextLevel();
		}
	}

	public override bool CanRunMultipleTimes() {
		return true;
	}
}

}
