/*
 * Handles a breakable block. Break and Explode play the break sound, scatter four brick fragments,
 * and then destroy the block. When the player touches a spiked block, the player dies and the
 * block switches to the spiked sprite. Deserialize positions the block from level data.
 */
namespace SA1 {
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class BlockController : MonoBehaviour, IDeserializable, IBreakable {
    	public AudioClip breakSound;
    	public bool spiked;
    	public Sprite spikedSprite;
    
    	public void Break() {
    		Explode();
    	}
    
    	public void Explode() {
    		SFXPlayer.Play(breakSound, 1f);
    		AddBrickParts();
    		Destroy(gameObject);
    	}
    
    	public void CollisionWithPlayer(Player player, RaycastHit2D hit) {
    		if (spiked) {
    			player.Die();
    			GetComponent<SpriteRenderer>().sprite = spikedSprite;
    		}
    	}
    
    	public void AddBrickParts() {
    		for (int i = 0; i < 4; i++) {
    			GameObject brickPart = Instantiate(Resources.Load("Prefabs/BrickPart", typeof(GameObject)), transform.position, Quaternion.identity) as GameObject;
    			// Both speeds are drawn from 4.5 to 6.5, so every fragment flies upward.
    			var speedX = UnityEngine.Random.Range(4.5f, 6.5f);
    			var speedY = UnityEngine.Random.Range(4.5f, 6.5f);
    			// The sign of a random value picks left or right. Mathf.Sign returns 1 for zero,
    			// so a zero draw goes right.
    			var direction = Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
    			var particleController = brickPart.GetComponent<BrickPartController>();
    			particleController.velocity = new Vector2(direction * speedX, speedY);
    			// Fragments take the scene-wide tileset rather than a value stored on the block.
    			particleController.tileset = UIGameSceneController.instance.tileset;
    		}
    	}
    
    	public void Deserialize(List<object> serializedData) {
    		List<object> singleData = serializedData[2] as List<object>;
    		int x = Convert.ToInt32(singleData[1]);
    		int y = Convert.ToInt32(singleData[2]);
    		// Coordinates are divided by 50 and then shifted by 0.3 on both axes, so x = 100 gives
    		// 2.3.
    		transform.position = new Vector3((float)x / 50 + 0.3f, (float)y / 50 + 0.3f, 0);
    	}
    }
}
