/*
 * Exercises level objects on their own: question marks, P-switches, moving and spawned platforms,
 * pipes, lasers, rockets, bombs, rotation, portals, fire triggers, spikes, bridges and flag poles.
 * Data and E build the list that Deserialize reads: a header of "thing" and 0, then one entry per
 * field, each a list starting with "value". For spikes, bridge, pole and portal, the expected
 * positions are the level coordinates divided by 50; spikes at (150, 100) land at (3, 2). The
 * other tests lay objects in a Scene, play it and run the host for set times.
 */
using System.Collections.Generic;
using SA1;
using UnityEngine;
using Xunit;

public class ThingsTests
{
    static List<object> Data(params List<object>[] entries)
    {
        // The header comes first, so the field entries start at index 2.
        var data = new List<object> { "thing", 0 };
        data.AddRange(entries);
        return data;
    }

    static List<object> E(params object[] values)
    {
        // Each entry starts with the marker "value", followed by its raw values.
        var entry = new List<object> { "value" };
        entry.AddRange(values);
        return entry;
    }

    [Fact]
    public void GreenQuestionMarkTwoRevealsStarsDropsTheBrickAndFalls()
    {
        var scene = new Scene();
        scene.Ground();
        GameObject go = scene.Add("Mark2", 2, 3, "GreenQuestionmark", "Enemy");
        go.AddComponent<CircleCollider2D>();
        GreenQuestionMark2Controller mark = go.AddComponent<GreenQuestionMark2Controller>();
        // The mark sits on the Enemy layer and collides only with Ground.
        mark.collisionMask = Scene.Mask("Ground");
        mark.brick = scene.Box("Brick", 6, 4, 1, 1).transform;
        mark.stars = new[] { scene.Prefab("SA_1/Starman", 8, 2).GetComponent<StarController>() };
        Player player = scene.Player();
        scene.Play(0);
        // The star is deactivated after Play so that its reveal can be seen.
        mark.stars[0].gameObject.SetActive(false);
        Host.Run(1.5f);
        // The mark falls from y = 3 and rests with its centre at 0.5 on the ground.
        Assert.Equal(0.5f, go.transform.position.y, 1);
        scene.Hold(KeyCode.RightArrow, 1f);
        Assert.True(go == null);
        Assert.True(mark.stars[0].gameObject.activeSelf);
        // Touching the mark destroys it, wakes the star and moves the brick from y = 4 down to
        // 2.8.
        Assert.Equal(2.8f, mark.brick.position.y, 3);
    }

    [Fact]
    public void APSwitchFromAboveTurnsItsBlocksIntoCoins()
    {
        var scene = new Scene();
        scene.Ground();
        GameObject coin = scene.Box("Coin", -5, 0.25f, 0.5f, 0.5f, "Coin");
        coin.AddComponent<FloatingCointController>();
        // The null entry must be skipped. The third block's collider offset of (0.5, 0.5) moves
        // its bounds centre to (6.5, 3.5), where its coin is expected, rather than to the
        // transform's (6, 3).
        GameObject[] blocks = { scene.Box("B1", 5, 3, 1, 1), null, scene.Box("B2", 6, 3, 1, 1) };
        blocks[2].GetComponent<BoxCollider2D>().offset = new Vector2(0.5f, 0.5f);
        GameObject switchGo = scene.Box("PSwitch", 0, 0.25f, 1, 0.5f, "PSwitch");
        PSwitchController pswitch = switchGo.AddComponent<PSwitchController>();
        pswitch.blocks = blocks;
        pswitch.replace = coin;
        // The switch top is at 0.5 and the player's feet start at 0.6, so the player lands on it
        // from above.
        Player player = scene.Player(0, 0.6f);
        scene.Play(1);
        Assert.Single(Object.FindObjectsOfType<FloatingCointController>());
        Host.Run(0.5f);
        Assert.True(switchGo == null && blocks[0] == null && blocks[2] == null);
        FloatingCointController[] coins = Object.FindObjectsOfType<FloatingCointController>();
        // The template coin plus one coin for each non-null block makes 3.
        Assert.Equal(3, coins.Length);
        Assert.Contains(coins, c => c.transform.position == new Vector3(6.5f, 3.5f, 0));
    }

    static PlatformController Platform(Scene scene, float x, float y, Player player)
    {
        GameObject go = scene.Box("Platform", x, y, 2, 0.2f);
        PlatformController platform = go.AddComponent<PlatformController>();
        platform.passengerMask = Scene.Mask("Player");
        // No waypoints, so movement comes only from speed, justGoDown and the rider.
        platform.localWaypoints = new Vector3[0];
        platform.player = player.transform;
        return platform;
    }

    [Fact]
    public void MovingPlatformsCarryRidersSinkOnlyWithARiderAndEndAfterTheirTtl()
    {
        var scene = new Scene();
        Player player = scene.Player(0, 0.1f);
        PlatformController rising = Platform(scene, 0, 0, player);
        rising.speed = 1f;
        rising.TTL = 3f;
        PlatformController sinking = Platform(scene, 10, 0, player);
        sinking.justGoDown = true;
        scene.follow.scrollVertically = true;
        scene.Play(2);
        Host.Run(1f);
        Assert.Equal(1f, rising.transform.position.y, 1);
        // After 1 s at speed 1 the platform reaches y = 1, so its top is at 1.1 and the rider's
        // centre is at 1.6. The sinking platform stays at 0 with no rider.
        Assert.Equal(1.6f, player.transform.position.y, 1);
        Assert.Equal(0f, sinking.transform.position.y);
        Host.Run(2.1f);
        // With a TTL of 3, the platform is gone after 3.1 s in total.
        Assert.True(rising == null);

        // With its feet at 0.3, the player drops onto the sinking platform's top at 0.1. The
        // platform then sinks and carries the player with its centre 0.6 above the platform's.
        player.transform.position = new Vector3(10, 0.8f, 0);
        Host.Run(1f);
        Assert.True(sinking.transform.position.y < -0.5f);
        Assert.Equal(sinking.transform.position.y + 0.6f, player.transform.position.y, 1);
    }

    [Fact]
    public void SpawnedPlatformsGoThreeTimesFasterOnceOneHasARider()
    {
        var scene = new Scene();
        // The player starts at y = 20 so that no platform has a rider at first.
        Player player = scene.Player(0, 20f);
        PlatformController template = Platform(scene, 0, 0, player);
        template.speed = 1f;
        template.justGoDown = true;
        template.transform.parent = scene.Add("Prefabs", 0, 0).transform;
        SpawnPlatforms1 spawner = scene.Add("Spawner", 0, 0).AddComponent<SpawnPlatforms1>();
        spawner.platform = template.gameObject;
        spawner.player = player.transform;
        spawner.spawnInterval = 1f;
        scene.follow.scrollVertically = true;
        scene.Play(0);
        // The template sits under a parent that is deactivated after Play, so the template stays
        // inactive. FindObjectsOfType skips inactive objects, so the two platforms found are
        // spawned copies.
        template.transform.parent.gameObject.SetActive(false);
        Host.Run(1.5f);
        PlatformController[] platforms = Object.FindObjectsOfType<PlatformController>();
        Assert.Equal(2, platforms.Length);
        Assert.Equal(0f, platforms[0].transform.position.y);
        player.transform.position = new Vector3(0, 0.65f, 0);
        Host.Run(1f);
        // Once one copy has a rider, both copies end near y = 3 after a second at speed 1, three
        // times the set speed; the unridden copy moves too.
        Assert.InRange(platforms[0].transform.position.y, 2.8f, 3.1f);
        Assert.InRange(platforms[1].transform.position.y, 2.8f, 3.1f);
    }

    [Fact]
    public void PipeDeserializeWithAndWithoutItsOptionalEntries()
    {
        var scene = new Scene(bare: true);
        GameObject root = scene.Add("Pipe", 0, 0, "Untagged", "Trigger");
        root.AddComponent<BoxCollider2D>().isTrigger = true;
        PipeController pipe = root.AddComponent<PipeController>();
        pipe.top = scene.Box("Top", 0, 0, 2, 0.5f);
        pipe.bottom = scene.Box("Bottom", 0, 0, 1.8f, 1);
        pipe.top.transform.parent = pipe.bottom.transform.parent = root.transform;
        scene.Play();
        // The first entry is the position and the second the height. The test expects a bottom
        // scale of 3, the top at local y 2.5 and a trigger offset of (0, 3).
        pipe.Deserialize(Data(E(100, 50), E(150)));
        Assert.Equal(new Vector3(3, 1, 0), root.transform.position);
        Assert.Equal(3f, pipe.bottom.transform.localScale.y);
        Assert.Equal(2.5f, pipe.top.transform.localPosition.y);
        Assert.Equal(new Vector2(0, 3), root.GetComponent<BoxCollider2D>().offset);

        // Three optional booleans follow, read here as hollow, flipY and canGoDown. Hollow
        // disables the top and trigger colliders, and the flipped root is expected at y = 4.
        pipe.Deserialize(Data(E(100, 50), E(150), E(true), E(true), E(false)));
        Assert.True(pipe.hollow && pipe.flipY && !pipe.canGoDown);
        Assert.False(pipe.top.GetComponent<BoxCollider2D>().enabled);
        Assert.False(root.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(4f, root.transform.position.y, 3);
    }

    [Fact]
    public void MovingThingsLasersRocketsBombsPartsAndRotation()
    {
        var scene = new Scene(bare: true);
        LaserController laserDown = scene.Add("Laser", 0, 10).AddComponent<LaserController>();
        // Moving down at 2 per second, the laser goes from y = 10 to 8 in one second.
        laserDown.velocity = new Vector2(0, -2);
        LaserController laserSide = scene.Add("Laser", 0, 10).AddComponent<LaserController>();
        laserSide.velocity = new Vector2(-3, 0);
        // With a ttl of 0.5, this laser is destroyed before the one second ends.
        laserSide.ttl = 0.5f;
        FlagLaser flagLaser = scene.Add("FlagLaser", 0, 0).AddComponent<FlagLaser>();
        flagLaser.velocity = new Vector2(1, 2);
        RocketControllerMainMenu menuRocket = scene.Add("MenuRocket", 0, 0).AddComponent<RocketControllerMainMenu>();
        menuRocket.rocketTrail = menuRocket.gameObject.AddComponent<ParticleSystem>();
        menuRocket.velocity = new Vector2(4, 0);
        BombController bomb = scene.Add("Bomb", 5, 5).AddComponent<BombController>();
        // With a ttl of 0.5, the bomb is gone by one second and leaves an explosion at its own
        // position, (5, 5).
        bomb.ttl = 0.5f;
        PlatformPartController part = scene.Add("Part", 0, 0).AddComponent<PlatformPartController>();
        RotateObject rotate = scene.Add("Rotate", 0, 0).AddComponent<RotateObject>();
        // 90 degrees per second about z. After one second, up has turned to point along -x.
        rotate.axisSpeed = new Vector3(0, 0, 90);
        scene.Play();
        Host.Run(1f);
        Assert.Equal(8f, laserDown.transform.position.y, 1);
        Assert.True(laserSide == null);
        Assert.Equal(2f, flagLaser.transform.position.y, 1);
        Assert.Equal(4f, menuRocket.transform.position.x, 1);
        Assert.Equal(24f, menuRocket.rocketTrail.emission.rateOverTime);
        Assert.True(bomb == null);
        ExplosionController explosion = Object.FindObjectOfType<ExplosionController>();
        Assert.Equal(new Vector3(5, 5, 0), explosion.transform.position);
        Assert.True(part == null);
        Assert.Equal(-1f, (rotate.transform.rotation * Vector3.up).x, 3);
        Host.Run(5f);
        // Both the explosion and the flag laser are expected gone within six seconds.
        Assert.True(explosion == null && flagLaser == null);
    }

    [Fact]
    public void PortalShowsItsParticlesWhileThePlayerIsInsideAndFireTriggerShowsTheFlame()
    {
        var scene = new Scene();
        scene.Ground();
        GameObject portalGo = scene.Box("Portal", 3, 1, 1, 2, "Untagged", "Trigger");
        portalGo.GetComponent<BoxCollider2D>().isTrigger = true;
        PortalController portal = portalGo.AddComponent<PortalController>();
        portal.warpInGlow = Scene.Child(portalGo, "Glow", false).AddComponent<ParticleSystem>();
        portal.warpInParticles = Scene.Child(portalGo, "Particles", false).AddComponent<ParticleSystem>();
        GameObject fire = scene.Box("Fire", 10, 1, 1, 2, "Untagged", "Trigger");
        fire.GetComponent<BoxCollider2D>().isTrigger = true;
        firetrigger flame = fire.AddComponent<firetrigger>();
        flame.flame = scene.Add("Flame", 10, 3);
        Player player = scene.Player();
        scene.Play(2);
        Assert.False(flame.flame.activeSelf);
        // 0.9 s of running right puts the player inside the portal. The glow is active, the
        // particles are playing and the glow has been simulated to 10 s.
        scene.Hold(KeyCode.RightArrow, 0.9f);
        Assert.True(portal.warpInGlow.gameObject.activeSelf && portal.warpInParticles.isPlaying);
        Assert.Equal(10f, portal.warpInGlow.simulatedTime);
        // After another second the player has left the portal and entered the fire trigger, so the
        // glow is off and the flame is showing.
        scene.Hold(KeyCode.RightArrow, 1f);
        Assert.False(portal.warpInGlow.gameObject.activeSelf);
        Assert.True(flame.flame.activeSelf);
        // Leaving the fire trigger hides the flame again.
        scene.Hold(KeyCode.RightArrow, 1f);
        Assert.False(flame.flame.activeSelf);

        // The type entry 3 is expected to give EndLevel, and the position (100, 150) to give (2,
        // 3).
        portal.Deserialize(Data(E(100, 150), E(3)));
        Assert.Equal(PortalType.EndLevel, portal.type);
        Assert.Equal(new Vector3(2, 3, 0), portalGo.transform.position);
    }

    [Fact]
    public void SpikesBridgeAndFlagPoleDeserialize()
    {
        var scene = new Scene(bare: true);
        SpikesController spikes = scene.Add("Spikes", 0, 0).AddComponent<SpikesController>();
        BridgeController bridge = scene.Add("Bridge", 0, 0).AddComponent<BridgeController>();
        FlagPoleController pole = scene.Add("Pole", 0, 0).AddComponent<FlagPoleController>();
        scene.Play();
        // The third entry sets the angle, kept as the float 90.5.
        spikes.Deserialize(Data(E(150, 100), E(0), E(90.5)));
        Assert.Equal(new Vector3(3, 2, 0), spikes.transform.position);
        Assert.Equal(90.5f, spikes.angle);
        bridge.Deserialize(Data(E(50, 100), E(true), E(false)));
        Assert.Equal(new Vector3(1, 2, 0), bridge.transform.position);
        Assert.True(bridge.invisiblock && !bridge.shakeAndFall);
        pole.Deserialize(Data(E(250, 100)));
        Assert.Equal(new Vector3(5, 2, 0), pole.transform.position);
    }
}
