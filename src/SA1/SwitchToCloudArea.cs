using UnityEngine;

namespace SA1 {
// This class is invoked in certain levels--like Level 3.1. The player goes into a pit. When the player dies, this class is
// invoked. We switch the end destination so it's empty. We need to move the camera to the clouds. We need to move the end
// destination. We need to switch the colors for the new level. When the script restarts, the player will appear right where
// the clouds have been set up.
public class SwitchToCloudArea : MonoBehaviour, IAreaSwitcher {

	public Transform playerPosition; // Where we should send the player.
	public Transform playerExitPosition; // Where we should send the player when we leave this area.
	public GameObject player; // must specify
	public Transform cameraMin;
	public Transform cameraMax;

	// Here we save the camera boundaries before switching them out. We need to switch
	// them back when we exit this area.
	private Transform prev_cameraMin;
	/// <summary>
	/// Filled only by OnSwitchToArea; SwitchArea restores these, so it must run after
	/// OnSwitchToArea or the camera gets null bounds.
	/// </summary>
	private Transform prev_cameraMax;

	public void OnSwitchToArea() {
		// Moves the player into the cloud area and swaps the camera bounds, remembering the old
		// ones.
		player.transform.position = playerPosition.position;
		FollowTarget follow = Camera.main.GetComponent<FollowTarget>();
		prev_cameraMin = follow.cameraMin;
		prev_cameraMax = follow.cameraMax;

		follow.cameraMin = cameraMin;
		follow.cameraMax = cameraMax;
		// Must run after both bounds are set, so the camera limits are rebuilt from the new pair.
		follow.ComputeBoundaries();
	}

	public void SwitchArea() {
		player.transform.position = playerExitPosition.position;
		FollowTarget follow = Camera.main.GetComponent<FollowTarget>();
		follow.cameraMin = prev_cameraMin;
		follow.cameraMax = prev_cameraMax;
		follow.ComputeBoundaries();

		// We hacked it so the player won't have any bounds in the cloud area. We need to reenable this here.
		player.GetComponent<Player>().ignoreInput = false;
		player.GetComponent<Player>().dontCallMoveOnController = false;
	}

}

}
