/*
 * Moves an enemy mushroom that walks under gravity, turns on side hits and kills the player on
 * contact; it can also rise out of a box before walking. Controller2D does the movement: Update
 * builds a velocity and passes one frame of it to Move, and the controller reports hits back
 * through OnControllerCollision. SpawnOutOfBox starts a timed rise, during which Update moves
 * straight up, and two delayed calls end the rise and start walking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA1
{
    public class PurpleMushroomController
        : Enemy,
            ICollisionDirector,
            ICollisionType,
            IActivateable
    {
        public AudioClip spawnSound;
        public float speed = 1.0f;
        public int direction = -1;
        public float spawnSpeed = 1.0f;

        public CollisionType collisionType = SA1.CollisionType.Enemy;
        Controller2D controller;

        float gravity = -15.0f;

        Vector2 velocity = new Vector2();
        Collider2D spawnBoxCollider;
        bool spawnJump = false;

        private void Start()
        {
            controller = GetComponent<Controller2D>();
            controller.onControllerCollidedEvent += OnControllerCollision;
            Camera c = Camera.main;
            // The left view edge is the camera's x plus the FollowTarget left collider's x offset;
            // the spawn sound plays only when the mushroom starts at or right of it.
            float leftCamEdge = c.transform.position.x
                + c.GetComponent<FollowTarget>().LeftCollider.offset.x;
            if (transform.position.x >= leftCamEdge)
            {
                SFXPlayer.Play(spawnSound, 1.0f);
            }
        }

        private void Update()
        {
            velocity.y += Time.deltaTime * gravity;
            velocity.x = speed * direction;
            //Check if we have collided below
            if (controller.collisions.below)
            {
                velocity.y = 0.0f;
                // Direction 0 is the still state set while spawning from a box; touching ground
                // turns it into walking left.
                if (direction == 0)
                {
                    direction = -1;
                }
            }

            // A set spawnBoxCollider means the rise is still on, so the mushroom moves up at
            // spawnSpeed and velocity is not applied. velocity.y keeps growing under gravity
            // meanwhile, which is why FinishedSpawning zeroes it.
            if (spawnBoxCollider != null)
            {
                controller.Move(new Vector2(0.0f, spawnSpeed) * Time.deltaTime, false);
            }
            else
            {
                controller.Move(velocity * Time.deltaTime, false);
            }

            if (transform.position.y < -5)
            {
                Destroy(this.gameObject);
            }
        }

        public override void CollisionWithPlayer(Player player, RaycastHit2D hit)
        {
            player.Die();
        }

        public void OnControllerCollision(RaycastHit2D hit)
        {
            if (hit.collider.CompareTag("Player"))
            {
                Debug.Log("Enemy runs into player");
                Player p = hit.collider.GetComponent<Player>();
                p.Die();
            }
            else if (hit.normal.y == 0)
            {
                if (hit.collider.CompareTag("Enemy"))
                {
                    Debug.Log("Hitting enemy");
                }
                // A side hit has a zero y normal. A negative x normal means the obstacle is on the
                // right, so the mushroom turns left and unflips; otherwise it turns right and
                // flips.
                if (hit.normal.x < 0)
                {
                    direction = -1;
                    FlipX(false);
                }
                else
                {
                    direction = 1;
                    FlipX(true);
                }
            }
        }

        public bool CollisionPreStep(RaycastHit2D hit)
        {
            if (hit.collider.CompareTag("Enemy"))
            {
                return false;
            }
            return true;
        }

        void FinishedSpawning()
        {
            velocity.y = 0;
            spawnBoxCollider = null;
            GetComponent<SpriteRenderer>().sortingLayerName = "Enemies";
        }

        void MoveToEnemiesSortingLayer()
        {
            GetComponent<SpriteRenderer>().sortingLayerName = "Enemies";
        }

        void EnableHorizontalMovement()
        {
            direction = -1;
            if (spawnJump)
            {
                direction = 1;
            }
        }

        public void SpawnOutOfBox(BoxController box)
        {
            velocity.y = 0;
            direction = 0;
            spawnJump = true;
            FlipX(true);
            GetComponent<SpriteRenderer>().sortingLayerName = "Entities";
            spawnBoxCollider = box.GetComponent<BoxCollider2D>();
            // The rise distance is half the mushroom's collider height plus half the box's: with
            // both 1 unit tall and spawnSpeed 1, that is 1 unit over 1 second.
            float diffY =
                GetComponent<BoxCollider2D>().size.y / 2.0f
                + spawnBoxCollider.GetComponent<BoxCollider2D>().size.y / 2.0f;
            float spawnTime = diffY / spawnSpeed;
            // Both methods are called by name after spawnTime, so renaming either one breaks the
            // call without a compile error. spawnJump stays true, so EnableHorizontalMovement then
            // sends this mushroom right.
            Invoke("FinishedSpawning", spawnTime);
            Invoke("EnableHorizontalMovement", spawnTime);
        }

        public void Deserialize(List<object> serializedData)
        {
            List<object> position = serializedData[2] as List<object>;
            int x = Convert.ToInt32(position[1]);
            int y = Convert.ToInt32(position[2]);
            this.transform.position = new Vector3(x / 50.0f, y / 50.0f, 0);
        }

        /// <summary>
        /// flip true makes localScale.x negative and false makes it positive; a scale already on
        /// the wanted side is left as it is.
        /// </summary>
        void FlipX(bool flip)
        {
            if (flip)
            {
                if (transform.localScale.x > 0f)
                {
                    transform.localScale = new Vector3(
                        -transform.localScale.x,
                        transform.localScale.y,
                        transform.localScale.z
                    );
                }
            }
            if (!flip)
            {
                if (transform.localScale.x < 0f)
                {
                    transform.localScale = new Vector3(
                        -transform.localScale.x,
                        transform.localScale.y,
                        transform.localScale.z
                    );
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
