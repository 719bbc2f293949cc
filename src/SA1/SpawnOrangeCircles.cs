using UnityEngine;

namespace SA1
{
    /// <summary>
    /// Makes an orange circle at its place every spawnT seconds.
    /// </summary>
    public class SpawnOrangeCircles : MonoBehaviour
    {
        public GameObject orangeCircle;
        public float spawnT = 1f;
        float timer;

        void Update()
        {
            timer += Time.deltaTime;
            if (timer >= spawnT) {
                timer = 0;
                Instantiate(orangeCircle, transform.position, Quaternion.identity);
            }
        }
    }
}
