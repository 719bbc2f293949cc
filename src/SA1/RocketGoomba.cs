/*
 * Flies sideways at speed units per second along its local x axis. A player landing on top bounces
 * up at 7, deathSound plays and the goomba is destroyed, while entering its trigger collider kills
 * the player.
 */
using UnityEngine;

namespace SA1
{
    public class RocketGoomba : Enemy {
        public float speed = -10f;
        public AudioClip deathSound;

        void Start () {
        }

        void Update() {
            transform.Translate(speed * Time.deltaTime, 0f, 0f);
        }

        public override void CollisionWithPlayer(Player player, RaycastHit2D hit) {
            if (hit.normal.y > 0) {
                player.SetVerticalVelocity(7f);
                player.notGroundedThisFrame = true;
                player.bounceOfEnemy = true;
                SFXPlayer.Play(deathSound, 1f);
                GameObject.Destroy(this.gameObject);
            }
        }

        void OnTriggerEnter2D(Collider2D other) {
            if (other.CompareTag("Player")) {
                other.GetComponent<Player>().Die();
            }
        }
    }
}
