using System.Collections.Generic;
using UnityEngine;

namespace SA1
{
    /// <summary>
    /// Moves the object's box collider by raycasts against collisionMask. The object's own
    /// ICollisionDirector is asked about each collider a ray meets, and a false lets the object
    /// pass through it. Colliders that stop the move set the collision flags and are reported once
    /// per Move through onControllerCollidedEvent.
    /// </summary>
    public class Controller2D : RaycastController
    {
        public delegate void ControllerCollidedDelegate(RaycastHit2D hit);
        public event ControllerCollidedDelegate onControllerCollidedEvent;

        public CollisionInfo collisions;
        public bool handleNoCollisions;

        ICollisionDirector director;
        /// <summary>
        /// Hits that cut this Move short, in ray order. A collider may appear more than once.
        /// </summary>
        List<RaycastHit2D> stoppedBy = new List<RaycastHit2D>();
        /// <summary>
        /// The director's answer for each collider. It is cleared at the start of each direction,
        /// so the director is asked again when the object moves the other way.
        /// </summary>
        Dictionary<Collider2D, bool> answers = new Dictionary<Collider2D, bool>();

        public override void Awake()
        {
            base.Awake();
            director = GetComponent<ICollisionDirector>();
        }

        public void Move(Vector2 moveAmount, bool standingOnPlatform = false)
        {
            Move(moveAmount, Vector2.zero, standingOnPlatform);
        }

        public void Move(Vector2 moveAmount, Vector2 input, bool standingOnPlatform = false)
        {
            UpdateRaycastOrigins();
            // The flags describe only this Move. Nothing carries over from the last one.
            collisions.Reset();
            stoppedBy.Clear();

            if (!handleNoCollisions) {
                if (moveAmount.x != 0) {
                    // Horizontal comes first. The vertical rays are then offset by the clipped x
                    // move, so they probe where the object will end up.
                    HorizontalCollisions(ref moveAmount);
                }
                if (moveAmount.y != 0) {
                    VerticalCollisions(ref moveAmount);
                }
            }

            transform.Translate(moveAmount);

            if (standingOnPlatform) {
                // A platform carrying the object counts as ground even when no downward ray hit.
                collisions.below = true;
            }

            if (onControllerCollidedEvent != null) {
                // Several rays often meet the same collider. Each collider is reported once, with
                // its first hit.
                HashSet<Collider2D> reported = new HashSet<Collider2D>();
                // Loops over a copy, so a handler that calls Move again, which clears stoppedBy,
                // does not break this loop.
                foreach (RaycastHit2D hit in stoppedBy.ToArray()) {
                    if (reported.Add(hit.collider)) {
                        onControllerCollidedEvent(hit);
                    }
                }
            }
        }

        void HorizontalCollisions(ref Vector2 moveAmount)
        {
            float directionX = Mathf.Sign(moveAmount.x);
            // The skin is added to the ray and taken off the hit. For a move of 0.1 and a skin of
            // 0.02, the ray is 0.12, and a hit at 0.05 cuts the move to 0.03.
            float rayLength = Mathf.Abs(moveAmount.x) + skinWidth;
            answers.Clear();

            for (int i = 0; i < horizontalRayCount; i++) {
                Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
                rayOrigin += Vector2.up * (horizontalRaySpacing * i);
                RaycastHit2D hit = Cast(rayOrigin, Vector2.right * directionX, rayLength);

                if (hit) {
                    moveAmount.x = (hit.distance - skinWidth) * directionX;
                    // Later rays reach only as far as the nearest hit so far, so the move ends at
                    // the closest collider.
                    rayLength = hit.distance;
                    collisions.left = directionX == -1;
                    collisions.right = directionX == 1;
                    stoppedBy.Add(hit);
                }
            }
        }

        void VerticalCollisions(ref Vector2 moveAmount)
        {
            float directionY = Mathf.Sign(moveAmount.y);
            float rayLength = Mathf.Abs(moveAmount.y) + skinWidth;
            answers.Clear();

            for (int i = 0; i < verticalRayCount; i++) {
                Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
                // Rays fan out across the width, shifted by this frame's x move.
                rayOrigin += Vector2.right * (verticalRaySpacing * i + moveAmount.x);
                RaycastHit2D hit = Cast(rayOrigin, Vector2.up * directionY, rayLength);

                if (hit) {
                    moveAmount.y = (hit.distance - skinWidth) * directionY;
                    rayLength = hit.distance;
                    collisions.below = directionY == -1;
                    collisions.above = directionY == 1;
                    stoppedBy.Add(hit);
                }
            }
        }

        /// <summary>
        /// The nearest collider on the ray that stops the object. Its own colliders and colliders
        /// the ray starts in are passed, and so is each one the director lets through; the director
        /// is asked once per collider and direction in a Move.
        /// </summary>
        RaycastHit2D Cast(Vector2 rayOrigin, Vector2 direction, float rayLength)
        {
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(rayOrigin, direction, rayLength, collisionMask)) {
                // A distance of 0 means the ray starts inside that collider. Skipping it lets the
                // object move out of an overlap.
                if (hit.distance == 0 || hit.collider.gameObject == gameObject) {
                    continue;
                }
                bool stops;
                // The director is asked once per collider per direction, so any side effects of
                // its answer happen once.
                if (!answers.TryGetValue(hit.collider, out stops)) {
                    // With no director, every collider on collisionMask stops the object.
                    stops = director == null || director.CollisionPreStep(hit);
                    answers[hit.collider] = stops;
                }
                if (stops) {
                    return hit;
                }
            }
            // A default hit has no collider and tests false.
            return new RaycastHit2D();
        }

        public struct CollisionInfo
        {
            public bool above, below;
            public bool left, right;

            public void Reset()
            {
                above = below = false;
                left = right = false;
            }
        }
    }
}
