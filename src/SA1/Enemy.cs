using UnityEngine;

namespace SA1
{
    /// <summary>
    /// Base of the walking enemies. The player's controller calls CollisionWithPlayer when it runs
    /// into one; unless the enemy says otherwise, touching it kills the player.
    /// </summary>
    public class Enemy : MonoBehaviour
    {
        public virtual void CollisionWithPlayer(Player player, RaycastHit2D hit)
        {
            player.Die();
        }
    }
}
