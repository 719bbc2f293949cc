/*
 * A walking enemy driven through Controller2D. Each frame it applies gravity, walks at speed in
 * its current direction, and turns around when the controller reports a side hit. Touching the
 * player kills the player, whichever of them moves into the other. Its start position comes from
 * serialized level data, and animation events move it onto the Enemies sorting layer and start it
 * walking.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SA1
{
    public class PedroBearController : Enemy, ICollisionDirector, ICollisionType, IActivateable, IDeserializable
    {
        public float speed = 1;
        /// <summary>
        /// Sign of horizontal travel. A value of 0 stands still until the first landing, which
        /// turns it into -1.
        /// </summary>
        public int direction = -1;
        public float spawnSpeed = 1;
        public CollisionType collisionType = SA1.CollisionType.Enemy;

        private Controller2D controller;
        private float gravity = -30;
        public Vector2 velocity = new Vector2(0, 0);
        private bool spawnJump = false;

        // Start is called before the first frame update
        void Start()
        {
            controller = GetComponent<Controller2D>();
            controller.onControllerCollidedEvent += OnControllerCollision;

            // The default, unmirrored scale faces left; direction 1 mirrors the sprite.
            if (direction == -1) {
                FlipX(false);
            } else {
                FlipX(true);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // if on ground, velocity y = 0
            velocity.y += Time.deltaTime * gravity;
            // Recomputed every frame, so a direction change takes effect on the next move.
            velocity.x = speed * direction;

            if (controller.collisions.below) {
                // Landing clears the accumulated fall speed, so gravity does not keep building
                // while grounded.
                velocity.y = 0;
                
                if (direction == 0) {
                    direction = -1;
                }
            }

            controller.Move(velocity * Time.deltaTime, false);
        }

        public override void CollisionWithPlayer(Player player, RaycastHit2D hit)
        {
            player.Die();
        }

        public void OnControllerCollision(RaycastHit2D hit)
        {
            if (hit.collider.CompareTag("Player")) {
                Debug.Log("Enemy runs into player");
                Player player = hit.collider.GetComponent<Player>();
                player.Die();
            }
            // don't collide left/right if coming from above
            else if (hit.normal.y == 0) {
                if (hit.collider.CompareTag("Enemy")) {
                    Debug.Log("Hitting enemy");
                }

                // check left/right
                if (hit.normal.x < 0) {
                    // A normal pointing left means the obstacle is on the right, so the bear turns
                    // left, and the other way round.
                    direction = (int)KeyDirection.LEFT;
                    FlipX(false);
                } else {
                    direction = (int)KeyDirection.RIGHT;
                    FlipX(true);
                }
            }
        }

        /// <summary>
        /// Only colliders tagged Enemy get false; every other hit gets true.
        /// </summary>
        public bool CollisionPreStep(RaycastHit2D hit)
        {
            // don't collide with other enemies if coming from above (or much at all tbh)
            if (hit.collider.CompareTag("Enemy")) {
                return false;
            }

            return true;
        }

        void MoveToEnemiesSortingLayer()
        {
            // animation event
            GetComponent<SpriteRenderer>().sortingLayerName = "Enemies";
        }

        void EnableHorizontalMovement()
        {
            // animation event
            direction = (int)KeyDirection.LEFT;
            if (spawnJump) {
                direction = (int)KeyDirection.RIGHT;
            }
        }

        public void Deserialize(List<object> serializedData)
        {
            List<object> position = serializedData[2] as List<object>;
            int x = System.Convert.ToInt32(position[1]);
            int y = System.Convert.ToInt32(position[2]);
            // Stored coordinates are in fiftieths of a unit, so (250, 100) lands at (5, 2). Entry
            // 2 holds them at indices 1 and 2.
            transform.position = new Vector3(x / 50f, y / 50f);
        }

        private void FlipX(bool flip)
        {
            // The scale is negated only when its sign disagrees with the request, so repeated
            // calls with the same argument do nothing.
            if (flip) {
                if (transform.localScale.x > 0) {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                }
            }

            if (!flip) {
                if (transform.localScale.x < 0) {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                }
            }
        }

        public CollisionType CollisionType()
        {
            return collisionType;
        }

        public void Activate()
        {
            gameObject.SetActive(true);
        }
    }
}
