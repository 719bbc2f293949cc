using UnityEngine;

namespace SA1
{
    /// <summary>
    /// A goomba that walks with its Controller2D. Out of its shell it kills the player on touch;
    /// stomped, it goes into its shell and stops, and then it is harmless.
    /// </summary>
    public class ShellGoombaController : Enemy, ICollisionDirector, IActivateable {
        public float speed = 1f;
        public int direction = -1;
        public float spawnSpeed = 1f;
        public bool active;
        public SheelGoombaState state = SheelGoombaState.OutOfShell;
        public Sprite inShellSprite;
        public AudioClip stompClip;
        private Controller2D controller;
        private float gravity = -15f;
        private Vector2 velocity = new Vector2();
        private Collider2D spawnBoxCollider;

        void Start () {
            controller = GetComponent<Controller2D>();
            controller.onControllerCollidedEvent += OnControllerCollision;
        }

        void Update () {
            // Until Activate or SpawnOutOfBox runs, it neither falls nor moves.
            if (!active) {
                return;
            }
            velocity.y += Time.deltaTime * gravity;
            // In its shell it still falls but no longer walks.
            velocity.x = state == SheelGoombaState.InShell ? 0f : speed * direction;

            // These flags come from the previous frame's Move, since Move runs after this check.
            if (controller.collisions.below) {
                velocity.y = 0f;
                // A direction of 0 is left by SpawnOutOfBox.
                if (direction == 0) {
                    direction = -1;
                }
            }

            // While rising out of a box it moves straight up at spawnSpeed.
            if (spawnBoxCollider == null) {
                // This Move fires OnControllerCollision, which can turn it around or kill the
                // player.
                controller.Move(velocity * Time.deltaTime);
            } else {
                controller.Move(new Vector2(0f, spawnSpeed) * Time.deltaTime);
            }
            // It fell below the level, so it is removed.
            if (transform.position.y < -5f) {
                Destroy(gameObject);
            }
        }

        public override void CollisionWithPlayer(Player player, RaycastHit2D hit) {
            if (state == SheelGoombaState.InShell) {
                return;
            }
            // A normal pointing up means the player came down on top of it, which is a stomp.
            if (hit.normal.y > 0) {
                state = SheelGoombaState.InShell;
                GetComponent<SpriteRenderer>().sprite = inShellSprite;
                player.SetVerticalVelocity(10f);
                player.notGroundedThisFrame = true;
                SFXPlayer.Play(stompClip, 1f);
            } else {
                player.Die();
            }
        }

        public void OnControllerCollision(RaycastHit2D hit) {
            // Walking into the player kills only while it is out of its shell.
            if (hit.collider.CompareTag("Player")) {
                if (state == SheelGoombaState.OutOfShell) {
                    hit.collider.GetComponent<Player>().Die();
                }
            } else if (hit.normal.y == 0) {
                // Turns away from the side it hit.
                direction = hit.normal.x < 0 ? -1 : 1;
            }
        }

        public bool CollisionPreStep(RaycastHit2D hit) {
            // Other enemies are let through, so goombas pass one another instead of blocking.
            return !hit.collider.CompareTag("Enemy");
        }

        public void SpawnOutOfBox(BoxController box) {
            active = true;
            velocity.y = 0f;
            direction = 0;
            GetComponent<SpriteRenderer>().sortingLayerName = "Entities";
            spawnBoxCollider = box.GetComponent<BoxCollider2D>();
            // The rise is half of each height. A 1-high goomba and a 1-high box give 1, which
            // takes 1 s at spawnSpeed 1.
            float distance = GetComponent<BoxCollider2D>().size.y / 2f + spawnBoxCollider.GetComponent<BoxCollider2D>().size.y / 2f;
            // Called by name, so renaming FinishedSpawning breaks the spawn without a compile
            // error.
            Invoke("FinishedSpawning", distance / spawnSpeed);
        }

        /// <summary>
        /// Out of the box it walks right, as the other goombas do.
        /// </summary>
        private void FinishedSpawning() {
            velocity.y = 0f;
            spawnBoxCollider = null;
            direction = 1;
            GetComponent<SpriteRenderer>().sortingLayerName = "Enemies";
        }

        public void Activate() {
            active = true;
        }
    }
}
