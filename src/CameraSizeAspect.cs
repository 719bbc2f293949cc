/*
 * On Awake, sets the main camera's orthographic size to a16by9 or a4by3 when its aspect
 * approximately matches that ratio. Any other aspect leaves the size unchanged.
 */
using UnityEngine;
using SA1;

public class CameraSizeAspect : MonoBehaviour {
    public float a16by9 = 3.84f;
    public float a4by3 = 4;

    private void Awake() {
        Camera cam = Camera.main;
        
		if (Mathf.Approximately(cam.aspect, 16f / 9f)) {
                cam.orthographicSize = a16by9;
            } else if (Mathf.Approximately(cam.aspect, 4f / 3f)) {
                cam.orthographicSize = a4by3;
            }
    }
}
