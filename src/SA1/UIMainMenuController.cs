/*
 * Main menu controller. Start reads the shared game data and mutes the music when SFX is off. In
 * Update, any touch or left mouse click selects save slot 0, makes it the current slot, marks it
 * used if it was new, and loads the LevelSelect scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SA1 {
	public class UIMainMenuController : MonoBehaviour {
		public Button[] deleteSaveDataBtns;
		public Text[] saveSlotsLabels;
		public Image sfxBtnIcon;
		public Sprite SFXOnSprite;
		public Sprite SFXOffSprite;
		public AudioSource BGMPlayer;

		private GameData gameData;
		public UIMainMenuController() { }

		void Start() {
			this.gameData = GameState.instance.gameData;
			BGMPlayer.mute = !this.gameData.SFX;
		}

		public void Update() {
			if(Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
				SlotBtnPushed(0);
			}
		}

		public void SlotBtnPushed(int index) {
			SaveSlot slot = gameData.saveSlots[index];
			GameState.instance.currentSlot = slot;

			#pragma warning disable 0618
			if(!slot.inUse) {
				slot.Use();
			}
			#pragma warning restore 0618
			SceneManager.LoadScene("LevelSelect");
		}
	}
}
