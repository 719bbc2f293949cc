/*
 * Walks an enemy left or right under gravity through Controller2D, but only while active. It
 * reverses direction when it hits a Block side-on. It stays still until the player enters its
 * trigger, which both activates it and kills the player.
 */
namespace SA1 {

using UnityEngine;

public class EnemyFlagpoleController : MonoBehaviour
{
	private Controller2D controller;
    public float speed = 1.0f;
    public float gravity = -15.0f;
    public int direction = -1;

    private Vector2 velocity = new Vector2();

    public bool active = false;

    void Start()
    {
    	this.controller = GetComponent<Controller2D>();
        this.controller.onControllerCollidedEvent += OnControllerCollision;
    }

    void Update()
    {
        if (this.active == false) 
        {
            return;
        }

        velocity.y += Time.deltaTime * this.gravity;
        velocity.x = this.speed * direction;

        // When grounded, fall speed is cleared so gravity does not build up while standing.
        if (controller.collisions.below) 
        {
            velocity.y = 0;
        }

        controller.Move (velocity * Time.deltaTime, false);
    }

    public void OnControllerCollision(RaycastHit2D hit)
    {
        if (hit.collider.CompareTag("Block"))
        {
            // A nonzero normal x means a side hit. Floor and ceiling contacts, where normal x is
            // 0, leave the direction unchanged.
            if (hit.normal.x != 0) 
            {
                direction = -direction;
            }
        }
    }    

    public void OnTriggerEnter2D(Collider2D collision)
    {
    	if (collision.CompareTag("Player"))
    	{
    		active = true;
    		Player p = collision.GetComponent<Player>();
    		p.Die();
    	}
    }
}





}
