/*
 * Creates a hidden replacement object for each block up front. When CollisionWithPlayerFromAbove
 * is called, it swaps every block for its replacement and removes the switch.
 */
using UnityEngine;

namespace SA1
{
    public class PSwitchController : MonoBehaviour
    {
        public GameObject[] blocks;
        public Object replace;
        GameObject[] coins;

        private void Awake()
        {
            // coins is indexed in step with blocks, and a null block leaves a null slot. Each
            // replacement is placed at its block's position shifted by the block's BoxCollider2D
            // offset.
            coins = new GameObject[blocks.Length];
            for (int i = 0; i < coins.Length; i++)
            {
                if (blocks[i] == null)
                {
                    continue;
                }
                BoxCollider2D bc = blocks[i].GetComponent<BoxCollider2D>();
                coins[i] =
                    Instantiate(
                        replace,
                        blocks[i].transform.position
                            + new Vector3(bc.offset.x, bc.offset.y, 0.0f),
                        Quaternion.identity
                    ) as GameObject;
                coins[i].SetActive(false);
            }
        }

        public void CollisionWithPlayerFromAbove(Player p)
        {
            // Reveals each replacement and destroys its block, then destroys the switch itself, so
            // it acts only once.
            for (int i = 0; i < coins.Length; i++)
            {
                if (coins[i] == null)
                {
                    continue;
                }
                coins[i].SetActive(true);
                Destroy(blocks[i]);
            }

            Destroy(this.gameObject);
        }
    }
}
