using UnityEngine;

/// <summary>
/// axisSpeed is in degrees per second per axis, so (0, 0, 90) turns a quarter turn each second.
/// </summary>
public class RotateObject : MonoBehaviour
{
    public Vector3 axisSpeed;

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(axisSpeed * Time.deltaTime);
    }
}
