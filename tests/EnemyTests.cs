/*
 * Drives each enemy type in a live scene: what wakes it, how it walks and turns at walls or
 * blocks, whether it kills the player, and what ends it. Most enemies come from prefabs by name,
 * and a few are assembled from a box, a Controller2D and the controller component. A kill shows as
 * the current slot's lives dropping from 5 to 4, and destruction shows as Unity's null comparison
 * after a step. At builds a serialized enemy entry that Deserialize reads.
 */
using System.Collections.Generic;
using SA1;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// For example, At(100, 150) gives ["enemy", 0, ["pos", 100, 150], ["trigger", ""]], which
    /// BigGoomba's Deserialize places at 2, 3.
    /// </summary>
    static List<object> At(int x, int y)
    {
        return new List<object> { "enemy", 0, new List<object> { "pos", x, y }, new List<object> { "trigger", "" } };
    }

    [Fact]
    public void RoundGoombaWakesNearThePlayerWithItsBuddiesWalksAndTurnsAtWalls()
    {
        var scene = new Scene();
        scene.Ground(-20, 80);
        scene.Box("Wall", 14, 1, 1, 2);
        Player player = scene.Player(-10);
        GameObject goomba = scene.Prefab("SA_1/RoundGoomba", 20, 0.45f);
        GameObject buddy = scene.Prefab("SA_1/RoundGoomba", 60, 0.45f);
        // With ActivateAfterDelay removed, both goombas stay asleep through Play until the player
        // comes near.
        foreach (GameObject g in new[] { goomba, buddy }) Object.Destroy(g.GetComponent<ActivateAfterDelay>());
        RoundGoombaController round = goomba.GetComponent<RoundGoombaController>();
        round.buddies = new[] { buddy };
        scene.Play(10);
        Assert.False(round.active);
        Assert.Equal(20f, goomba.transform.position.x);
        // Moving the player to x 3 wakes the goomba, and its buddy at x 60 wakes with it.
        player.transform.position = new Vector3(3, 0.5f, 0);
        Host.Step();
        Assert.True(round.active && buddy.GetComponent<RoundGoombaController>().active);
        // Within 6 s the goomba walks left into the wall at x 14, turns to direction 1, flips its
        // scale and stays right of 15.
        Host.Run(6f);
        Assert.Equal(1, round.direction);
        Assert.True(goomba.transform.localScale.x < 0);
        Assert.True(goomba.transform.position.x > 15f);

        // y -300 places it 6 units below the level, and one step later it has been destroyed.
        round.Deserialize(At(500, -300));
        Host.Step();
        Assert.True(goomba == null);
    }

    [Fact]
    public void ARedMushroomMakesAGoombaSuperAndItBreaksWhatItWalksInto()
    {
        var scene = new Scene();
        scene.Ground(-20, 80);
        scene.Player(-10);
        GameObject goomba = scene.Prefab("SA_1/RoundGoomba", 4, 0.45f);
        GameObject mushroom = scene.Prefab("SA_1/RedMushroom", 2, 0.45f);
        mushroom.GetComponent<RedMushroomController>().direction = 1;
        BlockController block = scene.Box("Block", 3.5f, 1.6f, 1, 1, "Block").AddComponent<BlockController>();
        scene.Play(2);
        goomba.GetComponent<RoundGoombaController>().active = true;
        while (mushroom != null) Host.Step();
        Assert.Equal(new Vector2(1.8f, 1.8f), goomba.GetComponent<BoxCollider2D>().size);
        Assert.True(block == null);
    }

    [Fact]
    public void SpikeGoombaWakesNearTheCameraHopsWhenThePlayerJumpsAndKills()
    {
        var scene = new Scene();
        scene.Ground(-20, 80);
        Player player = scene.Player();
        GameObject go = scene.Prefab("SpikeGoomba", 12, 0.45f);
        SpikeGoombaController spike = go.GetComponent<SpikeGoombaController>();
        spike.active = false;
        spike.canJump = true;
        spike.JumpStartX = 100;
        spike.jumpInterval = 10;
        spike.Deserialize(At(600, 23));
        scene.Play(10);
        Assert.False(spike.active);
        // Moving it to x 9 wakes it; a jump by the player then makes it hop above 0.6, and within
        // 8 s it kills the player.
        spike.transform.position = new Vector3(9, 0.45f, 0);
        Host.Step();
        Assert.True(spike.active);
        Host.Run(1f);
        scene.Press(KeyCode.UpArrow);
        Host.Step();
        Assert.True(go.transform.position.y > 0.6f);
        Host.Run(8f);
        Assert.Equal(4, scene.state.currentSlot.lives);
    }

    [Fact]
    public void BigGoombaWalksAndAWreckingBallFromAboveTurnsItIntoAShell()
    {
        var scene = new Scene();
        scene.Ground(-20, 80);
        scene.Player(-10);
        // Built from a 2 × 2 box whose Controller2D collides only with Ground.
        GameObject go = scene.Box("BigGoomba", 10, 1, 2, 2, "BigGoomba", "Enemy");
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(2, 2);
        go.AddComponent<Controller2D>().collisionMask = Scene.Mask("Ground");
        BigGoombaController big = go.AddComponent<BigGoombaController>();
        big.inShellSprite = new Sprite(2, 1.2f);
        big.stopFromFallingOverCliff = scene.Add("Stop", 0, 0);
        // The wrecking ball drops from 6 onto the goomba, which walks left from 10 and ends in its
        // shell with a collider 0.7 tall and stopFromFallingOverCliff destroyed.
        GameObject ball = scene.Box("Ball", 9.2f, 6, 1, 1, "Wreckingball");
        ball.AddComponent<Rigidbody2D>().gravityScale = 2f;
        scene.Play(2);
        Assert.Equal(BigGoombaState.Normal, big.state);
        Host.Run(2f);
        Assert.True(go.transform.position.x < 9.5f);
        Assert.Equal(BigGoombaState.InShell, big.state);
        Assert.Equal(0.7f, go.GetComponent<BoxCollider2D>().size.y, 3);
        Assert.True(big.stopFromFallingOverCliff == null);
        // After ChangeDirection the shell moves the other way, and its scale turns negative.
        big.ChangeDirection();
        Host.Run(1f);
        Assert.True(go.transform.localScale.x < 0);
        big.Deserialize(At(100, 150));
        Assert.Equal(new Vector3(2, 3, 0), go.transform.position);
    }

    [Fact]
    public void PedroBearWalksTurnsAndKills()
    {
        var scene = new Scene();
        scene.Ground(-20, 80);
        // The wall at x 4 is left of the bear at 6, so it turns to RIGHT within 1.5 s and later
        // reaches the player at 12.
        scene.Box("Wall", 4, 1, 1, 2);
        scene.Player(12);
        GameObject bear = scene.Prefab("Pedro_Bear", 6, 0.45f);
        bear.GetComponent<PedroBearController>().Deserialize(At(300, 23));
        scene.Play(2);
        Host.Run(1.5f);
        Assert.Equal((int)KeyDirection.RIGHT, bear.GetComponent<PedroBearController>().direction);
        Host.Run(10f);
        Assert.Equal(4, scene.state.currentSlot.lives);
    }

    [Fact]
    public void PurpleMushroomAndStarWalkTurnKillAndGoBelowMinusFive()
    {
        var scene = new Scene();
        // The ground ends at x 6, so the purple mushroom walking right from 0 falls off and is
        // gone within 6 s.
        scene.Ground(-20, 6);
        scene.Player(-10);
        GameObject purple = scene.Prefab("SA_1/PurpleMushroom", 0, 0.45f);
        purple.GetComponent<PurpleMushroomController>().direction = 1;
        GameObject star = scene.Prefab("SA_1/Starman", -3, 2f);
        star.GetComponent<StarController>().bounceSpeed = 10f;
        // The ceiling's underside caps the star's bounce, keeping its highest y between 3.4 and
        // 3.6.
        scene.Box("Ceiling", -3, 4.5f, 4, 1);
        scene.Play(2);
        // One clip plays in this scene; the second scene, with the purple mushroom far left at
        // -20, plays none.
        Assert.Single(Host.PlayedClips);
        float top = 0;
        for (int i = 0; i < 120; i++) { Host.Step(); top = Mathf.Max(top, star.transform.position.y); }
        Assert.InRange(top, 3.4f, 3.6f);
        Host.Run(6f);
        Assert.True(purple == null);

        scene = new Scene();
        scene.Ground();
        GameObject offScreen = scene.Prefab("SA_1/PurpleMushroom", -20, 0.45f);
        GameObject starman = scene.Prefab("SA_1/Starman", 4, 0.45f);
        scene.Player();
        scene.Play(2);
        Assert.Empty(Host.PlayedClips);
        // The starman at x 4 reaches the player and costs one life.
        Host.Run(4f);
        Assert.Equal(4, scene.state.currentSlot.lives);
    }

    [Fact]
    public void RocketGoombaFliesLeftIsKilledByAStompAndKillsOnTouch()
    {
        foreach (bool stomp in new[] { true, false })
        {
            var scene = new Scene();
            scene.Ground();
            // In the stomp case the rocket is motionless and the player falls onto it from 0.9;
            // otherwise it flies left at speed 10 into a player at x 0.
            GameObject rocket = scene.Box("RocketGoomba", 4, stomp ? 0.5f : 0.5f, 1, 0.6f, "RocketGoomba", "Enemy");
            rocket.GetComponent<BoxCollider2D>().isTrigger = true;
            rocket.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            RocketGoomba goomba = rocket.AddComponent<RocketGoomba>();
            goomba.speed = stomp ? 0f : -10f;
            Player player = scene.Player(4, stomp ? 0.9f : 0);
            if (!stomp) player.transform.position = new Vector3(0, 0.5f, 0);
            // The stomp also bounces in a scene without the on-screen controls.
            scene.ui.enabled = !stomp;
            scene.Play(30);
            // Neither case logs an exception; a stomp destroys the rocket and keeps all 5 lives,
            // while a touch costs one.
            Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
            Assert.Equal(stomp, rocket == null);
            Assert.Equal(stomp ? 5 : 4, scene.state.currentSlot.lives);
        }
    }

    [Fact]
    public void GrabbyWakesNearTheCameraTurnsAtBlocksAndThrowsThePlayer()
    {
        var scene = new Scene();
        scene.Ground(-20, 80);
        scene.Box("Block", 8, 0.5f, 1, 1, "Block");
        GameObject go = scene.Box("Grabby", 9.5f, 0.5f, 1, 1, "Grabby", "Enemy");
        go.AddComponent<SpriteRenderer>();
        // Colliding with both solids and the player lets Grabby turn at the block and reach the
        // player.
        go.AddComponent<Controller2D>().collisionMask = Scene.Solid | Scene.Mask("Player");
        Grabby grabby = go.AddComponent<Grabby>();
        grabby.throwOffset = Scene.Child(go, "Hand", true).transform;
        grabby.throwOffset.localPosition = new Vector3(0, 1.5f, 0);
        grabby.throwSprite = new Sprite();
        grabby.throwVelocity = new Vector2(-6, 8);
        Player player = scene.Player(-10);
        scene.Play(2);
        // Already active after Play, it walks left into the block at 8 and turns to direction 1
        // within 3 s.
        Assert.True(grabby.active);
        Host.Run(3f);
        Assert.Equal(1, grabby.direction);
        player.transform.position = new Vector3(13, 0.5f, 0);
        while (!player.ignoreInput) Host.Step();
        Host.Run(0.1f);
        Assert.Same(grabby.throwSprite, go.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(grabby.throwOffset.position, player.transform.position);
        // Throw velocity (-6, 8) lands the player left of Grabby, input returns, and no life is
        // lost.
        Host.Run(0.6f);
        Assert.True(player.transform.position.x < grabby.transform.position.x - 1f);
        Host.Run(1f);
        Assert.False(player.ignoreInput);
        Assert.Equal(5, scene.state.currentSlot.lives);
    }

    [Fact]
    public void OrangeCirclesFallAndKillAndAGreenQuestionMarkSpeedsTheSpawnerUp()
    {
        var scene = new Scene();
        scene.Ground();
        // The template is parented under an object switched off after Play, and FindObjectsOfType
        // skips inactive objects, so only spawned circles are counted.
        GameObject circle = scene.Box("OrangeCircle", 0, 0, 0.5f, 0.5f, "Untagged", "Trigger");
        circle.transform.parent = scene.Add("Prefabs", 0, 0).transform;
        circle.GetComponent<BoxCollider2D>().isTrigger = true;
        circle.AddComponent<OrangeCircleController>();
        SpawnOrangeCircles spawner = scene.Add("Spawner", 0, 8).AddComponent<SpawnOrangeCircles>();
        spawner.orangeCircle = circle;
        GameObject mark = scene.Box("Mark", 3, 0.5f, 1, 1, "GreenQuestionmark");
        mark.AddComponent<GreenQuestionmark1Controller>().spawner = spawner;
        Player player = scene.Player(-4);
        scene.Play(0);
        circle.transform.parent.gameObject.SetActive(false);
        // Two circles have spawned after 3.05 s.
        Host.Run(3.05f);
        Assert.Equal(2, Object.FindObjectsOfType<OrangeCircleController>().Length);
        player.transform.position = new Vector3(2, 0.5f, 0);
        // Walking into the green question mark destroys it and sets the spawner's spawnT to 0.2.
        scene.Hold(KeyCode.RightArrow, 0.3f);
        Assert.True(mark == null);
        Assert.Equal(0.2f, spawner.spawnT);
        // Placed under the spawner, the player is killed by a falling circle within 1 s.
        player.transform.position = new Vector3(0, 0.5f, 0);
        Host.Run(1f);
        Assert.Equal(4, scene.state.currentSlot.lives);
    }
}
