using UnityEngine;

namespace SA1 {
/// <summary>
/// Marks every listed entity's box as breakable; each entity must have a BoxController.
/// </summary>
public class BreakableBox : TriggeredScript {

	// Use this for initialization
	void Start () {
		foreach (GameObject gobj in entities) {
			gobj.GetComponent<BoxController>().breakable = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

}
