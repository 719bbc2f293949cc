/*
 * When the player collects this question mark, it sets spawnT on the linked spawner to 0.2,
 * destroys itself and returns false.
 */
using UnityEngine;

namespace SA1 {
    public class GreenQuestionmark1Controller : GreenQuestionmarkController
    {
        public SpawnOrangeCircles spawner;

        public override bool CollisionWithPlayerPrestep(Player p)
        {
            spawner.spawnT = 0.2f;


            Destroy(gameObject);
            return false;
        }
    }
}
