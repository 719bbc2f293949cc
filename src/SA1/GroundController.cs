/*
 * Lets a ground piece start falling once. StartFalling switches its Rigidbody2D to dynamic with
 * the gravity scale, either right away or after fallDT seconds. Later calls are ignored.
 */
using UnityEngine;

namespace SA1 {
public class GroundController : MonoBehaviour
{
    public bool fallsWhenTouched;
    public float fallDT;
    public float gravity = 3;

    private bool startedFalling;

    // Use this for initialization
    void Start()
    {

    }

    public void StartFalling()
    {
        if (startedFalling) {
            return;
        }
        startedFalling = true;
        if (fallDT > 0) {
            Invoke("DoFalling", fallDT);
        } else {
            DoFalling();
        }
    }

    void DoFalling()
    {
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        GetComponent<Rigidbody2D>().gravityScale = gravity;
    }
}



}
