/*
 * Moves this object so a target stays in view horizontally, and keeps two edge colliders just
 * outside the left and right sides of the view. SetCameraPosition picks a goal offset, and
 * LateUpdate eases toward it. Start sizes the colliders and then calls ComputeBoundaries, which
 * needs mainCamera to be set first. LateUpdate clamps x between minCameraX and rightBoundary.
 * Because minCameraX is raised to the last x each frame, normal following does not scroll back
 * left. ComputeBoundaries resets that floor to leftBoundary.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
  public Transform target;
  public Transform cameraMin;
  public Transform cameraMax;

  public Collider2D LeftCollider; //camera left boundary
  public Collider2D RightCollider; //camera right boundary

  public float horizontalOffset;
  public float currentOffset;
  public int paralaxFactor = 3;
  float bottomMin;
  float minCameraX;
  public bool scrollVertically = false;

  public float cameraPanSpeed = 5.0f;

  public void SetCameraPosition(CameraPosition position)
  {

      if (position == CameraPosition.Centered)
      {
          horizontalOffset = 0;
      }
      else if (position == CameraPosition.Left) {
          // orthographicSize * aspect is half the visible width, so the offset is a quarter of the
          // view width. It is positive, which puts the camera to the right of the target. Example:
          // size 5 and aspect 2 give an offset of 2.5.
          horizontalOffset = (Camera.main.orthographicSize * Camera.main.aspect) / 2.0f;
      }
      else if (position == CameraPosition.Right) {
          horizontalOffset = -(Camera.main.orthographicSize * Camera.main.aspect) / 2.0f;
      }
  }

  float leftBoundary;
  float rightBoundary;

  Camera mainCamera;

  // Start is called before the first frame update
  void Start()
  {
      mainCamera = Camera.main;
      // Placing the camera center at y = orthographicSize puts the bottom of the view at world y
      // 0. This is the fixed height used when scrollVertically is off.
      bottomMin = mainCamera.orthographicSize;
      float x = mainCamera.orthographicSize * mainCamera.aspect;
      // Each collider is shifted out by the view half-width plus half its own width, so its inner
      // face lines up with the screen edge.
      LeftCollider.offset = new Vector2(-x - LeftCollider.bounds.size.x / 2.0f, LeftCollider.offset.y);
      RightCollider.offset = new Vector2(x + RightCollider.bounds.size.x / 2.0f, RightCollider.offset.y);
      ComputeBoundaries();
  }

  public void ComputeBoundaries()
  {
      float x = mainCamera.orthographicSize * mainCamera.aspect;
      // The camera center must stay half a view width inside cameraMin and cameraMax, so the whole
      // view remains between the two markers.
      leftBoundary = cameraMin.position.x + x;
      rightBoundary = cameraMax.position.x - x;
      minCameraX = leftBoundary;
  }

  // Update is called once per frame
  void LateUpdate()
  {

      // Steps currentOffset toward horizontalOffset at cameraPanSpeed units per second and clamps
      // it so it never overshoots. Example: at speed 5 and 60 fps, each frame moves it about
      // 0.083.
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
            // x is the larger of the floor and the target's x plus the offset, then capped at
            // rightBoundary.
            float x = Mathf.Max(minCameraX, target.position.x + currentOffset);
          x = Mathf.Min(x, rightBoundary);
            transform.position = new Vector3(x, scrollVertically ? target.transform.position.y : bottomMin, transform.position.z);

          // The position just used becomes the new left floor for the next frame.
          minCameraX = transform.position.x;
        }
  }
}
