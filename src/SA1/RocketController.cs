/*
 * Flies a rocket in a straight line at a fixed speed, points it along its travel direction, scales
 * its trail with speed and destroys it after ttl seconds. A nonzero velocity.y picks vertical
 * flight and wins over x; otherwise velocity.x picks left or right. Bricks it enters are told to
 * explode.
 */
using UnityEngine;

namespace SA1
{
    public class RocketController : MonoBehaviour
    {
        public Vector2 velocity;
        public float ttl = 15.0f;
        public ParticleSystem rocketTrail;
        public AudioClip launchSound;

        void Start()
        {
            SFXPlayer.Play(launchSound, 0.5f);
        }

        void Update()
        {
            if (Mathf.Abs(velocity.y) > 0.0f)
            {
                float y = Mathf.Abs(velocity.y) * Time.deltaTime;
                // Translate moves along the rocket's own up axis, so direction comes from the
                // rotation set below: 180 degrees points it down, -90 right and 90 left.
                transform.Translate(new Vector3(0.0f, y, 0.0f));
                var emission = rocketTrail.emission;
                // Trail emission is six particles per second per unit of speed, so speed 5 gives
                // 30.
                emission.rateOverTime = Mathf.Abs(velocity.y) * 6.0f;
                if (velocity.y < 0.0f)
                {
                    transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));
                }
            }
            else
            {
                float x = Mathf.Abs(velocity.x) * Time.deltaTime;
                transform.Translate(new Vector3(0.0f, x, 0.0f));
                var emission = rocketTrail.emission;
                emission.rateOverTime = Mathf.Abs(velocity.x) * 6.0f;
                if (velocity.x > 0.0f)
                {
                    transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -90.0f));
                    // Moving right also mirrors the sprite by making localScale.x negative.
                    if (transform.localScale.x > 0f)
                    {
                        transform.localScale = new Vector3(
                            -transform.localScale.x,
                            transform.localScale.y,
                            transform.localScale.z
                        );
                    }
                }
                else
                {
                    transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f));
                }
            }

            ttl -= Time.deltaTime;
            if (ttl < 0.0f)
            {
                Destroy(this.gameObject);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Brick"))
            {
                other.GetComponent<BrickController>().Explode();
            }
        }
    }
}
