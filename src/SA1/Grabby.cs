/*
 * Drives an enemy that idles until the camera center comes within a view half-width plus one unit.
 * It then walks under gravity through Controller2D and turns at Blocks. Touching the player,
 * directly or through CollisionWithPlayer, starts a coroutine that holds the player at throwOffset
 * and then launches them with throwVelocity. GrabAndThrowFlagPole does the same to a flag pole.
 * playerGrab blocks a second grab while one is running, and stopMovement freezes walking during
 * it.
 */
using UnityEngine;
using System.Collections;

namespace SA1 {

	public class Grabby : MonoBehaviour, ICollisionType
	{
		private Controller2D controller;
		public float speed = 1;
		public int direction = -1;
		public CollisionType collisionType = SA1.CollisionType.Grabby;

		public CollisionType CollisionType()
		{
			return collisionType;
		}

		public void CollisionWithPlayer(Player player, RaycastHit2D hit)
		{
			// playerGrab is set before the coroutine's first frame, so a repeated contact cannot
			// start a second grab. The two player flags suspend the player's own movement and
			// input until the coroutine hands them back.
			if (!playerGrab) {
				player.dontCallMoveOnController = true;
				player.ignoreInput = true;
				playerGrab = true;
				StartCoroutine ("GrabAndThrowPlayer", player);
			}
		}

		private Vector2 velocity = new Vector2();

		public bool active = false;

		private float activateDiff;
		private float gravity = -15;
		bool stopMovement = false;
		bool playerGrab = false;

		public Sprite throwSprite;
		public Sprite walkSprite;

		public Transform throwOffset;
		public Vector2 throwVelocity;

		void Start()
		{
			controller = GetComponent<Controller2D>();
			controller.onControllerCollidedEvent += OnControllerCollision;

			// Example: size 5 and aspect 1.6 give 9, one unit more than the view half-width of 8.
			activateDiff = Camera.main.orthographicSize * Camera.main.aspect + 1;
		}

		void Update()
		{
			// An inactive enemy only checks its distance to the camera; once active, it stays
			// active.
			if (!active) {
				float diffX = Mathf.Abs(transform.position.x - Camera.main.transform.position.x);
				if (diffX <= activateDiff) {
					active = true;
				}
				return;
			}

			if (stopMovement) {
				return;
			}

			
			velocity.y += Time.deltaTime * gravity;
			velocity.x = speed * direction;

			if (controller.collisions.below) 
			{
				velocity.y = 0;
				// A direction of 0 becomes -1 on the first landing.
				if (direction == 0){
					direction = -1;
				}
			}

			controller.Move (velocity * Time.deltaTime, false);

			// Falling below y -1 removes the enemy.
			if (transform.position.y < -1) {
				Destroy(gameObject); 
			}
		}

		public void OnControllerCollision(RaycastHit2D hit)
		{

			if (hit.collider.CompareTag("Player"))
			{
				if (!playerGrab) {
					Player p = hit.collider.GetComponent<Player>();
					p.dontCallMoveOnController = true;
					p.ignoreInput = true;
					playerGrab = true;
					StartCoroutine ("GrabAndThrowPlayer", p);
				}
			}
			else if (hit.collider.CompareTag("Block"))
			{
				// A normal pointing right means the wall is to the left, so the enemy walks right
				// with its sprite flipped. Any other Block hit, including one with normal x 0,
				// sets it walking left.
				if (hit.normal.x > 0) 
				{
					direction = 1;
					FlipX(true);
				}
				else
				{
					direction = -1;
					FlipX(false);
				}
			}
		}    

		/// <summary>
		/// A negative x scale is set for true and a positive one for false. A scale already in that
		/// state is left alone, so repeated calls do not toggle it.
		/// </summary>
		private void FlipX(bool flip)
		{
			if (flip && transform.localScale.x > 0) {
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}
			if (!flip && transform.localScale.x < 0) {
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}
		}

		IEnumerator GrabAndThrowPlayer(Player player)
		{
			yield return null;
			Debug.Log ("Grab and throw");
			playerGrab = true;

			stopMovement = true;
			GetComponent<SpriteRenderer> ().sprite = throwSprite;
			player.transform.position = throwOffset.transform.position;
			player.hitFlagPoleBlock = false;
			player.goingDownFlagPole = false;

			yield return new WaitForSeconds (0.5f);

			GetComponent<SpriteRenderer> ().sprite = walkSprite;
			// Scale is forced to (-1, 1, 1) for the throw. After the cooldown it becomes
			// -direction, matching FlipX, where a negative x scale faces direction 1.
			transform.localScale = new Vector3 (-1, 1, 1);
			player.SetHorizontalVelocity(throwVelocity.x);
			player.SetVerticalVelocity(throwVelocity.y);
			player.dontCallMoveOnController = false;
			player.notGroundedThisFrame = true;
			

			yield return new WaitForSeconds (0.75f);

			// Input and walking return 0.75 s after the launch.
			player.ignoreInput = false;
			playerGrab = false;
			stopMovement = false;
			transform.localScale = new Vector3 (-direction, 1, 1);
			yield return null;
		}

		public void GrabAndThrowFlagPole(GameObject flagPole)
		{
			if (!playerGrab) {
				playerGrab = true;
				StartCoroutine ("DoGrabAndThrowFlagPole", flagPole);
			}
		}

		IEnumerator DoGrabAndThrowFlagPole(GameObject flagPole)
		{
			yield return null;
			Debug.Log ("Grab and throw flag pole");

			stopMovement = true;
			GetComponent<SpriteRenderer> ().sprite = throwSprite;
			// While held, the pole is raised 2.8 units above throwOffset.
			flagPole.transform.position = throwOffset.transform.position + new Vector3(0, 2.8f, 0);

			yield return new WaitForSeconds (0.5f);

			GetComponent<SpriteRenderer> ().sprite = walkSprite;
			transform.localScale = new Vector3 (-1, 1, 1);

			FlagPoleController fp = flagPole.GetComponent<FlagPoleController> ();
			fp.velocity = throwVelocity;
			// With its BoxCollider2D removed, the pole flies along throwVelocity under
			// FlagPoleController gravity until it drops below y -10 and is destroyed.
			fp.simulate = true;
			Destroy (flagPole.GetComponent<BoxCollider2D> ());

			yield return new WaitForSeconds (0.75f);

			playerGrab = false;
			stopMovement = false;
			transform.localScale = new Vector3 (-direction, 1, 1);
			yield return null;
		}
	}
}
