/*
 * Moves a projectile in a straight line at velocity units per second in its own local space and
 * destroys it after ttl seconds.
 */
using UnityEngine;

namespace SA1 {

public class FlagLaser : MonoBehaviour 
{
    public Vector2 velocity;
    public float ttl = 5.0f;

    void Start () 
    {
	    
    }

    // Update is called once per frame
    void Update()
    {
        float dy = velocity.y * Time.deltaTime;
        float dx = velocity.x * Time.deltaTime;
        transform.Translate (new Vector3 (dx, dy, 0));


        ttl -= Time.deltaTime;
        if (ttl < 0) {
            Destroy(gameObject);
        }
    }
}



}
