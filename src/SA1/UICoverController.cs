/*
 * Level-select cover button. On Start it shows the lock image and disables the button when the
 * level at levelIndex is locked. A click loads the level whose index is passed to LoadLevel, not
 * levelIndex itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SA1 {
	public class UICoverController : MonoBehaviour {
		public Image coverLock;
		public int levelIndex;

		public UICoverController() { }

		public void Start() {
			bool locked = !GameState.IsLevelUnlocked(this.levelIndex);
			this.coverLock.gameObject.SetActive(locked);
			GetComponent<Button>().interactable = !locked;
		}

		public void LoadLevel(int index) {
			GameState.instance.LoadLevelWithIndex(index);
		}
	}
}
