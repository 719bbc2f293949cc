/*
 * Checks how the Player passes through pipes and into other areas, and how PlayerLogic,
 * PlayerSounds and Deserialize behave. Pipe builds a pipe from a trigger root, top and bottom
 * boxes and a rocket trail. Each pipe test sets one field on it (goesToNextLevel, areaSwitcher,
 * verticalPipe or flipY) and watches the player's position, parent and input flag, and the active
 * scene, as time runs. The cloud and checkpoint tests switch area or restart the level. The last
 * tests use bare scenes to drive PlayerLogic with a CharacterController2D and to drive
 * PlayerSounds.
 */
using System.Collections.Generic;
using Prime31;
using SA1;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerPipeTests
{
    /// <summary>A pipe at x whose mouth, and its trigger, is at the given height.</summary>
    static PipeController Pipe(Scene scene, float x, float height)
    {
        // The root sits at ground level on the Trigger layer, and only its collider is moved up to
        // the mouth.
        GameObject root = scene.Add("Pipe", x, 0, "Untagged", "Trigger");
        BoxCollider2D trigger = root.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        // A 1 by 0.5 trigger centred at height, so for height 2 it spans y 1.75 to 2.25.
        trigger.size = new Vector2(1, 0.5f);
        trigger.offset = new Vector2(0, height);
        PipeController pipe = root.AddComponent<PipeController>();
        // Top is 2 wide and 0.5 tall, centred 0.25 below height so its upper edge is at height;
        // bottom fills from 0 up to the top's lower edge. For height 2, top spans 1.5 to 2 and
        // bottom is 1.5 tall, centred at 0.75; for height 0.5, bottom has zero height.
        pipe.top = scene.Box("Top", x, height - 0.25f, 2, 0.5f);
        pipe.bottom = scene.Box("Bottom", x, (height - 0.5f) / 2, 1.8f, height - 0.5f);
        // Both boxes are children of the root; the side-pipe test later finds the player parented
        // to top.
        pipe.top.transform.parent = root.transform;
        pipe.bottom.transform.parent = root.transform;
        pipe.rocketTrail = Scene.Child(root, "Trail", true).AddComponent<ParticleSystem>();
        pipe.rocketTrail.gameObject.AddComponent<ParticleSystemRenderer>();
        return pipe;
    }

    [Fact]
    public void DownOnAVerticalPipeSlidesInAndGoesToTheNextLevel()
    {
        var scene = new Scene();
        scene.Ground();
        PipeController pipe = Pipe(scene, 0, 2);
        pipe.goesToNextLevel = true;
        // At x 0.3 on the top the player is over the mouth, so the pipe offers down and the down
        // arrow is shown.
        Player player = scene.Player(0.3f, 2);
        scene.Play(5);
        Assert.True(player.canGoDownPipe);
        Assert.True(scene.ui.downArrow.activeSelf);
        // Input is not ignored while the player only stands there.
        Host.Run(1f);
        Assert.False(player.ignoreInput);
        scene.Press(KeyCode.DownArrow);
        // Pressing down centres the player on the pipe at x 0 and moves it to the PipeRocket
        // sorting layer; within 2 s the next level, Level_1_2, loads.
        Host.Run(0.4f);
        Assert.Equal(0f, player.transform.position.x, 1);
        Assert.Equal("PipeRocket", player.GetComponent<SpriteRenderer>().sortingLayerName);
        Host.Run(2f);
        Assert.Equal("Level_1_2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void APipeWithAnAreaSwitcherSendsThePlayerThere()
    {
        var scene = new Scene();
        scene.Ground();
        PipeController pipe = Pipe(scene, 0, 2);
        SwitchToUndergroundArea area = scene.Add("Area", 0, 0).AddComponent<SwitchToUndergroundArea>();
        area.playerPosition = scene.Add("Below", 50, 0.5f).transform;
        // Using one marker for cameraMin and cameraMax pins the camera bounds to a single point,
        // and there are no items to activate.
        area.cameraMin = area.cameraMax = area.playerPosition;
        area.activateItems = new GameObject[0];
        pipe.areaSwitcher = area.gameObject;
        Player player = scene.Player(0, 2);
        area.player = player.gameObject;
        scene.Play(5);
        scene.Press(KeyCode.DownArrow);
        // The trip ends at the Below marker with input handed back.
        Host.Run(2.5f);
        Assert.Equal(new Vector3(50, 0.5f, 0), player.transform.position);
        Assert.False(player.ignoreInput);
    }

    [Fact]
    public void AHorizontalPipeTakesThePlayerInAndRidesOffAsARocketToDeath()
    {
        var scene = new Scene();
        scene.Ground();
        // Height 0.5 puts the mouth at ground height, and verticalPipe false makes it a side pipe.
        PipeController pipe = Pipe(scene, 0, 0.5f);
        pipe.verticalPipe = false;
        Player player = scene.Player(-0.5f, 0);
        scene.Play(5);
        // The player starts at the mouth, and its input is taken away while the scene plays.
        Assert.True(player.ignoreInput);
        Host.Run(2.5f);
        // After 2.5 s the player rides the top: parented to it, trail playing, fly set and the
        // camera no longer following.
        Assert.Same(pipe.top.transform, player.transform.parent);
        Assert.True(pipe.rocketTrail.isPlaying);
        Assert.True(pipe.fly);
        Assert.Null(scene.follow.target);
        float y = player.transform.position.y;
        Host.Run(1f);
        // The flight climbs about 20 units in 1 s; precision 0 compares whole units.
        Assert.Equal(y + 20f, player.transform.position.y, 0);
        Assert.Equal(5, scene.state.currentSlot.lives);
        // The death comes within the next 3.1 s, and the player is detached from the pipe.
        Host.Run(3.1f);
        Assert.Equal(4, scene.state.currentSlot.lives);
        Assert.Null(player.transform.parent);
    }

    [Fact]
    public void AnUpPipeLiftsThePlayerToTheNextLevel()
    {
        var scene = new Scene();
        scene.Ground();
        PipeController pipe = Pipe(scene, 0, 0.5f);
        // flipY makes an up pipe; the player at x 0.2 below it can go up.
        pipe.flipY = true;
        Player player = scene.Player(0.2f, 0);
        scene.Play(5);
        Assert.True(player.canGoUpPipe);
        Host.Run(1.2f);
        Assert.True(player.transform.position.y > 1.2f);
        Host.Run(1.3f);
        Assert.Equal("Level_1_2", SceneManager.GetActiveScene().name);
    }
}

public class PlayerCloudsAndOtherScriptsTests
{
    [Fact]
    public void ANoteBlockOrATrampolineSendsThePlayerToTheCloudArea()
    {
        // The same checks run for both launchers; Trampooline is the spelling that both the tag
        // and the class use.
        foreach (string tag in new[] { "NoteBlock", "Trampooline" })
        {
            var scene = new Scene();
            scene.Ground();
            GameObject thing = scene.Box(tag, 0, 0.5f, 1, 1, tag);
            thing.AddComponent<SpriteRenderer>();
            if (tag == "NoteBlock") thing.AddComponent<NoteBlockController>();
            else thing.AddComponent<Trampooline>();
            SwitchToCloudArea clouds = scene.Add("Clouds", 0, 0).AddComponent<SwitchToCloudArea>();
            clouds.playerPosition = scene.Add("CloudStart", 30, 14).transform;
            clouds.cameraMin = clouds.cameraMax = clouds.playerPosition;
            Player player = scene.Player(0, 1.05f);
            clouds.player = player.gameObject;
            scene.Play(15);
            // Standing on the launcher sets goingToClouds; within 1.5 s the player is at the
            // marker's x 30, above y 13, and has its input back.
            Assert.True(player.goingToClouds);
            Host.Run(1.5f);
            Assert.False(player.goingToClouds || player.ignoreInput);
            Assert.Equal(30f, player.transform.position.x);
            Assert.True(player.transform.position.y > 13f);
        }
    }

    [Fact]
    public void RestartingFromACheckpointPutsThePlayerOnIt()
    {
        var scene = new Scene();
        scene.Ground();
        GameObject cp = scene.Box("Checkpoint", 3, 1, 0.5f, 2, "Untagged", "Trigger");
        cp.GetComponent<BoxCollider2D>().isTrigger = true;
        // The trigger at x 3 has ID 2; walking into it records that checkpoint for a restart.
        cp.AddComponent<CheckpointController>().ID = 2;
        scene.Player();
        scene.Play(2);
        scene.Hold(KeyCode.RightArrow, 1.5f);
        Assert.True(scene.state.restartFromCheckpoint);
        Assert.Equal(2, scene.state.checkpointID);

        // RestartLevel reloads the scene, so the camera, ground and checkpoints are built again
        // before the player is added.
        scene.state.RestartLevel();
        scene.LayCamera();
        scene.Ground();
        foreach (int id in new[] { 1, 2 })
            scene.Add("Checkpoint" + id, 10 * id, 3).AddComponent<CheckpointController>().ID = id;
        Player player = scene.Player();
        scene.Play(2);
        Assert.Equal(20f, player.transform.position.x);
        Assert.Null(GameObject.Find("Checkpoint2"));
        Assert.NotNull(GameObject.Find("Checkpoint1"));
    }

    [Fact]
    public void DeserializePlacesThePlayer()
    {
        var scene = new Scene();
        Player player = scene.Player();
        GameObject logicGo = new GameObject("Logic");
        logicGo.AddComponent<CharacterController2D>();
        var logic = logicGo.AddComponent<PlayerLogic>();
        // The list holds a name, a number and a pos list; pos 100, 250 becomes (2, 5, 0), one unit
        // for every 50.
        var data = new List<object> { "player", 0, new List<object> { "pos", 100, 250 } };
        player.Deserialize(data);
        logic.Deserialize(data);
        Assert.Equal(new Vector3(2, 5, 0), player.transform.position);
        Assert.Equal(new Vector3(2, 5, 0), logic.transform.position);
    }

    [Fact]
    public void PlayerLogicRunsJumpsAndDropsThroughOneWayPlatforms()
    {
        var scene = new Scene(bare: true);
        // The ground's top is at y 0 and the one-way platform spans 2.3 to 2.5, so a player 1 unit
        // tall rests at 0.5 on the ground and at 3.0 on the platform.
        scene.Box("Ground", 0, -0.5f, 40, 1, "Ground");
        scene.Box("OneWay", 0, 2.4f, 4, 0.2f, "Untagged", "OneWay");
        GameObject go = scene.Add("Player", 0, 0.5f, "Player", "Player");
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1);
        CharacterController2D controller = go.AddComponent<CharacterController2D>();
        controller.platformMask = Scene.Mask("Ground", "OneWay");
        controller.oneWayPlatformMask = Scene.Mask("OneWay");
        Animator animator = go.AddComponent<Animator>();
        go.AddComponent<PlayerLogic>();
        scene.Play(5);
        Assert.True(controller.isGrounded);
        scene.Hold(KeyCode.RightArrow, 0.5f);
        Assert.True(go.transform.position.x > 2f);
        Assert.Equal(Animator.StringToHash("player_run"), animator.currentState);
        scene.Hold(KeyCode.LeftArrow, 0.4f);
        // Moving left flips the sprite through a negative x scale.
        Assert.True(go.transform.localScale.x < 0);
        go.transform.position = new Vector3(0, 0.5f, 0);
        scene.Run(0.3f);
        Assert.Equal(Animator.StringToHash("player_idle"), animator.currentState);

        scene.Press(KeyCode.UpArrow);
        // The jump speed sqrt(2·3·25) ≈ 12.2 rises 3 units under gravity 25, so from 0.5 it peaks
        // near 3.5, above the platform, and lands on it at 3.0.
        Assert.Equal(Mathf.Sqrt(2f * 3f * 25f), controller.velocity.y, 0);
        Host.Run(1.5f);
        Assert.Equal(3f, go.transform.position.y, 1);
        // A short hold of down drops through the one-way platform back to the ground at 0.5.
        scene.Hold(KeyCode.DownArrow, 0.1f);
        Host.Run(1f);
        Assert.Equal(0.5f, go.transform.position.y, 1);
    }

    [Fact]
    public void PlayerSoundsPlayOnKeysAndNeverRestartWhilePlaying()
    {
        var scene = new Scene(bare: true);
        GameObject go = scene.Add("Sounds", 0, 0);
        PlayerSounds sounds = go.AddComponent<PlayerSounds>();
        sounds.positiveSound = go.AddComponent<AudioSource>();
        // Each clip is 1 s long: still playing 0.5 s after it starts, finished by 1.1 s.
        sounds.positiveSound.clip = Scene.Clip("yes", 1f);
        sounds.negativeSound = go.AddComponent<AudioSource>();
        sounds.negativeSound.clip = Scene.Clip("no", 1f);
        scene.Play();
        scene.Press(KeyCode.UpArrow);
        Host.Run(0.5f);
        // A second Up while the positive sound plays does not restart it, and Alpha2 plays the
        // negative sound.
        scene.Press(KeyCode.UpArrow);
        scene.Press(KeyCode.Alpha2);
        Assert.Equal(new[] { sounds.positiveSound.clip, sounds.negativeSound.clip }, Host.PlayedClips);
        Host.Run(0.6f);
        // Once the clip has ended, Up plays it again, the third clip in all.
        scene.Press(KeyCode.UpArrow);
        Assert.Equal(3, Host.PlayedClips.Count);
    }
}
