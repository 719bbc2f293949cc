namespace SA1 {
    using UnityEngine;

    public class BreakingPlatformController : MonoBehaviour {
    	public GameObject partLeft;
    	public GameObject partRight;
    
    	public bool CollisionWithPlayerPreStep(Player p, RaycastHit2D hit) {
    		// if is on top, then break
    		if (hit.normal.y > 0f) {
    			// activate the parts
    			Destroy(gameObject);
    			partLeft.SetActive(true);
    			partRight.SetActive(true);
    			// Removes the player's vertical speed so the fall starts from rest once the
    			// platform is gone.
    			p.SetVerticalVelocity(0f);
    		}
    		// Always false, so the player's movement never stops against this platform.
    		return false; // We always want to pass through the hit
    	}
    }
}
