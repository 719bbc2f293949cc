/*
 * Spawns a Pedro_Bear prefab at a position taken from arguments 0 and 1, with an upward velocity
 * from argument 3 and a speed of 0.7; repeat triggers are allowed.
 */
using UnityEngine;
using System;

namespace SA1 {
public class MakePedroBearJump : TriggeredScript {

	void Start () {
		
		float startX = 0;
		float startY = 0;
		float velocityY = 0;
		
		// Convert strings from arguments to variables.
		startX = (float) Convert.ToDouble(this.argumentValues[0]) / 50.0f + 0.5f;
		// Arguments 0 and 1 must exist; y uses integer division, so 120 gives 2, while x is
		// fractional, so 100 gives 100 / 50 + 0.5 = 2.5.
		startY = Convert.ToInt16(this.argumentValues[1]) / 50;
		if (this.argumentValues.Count > 3) {
			velocityY = Convert.ToInt16(this.argumentValues[3]);
		}
		
		// Create a spawnbom/goomba boxspawn style projectile goomba thingy.
		GameObject pedroBear = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Pedro_Bear", typeof(GameObject)),
			new Vector3(startX, startY, 1),
			Quaternion.identity);
		PedroBearController pedroBearController = pedroBear.GetComponent<PedroBearController>();
		pedroBearController.velocity.y = velocityY;
		pedroBearController.speed = 0.7f;
	}

	public override bool CanRunMultipleTimes() {
	    return true;
	}
}

}
