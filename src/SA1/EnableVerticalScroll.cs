using UnityEngine;

namespace SA1 {
public class EnableVerticalScroll : TriggeredScript {

	// Use this for initialization
	void Start () {
		// Turns on vertical scrolling for the main camera.
		Camera.main.GetComponent<FollowTarget>().scrollVertically = true;
	}
}

}
