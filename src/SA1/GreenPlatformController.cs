/*
 * When called on player contact, replaces the player's horizontal velocity with pushBackVelocity.
 */
namespace SA1 {
using UnityEngine;

	public class GreenPlatformController : MonoBehaviour
	{
		public float pushBackVelocity;

		public void OnCollisionWithPlayer(Player p)
		{
			p.SetHorizontalVelocity(pushBackVelocity);
		}
	}
}
