/*
 * A breakable tile. When broken, it plays a sound, spawns four brick fragments that fly up and out
 * at random, and destroys itself. Break goes through Explode. SetTileIndex picks the tile's sprite
 * from one of two sprite sets, chosen by tileset.
 */
using System;
using UnityEngine;

namespace SA1
{
    public class GroundTileController : MonoBehaviour, IBreakable
    {
        public Sprite[] tiles;
        public Sprite[] tiles2;
        /// <summary>
        /// A value of 1 takes sprites from tiles; any other value takes them from tiles2. The value
        /// is also copied to every fragment.
        /// </summary>
        public int tileset = 1;
        public AudioClip breakSound;

        private SpriteRenderer spriteRenderer;

        public void Explode()
        {
            SFXPlayer.Play(breakSound, 1f);
            AddBrickParts();

            Destroy(gameObject);
        }

        public void AddBrickParts()
        {
            int iterations = 4;
            for (int i = 0; i < iterations; i++) {
                GameObject p = Instantiate(Resources.Load("Prefabs/BrickPart", typeof(GameObject)), transform.position, Quaternion.identity) as GameObject;
                float xVelocity = UnityEngine.Random.Range(4.5f, 6.5f);
                float yVelocity = UnityEngine.Random.Range(4.5f, 6.5f);
                // Mathf.Sign returns 1 for zero, so direction is always -1 or 1 and each fragment
                // flies either left or right.
                float direction = Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));

                p.GetComponent<BrickPartController>().velocity = new Vector2(direction * xVelocity, yVelocity);
                p.GetComponent<BrickPartController>().tileset = tileset;
            }
        }

        public void SetTileIndex(int index)
        {
            Sprite sprite = null;

            switch (index) {
                case (0):
                    sprite = tileset == 1 ? tiles[0] : tiles2[0];
                    break;
                case (1):
                    sprite = tileset == 1 ? tiles[1] : tiles2[1];
                    break;
                // Any index other than 0 or 1 leaves sprite null, so the renderer shows nothing.
                default:
                    break;
            }

            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
        }

        public void Break()
        {
            Explode();
        }
    }
}
