/*
 * Drives the menu, level-select, in-level UI and ad code through a simulated host. Each test
 * builds a Scene, calls Play, then moves time on with Host.Step or Host.Run, or calls UI handlers
 * directly. It then checks component state, the active scene name, the saved file, Appodeal.calls
 * and the Host logs. BareState and Menu build the few objects a menu scene needs, while new
 * Scene() without bare supplies state and ui. Checks on timing put a delay between two Run calls,
 * which shows that a timer fires inside a window.
 */
using System.IO;
using System.Linq;
using AppodealAds.Unity.Api;
using SA1;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuAndUiTests
{
    /// <summary>
    /// Plays the scene once so the GameState is live before the controllers that read it are added;
    /// callers play again after adding those controllers.
    /// </summary>
    static GameState BareState(Scene scene)
    {
        GameState state = scene.Add("GameState", 0, 0).AddComponent<GameState>();
        scene.Play();
        return state;
    }

    /// <summary>
    /// The BGM AudioSource sits on the same object as the controller, so the mute checks read the
    /// very source the controller was handed.
    /// </summary>
    static UIMainMenuController Menu(Scene scene)
    {
        GameObject go = scene.Add("Menu", 0, 0, "Untagged", "UI");
        UIMainMenuController menu = go.AddComponent<UIMainMenuController>();
        menu.BGMPlayer = go.AddComponent<AudioSource>();
        return menu;
    }

    [Fact]
    public void MainMenuTouchStartsAnUnusedSlotZeroAndLoadsLevelSelect()
    {
        var scene = new Scene(bare: true, sceneName: "MainMenu");
        GameState state = BareState(scene);
        UIMainMenuController menu = Menu(scene);
        scene.Play();
        // Music starts unmuted here, while the next test turns SFX off before Play and sees it
        // muted.
        Assert.False(menu.BGMPlayer.mute);
        // One touch held for a single frame is enough input to leave the menu.
        Host.SetTouchCount(1);
        Host.Step();
        // An unused slot 0 is claimed: it becomes the current slot, is marked in use and starts at
        // level 0 with 5 lives.
        Assert.Same(state.gameData.saveSlots[0], state.currentSlot);
        Assert.True(state.currentSlot.inUse);
        Assert.Equal(0, state.currentSlot.level);
        Assert.Equal(5, state.currentSlot.lives);
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MainMenuClickKeepsAUsedSlotAndMutesMusicWhenSfxIsOff()
    {
        var scene = new Scene(bare: true, sceneName: "MainMenu");
        GameState state = BareState(scene);
        state.gameData.SFX = false;
        // Slot 0 is already in use with level 2 and 3 lives, so the click must keep those values
        // rather than reset them to 0 and 5.
        state.gameData.saveSlots[0].Use();
        state.gameData.saveSlots[0].level = 2;
        state.gameData.saveSlots[0].lives = 3;
        UIMainMenuController menu = Menu(scene);
        scene.Play();
        Assert.True(menu.BGMPlayer.mute);
        Host.SetMouseButton(0, true);
        Host.Step();
        Assert.Equal(2, state.currentSlot.level);
        Assert.Equal(3, state.currentSlot.lives);
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LevelSelectLocksCoversPastTheSlotLevelAndLoadsLevels()
    {
        var scene = new Scene(bare: true, sceneName: "LevelSelect");
        GameState state = BareState(scene);
        // Slot level 1 means covers with levelIndex 0 and 1 are open and only index 2 is locked,
        // with its button not interactable.
        state.currentSlot = state.gameData.saveSlots[0];
        state.currentSlot.Use();
        state.currentSlot.level = 1;
        UICoverController[] covers = new UICoverController[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject go = scene.Add("Cover" + i, 0, 0, "Untagged", "UI");
            go.AddComponent<Button>();
            covers[i] = go.AddComponent<UICoverController>();
            covers[i].levelIndex = i;
            // The Lock child starts active, so the asserts below show the controllers switched it
            // off for the open levels.
            covers[i].coverLock = Scene.Child(go, "Lock", true).AddComponent<Image>();
        }
        GameObject selectGo = scene.Add("LevelSelect", 0, 0, "Untagged", "UI");
        UILevelSelectController select = selectGo.AddComponent<UILevelSelectController>();
        select.raycaster = selectGo.AddComponent<GraphicRaycaster>();
        // The raycaster starts disabled so the test can see the controller turn it on after a
        // delay.
        select.raycaster.enabled = false;
        scene.Play();
        Assert.False(covers[0].coverLock.gameObject.activeSelf);
        Assert.False(covers[1].coverLock.gameObject.activeSelf);
        Assert.True(covers[2].coverLock.gameObject.activeSelf);
        Assert.False(covers[2].GetComponent<Button>().interactable);
        Assert.True(covers[1].GetComponent<Button>().interactable);

        // After 0.4 s clicks are still blocked and by 0.6 s they are allowed, so the delay ends
        // inside that window.
        Host.Run(0.4f);
        Assert.False(select.raycaster.enabled);
        Host.Run(0.2f);
        Assert.True(select.raycaster.enabled);

        // Level index 1 maps to the scene Level_1_2 and becomes currentLevel.
        covers[1].LoadLevel(1);
        Assert.Equal("Level_1_2", SceneManager.GetActiveScene().name);
        Assert.Equal(1, state.currentLevel);
        // A fresh controller with no covers or raycaster still handles Back.
        select = new GameObject().AddComponent<UILevelSelectController>();
        select.BackBtnPressed();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RunNextLevelRaisesTheSlotLevelSavesAndLoadsTheNextScene()
    {
        var scene = new Scene();
        scene.Play();
        GameState state = scene.state;
        state.currentLevel = 1;
        // The asserts fit two levels per world: finishing index 1 raises the slot to 2 and loads
        // Level_2_1, and the save file under dataPath holds "level":2.
        state.RunNextLevel();
        Assert.Equal(2, state.currentSlot.level);
        Assert.Equal("Level_2_1", SceneManager.GetActiveScene().name);
        Assert.Contains("\"level\":2", File.ReadAllText(Path.Combine(scene.dataPath, "gameData.bin")));

        state.currentLevel = 0;
        // Replaying an earlier level does not lower the slot: it stays at 2 while Level_1_2 loads.
        state.RunNextLevel();
        Assert.Equal(2, state.currentSlot.level);
        Assert.Equal("Level_1_2", SceneManager.GetActiveScene().name);

        // Index 5 lies past the last level and maps to MainMenu.
        Assert.Equal("MainMenu", state.SceneForLevel(5));
        state.restartFromCheckpoint = true;
        // Restarting reloads the current scene and leaves restartFromCheckpoint set.
        state.RestartLevel();
        Assert.Equal("Level_1_2", SceneManager.GetActiveScene().name);
        Assert.True(state.restartFromCheckpoint);

        // Finishing 2-2 completes the slot and goes back to the menu.
        state.currentLevel = 3;
        state.RunNextLevel();
        Assert.Equal("Complete!", state.currentSlot.LevelDescription());
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PauseShowsLivesAndStopsTimeUntilResumeRestartOrMainMenu()
    {
        var scene = new Scene();
        scene.Play();
        scene.ui.PauseBtnPressed();
        Assert.True(scene.ui.pauseLayer.activeSelf);
        // The pause layer shows the slot's lives, 5 by default, with an x prefix.
        Assert.Equal("x5", scene.ui.livesCounterPauseLayer.text);
        Assert.Equal(0f, Time.timeScale);

        // Time stopped by pause holds Invoke.
        scene.ui.ShowDeathLayer(0.5f);
        Host.Run(2f);
        Assert.False(scene.ui.deathLayer.activeSelf);
        scene.ui.ResumeBtnPressed();
        Assert.False(scene.ui.pauseLayer.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Host.Run(0.6f);
        Assert.True(scene.ui.deathLayer.activeSelf);

        scene.ui.PauseBtnPressed();
        // Restart and the main-menu button each put timeScale back to 1, so the next scene does
        // not start frozen.
        scene.ui.RestartBtnPressed();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Level_1_1", SceneManager.GetActiveScene().name);
        // timeScale is forced to 0 so the reset done by a bare controller can be seen.
        Time.timeScale = 0f;
        new GameObject().AddComponent<UIGameSceneController>().GoToMainBtnPressed();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DeathLayerHidesControlsAsksForAnAdThenShowsLives()
    {
        var scene = new Scene();
        scene.Play();
        scene.state.currentSlot.lives = 2;
        scene.ui.ShowDeathLayer(1f);
        Assert.False(scene.ui.pauseBtn.activeSelf);
        Assert.False(scene.ui.leftArrow.activeSelf || scene.ui.rightArrow.activeSelf || scene.ui.upArrow.activeSelf || scene.ui.downArrow.activeSelf);
        // The ad cache request comes between 0.75 s and 0.85 s, before the layer itself appears
        // once the 1 s delay has passed.
        Host.Run(0.75f);
        Assert.DoesNotContain("cache 2", Appodeal.calls);
        Host.Run(0.1f);
        Assert.Contains("cache 2", Appodeal.calls);
        Assert.False(scene.ui.deathLayer.activeSelf);
        Host.Run(0.2f);
        Assert.True(scene.ui.deathLayer.activeSelf);
        Assert.Equal("x2", scene.ui.livesCounterDeathLayer.text);
    }

    [Fact]
    public void OnScreenButtonsSetThePlayersInputs()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        scene.Play(2);
        scene.ui.InputRight(true);
        Assert.Equal(1f, scene.ui.rightButton.color.a);
        // Pressing also selects the arrow in the EventSystem; a pressed button is drawn at alpha 1
        // and a released one at 0.5.
        Assert.Same(scene.ui.rightArrow, EventSystem.current.currentSelectedGameObject);
        scene.Run(0.5f);
        // Half a second of held right input moves the player more than one unit.
        Assert.True(player.transform.position.x > 1f);
        scene.ui.InputRight(false);
        Assert.Equal(0.5f, scene.ui.rightButton.color.a);
        scene.ui.InputLeft(true);
        Assert.Same(scene.ui.leftArrow, EventSystem.current.currentSelectedGameObject);
        scene.ui.InputLeft(false);
        Assert.Equal(0.5f, scene.ui.leftButton.color.a);
        scene.ui.InputDown(true);
        Assert.True(scene.ui.inputDown);

        // Up is a one-frame press; its release is seen the frame after.
        scene.ui.InputUp(true);
        Assert.True(scene.ui.inputUp);
        Host.Step();
        // One frame after the press the player has left the ground, inputUp is cleared, and
        // rawInputUp still reports the held button.
        Assert.True(player.transform.position.y > 0.5f);
        Assert.False(scene.ui.inputUp);
        Assert.True(scene.ui.rawInputUp);
        scene.ui.InputUp(false);
        Host.Step();
        // inputUpReleased is set for exactly one frame after the release.
        Assert.True(scene.ui.inputUpReleased);
        Host.Step();
        Assert.False(scene.ui.inputUpReleased);
    }

    [Fact]
    public void SfxToggleMutesMusicAndSwapsTheIcon()
    {
        var scene = new Scene();
        scene.Play();
        scene.ui.SFXToggle();
        Assert.False(scene.state.gameData.SFX);
        Assert.True(scene.ui.BGMPlayer.mute);
        Assert.Same(scene.ui.SFXOffSprite, scene.ui.sfxBtnIcon.sprite);
        // While SFX is off, unmuteBGM leaves the music muted; once SFX is back on, muteBGM and
        // unmuteBGM take effect.
        scene.ui.unmuteBGM();
        Assert.True(scene.ui.BGMPlayer.mute);

        scene.ui.SFXToggle();
        Assert.False(scene.ui.BGMPlayer.mute);
        Assert.Same(scene.ui.SFXOnSprite, scene.ui.sfxBtnIcon.sprite);
        scene.ui.muteBGM();
        Assert.True(scene.ui.BGMPlayer.mute);
        scene.ui.unmuteBGM();
        Assert.False(scene.ui.BGMPlayer.mute);
    }

    [Fact]
    public void AdsBannerInterstitialEveryFifthCallHideOnUnloadAndResumeOnFocus()
    {
        var scene = new Scene();
        scene.Play();
        // With nothing loaded, the first call only asks for a cache.
        scene.state.ShowAD();
        Assert.Contains("cache 2", Appodeal.calls);
        // Appodeal.loaded is a bit mask; with the banner and interstitial flags set, the second
        // call shows the banner.
        Appodeal.loaded = Appodeal.BANNER_BOTTOM | Appodeal.INTERSTITIAL;
        scene.state.ShowAD();
        Assert.True(Appodeal.bannerShown);
        Assert.Contains("Banner shown", Host.Logs);
        for (int i = 0; i < 2; i++) scene.state.ShowAD();
        Assert.DoesNotContain("show 1", Appodeal.calls);
        // The fifth call shows the interstitial exactly once, and calls six to nine show nothing
        // more.
        scene.state.ShowAD();
        Assert.Single(Appodeal.calls, "show 1");
        Assert.Contains("Interstitial shown", Host.Logs);
        for (int i = 0; i < 4; i++) scene.state.ShowAD();
        Assert.Single(Appodeal.calls, "show 1");
        // The tenth call records a cache request.
        scene.state.ShowAD();
        Assert.Contains("cache 1", Appodeal.calls);

        // Loading another scene hides the banner, and regaining focus resumes the ad SDK.
        SceneManager.LoadScene("LevelSelect");
        Assert.False(Appodeal.bannerShown);
        Host.SendApplicationFocus(true);
        Assert.Contains("onResume", Appodeal.calls);
        scene.state.onInterstitialClosed();
        Assert.Contains("Interstitial closed", Host.Logs);
    }

    [Fact]
    public void PausingTheApplicationSendsTheAnalyticsEvent()
    {
        var scene = new Scene();
        scene.Play();
        // deaths[0] is reported as L1_deaths, so the array index is one less than the level number
        // in the key.
        scene.state.deaths[0] = 3;
        scene.state.currentLevel = 2;
        Host.Run(1f);
        Appodeal.loaded = Appodeal.INTERSTITIAL;
        // Five calls with an interstitial loaded count one ad, and the 0.5 s that follows becomes
        // TimeSinceLastAD.
        for (int i = 0; i < 5; i++) scene.state.ShowAD();
        Host.Run(0.5f);
        // Only a pause with true sends the event.
        Host.SendApplicationPause(false);
        Assert.Empty(Host.AnalyticsEvents);
        Host.SendApplicationPause(true);
        var e = Assert.Single(Host.AnalyticsEvents);
        Assert.Equal("ApplicationPaused", e.Key);
        Assert.Equal(3, e.Value["L1_deaths"]);
        Assert.Equal(2, e.Value["level"]);
        Assert.Equal(1, e.Value["ads"]);
        Assert.Equal(0.5f, (float)e.Value["TimeSinceLastAD"], 3);
    }
}
