/*
 * In-game HUD and input hub. Start publishes this object as the static instance and matches the
 * music mute to the saved SFX flag. On-screen buttons call the Input methods to set flags that
 * other scripts read, and LateUpdate turns the held up flag into one-frame press and release
 * pulses. Pausing freezes time through Time.timeScale, and the death sequence hides the controls
 * before showing an ad and the death layer on delayed calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace SA1 {
	public class UIGameSceneController : MonoBehaviour {
		public static UIGameSceneController instance;

		public GameObject pauseLayer;
		public GameObject deathLayer;
		public GameObject pauseBtn;

        public Text livesCounterPauseLayer;
		public Text livesCounterDeathLayer;
        public Image leftButton;
		public Image rightButton;

		
		[HideInInspector]
		public bool inputLeft = false;
		[HideInInspector]
		public bool inputRight = false;
		[HideInInspector]
		public bool rawInputUp = false;
		[HideInInspector]
		public bool inputUp = false;
		[HideInInspector]
		public bool inputUpReleased = false;
		[HideInInspector]
		public bool inputDown = false;
		private bool inputUpPrevFrame = false;
		public int tileset = 1;

		public AudioSource BGMPlayer;

		public Image sfxBtnIcon;
		public Sprite SFXOnSprite;
		public Sprite SFXOffSprite;

		public GameObject downArrow;
		public GameObject leftArrow;
		public GameObject rightArrow;
		public GameObject upArrow;

		private void Start() {
			// The instance is only assigned here, so it is unset until this Start has run.
			instance = this;
			BGMPlayer.mute = !GameState.instance.gameData.SFX;
			RefreshSFXIcon();
		}

		

		public void RefreshUI() {
			this.livesCounterDeathLayer.text = "x" + GameState.instance.currentSlot.lives;
			this.livesCounterPauseLayer.text = "x" + GameState.instance.currentSlot.lives;
		}

		public void PauseBtnPressed() {
			RefreshUI();
			this.pauseLayer.SetActive(true);
			// timeScale is global and stays in effect across scene loads, which is why every
			// button that leaves the pause screen sets it back to 1.
			Time.timeScale = 0.0f;
		}

		public void GoToMainBtnPressed() {
			Time.timeScale = 1.0f;
			SceneManager.LoadScene("MainMenu");
		}

		public void RestartBtnPressed() {
			Time.timeScale = 1.0f;
			GameState.instance.RestartLevel();
		}

		public void ResumeBtnPressed() {
			this.pauseLayer.SetActive(false);
			Time.timeScale = 1.0f;
		}

		public void ShowDeathLayer(float delay) {
			this.pauseBtn.SetActive(false);
			this.downArrow.SetActive(false);
			this.leftArrow.SetActive(false);
			this.rightArrow.SetActive(false);
			this.upArrow.SetActive(false);
			// Invoke calls these methods by name, so renaming DoShowBanner or DoShowDeathLayer
			// breaks them without any compile error. The ad comes 0.2 s before the layer; for
			// example, a delay of 1.5 gives 1.3 and 1.5.
			Invoke("DoShowBanner", delay - 0.2f);
			Invoke("DoShowDeathLayer", delay);
		}

		void DoShowBanner() {
			GameState.instance.ShowAD();
		}

		
		void DoShowDeathLayer() {
			this.RefreshUI();
			this.deathLayer.SetActive(true);
		}

		public void InputLeft(bool state) {
			this.inputLeft = state;
			if(state) {
			EventSystem.current.SetSelectedGameObject(this.leftArrow);
			}

			// A pressed button is drawn fully opaque and a released one at half alpha.
			float alpha = state ? 1.0f : 0.5f;
			this.leftButton.color = new Color(1.0f, 1.0f, 1.0f, alpha);
		}

		public void InputRight(bool state) {
			this.inputRight = state;
			if(state) {
			EventSystem.current.SetSelectedGameObject(this.rightArrow);
			}

			float alpha = state ? 1.0f : 0.5f;
			this.rightButton.color = new Color(1.0f, 1.0f, 1.0f, alpha);
		}

		public void InputUp(bool state) {
			this.inputUp = state;
			this.rawInputUp = state;
		}

		public void InputDown(bool state) {
			this.inputDown = state;
		}

		/// <summary>
		/// Clearing the release flag before it can be set lets a release detected here last through
		/// the next frame's Update. Trace: a press sets both up flags, then this method stores prev
		/// = true and clears inputUp, so inputUp lasts one frame. On release, raw is false while
		/// prev is true, so inputUpReleased becomes true and the next LateUpdate clears it.
		/// </summary>
		public void LateUpdate() {
			if(this.inputUpReleased) {
				this.inputUpReleased = false;
			}
			if(!this.rawInputUp && this.inputUpPrevFrame) {
				this.inputUpReleased = true;	
			}

			this.inputUpPrevFrame = this.rawInputUp;

			if(this.inputUpPrevFrame) {
				this.inputUp = false;
			}
		}

		public void SFXToggle() {
			GameState.instance.gameData.SFX = !GameState.instance.gameData.SFX;
			this.BGMPlayer.mute = !GameState.instance.gameData.SFX;
			RefreshSFXIcon();
		}

		private void RefreshSFXIcon() {
			if(GameState.instance.gameData.SFX) {
				this.sfxBtnIcon.sprite = SFXOnSprite;
			} else {
				this.sfxBtnIcon.sprite = SFXOffSprite;
			}
		}

		/// <summary>
		/// These only act while SFX is enabled, so unmuting for a moment never undoes the player's
		/// choice to turn sound off.
		/// </summary>
		public void muteBGM() {
			if(GameState.instance.gameData.SFX) {
				this.BGMPlayer.mute = true;
			}
			
		}
		public void unmuteBGM() {
			if(GameState.instance.gameData.SFX) {
				this.BGMPlayer.mute = false;
			}
			
		}
	}
}
