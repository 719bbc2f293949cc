using UnityEngine;

public class firetrigger : MonoBehaviour
{
    public GameObject flame;
    // Start is called before the first frame update
    void Start()
    {
        flame.SetActive(false);
        
    }

    /// <summary>
    /// Any collider entering the trigger shows the flame, not only the player.
    /// </summary>
    void OnTriggerEnter2D()
    {
        flame.SetActive(true);
    }

    void OnTriggerExit2D()
    {
        flame.SetActive(false);
    }
}
