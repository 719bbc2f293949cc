/*
 * Holds a flag pole still until simulate is set. After that it falls under gravity from its
 * starting velocity and is destroyed once below y -10. Deserialize places it from level data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SA1 {
public class FlagPoleController : MonoBehaviour, IDeserializable {
    public Vector2 velocity;
    public bool simulate = false;
    public float gravity = -20;

    // Use this for initialization
    void Start()
    {
    }

    public void Update()
    {
        if (simulate) {
            if (transform.position.y < -10) {
                Destroy(gameObject);
                return;
            }

            velocity.y += gravity * Time.deltaTime;
            transform.Translate(new Vector3(velocity.x * Time.deltaTime, velocity.y * Time.deltaTime, 0));
        }
    }

    public void Deserialize(List<object> serializedData)
    {
        // Expects the third entry to be a list whose second and third items are x and y in
        // fiftieths of a unit. Example: x 250 and y 100 place it at (5, 2). Dividing by 50f keeps
        // the fraction.
        List<object> data = serializedData[2] as List<object>;
        int x = System.Convert.ToInt32(data[1]);
        int y = System.Convert.ToInt32(data[2]);
        transform.position = new Vector3(x / 50f, y / 50f, 0);
    }
}


}
