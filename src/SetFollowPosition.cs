/*
 * Sets the main camera's FollowTarget position from argument 0, middle, left or right, defaulting
 * to middle when no argument is given; any other text leaves the camera unchanged, and the trigger
 * may fire repeatedly.
 */
using UnityEngine;

public class SetFollowPosition : TriggeredScript {

	// Use this for initialization
	void Start () {
		string pos = "middle";
		if (this.argumentValues.Count > 0) {
			pos = this.argumentValues[0];
		}
		if (pos == "middle") {
			Camera.main.GetComponent<FollowTarget>().SetCameraPosition(CameraPosition.Centered);
		}
		else if (pos == "left") {
			Camera.main.GetComponent<FollowTarget>().SetCameraPosition(CameraPosition.Left);
		}
		else if (pos == "right") {
			Camera.main.GetComponent<FollowTarget>().SetCameraPosition(CameraPosition.Right);
		}

	}

	public override bool CanRunMultipleTimes() {
	    return true;
	}
}
