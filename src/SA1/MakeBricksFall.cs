/*
 * Calls MakeFall on the BrickController of each non-null entity in the list; the trigger may fire
 * repeatedly.
 */
using UnityEngine;

namespace SA1 {
public class MakeBricksFall : TriggeredScript {

	// Use this for initialization
	void Start () {
		Debug.Log("Raining bricks.");
		foreach (GameObject gobj in entities) {
			if (gobj == null) {
				continue;
			}
			BrickController bc = gobj.GetComponent<BrickController>();
			bc.MakeFall();
		}
	}

	public override bool CanRunMultipleTimes() {
	    return true;
	}
}

}
