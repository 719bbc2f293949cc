using UnityEngine;

namespace SA1
{
    /// <summary>
    /// Falls over when the player lands on it. Once down it is no longer a ballerina to the player,
    /// so it no longer kills.
    /// </summary>
    public class Ballerina : MonoBehaviour
    {
        public void Fall()
        {
            transform.Rotate(0, 0, 90f);
            gameObject.tag = "Untagged";
        }
    }
}
