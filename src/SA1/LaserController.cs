/*
 * Moves a shot along a single axis for ttl seconds and then destroys it. It plays a launch sound
 * at half volume when it starts.
 */
using UnityEngine;

namespace SA1
{
    public class LaserController : MonoBehaviour
    {
        public Vector2 velocity;
        public AudioClip launchSound;
        public float ttl = 15f;


        void Start()
        {
            SFXPlayer.Play(launchSound, 0.5f);
        }

        // Update is called once per frame
        void Update()
        {
            // Any nonzero y wins and x is ignored. Only magnitudes are used, so a downward shot is
            // made by turning it 180 degrees, which flips its local up axis for Translate.
            if (Mathf.Abs(velocity.y) > 0f) {
                float dy = Mathf.Abs(velocity.y) * Time.deltaTime;
                transform.Translate(new Vector3(0, dy, 0));

                if (velocity.y < 0f) {
                    transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
                }
            } else {
                float dx = Mathf.Abs(velocity.x) * Time.deltaTime;
                transform.Translate(new Vector3(dx, 0, 0));
            }

            ttl -= Time.deltaTime;

            if (ttl < 0) {
                Destroy(gameObject);
            }
        }
    }
}
