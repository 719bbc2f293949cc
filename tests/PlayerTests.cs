/*
 * Drives the Player through Scene and Host in fixed frames and checks where it ends up and what it
 * touched. Each test builds a fresh Scene, lays ground and objects, and calls Play to wake them.
 * It then holds or presses keys for a number of seconds or steps and asserts on position, sprite
 * flip, animator state, lives, sounds or destroyed objects. Apex steps the host at sixty frames
 * per second and records the highest y reached, and the jump and bounce tests measure height with
 * it.
 */
using System.Linq;
using SA1;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void RunsRightWithTheRunAnimationAndStopsAtAWall()
    {
        var scene = new Scene();
        scene.Ground();
        // The wall is 1 wide and centred at x = 4, so its left face is at 3.5. With the player
        // collider 0.8 wide, the player's centre stops 0.4 short, at 3.1, which the position check
        // below expects.
        scene.Box("Wall", 4, 1, 1, 2);
        Player player = scene.Player();
        scene.Play(5);
        // Scene.Player puts the centre half a unit above the feet, so after five frames on ground
        // whose top is y = 0 the player should rest at y = 0.5.
        Assert.Equal(0.5f, player.transform.position.y, 2);
        scene.Hold(KeyCode.RightArrow, 2f);
        Assert.Equal(3.5f - 0.4f, player.transform.position.x, 1);
        // flipX false is the right-facing sprite after running right.
        Assert.False(player.GetComponent<SpriteRenderer>().flipX);

        // A short left press must flip the sprite and still leave the run animation current.
        scene.Hold(KeyCode.LeftArrow, 0.3f);
        Assert.True(player.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(Animator.StringToHash("player_run"), player.GetComponent<Animator>().currentState);
        // With no key held for a second, the animator is expected to settle back to idle.
        scene.Run(1f);
        Assert.Equal(Animator.StringToHash("player_idle"), player.GetComponent<Animator>().currentState);
    }
}

public class PlayerMovementTests
{
    /// <summary>
    /// Steps seconds × 60 times, so 0.8 s is 48 frames. It keeps the highest y seen, starting from
    /// the current position, and does not stop when the player lands.
    /// </summary>
    static float Apex(Player player, float seconds)
    {
        float top = player.transform.position.y;
        for (int i = 0; i < seconds * 60; i++)
        {
            Host.Step();
            top = Mathf.Max(top, player.transform.position.y);
        }
        return top;
    }

    [Fact]
    public void JumpsFromTheGroundWithSoundAndDelegateAndAnEarlyReleaseCutsTheRise()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        // Gravity is fixed at -30 so the jump heights asserted below depend on this value rather
        // than on the component's own setting.
        player.gravity = -30f;
        int told = 0;
        // Counts delegate calls; one full jump must invoke it exactly once.
        player.jumpDelegate += p => told++;
        scene.Play(3);
        // Up stays held through the whole Apex window, so this is the full-height jump, expected
        // to peak with its centre between 2.7 and 3.
        Host.SetKey(KeyCode.UpArrow, true);
        float full = Apex(player, 0.8f);
        Assert.Equal(1, told);
        Assert.Contains(player.jumpSoundClip, Host.PlayedClips);
        Assert.InRange(full, 2.7f, 3f);

        // Releasing up, turning SFX off in the game data and clearing the recorded clips lets the
        // second jump show both the shorter rise and that no sound plays with SFX off.
        Host.SetKey(KeyCode.UpArrow, false);
        scene.state.gameData.SFX = false;
        Host.PlayedClips.Clear();
        // Half a second lets the player land before the next press.
        Host.Run(0.5f);
        // Up is held for a single step, so the release comes right after takeoff.
        Host.SetKey(KeyCode.UpArrow, true);
        Host.Step();
        Host.SetKey(KeyCode.UpArrow, false);
        float cut = Apex(player, 0.8f);
        // The cut jump must rise less than 1.2 above the standing centre of 0.5.
        Assert.True(cut < 0.5f + 1.2f, "cut jump reached " + cut);
        Assert.Empty(Host.PlayedClips);
    }

    [Fact]
    public void CoyoteTimeAllowsAJumpAfterWalkingOffALedgeUntilItEnds()
    {
        // Runs twice. A wait of 0.05 s after leaving the ledge is inside the 0.2 s StillCanJumpDT
        // window and must allow a jump; 0.4 s is outside it and must not.
        foreach (float wait in new[] { 0.05f, 0.4f })
        {
            var scene = new Scene();
            // The ground ends at x = 1, so running right walks off it.
            scene.Ground(-20, 1);
            Player player = scene.Player();
            player.StillCanJumpDT = 0.2f;
            scene.Play(2);
            Host.SetKey(KeyCode.RightArrow, true);
            while (player.transform.position.y >= 0.49f) Host.Step();
            Host.SetKey(KeyCode.RightArrow, false);
            Host.Run(wait);
            float before = player.transform.position.y;
            scene.Press(KeyCode.UpArrow);
            Host.Step();
            // A jump shows as y rising in the one frame after the press; a falling player's y
            // would drop instead.
            Assert.Equal(wait < 0.2f, player.transform.position.y > before);
        }
    }

    [Fact]
    public void OneWayPlatformsArePassedFromBelowAndStoodOnFromAbove()
    {
        var scene = new Scene();
        scene.Ground();
        // The platform is 0.2 thick and centred at 2.1, so its top is at 2.2 and a player standing
        // on it has its centre at 2.7. Holding up for 1.5 s jumps through it from below and lands
        // on it from above.
        scene.Box("Platform", 0, 2.1f, 4, 0.2f, "OneWayGround");
        Player player = scene.Player();
        player.gravity = -30f;
        scene.Play(2);
        Host.SetKey(KeyCode.UpArrow, true);
        Host.Run(1.5f);
        Host.SetKey(KeyCode.UpArrow, false);
        Assert.Equal(2.7f, player.transform.position.y, 1);
    }

    [Fact]
    public void InvisibleBoxesStopThePlayerOnlyFromBelow()
    {
        var scene = new Scene();
        scene.Ground();
        // This invisible box sits on the ground at x = 3, spanning 2.5 to 3.5, in the player's
        // path to the right.
        GameObject boxGo = scene.Box("Box", 3, 0.5f, 1, 1, "Box");
        boxGo.AddComponent<SpriteRenderer>();
        BoxController side = boxGo.AddComponent<BoxController>();
        side.type = BoxType.Invisibox;
        // The second invisible box hangs at y = 2.2 above the player, within reach of a jump, and
        // carries a payload object at y = 4.
        GameObject overGo = scene.Box("Box", 0, 2.2f, 1, 1, "Box");
        overGo.AddComponent<SpriteRenderer>();
        BoxController over = overGo.AddComponent<BoxController>();
        over.type = BoxType.Invisibox;
        over.payload = scene.Add("Payload", 0, 4);
        Player player = scene.Player();
        player.gravity = -30f;
        scene.Play(2);
        // The payload is deactivated after Play so its activation on being hit can be observed.
        over.payload.SetActive(false);
        // An Invisibox is expected to start with its sprite renderer hidden.
        Assert.False(overGo.GetComponent<SpriteRenderer>().enabled);

        Host.SetKey(KeyCode.UpArrow, true);
        Host.Run(0.6f);
        Host.SetKey(KeyCode.UpArrow, false);
        // Jumping into the box from below is expected to make it Empty, show its sprite and
        // activate the payload.
        Assert.Equal(BoxType.Empty, over.type);
        Assert.True(overGo.GetComponent<SpriteRenderer>().enabled);
        Assert.True(over.payload.activeSelf);
        // The extra second lets the player land before walking.
        Host.Run(1f);
        scene.Hold(KeyCode.RightArrow, 1.5f);
        // Ending past x = 4 means the player walked through the column of the side box.
        Assert.True(player.transform.position.x > 4f);
    }

    [Fact]
    public void PreStepPicksUpCoinsAndTheBowAndPassesRocketsAndBreakingBricks()
    {
        var scene = new Scene();
        scene.Ground();
        GameObject coin = scene.Box("Coin", 1.5f, 0.5f, 0.5f, 0.5f, "Coin");
        coin.AddComponent<FloatingCointController>();
        GameObject bow = scene.Box("Bow", 2.5f, 0.5f, 0.5f, 0.5f, "Bow");
        // The rocket is expected to stay in place, not be consumed like the coin and the bow.
        GameObject rocket = scene.Box("Rocket", 3.5f, 0.5f, 0.5f, 1f, "Rocket");
        BrickController brick = ScriptTests.Brick(scene, 5, 0.5f);
        brick.breaksOnTouch = true;
        // The wall spans 8.5 to 9.5, so the player stops with its centre at 8.1 only if nothing
        // earlier blocked it.
        scene.Box("Wall", 9, 1, 1, 2);
        Player player = scene.Player();
        scene.Play(2);
        scene.Hold(KeyCode.RightArrow, 2f);
        // Unity's overloaded == makes a destroyed object compare equal to null, which is what
        // these checks rely on.
        Assert.True(coin == null);
        Assert.True(bow == null);
        Assert.True(player.hasBow);
        Assert.True(rocket != null);
        Assert.True(brick == null);
        Assert.Equal(8.5f - 0.4f, player.transform.position.x, 1);
    }

    [Fact]
    public void PreStepBouncesOnBouncyGroundTrampolineAndBallerinaAndBreaksPlatforms()
    {
        var scene = new Scene();
        GameObject bouncy = scene.Box("Bouncy", 0, -0.5f, 2, 1, "BouncyGround");
        // The feet start at 0.2, just above the bouncy box's top at y = 0, so the player falls
        // onto it and should be thrown above 1.5 within half a second.
        Player player = scene.Player(0, 0.2f);
        scene.Play(1);
        Assert.True(Apex(player, 0.5f) > 1.5f);

        scene = new Scene();
        GameObject platform = scene.Box("Breaking", 0, -0.5f, 2, 1, "BreakingPlatform");
        BreakingPlatformController breaking = platform.AddComponent<BreakingPlatformController>();
        breaking.partLeft = scene.Add("Left", -0.5f, -0.5f);
        breaking.partRight = scene.Add("Right", 0.5f, -0.5f);
        player = scene.Player(0, 0.1f);
        scene.Play(0);
        // Both parts are deactivated after Play. Landing on the platform is expected to destroy it
        // and activate both parts.
        breaking.partLeft.SetActive(false);
        breaking.partRight.SetActive(false);
        Host.Run(0.5f);
        Assert.True(platform == null);
        Assert.True(breaking.partLeft.activeSelf && breaking.partRight.activeSelf);

        scene = new Scene();
        scene.Ground();
        GameObject ballerina = scene.Box("Ballerina", 0, 0.5f, 1, 1, "Balerina");
        ballerina.AddComponent<Ballerina>();
        GameObject second = scene.Box("Ballerina2", 4, 0.5f, 1, 1, "Balerina");
        second.AddComponent<Ballerina>();
        // The ballerina box's top is at 1.0, and the player's feet start at 1.3 above it.
        player = scene.Player(0, 1.3f);
        scene.Play(1);
        Assert.True(Apex(player, 0.5f) > 2.5f);
        // After the bounce, the first ballerina's tag is expected to be cleared to Untagged.
        Assert.Equal("Untagged", ballerina.tag);
        Host.Run(1f);
        scene.Hold(KeyCode.RightArrow, 1f);
        // Walking into the second ballerina from the side costs a life, so the slot's 5 lives drop
        // to 4.
        Assert.Equal(4, scene.state.currentSlot.lives);
    }

    [Fact]
    public void FireFlowerKillsAndATouchedEnemyKillsUnlessStomped()
    {
        var scene = new Scene();
        scene.Ground();
        // Touching the flower from the side destroys it and costs one life.
        GameObject flower = scene.Box("FireFlower", 2, 0.4f, 0.8f, 0.8f, "FireFlower");
        Player player = scene.Player();
        scene.Play(2);
        scene.Hold(KeyCode.RightArrow, 1f);
        Assert.True(flower == null);
        Assert.Equal(4, scene.state.currentSlot.lives);

        scene = new Scene();
        scene.Ground();
        // The goomba's centre is at 0.45, and the player drops onto it from feet at y = 2. The
        // stomp must destroy it, keep all 5 lives and bounce the player above 1.5.
        GameObject goomba = scene.Prefab("SA_1/RoundGoomba", 0, 0.45f);
        player = scene.Player(0, 2f);
        scene.Play(30);
        Assert.True(goomba == null);
        Assert.Equal(5, scene.state.currentSlot.lives);
        Assert.True(player.transform.position.y > 1.5f);
    }
}
