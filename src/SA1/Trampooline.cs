using UnityEngine;

namespace SA1 {
// Bounces the player up to the clouds.
public class Trampooline : MonoBehaviour {

	public AudioClip bounceClip;

	private bool playerGoingToClouds = false;

	public void BouncePlayer(Player player) {
		// Only the first bounce counts; the flag is never cleared, so this trampoline works once.
		if (playerGoingToClouds) { // We've already bounced the player. If we bounce twice, bad times.
			return;
		}
		SFXPlayer.Play(bounceClip, 1.0f);
		playerGoingToClouds = true;

		// goingToClouds player bool is hacky. There is probably a better way to handle it.
		player.ignoreInput = true;
		player.goingToClouds = true;
		player.notGroundedThisFrame = true;
	}
}

}
