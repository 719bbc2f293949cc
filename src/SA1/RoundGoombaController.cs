/*
 * Drives a walking enemy that sleeps until it is within one screen width of the player, unless it
 * waits for activateTrigger. Once awake it wakes its buddies and walks with gravity through
 * Controller2D, turning at walls. When spawned from a box, SpawnOutOfBox makes it rise straight up
 * at spawnSpeed and schedules FinishedSpawning and EnableHorizontalMovement to end the rise and
 * start it walking right. Stomping kills it unless GoSuper has been called; in super mode it is
 * bigger, cannot be stomped, and breaks any IBreakable it touches or overlaps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SA1
{
    public class RoundGoombaController : Enemy, IDeserializable, ICollisionDirector, ICollisionType, IActivateable, ICanArmTriggers {
        public float speed = 1f;
        public int direction = -1;
        public AudioClip deathClip;
        public AudioClip spawnClip;
        /// <summary>
        /// When non-empty, the goomba never wakes by distance and only becomes active through
        /// Activate.
        /// </summary>
        public string activateTrigger = string.Empty;
        public bool active;
        /// <summary>
        /// Each must carry an IActivateable component; all are activated the moment this goomba
        /// wakes by distance.
        /// </summary>
        public GameObject[] buddies;
        private Controller2D controller;
        public CollisionType collisionType = SA1.CollisionType.Enemy;
        private float gravity = -15f;
        private Vector2 velocity = new Vector2();
        /// <summary>
        /// Non-null only while rising out of a box; Update uses it to choose the straight-up spawn
        /// motion over normal movement.
        /// </summary>
        private Collider2D spawnBoxCollider;
        public float spawnSpeed = 1f;
        private GameObject player;
        private float screenWidth;
        public Sprite superSprite;
        private bool isSuper;

        void Start () {
            controller = GetComponent<Controller2D>();
            controller.onControllerCollidedEvent += OnControllerCollision;
            player = GameObject.Find ("Player");
            // Full visible width of the orthographic camera: with size 5 and aspect 16:9 this is
            // about 17.8 units, which is the wake-up distance.
            screenWidth = 2f * Camera.main.orthographicSize * Camera.main.aspect;
        }

        void Update () {
            if (!active) {
                if (activateTrigger.Length > 0) {
                    return;
                }
                // Only horizontal distance counts, so a goomba far above or below the player still
                // wakes.
                float distance = Mathf.Abs(transform.position.x - player.transform.position.x);
                if (distance <= screenWidth) {
                    active = true;
                    foreach (GameObject goomba in buddies) {
                        goomba.GetComponent<IActivateable>().Activate();
                    }
                }
                return;
            }
            // Gravity builds up every active frame and is cleared while standing on ground.
            velocity.y += Time.deltaTime * gravity;
            velocity.x = speed * direction;

            if (controller.collisions.below) {
                velocity.y = 0f;
                // A direction of 0, set while leaving a box, is replaced by -1 on the first
                // grounded frame.
                if (direction == 0) {
                    direction = -1;
                }
            }

            if (spawnBoxCollider == null) {
                controller.Move (velocity * Time.deltaTime);
            } else {
                // While spawning, velocity and gravity are ignored and the goomba only moves up at
                // spawnSpeed.
                controller.Move(new Vector2(0f, spawnSpeed) * Time.deltaTime);
            }
            // Falling below y -5 removes the goomba.
            if (transform.position.y < -5f) {
                Destroy(gameObject);
            }
        }

        public override void CollisionWithPlayer(Player player, RaycastHit2D hit) {
            bool isUpCollision = false;
            if (hit.normal.y > 0) {
                isUpCollision = true;
            }
            // A super goomba kills the player on any contact, even from above; a normal one dies
            // to a stomp and bounces the player up at 10.
            if (isSuper == false && (isUpCollision)) {
                Object.Destroy(gameObject);
                player.SetVerticalVelocity(10f);
                player.notGroundedThisFrame = true;
                SFXPlayer.Play(deathClip, 1f);
            } else {
                player.Die();
            }
        }

        public void OnControllerCollision(RaycastHit2D hit) {
            if (hit.collider.CompareTag("Player")) {
                Debug.Log("Enemy runs into player");
                Player player = hit.collider.GetComponent<Player>();
                player.Die();
            } else {
                // Only side hits (a normal with zero y) turn it. A normal pointing left means the
                // obstacle is on the right, so it walks left with a positive x scale; a normal
                // pointing right does the reverse.
                if (hit.normal.y == 0) {
                    if (hit.collider.CompareTag("Enemy")) {
                        Debug.Log ("Hitting enemy");
                    }
                    if (hit.normal.x < 0) {
                        direction = -1;
                        FlipX(false);
                    } else {
                        direction = 1;
                        FlipX(true);
                    }
                }
            }
        }

        /// <summary>
        /// Super mode breaks any IBreakable it runs into and returns false for every hit; normal
        /// mode returns false only for colliders tagged Enemy.
        /// </summary>
        public bool CollisionPreStep(RaycastHit2D hit) {
            if (isSuper) {
                return SuperCollisionPreStep(hit);
            }
            return NormalCollisionPreStep(hit);
        }

        private bool SuperCollisionPreStep(RaycastHit2D hit) {
            IBreakable iBreakable = hit.collider.GetComponent<IBreakable>();
            if (iBreakable != null) {
                iBreakable.Break();
            }
            return false;
        }

        public bool NormalCollisionPreStep(RaycastHit2D hit) {
            if (hit.collider.CompareTag("Enemy")) {
                return false;
            }
            return true;
        }

        public void GoSuper() {
            if (isSuper) {
                return;
            }
            isSuper = true;
            SpriteRenderer sp = GetComponent<SpriteRenderer>();
            sp.sprite = superSprite;
            BoxCollider2D col = GetComponent<BoxCollider2D>();
            // The collider is resized to the super sprite's bounds, then the ray counts are raised
            // to 4 and 8 and CalculateRaySpacing is called again for the new size.
            col.size = new Vector2 (superSprite.bounds.size.x, superSprite.bounds.size.y);
            controller.horizontalRayCount = 4;
            controller.verticalRayCount = 8;
            controller.CalculateRaySpacing();

            Vector2 min = new Vector2(col.bounds.min.x, col.bounds.min.y);
            Vector2 max = new Vector2(col.bounds.max.x, col.bounds.max.y);
            // Anything inside the enlarged bounds at the moment of growing is handled at once:
            // breakables are broken and an overlapping player dies.
            Collider2D[] objectsUnder = Physics2D.OverlapAreaAll(min, max);
            foreach (Collider2D overlappingCollider in objectsUnder) {
                IBreakable iBreakable = overlappingCollider.GetComponent<IBreakable>();
                if (iBreakable != null) {
                    iBreakable.Break();
                } else if (overlappingCollider.CompareTag("Player")) {
                    overlappingCollider.GetComponent<Player>().Die();
                }
            }
        }

        private void FinishedSpawning() {
            velocity.y = 0f;
            spawnBoxCollider = null;
            GetComponent<SpriteRenderer>().sortingLayerName = "Enemies";
        }

        private void MoveToEnemiesSortingLayer() {
            GetComponent<SpriteRenderer>().sortingLayerName = "Enemies";
        }

        private void EnableHorizontalMovement() {
            direction = -1;
            if (spawnJump) {
                direction = 1;
            }
        }

        bool spawnJump;

        public void SpawnOutOfBox(BoxController box) {
            velocity.y = 0f;
            // Direction 0 keeps it from walking while it rises; EnableHorizontalMovement later
            // sets 1 because spawnJump is true here.
            direction = 0;
            spawnJump = true;
            FlipX(true);
            // It sits on the Entities sorting layer while rising and returns to Enemies in
            // FinishedSpawning.
            GetComponent<SpriteRenderer>().sortingLayerName = "Entities";
            spawnBoxCollider = box.GetComponent<BoxCollider2D>();
            SFXPlayer.Play(spawnClip, 1f);
            float distance = GetComponent<BoxCollider2D>().size.y / 2f + spawnBoxCollider.GetComponent<BoxCollider2D>().size.y / 2f;
            // Rise time is distance over spawnSpeed plus 0.1 seconds. Own height 1 and box height
            // 1 give distance 1, so at spawnSpeed 1 both invoked methods run after 1.1 seconds.
            float time = distance / spawnSpeed + 0.1f;
            // Both methods are invoked by name, so renaming FinishedSpawning or
            // EnableHorizontalMovement breaks them without a compile error.
            Invoke("FinishedSpawning", time);
            Invoke("EnableHorizontalMovement", time);
        }

        public void Deserialize(List<object> serializedData) {
            List<object> position = serializedData[2] as List<object>;

            int x = System.Convert.ToInt32(position[1]);
            int y = System.Convert.ToInt32(position[2]);
            // Level coordinates are divided by 50, as in BoxController.Deserialize.
            this.transform.position = new Vector3(x / 50f, y / 50f, 0f);

            List<object> props = serializedData[3] as List<object>;
            // props entry 1 is the activation trigger id; an empty string leaves the goomba waking
            // by distance.
            this.activateTrigger = System.Convert.ToString(props[1]);
        }

        public void ArmTriggers() {
            if (activateTrigger.Length > 0) {
                // Registers this goomba with every TriggerController whose idString matches
                // activateTrigger.
                TriggerController[] triggerControllers = FindObjectsOfType(typeof (TriggerController)) as TriggerController[];
                foreach (TriggerController controller in triggerControllers) {
                    if (controller.idString == activateTrigger) {
                        controller.entities.Add(this.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the sign of the x scale rather than toggling it: true makes it negative and false
        /// positive, so repeated calls change nothing.
        /// </summary>
        void FlipX (bool flip) {
            if (flip) {
                if (transform.localScale.x > 0) {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                }
            } else if (!flip) {
                if (transform.localScale.x < 0) {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                }
            }
        }

        public CollisionType CollisionType() {
            return this.collisionType;
        }

        public void Activate() {
            active = true;
        }
    }
}
