using UnityEngine;

namespace SA1 {
// Moves the player to an underground area and switches the camera boundaries and background color.
public class SwitchToUndergroundArea : MonoBehaviour, IAreaSwitcher {

	public Transform playerPosition; // Where we should send the player.
	public GameObject player; // must specify
	public Color backgroundColor;
	public Transform cameraMin;
	public Transform cameraMax;
	public GameObject[] activateItems;

	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Moves the player underground, changes the background colour and camera bounds, and turns on
	/// the listed objects.
	/// </summary>
	public void SwitchArea() {
		player.transform.position = playerPosition.position;
		FollowTarget follow = Camera.main.GetComponent<FollowTarget>();
		Camera.main.backgroundColor = backgroundColor;
		follow.cameraMin = cameraMin;
		follow.cameraMax = cameraMax;
		follow.ComputeBoundaries();

		// We hacked it so the player won't have any bounds in the cloud area. We need to reenable this here.
		player.GetComponent<Player>().ignoreInput = false;
		player.GetComponent<Player>().dontCallMoveOnController = false;

		foreach (GameObject gobj in activateItems) {
			gobj.SetActive(true);
		}
	}
}

}
