/*
 * On contact with the player, plays the coin sound at full volume, destroys the coin and returns
 * false.
 */
using UnityEngine;

namespace SA1 {
    public class FloatingCointController : MonoBehaviour 
    {
        public AudioClip coinCollectSFX;

        public bool CollisionWithPlayerPreStep(Player p)
        {
            SFXPlayer.Play(coinCollectSFX, 1f);
            Destroy(gameObject);
            return false;
        }
    }
}
