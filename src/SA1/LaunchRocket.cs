/*
 * Spawns a Rocket prefab at a start point and gives it a velocity, both read from up to four
 * integer arguments, then destroys this object.
 */
using UnityEngine;
using System;

namespace SA1 {
public class LaunchRocket : TriggeredScript {

	public AudioClip rocketLaunchSound;
	// Use this for initialization
	void Start () {
		Debug.Log("Launch Rocket");
		float startX = 0;
		float startY = 0;
		float velocityX = 0;
		float velocityY = 0;
		
		// Each missing trailing argument leaves its value at 0; Convert.ToInt32 throws on text
		// that is not a whole number.
		if (this.argumentValues.Count > 0) {
			startX = Convert.ToInt32(this.argumentValues[0]);	
		}
		if (this.argumentValues.Count > 1) {
			startY= Convert.ToInt32(this.argumentValues[1]);	
		}
		if (this.argumentValues.Count > 2) {
			velocityX = Convert.ToInt32(this.argumentValues[2]);
		}
		if (this.argumentValues.Count > 3) {
			velocityY = Convert.ToInt32(this.argumentValues[3]);	
		}
		
		// Arguments are in level units, and dividing by 50 gives world units: a startX argument of
		// 250 becomes 5.0.
		startX = startX / 50.0f;
		startY = startY / 50.0f;
		velocityX = velocityX / 50.0f;
		velocityY = velocityY / 50.0f;

		GameObject rocketObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Rocket", typeof(GameObject)),
			new Vector3(startX, startY, 0),
			Quaternion.identity);
		RocketController rocket = rocketObj.GetComponent<RocketController>();
		rocket.velocity = new Vector2(velocityX, velocityY);

		GameObject.Destroy(this.gameObject);
	}

	/// <summary>
	/// Returning false makes TriggerController discard this script on every pull after the first.
	/// </summary>
	public override bool CanRunMultipleTimes() {
	    return false;
	}
}

}
