/*
 * Keeps this object at a fixed height and follows a target horizontally, easing an offset toward
 * the goal chosen by SetCameraPosition. Each frame it also repositions a background and four
 * parallax sprites from the main camera's x. Layers a and b form a repeating strip of width
 * fullWidth. Within each period of fullWidth * paralaxFactor camera units, the strip moves at
 * (paralaxFactor - 1) / paralaxFactor of the camera's speed. Layer c is placed to the left of a,
 * and d to the right of b.
 */
using UnityEngine;
using SA1;

public class FollowTargetCastle : MonoBehaviour {
public Transform target;
public GameObject background_1;
public GameObject paralax_a;
public GameObject paralax_b;
public GameObject paralax_c;
public GameObject paralax_d;

public float horizontalOffset;
public float currentOffset;
public int paralaxFactor = 3;

float bottomMin;

public float cameraPanSpeed = 5.0f;

public void SetCameraPosition(CameraPosition position) {

    if (position == CameraPosition.Centered) {
        horizontalOffset = 0;
    }
    else if (position == CameraPosition.Left) {
        horizontalOffset = (Camera.main.orthographicSize * Camera.main.aspect) / 2.0f;
    }
    else if (position == CameraPosition.Right) {
        horizontalOffset = -(Camera.main.orthographicSize * Camera.main.aspect) / 2.0f;
    }
}

// Use this for initialization
void Start () {
	// This height puts the bottom of the view at world y 0.
	bottomMin = Camera.main.orthographicSize;
}

// Update is called once per frame
void Update () {

    if (horizontalOffset != currentOffset) {
        if (currentOffset < horizontalOffset) {
            currentOffset += cameraPanSpeed * Time.deltaTime;
            if (currentOffset > horizontalOffset) {
                currentOffset = horizontalOffset;
            }
        }

        if (currentOffset > horizontalOffset) {
            currentOffset -= cameraPanSpeed * Time.deltaTime;
            if (currentOffset < horizontalOffset) {
                currentOffset = horizontalOffset;
            }
        }
    }

    if (target) {
        // Here x is not clamped to any boundary.
        transform.position = new Vector3(target.position.x + currentOffset, bottomMin, transform.position.z);
    }

    // Only background_1 is null-checked, so all four parallax objects must be assigned whenever it
    // is.
    if (background_1 != null) {
		// Move background sprites
		Camera cam = Camera.main;
		// The background tracks the camera's x exactly, at height orthographicSize.
		background_1.transform.position = new Vector3(cam.transform.position.x ,cam.orthographicSize, background_1.transform.position.z);

		// The horizontal size

		// Layer A is layer 1 + in between 
		float spriteWidthA = (paralax_a.GetComponent<SpriteRenderer>().sprite.bounds.size.x) * paralax_a.transform.localScale.x;
		float spriteWidthB = (paralax_b.GetComponent<SpriteRenderer>().sprite.bounds.size.x) * paralax_b.transform.localScale.x;

		// Add them together to get the full layer size
		float fullWidth = spriteWidthA + spriteWidthB;

		// Get the number of layers we have travelled past
		int factor = (int)Mathf.Floor(cam.transform.position.x / (fullWidth * paralaxFactor));

		// Since we want the layers to lag by a certain amount, figure out how far through the layer we are
		float portion = cam.transform.position.x - factor * (fullWidth * paralaxFactor);

		// Example: fullWidth 10 and paralaxFactor 3 give a period of 30. A camera x of 45 gives
		// factor 1 and portion 15, so a sits at 30 + 2*15/3 = 40, lagging the camera by 5. At a
		// period boundary the layer jumps by period/paralaxFactor, which equals fullWidth, one
		// strip width.
		Vector3 adjustmentVector = new Vector3(
			factor * (fullWidth *paralaxFactor) + (paralaxFactor - 1) * portion / paralaxFactor, 
			paralax_a.transform.position.y, 
			paralax_a.transform.position.z);
		paralax_a.transform.position = adjustmentVector;

		// b starts one widthA to the right of a, overlapping it by 0.01 units.
		adjustmentVector = new Vector3(
			paralax_a.transform.position.x + spriteWidthA - 0.01f,
			paralax_b.transform.position.y,
			paralax_b.transform.position.z);
		paralax_b.transform.position = adjustmentVector;

		// c sits one widthA to the left of a, with the same 0.01 overlap.
		adjustmentVector = new Vector3(
			paralax_a.transform.position.x - spriteWidthA + 0.01f,
			paralax_c.transform.position.y,
			paralax_c.transform.position.z);
		paralax_c.transform.position = adjustmentVector;

		// d continues the strip one widthB to the right of b.
		adjustmentVector = new Vector3(
			paralax_b.transform.position.x + spriteWidthB - 0.01f,
			paralax_d.transform.position.y,
			paralax_d.transform.position.z);
		paralax_d.transform.position = adjustmentVector;
    }
}
}
