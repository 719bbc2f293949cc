using UnityEngine;

namespace SA1
{
    /// <summary>
    /// Makes a rising platform at its place every spawnInterval seconds. The first time a platform
    /// finds a rider, every platform it made speeds up.
    /// </summary>
    public class SpawnPlatforms1 : MonoBehaviour
    {
        public delegate void SpeedUpDelegate();
        public event SpeedUpDelegate OnSpeedUp;

        public GameObject platform;
        public Transform player;
        public float spawnInterval = 2f;
        float timer;
        bool spedUp;

        void Update()
        {
            timer -= Time.deltaTime;
            if (timer <= 0) {
                timer = spawnInterval;
                GameObject p = Instantiate(platform, transform.position, Quaternion.identity) as GameObject;
                PlatformController platformController = p.GetComponent<PlatformController>();
                platformController.player = player;
                platformController.spawner = this;
            }
        }

        public void TrySpeedUp()
        {
            if (spedUp) {
                return;
            }
            spedUp = true;
            if (OnSpeedUp != null) {
                OnSpeedUp();
            }
        }
    }
}
