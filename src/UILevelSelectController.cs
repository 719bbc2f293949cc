/*
 * Level-select screen. Back loads MainMenu, and Start schedules the GraphicRaycaster to be enabled
 * half a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UILevelSelectController : MonoBehaviour {

	public GraphicRaycaster raycaster;

	public UILevelSelectController() { }

	public void BackBtnPressed() {
		SceneManager.LoadScene("MainMenu");
	}

	public void Start() {
		// EnableTouches is invoked by name, so renaming it breaks this delayed call.
		Invoke("EnableTouches", 0.5f);
	}

	void EnableTouches() {
		this.raycaster.enabled = true;
	}
}
