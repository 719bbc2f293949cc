using UnityEngine;
using System;
using System.Collections.Generic;

namespace SA1 {
/// <summary>
/// Enemy that walks along the ground, turns at walls, can hop when the player jumps, and can rise
/// out of a box before walking.
/// </summary>
public class SpikeGoombaController : Enemy, ICollisionDirector, ICollisionType, IActivateable, IDeserializable {

	public float speed = 1.0f;
	public int direction = -1; // 1 is to the right; -1 is to the left
	public float jumpVelocity = 10;
	public float jumpInterval = 5;
	public bool canJump = false;
	public float JumpStartX = 0;

	public float spawnSpeed = 1.0f;

	public CollisionType collisionType = SA1.CollisionType.Enemy;

	public float gravity = -30.0f;
	public Vector2 velocity = new Vector2(0, 0);
	
	private Controller2D controller;

	private Collider2D spawnBoxCollider;

	private float screenWidth;
	private Player player;

	public bool active = true;

	// Use this for initialization
	void Start () {
		controller = GetComponent<Controller2D>();
		controller.onControllerCollidedEvent += OnControllerCollision;

		//Figure out screen width.
		screenWidth = Camera.main.orthographicSize * Camera.main.aspect;
		player = GameObject.FindObjectOfType<Player>();
		if (canJump) {
			// Only jumping goombas subscribe here, but OnDestroy always unsubscribes; removing a
			// handler that was never added is harmless for a delegate.
			player.jumpDelegate += OnPlayerJump;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// An inactive goomba does not move or fall; it only checks whether the camera has come
		// close enough, and starts moving from the next frame.
		if (!active) {
			float distance = Mathf.Abs(transform.position.x - Camera.main.transform.position.x);
			if (distance <= screenWidth + 1.0f) {
				active = true;
			}
			return;
		}

		if (transform.position.y < -1) {
			Destroy(gameObject);
		}
		velocity.y += Time.deltaTime * gravity;
		velocity.x = speed * direction;
		if (controller.collisions.below) {
			// A small downward velocity keeps the controller pressing into the ground so
			// collisions.below stays true on the next frame.
			velocity.y = -0.1f;
			// Direction 0 is set while spawning from a box; once grounded, walking left is the
			// fallback.
			if (direction == 0) {
				direction = -1;
			}
		}

		// While spawning, the goomba only rises at spawnSpeed and ignores gravity and walking
		// until FinishedSpawning clears the collider.
		if (spawnBoxCollider != null) {
			controller.Move(new Vector2(0, spawnSpeed) * Time.deltaTime, false);
		}
		else {
			controller.Move(velocity * Time.deltaTime, false);
		}
	}

	public void OnDestroy() {
		player.jumpDelegate -= OnPlayerJump;
	}

	public void OnPlayerJump(Player p) {
		Debug.Log("Player jump");
		// Only a grounded goomba can jump, so repeated player jumps in mid-air do nothing.
		if (!controller.collisions.below) {
			return;
		}
		float goombaX = transform.position.x;
		float playerX = p.transform.position.x;

		if (goombaX > playerX) { // We're to the right of the player.
			// Jumps once the player is past JumpStartX, or when the player is within jumpInterval
			// units to the left; a goomba left of the player never jumps.
			if (playerX > JumpStartX || (goombaX - playerX) <= jumpInterval) {
				velocity.y = jumpVelocity;
				// Cleared by hand so the next Update does not reset velocity.y to -0.1 before the
				// jump has moved the goomba off the ground.
				controller.collisions.below = false;
			}
		}
	}

	public override void CollisionWithPlayer(Player player, RaycastHit2D hit) {
		player.Die();
	}

	// Called by the controller when this object hits something.
	public void OnControllerCollision(RaycastHit2D hit) {
		// Hit the player--kill him!
		if (hit.collider.CompareTag("Player")) {
			Debug.Log("Enemy runs into player");
			Player player = hit.collider.GetComponent<Player>();
			player.Die();
		}
		// Hit the side of the collider.
		else if (hit.normal.y == 0) {
			if (hit.collider.CompareTag("Enemy")) {
				Debug.Log("Hitting enemy");
			}
			// Facing left.
			if (hit.normal.x < 0) {
				direction = -1;
				FlipX(false);
			}
			else {
				direction = 1;
				FlipX(true);
			}
		}
	}

	// Called before the controller goes through its raytrace. We want to change direction based on
	// what we've hit so far, not what we'll hit at the end of the ray cast.
	public bool CollisionPreStep(RaycastHit2D hit) {
		if (isSuper) {
			return SuperCollisionPreStep(hit);
		}
		else {
			return NormalCollisionPreStep(hit);
		}
	}

	private bool SuperCollisionPreStep(RaycastHit2D hit) {
		IBreakable breakable = hit.collider.GetComponent<IBreakable>();
		if (breakable != null) {
			breakable.Break();
		}
		// Returning false tells the controller to ignore this hit, so the super goomba walks
		// through and breaks whatever it meets.
		return false; // The super goomba never changes his direction.
	}
	
	// Normal Conditions
	// 1. Change direction so we don't run into enemies
	public bool NormalCollisionPreStep(RaycastHit2D hit) {
		// Other enemies are ignored here, so enemies pass through each other instead of blocking.
		if (hit.collider.CompareTag("Enemy")) {
			return false;
		}
		return true;
	}

	private bool isSuper = false;
	public Sprite superSprite;

	// Tells the goomba to become a super goomba.
	public void GoSuper() {
		// Guarded so repeated calls do not double the ray counts again.
		if (isSuper) {
			return;
		}
		isSuper = true;
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		renderer.sprite = superSprite;
		// Resets any flip from FlipX, so a super goomba always faces the default way.
		transform.localScale = Vector3.one;
		BoxCollider2D collider = GetComponent<BoxCollider2D>();
		collider.size = new Vector2(superSprite.bounds.size.x, superSprite.bounds.size.y);
		// The collider grows to the sprite size, so ray counts double and spacing is recomputed to
		// keep the larger box covered.
		controller.horizontalRayCount = controller.horizontalRayCount * 2;
		controller.verticalRayCount = controller.verticalRayCount * 2;
		controller.CalculateRaySpacing();

		Vector2 bottomLeft = new Vector2(collider.bounds.min.x, collider.bounds.min.y);
		Vector2 topRight = new Vector2(collider.bounds.max.x, collider.bounds.max.y);
		// Breaks anything already inside the enlarged collider, since pre-step checks only catch
		// what the goomba moves into.
		Collider2D[] overlappingColliders = Physics2D.OverlapAreaAll(bottomLeft, topRight);
		foreach (Collider2D overlappingCollider in overlappingColliders) {
			IBreakable breakable = overlappingCollider.GetComponent<IBreakable>();
			if (breakable != null) {
				breakable.Break();
			}
		}	
	}

	private void FinishedSpawning() {
		velocity.y = 0;
		spawnBoxCollider = null;
		GetComponent<SpriteRenderer>().sortingLayerName = "Enemies";
	}

	private void MoveToEnemiesSortingLayer() {
		GetComponent<SpriteRenderer>().sortingLayerName = "Enemies";
	}

	private void EnableHorizontalMovement() {
		direction = -1;
		// spawnJump is always true after SpawnOutOfBox, so a goomba from a box walks right.
		if (spawnJump) {
			direction = 1;	
		}
	}

	private bool spawnJump = false;
	public void SpawnOutOfBox(BoxController box) {
		velocity.y = 0;
		direction = 0; // Setting this differently fixed the goomba falling through the ground after spawning.
		spawnJump = true;

		// This sets the direction of the goomba the way it should be after spawning.
		FlipX(true);
	
		// Drawn on the Entities layer while rising out of the box; FinishedSpawning moves it back
		// to Enemies.
		GetComponent<SpriteRenderer>().sortingLayerName = "Entities";
		
		spawnBoxCollider = box.GetComponent<BoxCollider2D>();
		float height = GetComponent<BoxCollider2D>().size.y / 2 + spawnBoxCollider.GetComponent<BoxCollider2D>().size.y / 2;
		// Time to rise by half of each collider height. Example: heights 1 and 1 at spawnSpeed 1
		// give 1 second.
		float duration = height / spawnSpeed;
		Invoke("FinishedSpawning", duration);
		Invoke("EnableHorizontalMovement", duration);
	}
	
	public void Deserialize(List<object> serializedData) {
		// Index 2 holds the position list, whose entries 1 and 2 are x and y in editor pixels; 50
		// pixels make one world unit, so (100, 250) becomes (2, 5).
		List<object> posData = serializedData[2] as List<object>;
		int x = Convert.ToInt32(posData[1]);
		int y = Convert.ToInt32(posData[2]);
		transform.position = new Vector3(x / 50.0f, y / 50.0f, 0.0f);
	}

	/// <summary>
	/// true makes localScale.x negative and false makes it positive; calling either twice changes
	/// nothing.
	/// </summary>
	private void FlipX(bool flip) {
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

	public CollisionType CollisionType() {
		return this.collisionType;
	}
	
	public void Activate() {
		this.gameObject.SetActive(true);
	}
}

}
