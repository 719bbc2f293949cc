using UnityEngine;

// Moves the triggering entity to the Ground sorting layer.
public class PushToBack : TriggeredScript {

	// Use this for initialization
	void Start () {
		// The triggering entity must have a SpriteRenderer.
		triggeringEntity.GetComponent<SpriteRenderer>().sortingLayerName = "Ground";
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
