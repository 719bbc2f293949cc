/*
 * Tests trigger zones and scripted triggers in SA1, using a Scene helper that builds objects, runs
 * frames and holds keys. Zone builds a TriggerController from the same list-and-dictionary shape
 * the level data uses. The tests then check several things: the geometry read from that data, that
 * entering a zone creates the named script with the entering object and argument values, side
 * blocking, one-shot scripts and pull counts. They also check what each specific trigger script's
 * Run does.
 */
using System.Collections.Generic;
using System.Linq;
using SA1;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TriggerTests
{
    /// <summary>
    /// Packs the values into a list, name first, which is the shape each keyed entry in the
    /// serialized trigger takes.
    /// </summary>
    static List<object> Entry(params object[] values)
    {
        return new List<object>(values);
    }

    /// <summary>A trigger zone as the level loader makes it.</summary>
    static TriggerController Zone(Scene scene, string id, string script, int collisionType, Dictionary<string, object> args)
    {
        GameObject go = scene.Add("Trigger", 0, 0, "Untagged", "Trigger");
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        TriggerController zone = go.AddComponent<TriggerController>();
        // The entries are not all keyed lists: the bare argument dictionary sits before the script
        // entry and a second dictionary sits after it. The first test expects argumentNames to
        // hold "first" then "second", so argument dictionaries on both sides of the script entry
        // are read in order.
        zone.Deserialize(new List<object> {
            "trigger", 1, Entry("pos", 200, 0), Entry("size", 50, 100), Entry("id", id), args,
            Entry("script", script), Entry("type", collisionType),
            new Dictionary<string, object> { { "second", 2 }, { "", "skipped" } } });
        return zone;
    }

    [Fact]
    public void APlayerEnteringAZonePullsItsScriptWithTheEntitiesAndArguments()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        TriggerController zone = Zone(scene, "wake", "ActivateEntities", 7, new Dictionary<string, object> { { "first", 1 } });
        GameObject goomba = scene.Prefab("SA_1/RoundGoomba", 30, 0.45f);
        // With ActivateAfterDelay removed, the goomba stays inactive through a second of idle
        // play, so the later activation can only come from the zone.
        Object.Destroy(goomba.GetComponent<ActivateAfterDelay>());
        // The goomba's "trigger" entry names "wake", the id given to the zone above.
        goomba.GetComponent<RoundGoombaController>().Deserialize(new List<object> { "g", 1, Entry("pos", 1500, 23), Entry("trigger", "wake") });
        scene.Play();
        // ArmTriggers runs after Play, once the zone exists in the running scene.
        goomba.GetComponent<RoundGoombaController>().ArmTriggers();
        // The expected size and position match the pixel entries at 50 per unit, with the position
        // at the box centre: x is 200/50 + 1/2 = 4.5 and y is 0 + 2/2 = 1.
        Assert.Equal(new Vector2(1, 2), zone.GetComponent<BoxCollider2D>().size);
        Assert.Equal(new Vector3(4.5f, 1, 0), zone.transform.position);
        // The script name comes back qualified with the SA1 namespace.
        Assert.Equal("SA1.ActivateEntities", zone.script);
        // The test expects type 7 to read back as CollisionType.Player.
        Assert.Equal(CollisionType.Player, zone.collisionType);
        Assert.Equal(new[] { "first", "second" }, zone.argumentNames);

        scene.Run(1f);
        Assert.False(goomba.GetComponent<RoundGoombaController>().active);
        // Walking right for a second carries the player into the zone at x 4.5. That entry creates
        // an ActivateEntities component holding the player and the argument values as strings.
        scene.Hold(KeyCode.RightArrow, 1f);
        ActivateEntities script = Object.FindObjectOfType<ActivateEntities>();
        Assert.Same(player.gameObject, script.triggeringEntity);
        Assert.Equal(new[] { "1", "2" }, script.argumentValues);
        Assert.True(goomba.GetComponent<RoundGoombaController>().active);
    }

    [Fact]
    public void ZoneRulesSidesOneShotScriptsAndPullCount()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        TriggerController zone = Zone(scene, "z", "ActivateEntities", 7, new Dictionary<string, object>());
        // Blocking the left side means walking in from the left creates no script.
        zone.canCollideFromLeft = false;
        scene.Play();
        scene.Hold(KeyCode.RightArrow, 1f);
        Assert.Null(Object.FindObjectOfType<ActivateEntities>());

        // One-shot scripts run once; a second pull is thrown away.
        zone.Pull(player.gameObject);
        zone.Pull(player.gameObject);
        // The frame step lets the two pulls settle before the scripts are counted.
        Host.Step();
        Assert.Single(Object.FindObjectsOfType<ActivateEntities>());

        // A pull with pullCount at 1 only brings it down to 0; the next pull removes the zone.
        // Unity's equality reports the destroyed zone as null after a frame.
        zone.pullCount = 1;
        zone.script = "ChangeDirection";
        zone.Pull(player.gameObject);
        Assert.Equal(0, zone.pullCount);
        zone.Pull(player.gameObject);
        Host.Step();
        Assert.True(zone == null);
    }

    [Fact]
    public void UnityTriggersRunFromAllSidesOrFromTheRightOnly()
    {
        var scene = new Scene();
        scene.Ground();
        scene.Player();
        GameObject target = scene.Add("Target", 0, 0);
        GameObject go = scene.Add("Trigger", 3, 1, "Untagged", "Trigger");
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        ActivateGameObjects trigger = go.AddComponent<ActivateGameObjects>();
        trigger.collisionType = CollisionType.Player;
        trigger.canCollideFromTop = false;
        trigger.gos = new[] { target };
        scene.Play();
        // The target is hidden after Play, so any later activeSelf comes only from the trigger.
        target.SetActive(false);
        // Only the top side is switched off here, yet entering while moving right leaves the
        // target hidden, and coming back moving left shows it.
        scene.Hold(KeyCode.RightArrow, 1.5f);
        Assert.False(target.activeSelf);
        scene.Hold(KeyCode.LeftArrow, 1.5f);
        Assert.True(target.activeSelf);

        // Same pull-count rule as the zone: the second pull destroys the trigger.
        trigger.pullCount = 1;
        trigger.Pull(target);
        trigger.Pull(target);
        Host.Step();
        Assert.True(trigger == null);
    }

    [Fact]
    public void FlagpoleGrabbyPedroBearLaserAndEndLevelTriggers()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        GameObject flagpole = scene.Box("EnemyFlagpole", 5, 1, 1, 2);
        flagpole.AddComponent<Controller2D>().collisionMask = Scene.Solid;
        EnemyFlagpoleController flag = flagpole.AddComponent<EnemyFlagpoleController>();
        ActivateFlagpole activate = scene.Add("Activate", 0, 0, "Untagged", "Trigger").AddComponent<ActivateFlagpole>();
        activate.player = player.transform;
        activate.flagpole = flagpole;

        GameObject boxGo = scene.Box("Box", 8, 3, 1, 1, "Box");
        BoxController box = boxGo.AddComponent<BoxController>();
        box.type = BoxType.Empty;
        boxGo.AddComponent<SpriteRenderer>();
        ShootLaser shoot = scene.Add("Shoot", 0, 0, "Untagged", "Trigger").AddComponent<ShootLaser>();
        shoot.box = box;
        shoot.laser = scene.Add("Laser", 8, 5, "Laser", "Trigger");
        shoot.laser.AddComponent<LaserController>();

        PedroBearJump jump = scene.Add("Jump", 0, 0, "Untagged", "Trigger").AddComponent<PedroBearJump>();
        jump.origin = scene.Add("Origin", 12, 3).transform;
        jump.velocity = new Vector2(-3, 6);
        TriggeredEndLevel end = scene.Add("End", 0, 0, "Untagged", "Trigger").AddComponent<TriggeredEndLevel>();
        scene.Play();
        shoot.laser.SetActive(false);

        activate.Run();
        Assert.True(flag.active);
        Assert.Equal(-1, flag.direction);
        shoot.Run();
        Assert.True(shoot.laser.activeSelf);
        jump.Run();
        PedroBearController bear = Object.FindObjectOfType<PedroBearController>();
        // Speed and direction are split from the jump velocity (-3, 6): speed is |−3| = 3,
        // direction is −1, and y keeps 6. The bear spawns at the origin (12, 3).
        Assert.Equal(3f, bear.speed);
        Assert.Equal(-1, bear.direction);
        Assert.Equal(6f, bear.velocity.y);
        Assert.Equal(new Vector3(12, 3, 0), bear.transform.position);

        // The first Run leaves the level unchanged; the level only switches after the player has
        // ignoreInput and hitFlagPoleBlock set.
        end.Run();
        Assert.Equal("Level_1_1", SceneManager.GetActiveScene().name);
        player.ignoreInput = true;
        player.hitFlagPoleBlock = true;
        end.Run();
        Assert.Equal("Level_1_2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GrabFlagPoleMakesGrabbyThrowThePoleAndFreesThePlayer()
    {
        var scene = new Scene();
        scene.Ground();
        Player player = scene.Player();
        GameObject grabbyGo = scene.Box("Grabby", 6, 0.5f, 1, 1, "Grabby", "Enemy");
        grabbyGo.AddComponent<SpriteRenderer>();
        grabbyGo.AddComponent<Controller2D>().collisionMask = Scene.Solid;
        Grabby grabby = grabbyGo.AddComponent<Grabby>();
        grabby.throwOffset = Scene.Child(grabbyGo, "Hand", true).transform;
        grabby.throwVelocity = new Vector2(-4, 8);
        GameObject pole = scene.Box("FlagPole", 9, 2, 0.2f, 4, "FlagPole");
        FlagPoleController fp = pole.AddComponent<FlagPoleController>();
        GrabFlagPole trigger = scene.Add("GrabTrigger", 0, 0, "Untagged", "Trigger").AddComponent<GrabFlagPole>();
        trigger.grabbyGO = grabbyGo;
        trigger.flagPole = pole;
        trigger.playerGO = player.gameObject;
        scene.Play(2);
        player.ignoreInput = true;
        player.goingDownFlagPole = true;
        trigger.Run();
        // Run releases the player by clearing both flags at once.
        Assert.False(player.ignoreInput || player.goingDownFlagPole);
        scene.Run(0.3f);
        // After 0.3 s the thrown pole sits 2.8 above the hand, to three decimals.
        Assert.Equal(grabby.throwOffset.position.y + 2.8f, pole.transform.position.y, 3);
        scene.Run(0.5f);
        // By 0.8 s the pole is simulating and has lost its box collider, and three seconds later
        // it has been destroyed.
        Assert.True(fp.simulate);
        Assert.Null(pole.GetComponent<BoxCollider2D>());
        scene.Run(3f);
        Assert.True(pole == null);
    }
}
