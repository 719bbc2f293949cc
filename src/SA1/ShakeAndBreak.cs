using UnityEngine;
using System;

namespace SA1 {
// Shakes entities.
public class ShakeAndBreak : TriggeredScript {

	// Use this for initialization
	void Start () {

		// Defaults to 10 shakes when no argument is given.
		int count = 10;
		if (this.argumentValues.Count > 0) {
			count = Convert.ToInt16(this.argumentValues[0]);
		}
		Debug.Log("shake and break times " + count);
		foreach (GameObject gobj in entities) {

			// Every listed entity must be non-null and have a BrickController.
			gobj.GetComponent<BrickController>().ShakeAndBreak(count);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

}
