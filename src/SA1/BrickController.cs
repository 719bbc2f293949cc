/*
 * Controls a brick that can break, shake, or fall. Explode runs at most once: it plays the sound,
 * spawns fragments, pulls the on-break trigger, and destroys the brick. ArmTriggers registers the
 * brick with triggers whose idString matches triggerID, and it finds onBreakTrigger, so it has to
 * run before a break for that trigger to fire. MakeFall turns the body dynamic after fallDT
 * seconds. From then on, the brick explodes on hitting ground, another brick, or an enemy below
 * it, and downward raycasts kill a player beneath it.
 */
namespace SA1 {
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class BrickController : MonoBehaviour, IDeserializable, ICanArmTriggers, ICollisionDirector {
    	/// <summary>
    	/// The flag is set before Destroy, so repeated calls from collisions, hits, or the shake
    	/// coroutine do nothing.
    	/// </summary>
    	bool destroyed = false;
    	public string triggerID;
    	public string onBreakTriggerID;
    	public TriggerController onBreakTrigger;
    
    	public BrickType type;
    	public float fallDT;
    	public bool breaksOnTouch = false;
    	public Sprite[] tiles;
    	int shakeCount = 0;
    	public bool dontBreakWhenHittingGround;
    	Rigidbody2D body;
    	int parts = 4;
    
    	public AudioClip breakSound;
    
    	public int tileset = 1;
    
    	// Use this for initialization
    	void Start() {
    		body = GetComponent<Rigidbody2D>();
    	}
    
    	public void HitByPlayer(RaycastHit2D hit) {
    		if (destroyed) {
    			return;
    		}
    		// Only a hit whose normal points down breaks the brick, which is the case when the
    		// player strikes it from below.
    		if (hit.normal.y < 0f) {
    			Explode();
    		}
    	}
    
    	public void Explode() {
    		if (destroyed) {
    			return;
    		}
    		SFXPlayer.Play(breakSound, 1f);
    		destroyed = true;
    		AddBrickParts();
    		// This field stays null unless it is set in the editor or matched in ArmTriggers.
    		if (onBreakTrigger != null) {
    			onBreakTrigger.Pull(gameObject);
    		}
    		Destroy(gameObject);
    	}
    
    	public void CollidesWithPlayer(Collider2D playerCollider) {
    		bool collidesWithPlayer = false;
    		var brickSize = GetComponent<BoxCollider2D>().size;
    		// Three one-unit downward rays, masked to the Player layer, start from the center and
    		// both collider edges. Any one of them hitting counts as a player underneath.
    		var hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y), Vector2.down, 1f, 1 << LayerMask.NameToLayer("Player"));
    		if (hit) {
    			collidesWithPlayer = true;
    		}
    		// down left
    		hit = Physics2D.Raycast(new Vector2(transform.position.x - brickSize.x / 2, transform.position.y), Vector2.down, 1f, 1 << LayerMask.NameToLayer("Player"));
    
    		if (hit) {
    			collidesWithPlayer = true;
    		}
    		// down right
    		hit = Physics2D.Raycast(new Vector2(transform.position.x + brickSize.x / 2, transform.position.y), Vector2.down, 1f, 1 << LayerMask.NameToLayer("Player"));
    		if (hit) {
    			collidesWithPlayer = true;
    		}
    
    		// Only a dynamic brick whose body is not kinematic kills the player. A brick still
    		// held in place does not.
    		if (type == BrickType.dynamicBrick && collidesWithPlayer && !body.isKinematic) {
    			Player p = playerCollider.GetComponent<Player>();
    			p.Die();
    			return;
    		}
    	}
    
    	public void OnCollisionEnter2D(Collision2D coll) {
    		// Landing on ground ends the fall with an explosion unless dontBreakWhenHittingGround
    		// is set.
    		if (coll.gameObject.CompareTag("Ground")) {
    			if (!dontBreakWhenHittingGround) {
    				Explode();
    			}
    		} else if (coll.gameObject.CompareTag("BrickPart")) {
    			// A falling dynamic brick removes any fragments it lands on.
    			if (type == BrickType.dynamicBrick && !body.isKinematic) {
    				Destroy(coll.gameObject);
    			}
    		} else if (coll.collider.CompareTag("Brick") && !body.isKinematic && !dontBreakWhenHittingGround) {
    			Explode();
    		} else if (coll.gameObject.CompareTag("Enemy")) {
    			// An enemy counts only when it sits lower than the brick, meaning the brick came
    			// down on it.
    			if (coll.gameObject.transform.position.y < transform.position.y) {
    				Explode();
    			}
    		}
    	}
    
    	public bool CollisionPreStep(RaycastHit2D hit) {
    		// hit.collider is read directly, so a hit with a collider is expected. Only a Box of
    		// type Invisibox returns false.
    		if (hit.collider.CompareTag("Box")) {
    			var box = hit.collider.GetComponent<BoxController>();
    			if (box.type == BoxType.Invisibox) {
    				return false;
    			}
    		}
    		return true;
    	}
    
    	void AddBrickParts() {
    		for (int i = 0; i < parts; i++) {
    			GameObject brickPart = Instantiate(Resources.Load("Prefabs/BrickPart", typeof(GameObject)), transform.position, Quaternion.identity) as GameObject;
    			var speedX = UnityEngine.Random.Range(4.5f, 6.5f);
    			var speedY = UnityEngine.Random.Range(4.5f, 6.5f);
    			var direction = Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
    			var particleController = brickPart.GetComponent<BrickPartController>();
    			particleController.velocity = new Vector2(direction * speedX, speedY);
    			// Fragments take this brick's tileset, so they match its sprite.
    			particleController.tileset = tileset;
    		}
    	}
    
    	public void ArmTriggers() {
    		// our triggers
    		if (triggerID.Length > 0) {
    			TriggerController[] triggers = FindObjectsOfType(typeof(TriggerController)) as TriggerController[];
    			foreach (TriggerController trigger in triggers) {
    				if (trigger.idString == triggerID) {
    					// The brick is added to every trigger whose ID matches.
    					trigger.entities.Add(gameObject);
    				}
    			}
    		}
    
    		// our trigger trigger
    		if (onBreakTriggerID.Length > 0) {
    			TriggerController[] triggers = FindObjectsOfType(typeof(TriggerController)) as TriggerController[];
    			foreach (TriggerController trigger in triggers) {
    				if (trigger.idString == onBreakTriggerID) {
    					// If several triggers share this ID, the last one found is kept.
    					onBreakTrigger = trigger;
    				}
    			}
    		}
    	}
    
    	public void MakeFall() {
    		// Invoke calls DoMakeFall by name after fallDT seconds, the value read from entry 6 of
    		// the level data.
    		Invoke("DoMakeFall", fallDT);
    	}
    
    	void DoMakeFall() {
    		body.bodyType = RigidbodyType2D.Dynamic;
    		if (!dontBreakWhenHittingGround) {
    			// Breakable falling bricks move to the NonCollidingEntities layer, while ones
    			// marked dontBreakWhenHittingGround keep their layer.
    			gameObject.layer = LayerMask.NameToLayer("NonCollidingEntities");
    		}
    	}
    
    	public void Deserialize(List<object> serializedData) {
    		List<object> singleData = serializedData[2] as List<object>; // these indices correspond to json
    		int x = Convert.ToInt32(singleData[1]);
    		int y = Convert.ToInt32(singleData[2]);
    		// Coordinates are divided by 50 and then shifted by 0.3, so x = 200 gives 4.3.
    		transform.position = new Vector3((float)x / 50 + 0.3f, (float)y / 50 + 0.3f, 0);
    
    		singleData = serializedData[3] as List<object>;
    		triggerID = Convert.ToString(singleData[1]);
    
    		singleData = serializedData[4] as List<object>;
    		onBreakTriggerID = Convert.ToString(singleData[1]);
    
    		singleData = serializedData[5] as List<object>;
    		// The integer is cast directly to BrickType by its underlying value.
    		type = (BrickType)Convert.ToInt32(singleData[1]);
    
    		singleData = serializedData[6] as List<object>;
    		fallDT = (float)Convert.ToDouble(singleData[1]);
    
    		// tileset is read here, so it has to be set before Deserialize runs. A value of 1
    		// picks tiles[0], and any other value picks tiles[1].
    		GetComponent<SpriteRenderer>().sprite = tileset == 1 ? tiles[0] : tiles[1];
    	}
    
    	public void ShakeAndBreak(int shakeTime) {
    		// Each count is one right-then-left wiggle of about 0.06 seconds, so a shakeTime of 10
    		// leads to an explosion after roughly 0.6 seconds.
    		shakeCount = shakeTime;
    		// Calling this again while a shake is running starts a second coroutine that
    		// decrements the same shakeCount.
    		StartCoroutine("Shake");
    	}
    
    	IEnumerator Shake() {
    		while (shakeCount > 0) {
    			transform.position = new Vector3(transform.position.x + 0.02f, transform.position.y, transform.position.z);
    			yield return new WaitForSeconds(0.03f);
    			transform.position = new Vector3(transform.position.x - 0.02f, transform.position.y, transform.position.z);
    			yield return new WaitForSeconds(0.03f);
    			shakeCount--;
    		}
    		// A shakeTime of zero or less skips the loop and explodes as soon as the coroutine
    		// starts.
    		Explode();
    		yield return 0;
    	}
    }
}
