/*
 * Moves a star enemy that bounces off ground and ceiling, reverses on walls and kills the player
 * on contact. Start subscribes OnControllerCollision to the Controller2D and seeds the vertical
 * velocity, and Update adds gravity and moves the star either straight up while spawning or along
 * its velocity. SpawnOutOfBox sets spawnBoxCollider and schedules FinishedSpawning and
 * EnableHorizontalMovement after the rise time, which end the upward spawn motion and set the
 * walking direction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SA1 {
public class StarController : Enemy, ICollisionDirector, ICollisionType, IActivateable {

	public float speed = 1.0f;
	public int direction = -1;

	public float spawnSpeed = 1.0f;
	public float bounceSpeed = 1.0f;

	public CollisionType collisionType = SA1.CollisionType.Enemy;

	public float gravity = -15.0f;
	private Vector2 velocity = new Vector2(0, 0);
	
	private Controller2D controller;
	public float startGravity;
	private Collider2D spawnBoxCollider;

	// Use this for initialization
	void Start () {
		controller = GetComponent<Controller2D>();
		controller.onControllerCollidedEvent += OnControllerCollision;
		// startGravity is used as the initial vertical velocity, not as a gravity value.
		velocity.y = startGravity;
	}
	
	// Update is called once per frame
	void Update () {
		velocity.y += Time.deltaTime * gravity;
		velocity.x = speed * direction;

		// While spawnBoxCollider is set the star rises at spawnSpeed and ignores velocity, though
		// velocity.y keeps accumulating gravity meanwhile.
		if (spawnBoxCollider != null) {
			controller.Move(new Vector2(0, spawnSpeed) * Time.deltaTime, false);
		}
		else {
			controller.Move(velocity * Time.deltaTime, false);
		}
		
		if (transform.position.y < -5) {
			GameObject.Destroy(gameObject);
		}
	}

	public override void CollisionWithPlayer(Player player, RaycastHit2D hit) {
		player.Die();
	}

	// Called by the controller when this object hits something.
	public void OnControllerCollision(RaycastHit2D hit) {
		// Hit the player--kill him!
		if (hit.collider.CompareTag("Player")) {
			Debug.Log("RedMushroom runs into player");
			Player player = hit.collider.GetComponent<Player>();
			player.Die();
			return;
		}

		// A normal with negative x means the wall lies to the right, so the star turns left;
		// otherwise it turns right and flips its sprite.
		if (hit.normal.x != 0) {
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
		// We're hitting the ground or a ceiling.
		// Reverse the vertical direction of the star.
		if (hit.normal.y != 0) {
			// A downward normal is a ceiling, so the star is sent down at bounceSpeed; an upward
			// normal is ground, so it bounces up, reaching bounceSpeed² / 30 units, 0.033 at
			// bounceSpeed 1 with gravity -15.
			if (hit.normal.y < 0) {
				velocity.y = -bounceSpeed; 
			}
			else {
				velocity.y = bounceSpeed;
			}
		}
	}
	/// <summary>
	/// Returns false for enemies and for boxes of type Invisibox, and true for any other hit.
	/// </summary>
	public bool CollisionPreStep(RaycastHit2D hit) {
		if (hit.collider.CompareTag("Enemy")) {
			return false;
		}
		if (hit.collider.CompareTag("Box")) {
			BoxController box = hit.collider.GetComponent<BoxController>();
			if (box != null && box.type == BoxType.Invisibox) {
				return false;
			}
		}
		return true;
	}

	private void FinishedSpawning() {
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

	public AudioClip spawnSound;
	private bool spawnJump = false;
	/// <summary>
	/// direction 0 stops sideways motion until EnableHorizontalMovement, which then turns the star
	/// right because spawnJump is set. The rise time is the height needed to clear the box: a star
	/// and a box each 1 tall give 0.5 + 0.5 = 1 unit, taking 1 second at spawnSpeed 1.
	/// </summary>
	public void SpawnOutOfBox(BoxController box) {
		direction = 0; // Setting this differently fixed the goomba falling through the ground after spawning.
		spawnJump = true;

		velocity.y = 0;

		// This sets the direction of the goomba the way it should be after spawning.
		FlipX(true);

		// Play SFX
		SFXPlayer.Play(spawnSound, 1.0f);
	
		GetComponent<SpriteRenderer>().sortingLayerName = "Entities";
		
		spawnBoxCollider = box.GetComponent<BoxCollider2D>();
		float height = GetComponent<BoxCollider2D>().size.y / 2 + spawnBoxCollider.GetComponent<BoxCollider2D>().size.y / 2;
		float duration = height / spawnSpeed;
		Invoke("FinishedSpawning", duration);
		Invoke("EnableHorizontalMovement", duration);
	}
	
	public void Deserialize(List<object> serializedData) {
		// Element 2 holds integer level coordinates at indices 1 and 2; dividing by 50 converts
		// them to world units.
		List<object> posData = serializedData[2] as List<object>;
		int x = Convert.ToInt32(posData[1]);
		int y = Convert.ToInt32(posData[2]);
		transform.position = new Vector3(x / 50.0f, y / 50.0f, 0.0f);
	}

	/// <summary>
	/// A negative x scale marks a flipped sprite; true makes scale.x negative, false makes it
	/// positive, and a scale already matching is left alone.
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
