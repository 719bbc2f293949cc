/*
 * Counts ttl down by frame time each frame and destroys its game object once ttl drops below zero.
 */
using UnityEngine;

public class ExplosionController : MonoBehaviour
{
    public float ttl = 5.0f;

    void Start()
    {
        
    }

    void Update()
    {
        ttl -= Time.deltaTime;
        if (ttl < 0) {
            Destroy(gameObject);
        }
    }
}
