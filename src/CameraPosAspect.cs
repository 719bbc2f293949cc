/*
 * On Awake, moves the main camera to a16by9 or a4by3 when its aspect approximately matches that
 * ratio. Any other aspect leaves the camera where it is.
 */
using UnityEngine;
using SA1;

public class CameraPosAspect : MonoBehaviour {
	public Vector3 a16by9;
	public Vector3 a4by3;

	private void Awake() {
		Camera cam = Camera.main;
        if (Mathf.Approximately(cam.aspect, 16f / 9f)) {
                cam.transform.position = a16by9;
            } else if (Mathf.Approximately(cam.aspect, 4f / 3f)) {
                cam.transform.position = a4by3;
            }
	}
}
