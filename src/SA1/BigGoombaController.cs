/*
 * Drives a large walking enemy. Each frame, gravity builds up vertical velocity, horizontal
 * velocity comes from speed times direction, and Controller2D carries out the move and reports
 * ground contact. A wreckingball striking from roughly above turns the enemy into its in-shell
 * state. That state shrinks the collider and removes the object that kept the enemy from walking
 * off ledges. ChangeDirection reverses the walk, and Deserialize places the enemy from level data.
 */
namespace SA1 {
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class BigGoombaController : Enemy, IDeserializable, ICollisionType, ICanChangeDirection {
    	public CollisionType collisionType;
    	public BigGoombaState state;
    	public float speed = 1f;
    	public int direction = -1; // -1 means left, 1 means right, used for both shell and normal state
    	public Sprite inShellSprite;
    
    	private Controller2D controller;
    	public GameObject stopFromFallingOverCliff;
    
    	Vector2 velocity = new Vector2();
    	float gravity = -15f;
    
    	// Use this for initialization
    	void Start() {
    		controller = GetComponent<Controller2D>();
    		collisionType = SA1.CollisionType.Enemy;
    	}
    
    	// Update is called once per frame
    	void Update() {
    		velocity.y += Time.deltaTime * gravity;
    
    		// A direction of 0 gives no sideways motion until the enemy lands, at which point
    		// direction is reset to -1.
    		velocity.x = speed * direction;
    
    		if (controller.collisions.below) {
    			// Vertical velocity is reset while the enemy stands on ground, so gravity does not
    			// keep piling up.
    			velocity.y = 0f;
    			if (direction == 0) {
    				direction = -1;
    			}
    		}
    
    		// flip the image
    		if (direction == -1) {
    			// A positive x scale means facing left and a negative one means facing right. The
    			// scale is negated only when it disagrees with direction.
    			if (transform.localScale.x < 0.0f) {
    				transform.localScale = new Vector2(-transform.localScale.x, transform.localScale.y);
    			}
    		}
    
    		if (direction == 1) {
    			if (transform.localScale.x > 0.0f) {
    				transform.localScale = new Vector2(-transform.localScale.x, transform.localScale.y);
    			}
    		}
    
    		controller.Move(velocity * Time.deltaTime);
    	}
    
    	void OnCollisionEnter2D(Collision2D other) {
    		if (other.collider.CompareTag("Wreckingball")) {
    			// d points from the enemy toward the ball, and the angle is measured from straight
    			// up, so an angle under 40 degrees means the ball came from above.
    			Vector3 d = -transform.position + other.collider.transform.position;
    			float angle = Vector2.Angle(Vector2.up, new Vector2(d.x, d.y));
    
    			if (Mathf.Abs(angle) < 40f && state == BigGoombaState.Normal) {
    				state = BigGoombaState.InShell;
    				GetComponent<SpriteRenderer>().sprite = inShellSprite;
    
    				// adjust size of collider
    				Vector2 size = GetComponent<SpriteRenderer>().bounds.size;
    				// The shell sprite's bounds, made 0.5 shorter and offset down by 0.2, set the
    				// collider for the flattened shape.
    				size.y = size.y - 0.5f;
    				GetComponent<BoxCollider2D>().size = size;
    				GetComponent<BoxCollider2D>().offset = new Vector2(0,-0.2f);
    				// These calls re-run the controller's setup after the collider has been
    				// resized.
    				controller.Awake();
    				controller.Start();
    
    				// allow falling over cliffs from now on
    				Destroy(stopFromFallingOverCliff);
    			}
    		}
    	}
    
    	public void Deserialize(List<object> serializedData) {
    		List<object> singleData = serializedData[2] as List<object>;
    		int x = Convert.ToInt32(singleData[1]);
    		int y = Convert.ToInt32(singleData[2]);
    		// Coordinates use the same division by 50 as other entities, with no offset.
    		transform.position = new Vector3((float)x / 50, (float)y / 50, 0);
    	}
    
    	public void ChangeDirection() {
    		direction = -direction;
    	}
    
    	public CollisionType CollisionType() {
    		return collisionType;
    	}
    }
}
