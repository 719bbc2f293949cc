/*
 * Checks boxes hit by the player: how BoxType chooses the sprite or visibility, what a hit from
 * below releases, breaking an emptied box from above, and restoring a box from serialized data.
 * Box builds the shared fixture, a BoxController with three distinct sprites. Hits come either
 * from holding the up key so the player jumps into the box, or from calling HitFromBottom
 * directly. Spawned objects are then found with FindObjectsOfType.
 */
using System.Collections.Generic;
using System.Linq;
using SA1;
using UnityEngine;
using Xunit;

public class BoxTests
{
    internal static BoxController Box(Scene scene, float x, float y, BoxType type)
    {
        GameObject go = scene.Add("Box", x, y, "Box");
        // The default 1 × 1 collider shifted by half a unit makes a box placed at x, y cover x to
        // x+1 and y to y+1.
        go.AddComponent<BoxCollider2D>().offset = new Vector2(0.5f, 0.5f);
        go.AddComponent<SpriteRenderer>();
        BoxController box = go.AddComponent<BoxController>();
        box.type = type;
        box.normalSprite = new Sprite();
        box.emptySprite = new Sprite();
        box.brickedSprite = new Sprite();
        return box;
    }

    [Fact]
    public void AHitFromBelowReleasesThePayloadOnceAndTheTypeSetsTheSprite()
    {
        var scene = new Scene();
        scene.Ground();
        // At x -0.5 the box spans x -0.5 to 0.5, straight above the player, and its top is at 3.
        BoxController box = Box(scene, -0.5f, 2f, BoxType.Normal);
        box.payloadType = BoxPayload.Coin;
        BoxController bricked = Box(scene, 5, 2, BoxType.Bricked);
        BoxController empty = Box(scene, 7, 2, BoxType.Empty);
        BoxController invisible = Box(scene, 9, 2, BoxType.Invisibox);
        Player player = scene.Player();
        player.gravity = -30f;
        scene.Play(2);
        // Bricked and Empty boxes show their own sprites from the start, and an Invisibox has its
        // renderer turned off.
        Assert.Same(bricked.brickedSprite, bricked.GetComponent<SpriteRenderer>().sprite);
        Assert.Same(empty.emptySprite, empty.GetComponent<SpriteRenderer>().sprite);
        Assert.False(invisible.GetComponent<SpriteRenderer>().enabled);

        // The first jump empties the box and swaps in the empty sprite; the second jump releases
        // nothing more, so only one coin exists, at the box's centre (0, 2.5).
        scene.Hold(KeyCode.UpArrow, 0.8f);
        Assert.Equal(BoxType.Empty, box.type);
        Assert.Same(box.emptySprite, box.GetComponent<SpriteRenderer>().sprite);
        scene.Hold(KeyCode.UpArrow, 0.8f);
        Assert.Single(Object.FindObjectsOfType<FloatingCointController>());
        Assert.Equal(new Vector3(0, 2.5f, 0), Object.FindObjectOfType<FloatingCointController>().transform.position);
    }

    /// <summary>
    /// Count is how many objects of the payload type appear: eleven coins for CoinMany, three for
    /// the plural Goombas and PurpleMushroom payloads, one otherwise.
    /// </summary>
    [Theory]
    [InlineData(BoxPayload.CoinMany, typeof(FloatingCointController), 11)]
    [InlineData(BoxPayload.Goombas, typeof(RoundGoombaController), 3)]
    [InlineData(BoxPayload.PurpleMushroom, typeof(PurpleMushroomController), 3)]
    [InlineData(BoxPayload.RoundGoomba, typeof(RoundGoombaController), 1)]
    [InlineData(BoxPayload.ShellGoomba, typeof(ShellGoombaController), 1)]
    [InlineData(BoxPayload.SpikeGoomba, typeof(SpikeGoombaController), 1)]
    [InlineData(BoxPayload.RedMushroom, typeof(RedMushroomController), 1)]
    [InlineData(BoxPayload.Starman, typeof(StarController), 1)]
    [InlineData(BoxPayload.FireFlower, typeof(FireFlowerController), 1)]
    public void EachPayloadComesOutOfTheBox(BoxPayload payload, System.Type type, int count)
    {
        var scene = new Scene();
        scene.Ground();
        BoxController box = Box(scene, 5, 2, BoxType.Normal);
        box.payloadType = payload;
        scene.Player(-10);
        scene.Play(2);
        box.HitFromBottom();
        Host.Run(1.25f);
        Object[] found = Object.FindObjectsOfType(type);
        Assert.Equal(count, found.Length);
        Component first = (Component)found[0];
        // Every payload except the coins ends above y 3, the top of a box at y 2, and none of them
        // still carries an ActivateAfterDelay.
        Assert.True(payload == BoxPayload.CoinMany || first.transform.position.y > 3f, payload + " at " + first.transform.position);
        Assert.Null(first.GetComponent<ActivateAfterDelay>());
        // Single walking payloads are then expected past x 5.6, to the right of the box; the fire
        // flower is left out of this check.
        if (count == 1 && payload != BoxPayload.FireFlower)
        {
            Host.Run(1f);
            Assert.True(first.transform.position.x > 5.6f, payload + " at " + first.transform.position);
        }
    }

    [Fact]
    public void CantTouchJumpsAboveThePlayerAndAnAssignedPayloadIsSwitchedOn()
    {
        var scene = new Scene();
        scene.Ground();
        // A CantTouch box just above the player's head moves up when the player jumps, and both it
        // and the player end higher than the box started.
        BoxController cant = Box(scene, -0.5f, 1.5f, BoxType.CantTouch);
        BoxController assigned = Box(scene, 5, 2, BoxType.Normal);
        // The assigned payload is switched off after Play, and a hit from below switches it back
        // on.
        assigned.payload = scene.Add("Hidden", 5, 4);
        Player player = scene.Player();
        player.gravity = -30f;
        scene.Play(2);
        assigned.payload.SetActive(false);
        Host.SetKey(KeyCode.UpArrow, true);
        Host.Run(0.3f);
        Assert.True(cant.transform.position.y > 2.5f);
        Assert.True(player.transform.position.y > 2.3f);
        Host.SetKey(KeyCode.UpArrow, false);
        assigned.HitFromBottom();
        Assert.True(assigned.payload.activeSelf);
    }

    [Fact]
    public void AnEmptiedBreakableBoxBreaksFromAboveIntoFourParts()
    {
        var scene = new Scene();
        scene.Ground();
        BoxController unbreakable = Box(scene, -0.5f, 0, BoxType.Empty);
        BoxController breakable = Box(scene, 3.5f, 0, BoxType.Empty);
        breakable.breakable = true;
        // The player starts standing on the unbreakable box and it survives; dropped onto the
        // breakable empty box from 1.55, the player breaks it into four parts of tileset 1.
        Player player = scene.Player(0, 1.05f);
        scene.Play(10);
        Assert.True(unbreakable != null);
        player.transform.position = new Vector3(4, 1.55f, 0);
        Host.Run(0.2f);
        Assert.True(breakable == null);
        Assert.Equal(4, Object.FindObjectsOfType<BrickPartController>().Length);
        Assert.All(Object.FindObjectsOfType<BrickPartController>(), p => Assert.Equal(1, p.tileset));
    }

    [Fact]
    public void ArmTriggersAndDeserialize()
    {
        var scene = new Scene();
        TriggerController zone = scene.Add("Zone", 0, 0).AddComponent<TriggerController>();
        zone.idString = "t1";
        BoxController box = Box(scene, 0, 0, BoxType.Normal);
        scene.Play();
        // Position 150, 100 becomes 3, 2 here, each coordinate divided by 50 with no offset; type
        // 3 gives Invisibox, item 5 gives RedMushroom, and an Invisibox is drawn at alpha 0.3.
        box.Deserialize(new List<object> { "box", 0, new List<object> { "pos", 150, 100 }, new List<object> { "type", 3 },
            new List<object> { "item", 5 }, new List<object> { "t1", "t1" }, new List<object> { "t2", "t2" } });
        Assert.Equal(new Vector3(3, 2, 0), box.transform.position);
        Assert.Equal(BoxType.Invisibox, box.type);
        Assert.Equal(BoxPayload.RedMushroom, box.payloadType);
        Assert.Equal("t2", box.trigger2);
        Assert.Equal(0.3f, box.GetComponent<SpriteRenderer>().color.a);
        // ArmTriggers adds the box to the zone whose idString matches its trigger1 value t1.
        box.ArmTriggers();
        Assert.Equal(new[] { box.gameObject }, zone.entities);

        // This entry has no trigger pairs, yet trigger1 keeps "t1" from the first call, so fields
        // absent from the data are left unchanged.
        box.Deserialize(new List<object> { "box", 0, new List<object> { "pos", 0, 0 }, new List<object> { "type", 1 } });
        Assert.Equal(BoxType.Normal, box.type);
        Assert.Equal("t1", box.trigger1);
    }

    [Fact]
    public void AShellGoombaFromABoxWalksKillsAndIsHarmlessOnceStomped()
    {
        var scene = new Scene();
        scene.Ground();
        BoxController box = Box(scene, -2, 2, BoxType.Normal);
        box.payloadType = BoxPayload.ShellGoomba;
        Player player = scene.Player(2);
        scene.Play(2);
        // Released to the left of the player at x 2, the shell goomba reaches the player and costs
        // one life within 6 s.
        box.HitFromBottom();
        Host.Run(6f);
        Assert.Equal(4, scene.state.currentSlot.lives);

        scene = new Scene();
        scene.Ground();
        GameObject go = scene.Prefab("ShellGoomba", 0, 0.45f);
        ShellGoombaController shell = go.GetComponent<ShellGoombaController>();
        player = scene.Player(0, 1.5f);
        scene.Play(2);
        // Landing on the goomba from 1.5 puts it in its shell and bounces the player up; walking
        // into the idle shell afterwards costs no life.
        Host.Run(0.5f);
        Assert.Equal(SheelGoombaState.InShell, shell.state);
        Assert.True(player.transform.position.y > 1.5f);
        player.transform.position = new Vector3(-2, 0.5f, 0);
        scene.Hold(KeyCode.RightArrow, 1f);
        Assert.Equal(5, scene.state.currentSlot.lives);
    }
}
