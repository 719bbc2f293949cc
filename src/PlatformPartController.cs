/*
 * Moves a fragment by its velocity under a gravity of -15 per second, and destroys it once it
 * falls below y = -1.
 */
using UnityEngine;

public class PlatformPartController : MonoBehaviour
{
    private float gravity = -15;
    public Vector2 velocity = new Vector2(0, 0);

    private void Update()
    {
        velocity.y += Time.deltaTime * gravity;

        transform.Translate(velocity * Time.deltaTime);

        if (transform.position.y < -1f) {
            Destroy(gameObject);
        }
    }
}
