using UnityEngine;

namespace SA1 {
public class PlaySoundNoInput : TriggeredScript {

	// Use this for initialization
	void Start () {
		// Input stays off for the length of the clip now playing, then comes back.
		FindObjectOfType<Player>().ignoreInput = true;
		
		Narator_Level1 narator = FindObjectOfType<Narator_Level1>();
		narator.PlaySound(this.argumentValues[0]);
		// Uses the clip the narrator reports as current right after PlaySound.
		Invoke("EnableMovement", narator.currentPlaying.length);
	}
	
	void EnableMovement() {
		FindObjectOfType<Player>().ignoreInput = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

}
