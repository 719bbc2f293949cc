/*
 * Spawns a SpikeGoomba prefab at a position read from arguments 0 and 1, gives it an upward
 * velocity from argument 3 and a speed of 0.7; it may fire repeatedly.
 */
using UnityEngine;
using System;

namespace SA1 {
public class MakeBombJump : TriggeredScript {

	void Start () {

		float startX = 0;
		float startY = 0;
		float velocityY = 0;
		
		// Convert strings from arguments to variables.
		startX = (float) Convert.ToDouble(this.argumentValues[0]) / 50.0f + 0.5f;
		// An Int16 divided by the int 50 truncates, so a y of 120 gives 2, while an x of 100 gives
		// 100 / 50 + 0.5 = 2.5.
		startY = Convert.ToInt16(this.argumentValues[1]) / 50;
		if (this.argumentValues.Count > 3) {
			velocityY = Convert.ToInt16(this.argumentValues[3]);
		}
		
		// Create a spawnbom/goomba boxspawn style projectile goomba thingy.
		GameObject goombaObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/SpikeGoomba", typeof(GameObject)),
			new Vector3(startX, startY, 1),
			Quaternion.identity);
		SpikeGoombaController goomba = goombaObj.GetComponent<SpikeGoombaController>();
		goomba.velocity.y = velocityY;
		goomba.speed = 0.7f;
	}

	public override bool CanRunMultipleTimes() {
	    return true;
	}
}

}
