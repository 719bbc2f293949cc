/*
 * When the player collects this question mark, it enables every star in stars, lowers the brick by
 * 1.2 units and destroys itself. Until then it falls with its own gravity of -10 and stops when a
 * short downward ray hits collisionMask. It is destroyed if it falls below y -1.
 */
using UnityEngine;

namespace SA1 {
    public class GreenQuestionMark2Controller : GreenQuestionmarkController
    {
	    public StarController[] stars;
        public Transform brick;

        public override bool CollisionWithPlayerPrestep(Player p)
        {
            foreach (StarController s in stars) {
                s.gameObject.SetActive(true);
            }

	        brick.position = new Vector3(brick.position.x, brick.position.y - 1.2f, brick.position.z);

            Destroy(gameObject);
            return false;
        }

	    public LayerMask collisionMask;
	    private Vector2 velocity;
	    private Vector2 rayOrigin;
	    private float rayLength;

	    public void Start()
	    {
		    // The ray reaches 0.02 past the circle's radius, so the item counts as landed while
		    // touching ground within that margin.
		    rayLength = GetComponent<CircleCollider2D>().radius + 0.02f;
	    }


	    public void Update()
	    {
		    rayOrigin = transform.position;
		    RaycastHit2D hit = Physics2D.Raycast (rayOrigin, Vector2.down, rayLength, collisionMask);
		    Debug.DrawRay (rayOrigin, Vector2.down * rayLength, Color.red);
		    if (hit) {
			    // Landing resets the velocity, so any later fall starts from zero.
			    velocity.y = 0;
		    } else {
			    velocity.y += -10 * Time.deltaTime;
			    transform.Translate (new Vector3(0, velocity.y * Time.deltaTime, 0));

			    if (transform.position.y < -1) {
				    Destroy(gameObject);
			    }
		    }


	    }
    }
}
