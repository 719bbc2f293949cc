using UnityEngine;

// Plays a sound clip in the narator's object.
public class PlaySound : TriggeredScript {

	// Use this for initialization
	void Start () {
		// Needs a Narator_Level1 in the scene and at least one argument, which is passed on as the
		// sound to play.
		Narator_Level1 narator = FindObjectOfType<Narator_Level1>();
		narator.PlaySound(this.argumentValues[0]);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
