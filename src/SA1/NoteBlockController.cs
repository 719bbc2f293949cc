/*
 * A hidden block that acts on its first contact with the player: it appears, plays a note, and
 * hands the player over to the cloud sequence by setting the player's flags.
 */
using UnityEngine;

namespace SA1
{
    public class NoteBlockController : MonoBehaviour
    {
        public AudioClip noteSFX;

        private bool playerGoingToClouds = false;

        // Start is called before the first frame update
        void Start()
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }

        public void CollisionWithPlayer(Player p)
        {
            if (playerGoingToClouds) {
                return;
            }

            // Latched, so later contacts do nothing.
            playerGoingToClouds = true;

            GetComponent<SpriteRenderer>().enabled = true;
            SFXPlayer.Play(noteSFX, 1f);

            p.ignoreInput = true;
            p.goingToClouds = true;
            p.notGroundedThisFrame = true;
        }
    }
}
