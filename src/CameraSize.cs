/*
 * On Awake, sets the main camera's orthographic size from the value listed for the exact screen
 * height in pixels.
 */
using UnityEngine;
using SA1;

public class CameraSize : MonoBehaviour {
    public float h1536p = 3.84f;
    public float h1080p = 4;
    public float h750p = 3.75f;
    public float h720p = 3.6f;
    public float h640p = 3.2f;

    private void Awake() {
        Camera cam = Camera.main;
        
        // Heights are compared exactly, so a screen of 1079 or 1440 pixels matches nothing and
        // keeps the camera's current size.
        if (Screen.height == 720) {
            cam.orthographicSize = h720p;
        } else if (Screen.height == 640) {
            cam.orthographicSize = h640p;
        } else if (Screen.height == 1536) {
            cam.orthographicSize = h1536p;
        } else if (Screen.height == 1080) {
            cam.orthographicSize = h1080p;
        } else if (Screen.height == 750) {
            cam.orthographicSize = h750p;
        }
    }
}
