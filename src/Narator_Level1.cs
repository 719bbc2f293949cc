using UnityEngine;

// Plays the narrator's clips, found by name, through the AudioSource on its object.
public class Narator_Level1 : MonoBehaviour {

	public AudioClip[] clips;
	public AudioClip currentPlaying;

	public void PlaySound(string clipName) {
		foreach (AudioClip clip in clips) {
			if (clip.name == clipName) {
				currentPlaying = clip;
				AudioSource source = GetComponent<AudioSource>();
				source.clip = clip;
				source.Play();
				return;
			}
		}
	}
}
