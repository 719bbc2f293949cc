/*
 * A vertically moving platform that carries or pushes objects on passengerMask, using the raycast
 * origins and spacing from RaycastController. Each frame it works out its own step, casts rays to
 * find what it touches, moves pushed objects before itself and riders after. Its step is one of
 * three: a constant climb, a sink that starts once something rides it, or a faster climb after the
 * assigned spawner raises OnSpeedUp. A nonzero TTL destroys it after that many seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA1
{
    public class PlatformController : RaycastController
    {
        public LayerMask passengerMask;

        public Vector3[] localWaypoints;
        /// <summary>
        /// Waypoints fixed in world space once in Start by adding the starting position; the gizmo
        /// draws these during play.
        /// </summary>
        Vector3[] globalWaypoints;

        public float speed;
        /// <summary>
        /// Three times speed, taken once in Start, so later changes to speed do not carry over.
        /// </summary>
        float fasterSpeed;
        bool spedUp;

        public bool cyclic;
        public float waitTime;
        /// <summary>
        /// Zero means no timed destruction.
        /// </summary>
        public float TTL;

        [Range(0, 2)]
        public float easeAmount;

        public bool justGoDown;
        /// <summary>
        /// When set, sinking latches on through continueFalling and keeps going after the rider
        /// leaves.
        /// </summary>
        public bool continueFallingType;

        List<PassengerMovement> passengerMovement;
        HashSet<Transform> movedPassengers;
        /// <summary>
        /// Used only as a distance filter before any raycasts.
        /// </summary>
        public Transform player;
        bool continueFalling;
        public float goDownSpeed = 1;

        /// <summary>
        /// Caches each passenger's Controller2D the first time that passenger is moved.
        /// </summary>
        Dictionary<Transform, Controller2D> passengerDictionary = new Dictionary<Transform, Controller2D>();

        private SpawnPlatforms1 _spawner;
        public SpawnPlatforms1 spawner
        {
            get { return _spawner; }
            set
            {
                _spawner = value;
                // Subscribes on every assignment; OnDisable removes the handler from the current
                // spawner.
                _spawner.OnSpeedUp += SpeedUp;
            }
        }


        public override void Start()
        {
            base.Start();
            passengerMovement = new List<PassengerMovement>();
            movedPassengers = new HashSet<Transform>();

            fasterSpeed = speed * 3;

            globalWaypoints = new Vector3[localWaypoints.Length];
            for (int i = 0; i < localWaypoints.Length; i++) {
                globalWaypoints[i] = localWaypoints[i] + transform.position;
            }

            if (TTL != 0) {
                Invoke("DestroyMe", TTL);
            }
        }

        public void OnDisable()
        {
            if (_spawner != null) {
                _spawner.OnSpeedUp -= SpeedUp;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Passenger moves are computed from positions before the move. Pushed objects move
            // first, so the platform does not step into them. Riders move after, so they follow
            // the platform.
            UpdateRaycastOrigins();

            Vector3 velocity = CalculatePlatformMovement();
            CalculatePassengerMovement(velocity);
            MovePassengers(true);
            transform.Translate(velocity);
            MovePassengers(false);
        }

        private void DestroyMe()
        {
            Destroy(gameObject);
        }

        float Ease(float x)
        {
            float a = easeAmount + 1f;
            // A curve over 0 to 1. With easeAmount 0 it returns x; with easeAmount 1 at x = 0.25
            // it gives 0.0625 / (0.0625 + 0.5625) = 0.1.
            return Mathf.Pow(x, a) / (Mathf.Pow(x, a) + Mathf.Pow(1 - x, a));
        }

        Vector3 CalculatePlatformMovement()
        {
            // Every branch returns zero x, so the platform only ever moves vertically; the sped-up
            // climb overrides the other modes.
            if (spedUp) {
                return new Vector3(0, fasterSpeed * Time.deltaTime, 0);
            }

            if (justGoDown) {
                // passengerMovement still holds last frame's result here, so sinking starts the
                // frame after a rider is found.
                if (continueFalling || (passengerMovement != null && passengerMovement.Count > 0)) {
                    if (continueFallingType) {
                        continueFalling = true;
                    }

                    return new Vector3(0, -goDownSpeed * Time.deltaTime, 0);
                }

                return Vector3.zero;
            }
            return new Vector3(0, speed * Time.deltaTime, 0);
        }

        void MovePassengers(bool beforeMovePlatform)
        {
            foreach (PassengerMovement passenger in passengerMovement) {
                if (!passengerDictionary.ContainsKey(passenger.transform)) {
                    passengerDictionary.Add(passenger.transform, passenger.transform.GetComponent<Controller2D>());
                }

                // Each passenger moves once per frame, in the phase its flag selects.
                if (passenger.moveBeforePlatform == beforeMovePlatform) {
                    passengerDictionary[passenger.transform].Move(passenger.velocity, passenger.standingOnPlatform);
                }
            }
        }

        void CalculatePassengerMovement(Vector3 velocity)
        {
            passengerMovement.Clear();
            movedPassengers.Clear();

            // Mathf.Sign gives 1 for zero, so an axis with no movement counts as up or right.
            float directionX = Mathf.Sign(velocity.x);
            float directionY = Mathf.Sign(velocity.y);

            // Performance
            Vector3 playerPos = player.transform.position;
            // If the player is more than 1 unit vertically or 1.1 horizontally from the platform's
            // pivot, the cleared lists stay empty and nothing is carried this frame, whatever else
            // sits on the platform.
            if (Mathf.Abs(playerPos.y - transform.position.y) > 1f || Mathf.Abs(playerPos.x - transform.position.x) > 1.1f) {
                return;
            }

            // Vertically moving platform
            if (velocity.y != 0) {
                // Reaches this frame's step plus skinWidth.
                float rayLength = Mathf.Abs(velocity.y) + skinWidth;

                for (int i = 0; i < verticalRayCount; i++) {
                    Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
                    rayOrigin += Vector2.right * (verticalRaySpacing * i);

                    RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, passengerMask);

                    Debug.DrawRay(rayOrigin, Vector2.up * directionX * rayLength, Color.red);

                    if (hit) {
                        // A zero distance means the ray began inside the collider, so the hit is
                        // skipped.
                        if (hit.distance == 0) {
                            continue;
                        }

                        if (!movedPassengers.Contains(hit.transform)) {
                            movedPassengers.Add(hit.transform);

                            float pushX = (directionY == 1) ? velocity.x : 0;
                            // Pushes the passenger by the part of the step left after the gap: a
                            // step of 0.1, a skinWidth of 0.015 and a hit at 0.065 give 0.1 - 0.05
                            // = 0.05.
                            float pushY = velocity.y - (hit.distance - skinWidth) * directionY;
                            // Only objects above a rising platform count as standing on it.
                            passengerMovement.Add(new PassengerMovement(hit.transform, new Vector3(pushX, pushY), directionY == 1, true));
                        }
                    }
                }
            }

            // Horizontally moving platform
            if (velocity.x != 0) {
                float rayLength = Mathf.Abs(velocity.x) + skinWidth;

                for (int i = 0; i < horizontalRayCount; i++) {
                    Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
                    rayOrigin += Vector2.up * (horizontalRaySpacing * i);

                    RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, passengerMask);

                    Debug.DrawRay(rayOrigin, Vector2.right * directionX * rayLength, Color.blue);

                    if (hit && !movedPassengers.Contains(hit.transform)) {
                        movedPassengers.Add(hit.transform);

                        float pushX = velocity.x - (hit.distance - skinWidth) * directionX;
                        // Sideways pushes always add a small downward nudge of 0.05.
                        float pushY = -0.05f;

                        passengerMovement.Add(new PassengerMovement(hit.transform, new Vector3(pushX, pushY), false, true));
                    }
                }
            }

            // Passenger on top of a horizontally or downward moving platform
            if (directionY == -1 || velocity.y == 0 && velocity.x == 0) {
                // Reached when the platform is sinking or completely still, because && binds
                // before ||. A short 0.1 ray up from the top edge finds the riders.
                float rayLength = 0.1f;

                for (int i = 0; i < verticalRayCount; i++) {
                    Vector2 rayOrigin = raycastOrigins.topLeft + Vector2.right * (verticalRaySpacing * i);
                    RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up, rayLength, passengerMask);

                    Debug.DrawRay(rayOrigin, Vector2.up * directionX * rayLength, Color.green);

                    // Hits at zero distance are ignored, and anything already pushed this frame is
                    // not carried twice.
                    if (hit && hit.distance != 0 && !movedPassengers.Contains(hit.transform)) {
                        // upon entering trigger, speed up the platform
                        if (spawner != null) {
                            // Runs on every frame something rides the platform, not once per
                            // landing.
                            spawner.TrySpeedUp();
                        }

                        movedPassengers.Add(hit.transform);
                        float pushX = velocity.x;
                        float pushY = velocity.y;

                        // down movement platforms - handle continuing to push down once the player's on it - keep pushing till he's off! 
                        if (justGoDown) {
                            // Applies from the first frame of contact, while the platform's own
                            // step is still zero, so the rider is pushed down ahead of the
                            // platform.
                            pushY = -goDownSpeed * Time.deltaTime;
                        } else {
                            pushY = velocity.y;
                        }

                        // Riders move after the platform and are marked as standing on it.
                        passengerMovement.Add(new PassengerMovement(hit.transform, new Vector3(pushX, pushY), true, false));
                    }
                }
            }
        }

        public void SpeedUp()
        {
            // Latched; nothing in this class resets it.
            spedUp = true;
        }

        void OnDrawGizmos()
        {
            if (localWaypoints != null) {
                Gizmos.color = Color.red;
                float size = 0.3f;

                for (int i = 0; i < localWaypoints.Length; i++) {
                    // During play the cached positions are used, because the platform itself moves
                    // away from its start.
                    Vector3 globalWaypointPos = (Application.isPlaying) ? globalWaypoints[i] : localWaypoints[i] + transform.position;

                    Gizmos.DrawLine(globalWaypointPos - Vector3.up * size, globalWaypointPos + Vector3.up * size);
                    Gizmos.DrawLine(globalWaypointPos - Vector3.left * size, globalWaypointPos + Vector3.left * size);
                }
            }
        }

        /// <summary>
        /// One planned move for a passenger this frame; moveBeforePlatform picks the phase in
        /// MovePassengers.
        /// </summary>
        struct PassengerMovement
        {
            public Transform transform;
            public Vector3 velocity;
            public bool standingOnPlatform;
            public bool moveBeforePlatform;

            public PassengerMovement(Transform _transform, Vector3 _velocity, bool _standingOnPlatform, bool _moveBeforePlatform)
            {
                transform = _transform;
                velocity = _velocity;
                standingOnPlatform = _standingOnPlatform;
                moveBeforePlatform = _moveBeforePlatform;
            }
        }
    }
}
