using UnityEngine;

namespace SA1
{
    public class DialogBlockController : MonoBehaviour
    {
        public GameObject dialogBox;

        /// <summary>
        /// dialogBox must be assigned, or this throws.
        /// </summary>
        public void ShowDialogBox(bool show)
        {
            dialogBox.SetActive(show);
        }
    }
}
