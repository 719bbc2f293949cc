/*
 * Base for question mark pickups; the default handler only logs an error and returns false.
 */
using UnityEngine;

namespace SA1 {
	public class GreenQuestionmarkController : MonoBehaviour
	{
		public virtual bool CollisionWithPlayerPrestep(Player p)
		{
			Debug.LogError ("Must implement in subclass");
			return false;
		}
	}
}
