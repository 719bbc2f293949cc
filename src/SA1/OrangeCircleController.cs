/*
 * A projectile that falls under gravity from its starting velocity, kills the player on trigger
 * contact, and is destroyed once below y = -1.
 */
using UnityEngine;

namespace SA1
{
    public class OrangeCircleController : MonoBehaviour
    {
        public Vector2 velocity;
        public float gravity = -9.6f;

        public void Update()
        {
            if (transform.position.y < -1f) {
                Destroy(gameObject);
            }

            velocity.y += gravity * Time.deltaTime;
            transform.Translate(velocity.x * Time.deltaTime, velocity.y * Time.deltaTime, 0f);
        }

        public void OnTriggerEnter2D(Collider2D collision)
        {
            // Assumes anything tagged Player has a Player component.
            if (collision.CompareTag("Player")) {
                collision.GetComponent<Player>().Die();
            }
        }
    }
}
