/*
 * Makes each non-null entity's brick fall with dontBreakWhenHittingGround set, optionally waiting
 * on a verifier entity.
 */
using UnityEngine;
using System;

namespace SA1 {
public class MakeBricksFallNoBreak : TriggeredScript {

	// Use this for initialization
	void Start () {
		Debug.Log("Raining bricks.");
		
		bool doesVerifyGroup = false;
		GameObject groundVerifier = null;
		
		// Argument 0 is an index into entities; while that entity still exists the method returns
		// early, so the bricks fall only once it is gone or destroyed.
		if (this.argumentValues.Count > 0) {
			groundVerifier = entities[Convert.ToInt16(this.argumentValues[0])];
			doesVerifyGroup = true;
		}

		if (doesVerifyGroup && groundVerifier != null) {
			return;
		}

		foreach (GameObject gobj in entities) {
			if (gobj == null) {
				continue;
			}
			
			BrickController bc = gobj.GetComponent<BrickController>();
			bc.dontBreakWhenHittingGround = true;
			bc.MakeFall();
		}
	}

	public override bool CanRunMultipleTimes() {
	    return true;
	}
}

}
