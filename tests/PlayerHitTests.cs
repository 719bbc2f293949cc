/*
 * Exercises the Player's collisions in a built Scene. Each test lays ground, adds tagged boxes
 * with their controllers, places the player and plays the scene. It then holds keys or runs time
 * and checks destroyed objects, the current slot's lives, sprites and player flags. Lives start at
 * 5, so a count of 4 shows one death. PlayerHitTests covers things the player strikes or stands
 * on, PlayerDeathTests covers ways of dying, and PlayerSuperTests covers the super state given by
 * a red mushroom.
 */
using System.Collections.Generic;
using System.IO;
using SA1;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerHitTests
{
    /// <summary>
    /// Holds Up for 0.8 s unless told otherwise.
    /// </summary>
    static void Jump(Scene scene, float seconds = 0.8f)
    {
        scene.Hold(KeyCode.UpArrow, seconds);
    }

    [Fact]
    public void HitsFromBelowBreakABrickAndOpenTheDialogBox()
    {
        var scene = new Scene();
        scene.Ground();
        // The brick sits straight above the player's start, so the first jump hits it from below.
        BrickController brick = ScriptTests.Brick(scene, 0, 2.5f);
        GameObject dialogBlock = scene.Box("Dialog", 8, 2.5f, 1, 1, "DialogBlock");
        DialogBlockController dialog = dialogBlock.AddComponent<DialogBlockController>();
        dialog.dialogBox = scene.Add("DialogBox", 8, 5);
        Player player = scene.Player();
        player.gravity = -30f;
        scene.Play(2);
        // The dialog box starts hidden, so it can only be opened by the hit.
        dialog.dialogBox.SetActive(false);
        Jump(scene);
        Assert.True(brick == null);
        // A broken brick leaves four parts behind.
        Assert.Equal(4, Object.FindObjectsOfType<BrickPartController>().Length);
        // Walking right along the ground alone does not open the box; only a jump from below at x
        // 8 does.
        scene.Hold(KeyCode.RightArrow, 1.6f);
        Assert.False(dialog.dialogBox.activeSelf);
        player.transform.position = new Vector3(8, 0.5f, 0);
        Jump(scene);
        Assert.True(dialog.dialogBox.activeSelf);
    }

    [Fact]
    public void TheFlagpoleSlideRunsOnceToTheBlockThenWalksOff()
    {
        var scene = new Scene();
        scene.Ground();
        GameObject block = scene.Box("Block", 3.5f, 0.5f, 1, 1, "Block");
        block.AddComponent<BlockController>();
        GameObject pole = scene.Box("Pole", 3.5f, 4, 0.2f, 6, "FlagPole");
        // The player starts in the air left of the pole, so holding right carries it into the pole
        // while it falls.
        Player player = scene.Player(2.5f, 4);
        scene.Play(2);
        Host.SetKey(KeyCode.RightArrow, true);
        Host.Run(0.6f);
        Host.SetKey(KeyCode.RightArrow, false);
        Assert.True(player.goingDownFlagPole && player.ignoreInput);
        // Grabbing the pole removes the pole's collider, so the slide runs only once.
        Assert.Null(pole.GetComponent<BoxCollider2D>());
        Host.Run(4f);
        // The slide ends on the block under the pole; the player then walks right past x 5 and
        // comes to rest on the ground at y 0.5.
        Assert.True(player.hitFlagPoleBlock);
        Assert.True(player.transform.position.x > 5f);
        Assert.Equal(0.5f, player.transform.position.y, 2);
    }

    [Fact]
    public void SpikedBlockKillsAndShowsItsSpikes()
    {
        var scene = new Scene();
        scene.Ground();
        GameObject blockGo = scene.Box("Block", 3, 0.5f, 1, 1, "Block");
        blockGo.AddComponent<SpriteRenderer>();
        BlockController block = blockGo.AddComponent<BlockController>();
        // Touching a spiked block costs one life and swaps in spikedSprite.
        block.spiked = true;
        block.spikedSprite = new Sprite();
        scene.Player();
        scene.Play(2);
        scene.Hold(KeyCode.RightArrow, 1f);
        Assert.Equal(4, scene.state.currentSlot.lives);
        Assert.Same(block.spikedSprite, blockGo.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void TheEnemyFlagpoleLaunchesThePlayerAndWalksAwayThenKillsOnTouch()
    {
        var scene = new Scene();
        scene.Ground();
        // The flagpole sits on the Enemy layer with a Controller2D that collides with Ground; its
        // Top child is tagged EnemyFlagpole and its Hurt child is a trigger.
        GameObject flagGo = scene.Box("EnemyFlagpole", 5, 0.5f, 0.5f, 1, "Untagged", "Enemy");
        flagGo.AddComponent<Controller2D>().collisionMask = Scene.Mask("Ground");
        EnemyFlagpoleController flag = flagGo.AddComponent<EnemyFlagpoleController>();
        GameObject top = scene.Box("Top", 5, 1.25f, 1, 0.5f, "EnemyFlagpole");
        top.transform.parent = flagGo.transform;
        GameObject trigger = Scene.Child(flagGo, "Hurt", true);
        trigger.AddComponent<BoxCollider2D>().isTrigger = true;
        trigger.layer = LayerMask.NameToLayer("Trigger");
        scene.Box("Wall", 9, 1, 1, 2, "Block");
        // The player starts just above Top, whose upper edge is at 1.25 + 0.25 = 1.5.
        Player player = scene.Player(5, 1.52f);
        scene.Play(10);
        Assert.True(flag.active);
        Assert.Equal(1, flag.direction);
        // Landing on top activates the flagpole, which moves in direction 1 and has launched the
        // player above y 2.1.
        Assert.True(player.transform.position.y > 2.1f);
        Host.Run(5f);
        // After 5 s it has turned to direction -1, with the Block-tagged wall at x 9 in its path.
        Assert.Equal(-1, flag.direction);

        // Second case: the flagpole's own collider is a trigger on the Trigger layer, and walking
        // into it activates the flagpole and takes a life.
        scene = new Scene();
        scene.Ground();
        flagGo = scene.Box("EnemyFlagpole", 3, 0.5f, 0.5f, 1, "Untagged", "Trigger");
        flagGo.GetComponent<BoxCollider2D>().isTrigger = true;
        flagGo.AddComponent<Controller2D>();
        flag = flagGo.AddComponent<EnemyFlagpoleController>();
        scene.Player();
        scene.Play(2);
        scene.Hold(KeyCode.RightArrow, 1f);
        Assert.True(flag.active);
        Assert.Equal(4, scene.state.currentSlot.lives);
    }

    [Fact]
    public void GreenPlatformPushesThePlayerBack()
    {
        var scene = new Scene();
        scene.Ground();
        GameObject green = scene.Box("Green", 0, 0.5f, 2, 1, "GreenPlatform");
        // A negative push-back velocity drives the player standing on the platform leftwards, past
        // x -0.5 within 0.2 s.
        green.AddComponent<GreenPlatformController>().pushBackVelocity = -8f;
        Player player = scene.Player(0, 1.05f);
        scene.Play(2);
        Host.Run(0.2f);
        Assert.True(player.transform.position.x < -0.5f);
    }
}

public class PlayerDeathTests
{
    [Fact]
    public void FallingIntoAPitTakesALifeSavesItAndShowsTheDeathLayer()
    {
        var scene = new Scene();
        // Two ground pieces leave a pit that the player reaches within half a second of walking
        // right.
        scene.Ground(-20, 1);
        scene.Ground(4, 60);
        Player player = scene.Player();
        scene.state.currentLevel = 1;
        scene.Play(2);
        scene.Hold(KeyCode.RightArrow, 0.5f);
        Host.Run(1f);
        // One death: lives go from 5 to 4 and are saved, deaths is counted at index 1 because
        // currentLevel is 1, and lastDeathY is below -1.
        Assert.Equal(4, scene.state.currentSlot.lives);
        Assert.Contains("\"lives\":4", File.ReadAllText(Path.Combine(scene.dataPath, "gameData.bin")));
        Assert.Equal(1, scene.state.deaths[1]);
        Assert.True(scene.state.lastDeathY < -1f);
        Assert.True(scene.ui.BGMPlayer.mute);
        Assert.Contains(player.deathSoundClip, Host.PlayedClips);
        // Dying clears the camera's target and moves the player to the Trigger layer.
        Assert.Null(scene.follow.target);
        Assert.Equal(LayerMask.NameToLayer("Trigger"), player.gameObject.layer);
        // The death layer appears within a further 2.1 s and shows the saved lives.
        Host.Run(2.1f);
        Assert.True(scene.ui.deathLayer.activeSelf);
        Assert.Equal("x4", scene.ui.livesCounterDeathLayer.text);

        // Once dead, nothing kills again.
        player.Die();
        Assert.Equal(4, scene.state.currentSlot.lives);
    }

    [Fact]
    public void TheDeathHopFallsThroughTheLevel()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        scene.Play(2);
        player.Die();
        // The death hop first rises above y 2; the player then falls through the ground to below y
        // -5.
        Host.Run(0.3f);
        Assert.True(player.transform.position.y > 2f);
        Host.Run(2f);
        Assert.True(player.transform.position.y < -5f);
    }

    [Fact]
    public void BelowTheLevelWithVerticalScrollDoesNotKill()
    {
        var scene = new Scene();
        Player player = scene.Player(0, -5);
        // With vertical scrolling on, being at y -5 is not treated as falling out of the level.
        scene.follow.scrollVertically = true;
        scene.Play(10);
        Assert.Equal(5, scene.state.currentSlot.lives);
    }

    /// <summary>
    /// Each tag kills on contact except a Wreckingball moving at 5; one moving at 12 does kill, so
    /// speed decides that case somewhere between the two values.
    /// </summary>
    [Theory]
    [InlineData("Rocket", 0f, true)]
    [InlineData("BigGoomba", 0f, true)]
    [InlineData("Piano", 0f, true)]
    [InlineData("Laser", 0f, true)]
    [InlineData("Spikes", 0f, true)]
    [InlineData("Wreckingball", 12f, true)]
    [InlineData("Wreckingball", 5f, false)]
    [InlineData("Bomb", 0f, true)]
    public void TouchingADeadlyThingKills(string tag, float speed, bool kills)
    {
        var scene = new Scene();
        scene.Ground();
        // The thing is named and tagged after the tag, and sits on the Trigger layer with a
        // trigger collider.
        GameObject thing = scene.Box(tag, 3, 0.5f, 1, 1, tag, "Trigger");
        thing.GetComponent<BoxCollider2D>().isTrigger = true;
        if (tag == "Wreckingball")
        {
            // A kinematic body keeps its set velocity and is not pulled down by gravity.
            Rigidbody2D body = thing.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.velocity = new Vector2(speed, 0);
        }
        if (tag == "Bomb") thing.AddComponent<BombController>();
        scene.Player();
        scene.Play(2);
        scene.Hold(KeyCode.RightArrow, 1f);
        Assert.Equal(kills ? 4 : 5, scene.state.currentSlot.lives);
        if (tag == "Bomb")
        {
            // A bomb is destroyed on contact and leaves an explosion.
            Assert.True(thing == null);
            Assert.NotNull(Object.FindObjectOfType<ExplosionController>());
        }
    }
}

public class PlayerSuperTests
{
    [Fact]
    public void ARedMushroomMakesThePlayerSuperItBreaksWhatItTouchesAndSinks()
    {
        var scene = new Scene();
        scene.Ground();
        // near overlaps the player's side, so the larger super size reaches it; below sits under
        // the ground surface.
        BlockController near = scene.Box("Block", 0.9f, 0.5f, 1, 1, "Block").AddComponent<BlockController>();
        BlockController below = scene.Box("Block", 0, -1.6f, 1, 1, "Block").AddComponent<BlockController>();
        Player player = scene.Player();
        scene.Play(2);
        // The mushroom spawns two units to the left and moves right, so it reaches the player
        // within 1.5 s.
        GameObject mushroom = scene.Prefab("SA_1/RedMushroom", -2, 0.45f);
        mushroom.GetComponent<RedMushroomController>().direction = 1;
        Host.Run(1.5f);
        Assert.True(mushroom == null);
        Assert.Same(player.superSprite, player.GetComponent<SpriteRenderer>().sprite);
        // Super size means a 1.6 by 2 collider and 8 vertical rays.
        Assert.Equal(new Vector2(1.6f, 2f), player.GetComponent<BoxCollider2D>().size);
        Assert.Equal(8, player.GetComponent<Controller2D>().verticalRayCount);
        Assert.True(near == null);

        // Dying while super takes no life at once; within 3 s the block below the ground is broken
        // and a life is lost.
        player.Die();
        Assert.Equal(5, scene.state.currentSlot.lives);
        Host.Run(3f);
        Assert.True(below == null);
        Assert.Equal(4, scene.state.currentSlot.lives);
    }
}
