/*
 * Checks how GameState keeps its GameData in gameData.bin under the persistent data path, which
 * Scene points at a fresh temporary folder. The tests cover defaults written on first launch and
 * read back later, a fallback to defaults for an unreadable or slotless file, one surviving
 * instance across scene loads, and the text forms of SaveSlot and GameData.
 */
using System.IO;
using SA1;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveDataTests
{
    [Fact]
    public void FirstLaunchWritesDefaultsAndALaterLaunchReadsThemBack()
    {
        // A bare Scene lays no camera, state or UI, so the only GameState is the one added here.
        var scene = new Scene(bare: true);
        GameState state = scene.Add("GameState", 0, 0).AddComponent<GameState>();
        scene.Play();
        string file = Path.Combine(scene.dataPath, "gameData.bin");
        Assert.True(File.Exists(file));
        Assert.Equal(3, state.gameData.saveSlots.Length);
        Assert.True(state.gameData.SFX);
        Assert.All(state.gameData.saveSlots, s => Assert.False(s.inUse));

        state.gameData.SFX = false;
        state.gameData.saveSlots[1].Use();
        state.SaveData();
        // Resetting Host and clearing the static instance stands for a new launch. The persistent
        // path is then set back to the same folder so the next GameState reads the file just
        // saved.
        Host.Reset();
        GameState.instance = null;
        Host.SetPersistentDataPath(scene.dataPath);
        // This object is created active and outside Scene, so the component wakes on AddComponent
        // and the data is readable without Play.
        GameState again = new GameObject("GameState").AddComponent<GameState>();
        Assert.False(again.gameData.SFX);
        Assert.True(again.gameData.saveSlots[1].inUse);
        // Use gives a slot 5 lives, and that count survives the save and reload.
        Assert.Equal(5, again.gameData.saveSlots[1].lives);
    }

    [Theory]
    [InlineData("{ not json")]
    [InlineData("{\"SFX\":false}")]
    public void ACorruptFileOrOneWithoutSlotsFallsBackToTheDefaults(string content)
    {
        var scene = new Scene(bare: true);
        File.WriteAllText(Path.Combine(scene.dataPath, "gameData.bin"), content);
        GameState state = scene.Add("GameState", 0, 0).AddComponent<GameState>();
        scene.Play();
        Assert.Equal(3, state.gameData.saveSlots.Length);
        Assert.True(state.gameData.SFX);
    }

    [Fact]
    public void OnlyTheFirstGameStateLivesOnAndItSurvivesSceneLoads()
    {
        var scene = new Scene();
        scene.Play();
        GameState second = scene.Add("GameState2", 0, 0).AddComponent<GameState>();
        scene.Play();
        // A second GameState woken after the first is expected to destroy itself, leaving the
        // first as the static instance.
        Assert.True(second == null);
        Assert.Same(scene.state, GameState.instance);

        // Loading another scene must keep the state object and remove the scene-bound UI and
        // camera.
        SceneManager.LoadScene("LevelSelect");
        Assert.True(scene.state != null);
        Assert.True(scene.ui == null);
        Assert.True(scene.camera == null);
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SlotTexts()
    {
        var slot = new SaveSlot();
        slot.Use();
        Assert.Equal("Slot: In use: YesLevel: 0 Lives: 5", slot.ToString());
        // Level indexes 0 to 3 map to level names, 4 to Complete!, and 5 and -1 to an empty
        // string.
        string[] names = { "1-1", "1-2", "2-1", "2-2", "Complete!", "" };
        for (int i = 0; i < names.Length; i++)
        {
            slot.level = i;
            Assert.Equal(names[i], slot.LevelDescription());
        }
        slot.level = -1;
        Assert.Equal(string.Empty, slot.LevelDescription());
        var data = new GameData();
        data.Initialize();
        // A freshly initialized GameData lists three unused slots numbered from 1, then SFX
        // enabled, joined by newlines.
        Assert.Equal("1: Slot: In use: NoLevel: 0 Lives: 0\n2: Slot: In use: NoLevel: 0 Lives: 0\n3: Slot: In use: NoLevel: 0 Lives: 0\nSFX: Enabled", data.ToString());
    }
}
