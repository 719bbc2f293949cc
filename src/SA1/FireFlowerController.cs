/*
 * Moves a fire flower up out of a box. SpawnOutOfBox sets the rise to half its own collider height
 * plus half the box's and starts Spawn. Spawn lerps y from the start height over spawnTime
 * seconds, then snaps to the exact end. While spawning is set, further calls do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SA1
{
    public class FireFlowerController : MonoBehaviour {
        private float distance;
        private float spawnDelta;
        public float spawnTime = 1f;
        public bool spawning;

        public void SpawnOutOfBox(BoxController box) {
            if (spawning) {
                return;
            }
            spawning = true;
            distance = GetComponent<BoxCollider2D>().size.y / 2f + box.GetComponent<BoxCollider2D>().size.y / 2f;
            StartCoroutine("Spawn");
        }

        IEnumerator Spawn() {
            float posY = transform.position.y;
            Vector3 newPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            while (spawnDelta < spawnTime) {
                spawnDelta += Time.deltaTime;
                float t = spawnDelta / spawnTime;
                // Example: with distance 1 and spawnTime 1, the flower is 0.5 above its start
                // after half a second.
                float newY = posY + Mathf.Lerp(0f, distance, t);
                newPos.y = newY;
                transform.position = newPos;
                yield return 0;
            }

            newPos.y = posY + distance;
            transform.position = newPos;
            spawning = false;
            yield return null;
        }
    }
}
