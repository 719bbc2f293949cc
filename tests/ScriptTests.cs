/*
 * Fires TriggeredScript subclasses the way a level trigger would. Fire builds a TriggerController
 * named by the script's type, with an entity list and positional arguments, then pulls it and
 * steps once. The tests check the effects on camera follow, sorting layers, enemy direction,
 * boxes, scene loading, spawned rockets, bombs and bears, bricks and narration. Brick gives a
 * kinematic brick with a sprite for those scripts to act on.
 */
using System.Collections.Generic;
using System.Linq;
using SA1;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ScriptTests
{
    /// <summary>Pulls a zone whose script is T, as a trigger set up in the level does, and lets
    /// the script start.</summary>
    internal static void Fire<T>(GameObject triggering, List<GameObject> entities, params string[] args) where T : TriggeredScript
    {
        // The zone is created directly and active, not through Scene, so it can be pulled at once.
        TriggerController zone = new GameObject("Zone").AddComponent<TriggerController>();
        zone.script = typeof(T).FullName;
        zone.entities = entities;
        zone.argumentValues = args.ToList();
        // The names are generated as arg0, arg1 and so on, and matched to the values by position.
        zone.argumentNames = args.Select((a, i) => "arg" + i).ToList();
        zone.Pull(triggering);
        // One step lets the started script run.
        Host.Step();
    }

    internal static BrickController Brick(Scene scene, float x, float y)
    {
        GameObject go = scene.Box("Brick", x, y, 1, 1, "Brick");
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        go.AddComponent<SpriteRenderer>();
        return go.AddComponent<BrickController>();
    }

    [Fact]
    public void LevelFlowScripts()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        GameObject bigGoomba = scene.Box("BigGoomba", 6, 1, 2, 2, "BigGoomba", "Enemy");
        bigGoomba.AddComponent<Controller2D>().collisionMask = Scene.Solid;
        bigGoomba.AddComponent<SpriteRenderer>();
        BigGoombaController big = bigGoomba.AddComponent<BigGoombaController>();
        GameObject boxGo = scene.Box("Box", 3, 3, 1, 1, "Box");
        boxGo.AddComponent<SpriteRenderer>();
        BoxController box = boxGo.AddComponent<BoxController>();
        scene.Play();
        var none = new List<GameObject>();

        Fire<EnableVerticalScroll>(player.gameObject, none);
        Assert.True(scene.follow.scrollVertically);
        Fire<SetFollowPosition>(player.gameObject, none, "left");
        // With the "left" argument the offset is expected to be 5 × 16 / 9 / 2, about 4.444. With
        // no argument it returns to 0.
        Assert.Equal(5f * 16f / 9f / 2f, scene.follow.horizontalOffset, 3);
        Fire<SetFollowPosition>(player.gameObject, none);
        Assert.Equal(0f, scene.follow.horizontalOffset);
        Fire<BringToFront>(player.gameObject, none);
        Assert.Equal("Player", player.GetComponent<SpriteRenderer>().sortingLayerName);
        Fire<PushToBack>(player.gameObject, none);
        Assert.Equal("Ground", player.GetComponent<SpriteRenderer>().sortingLayerName);
        Fire<ChangeDirection>(bigGoomba, none);
        Fire<ChangeDirection>(bigGoomba, none);
        Fire<ChangeDirection>(bigGoomba, none);
        // Three fires leave the direction at 1, and no ChangeDirection instance remains
        // afterwards.
        Assert.Equal(1, big.direction);
        Assert.Null(Object.FindObjectOfType<ChangeDirection>());
        Fire<BreakableBox>(player.gameObject, new List<GameObject> { boxGo });
        Assert.True(box.breakable);

        // While the player still accepts input, EndLevel leaves the scene as it is. Once
        // ignoreInput is set, it loads Level_1_2.
        Fire<EndLevel>(player.gameObject, none);
        Assert.Equal("Level_1_1", SceneManager.GetActiveScene().name);
        player.ignoreInput = true;
        Fire<EndLevel>(player.gameObject, none);
        Assert.Equal("Level_1_2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SpawningScriptsLaunchARocketABombGoombaAndPedroBear()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        BrickController brick = Brick(scene, 2, 8.5f);
        scene.Play();
        var none = new List<GameObject>();

        Fire<LaunchRocket>(player.gameObject, none, "100", "200", "0", "250");
        RocketController rocket = Object.FindObjectOfType<RocketController>();
        Assert.Equal(new Vector2(0, 5), rocket.velocity);
        scene.Run(1f);
        // After one second the rocket is expected near y = 9. On the way it has destroyed the
        // brick at y = 8.5, which leaves four brick parts.
        Assert.Equal(9f, rocket.transform.position.y, 0);
        Assert.Equal(30f, rocket.rocketTrail.emission.rateOverTime);
        Assert.True(brick == null);
        Assert.Equal(4, Object.FindObjectsOfType<BrickPartController>().Length);

        Fire<MakeBombJump>(player.gameObject, none, "475", "75", "0", "12");
        SpikeGoombaController bomb = Object.FindObjectOfType<SpikeGoombaController>();
        // The bomb goomba is expected at (10, 1, 1) with speed 0.7 and an upward velocity above
        // 11.
        Assert.Equal(new Vector3(10f, 1f, 1f), bomb.transform.position);
        Assert.Equal(0.7f, bomb.speed);
        Assert.True(bomb.velocity.y > 11f);
        Fire<MakePedroBearJump>(player.gameObject, none, "975", "120");
        PedroBearController bear = Object.FindObjectOfType<PedroBearController>();
        Assert.Equal(new Vector3(20f, 2f, 1f), bear.transform.position);
        Assert.Equal(0.7f, bear.speed);
    }

    [Fact]
    public void BrickScriptsMakeBricksFallBreakOrShake()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player(-10);
        BrickController[] falling = { Brick(scene, 2, 4.5f), Brick(scene, 3, 4.5f) };
        // The second brick has a fallDT of 1. At 0.5 s it is still kinematic while the first has
        // turned dynamic, and both are gone by 2.5 s.
        falling[1].fallDT = 1f;
        BrickController[] keep = { Brick(scene, 6, 4.5f), Brick(scene, 7, 4.5f) };
        BrickController[] shake = { Brick(scene, 10, 4.5f) };
        GameObject verifier = scene.Box("Verifier", 20, 3, 1, 1);
        scene.Play();

        // The null entry in the entity list must be skipped without stopping the others.
        Fire<MakeBricksFall>(player.gameObject, new List<GameObject> { falling[0].gameObject, null, falling[1].gameObject });
        Host.Run(0.5f);
        Assert.Equal(RigidbodyType2D.Dynamic, falling[0].GetComponent<Rigidbody2D>().bodyType);
        Assert.Equal(RigidbodyType2D.Kinematic, falling[1].GetComponent<Rigidbody2D>().bodyType);
        Host.Run(2f);
        Assert.True(falling[0] == null && falling[1] == null);

        // The verifier comes first in the list. While it exists, the script leaves the bricks at
        // 4.5.
        var keepList = new List<GameObject> { verifier, keep[0].gameObject, keep[1].gameObject };
        Fire<MakeBricksFallNoBreak>(player.gameObject, keepList, "0");
        Host.Run(2f);
        Assert.Equal(4.5f, keep[0].transform.position.y);
        Object.Destroy(verifier);
        Host.Step();
        // Once the verifier is destroyed, the same script makes the bricks fall and rest on the
        // ground with their centre at 0.5 without breaking.
        Fire<MakeBricksFallNoBreak>(player.gameObject, keepList, "0");
        Host.Run(2f);
        Assert.True(keep[0].dontBreakWhenHittingGround);
        Assert.Equal(0.5f, keep[0].transform.position.y, 2);

        // With argument 3, the brick survives 0.1 s and is gone by 0.3 s.
        Fire<ShakeAndBreak>(player.gameObject, new List<GameObject> { shake[0].gameObject }, "3");
        Host.Run(0.1f);
        Assert.True(shake[0] != null);
        Host.Run(0.2f);
        Assert.True(shake[0] == null);
    }

    [Fact]
    public void NarratorPlaysANamedClipAndPlaySoundNoInputHoldsThePlayerForItsLength()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        GameObject narratorGo = scene.Add("Narator", 0, 0);
        narratorGo.AddComponent<AudioSource>();
        Narator_Level1 narator = narratorGo.AddComponent<Narator_Level1>();
        narator.clips = new[] { Scene.Clip("hello", 2f), Scene.Clip("bye", 1f) };
        scene.Play();

        // The clip is chosen by matching the argument against the clip names.
        Fire<PlaySound>(player.gameObject, new List<GameObject>(), "bye");
        Assert.Same(narator.clips[1], narator.currentPlaying);
        Assert.Contains(narator.clips[1], Host.PlayedClips);

        Fire<PlaySoundNoInput>(player.gameObject, new List<GameObject>(), "hello");
        Assert.Same(narator.clips[0], narator.currentPlaying);
        Assert.True(player.ignoreInput);
        // "hello" is 2 s long. Input is still ignored at 1.8 s and restored by 2.1 s.
        Host.Run(1.8f);
        Assert.True(player.ignoreInput);
        Host.Run(0.3f);
        Assert.False(player.ignoreInput);
    }
}
