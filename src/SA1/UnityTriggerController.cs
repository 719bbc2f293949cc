/*
 * Base trigger. When a collider whose ICollisionType matches collisionType enters, it calls Pull,
 * which uses up pullCount and then calls the virtual Run that subclasses override. Colliders
 * without ICollisionType are ignored. If all four side flags are true, entry from any side fires.
 * Otherwise only canCollideFromRight is checked, and the other collider's x must be greater than
 * this trigger's x.
 */
using UnityEngine;

namespace SA1 {
	public class UnityTriggerController : MonoBehaviour {

		public CollisionType collisionType;
		public bool canCollideFromRight = true;
		public bool canCollideFromLeft = true;
		public bool canCollideFromTop = true;
		public bool canCollideFromBottom = true;
		/// <summary>
		/// At -1, or any negative value, the count is never decremented and never reaches 0, so the
		/// trigger runs without limit.
		/// </summary>
		public int pullCount = -1;	

		/// <summary>
		/// Draws the BoxCollider2D size as a translucent green cube at the transform position, and
		/// needs that collider to be present.
		/// </summary>
		void OnDrawGizmos() {
			Gizmos.color = new Color(0,1,0, 0.5F);
			BoxCollider2D box = GetComponent<BoxCollider2D>();
			float width = box.size.x;
			float height = box.size.y;
			Gizmos.DrawCube(this.transform.position, new Vector3(width, height, 1));
		}

		void OnTriggerEnter2D(Collider2D other) {
			Debug.Log("On trigger enter.");
			ICollisionType entity = other.GetComponent<ICollisionType>();
			if(entity == null) {
				return;
			}

			bool canCollideFromAllSides = canCollideFromBottom && canCollideFromLeft && canCollideFromRight && canCollideFromTop;
			if(entity.CollisionType() == this.collisionType) {
				if(canCollideFromAllSides) {
					Pull(other.gameObject);
				} else if(canCollideFromRight) {
					if(other.transform.position.x > this.transform.position.x) {
						Pull(other.gameObject);
					}
				}
			}
		}

		void OnTriggerExit2D(Collider2D other) {
			ICollisionType entity = other.GetComponent<ICollisionType>();
			if(entity == null) {
				return;
			}
			if(entity.CollisionType() == this.collisionType) {
				this.OnExitTriggerZone(other);
			}
		}

		void OnExitTriggerZone(Collider2D other) {
			Debug.Log("OnExitTriggerZone");
		}

		void Pull() {
			Pull(this.gameObject);
		}

		/// <summary>
		/// Trace with pullCount 2: the first pull sets 1 and runs, the second sets 0 and runs, and
		/// the third destroys the trigger without running.
		/// </summary>
		public void Pull(GameObject triggeringEntity) {
			if(this.pullCount > 0) {
				this.pullCount--;
			} else if(this.pullCount == 0) {
				GameObject.Destroy(this.gameObject);
				return;
			}
			this.Run();
		}

		public virtual void Run() {
			Debug.Log("Run Script");
		}
	}
}
