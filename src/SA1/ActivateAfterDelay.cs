using UnityEngine;

namespace SA1
{
    /// <summary>
    /// Activates the IActivateable on this object delay seconds after the level starts.
    /// </summary>
    public class ActivateAfterDelay : MonoBehaviour
    {
        public float delay;

        void Start()
        {
            Invoke("Activate", delay);
        }

        void Activate()
        {
            GetComponent<IActivateable>().Activate();
        }
    }
}
