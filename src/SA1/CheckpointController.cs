using UnityEngine;

namespace SA1
{
    /// <summary>
    /// Reaching a checkpoint makes a restart of the level begin there: Player.Start looks up the
    /// checkpoint with the saved ID.
    /// </summary>
    public class CheckpointController : MonoBehaviour
    {
        public int ID;

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Player")) {
                GameState.instance.restartFromCheckpoint = true;
                GameState.instance.checkpointID = ID;
            }
        }
    }
}
