using UnityEngine;

// Moves the triggering entity to the Player sorting layer.
public class BringToFront : TriggeredScript {

	// Use this for initialization
	void Start () {
		// The triggering entity must have a SpriteRenderer.
		triggeringEntity.GetComponent<SpriteRenderer>().sortingLayerName = "Player";
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
