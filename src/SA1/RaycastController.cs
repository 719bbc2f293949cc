using UnityEngine;

namespace SA1
{
    /// <summary>
    /// Casts rays from the edges of the object's box collider, inset by skinWidth. horizontalRayCount
    /// rays are spread up the sides and verticalRayCount rays along the top and bottom.
    /// </summary>
    [RequireComponent(typeof(BoxCollider2D))]
    public class RaycastController : MonoBehaviour
    {
        public LayerMask collisionMask;

        public const float skinWidth = .015f;
        public int horizontalRayCount = 4;
        public int verticalRayCount = 4;

        [HideInInspector]
        public float horizontalRaySpacing;
        [HideInInspector]
        public float verticalRaySpacing;

        [HideInInspector]
        public BoxCollider2D boxCollider;
        public RaycastOrigins raycastOrigins;

        public virtual void Awake()
        {
            boxCollider = GetComponent<BoxCollider2D>();
        }

        public virtual void Start()
        {
            CalculateRaySpacing();
        }

        public void UpdateRaycastOrigins()
        {
            Bounds bounds = boxCollider.bounds;
            Vector2 min = new Vector2(bounds.min.x + skinWidth, bounds.min.y + skinWidth);
            Vector2 max = new Vector2(bounds.max.x - skinWidth, bounds.max.y - skinWidth);

            raycastOrigins.bottomLeft = min;
            raycastOrigins.bottomRight = new Vector2(max.x, min.y);
            raycastOrigins.topLeft = new Vector2(min.x, max.y);
        }

        /// <summary>
        /// At least two rays per side, so the corners are always covered.
        /// </summary>
        public void CalculateRaySpacing()
        {
            Bounds bounds = boxCollider.bounds;
            float width = bounds.size.x - 2 * skinWidth;
            float height = bounds.size.y - 2 * skinWidth;

            if (horizontalRayCount < 2) {
                horizontalRayCount = 2;
            }
            if (verticalRayCount < 2) {
                verticalRayCount = 2;
            }

            horizontalRaySpacing = height / (horizontalRayCount - 1);
            verticalRaySpacing = width / (verticalRayCount - 1);
        }

        public struct RaycastOrigins
        {
            public Vector2 topLeft;
            public Vector2 bottomLeft, bottomRight;
        }
    }
}
