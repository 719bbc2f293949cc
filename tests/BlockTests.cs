/*
 * Exercises the breakable parts of a level: falling bricks, blocks, ground tiles, the tile-grid
 * generator and ground that drops when stood on. Each test builds a fresh Scene, adds objects
 * through the ScriptTests and BoxTests helpers or as bare components, calls Play, then advances
 * time with Host.Step or Host.Run before asserting. Level entries for Deserialize are nested
 * object lists made by Data. Destruction is checked with Unity's overloaded null comparison, so
 * such a check passes only after a step has let the deferred Destroy run.
 */
using System.Collections.Generic;
using System.Linq;
using SA1;
using UnityEngine;
using Xunit;

public class BlockTests
{
    /// <summary>
    /// Builds a serialized entry: a type name, 0, a list of "pos" followed by the given
    /// coordinates, then one ["value", e] pair per extra entry in order; for example Data({100,
    /// 50}) gives ["thing", 0, ["pos", 100, 50]].
    /// </summary>
    static List<object> Data(object[] position, params object[] entries)
    {
        var data = new List<object> { "thing", 0, new List<object> { "pos" }.Concat(position).ToList() };
        foreach (object e in entries) data.Add(new List<object> { "value", e });
        return data;
    }

    [Fact]
    public void AFallingBrickKillsThePlayerUnderItAndBreaksOnBricksAndEnemies()
    {
        var scene = new Scene();
        scene.Ground();
        BrickController killer = ScriptTests.Brick(scene, 0, 3.5f);
        killer.type = BrickType.dynamicBrick;
        // The killer starts above the player and is made dynamic; this trigger collider, slightly
        // taller than the brick, is what registers what it falls onto.
        BoxCollider2D touch = killer.gameObject.AddComponent<BoxCollider2D>();
        touch.isTrigger = true;
        touch.size = new Vector2(1, 1.2f);
        // onBrick falls onto below at the same x, and onEnemy falls onto the goomba at x 10.
        BrickController onBrick = ScriptTests.Brick(scene, 5, 4.5f);
        BrickController below = ScriptTests.Brick(scene, 5, 0.5f);
        BrickController onEnemy = ScriptTests.Brick(scene, 10, 4.5f);
        GameObject goomba = scene.Prefab("SA_1/RoundGoomba", 10, 0.45f);
        Player player = scene.Player();
        scene.Play(2);
        foreach (BrickController b in new[] { killer, onBrick, onEnemy }) b.MakeFall();
        Host.Run(1.5f);
        // Lives drop from 5 to 4 because the killer crushes the player; the bricks that landed on
        // a brick and on the goomba are destroyed, while the things they hit survive.
        Assert.Equal(4, scene.state.currentSlot.lives);
        Assert.True(onBrick == null && onEnemy == null);
        Assert.True(below != null && goomba != null);
    }

    [Fact]
    public void BrickTriggersPreStepAndDeserialize()
    {
        var scene = new Scene();
        var zones = new TriggerController[2];
        for (int i = 0; i < 2; i++)
        {
            // Both zones run the MakeBricksFall script, and their idStrings z0 and z1 are what the
            // serialized brick refers to.
            zones[i] = scene.Add("Zone" + i, 0, 0).AddComponent<TriggerController>();
            zones[i].idString = "z" + i;
            zones[i].script = "SA1.MakeBricksFall";
        }
        BrickController brick = ScriptTests.Brick(scene, 0, 0);
        brick.tiles = new[] { new Sprite(), new Sprite() };
        brick.tileset = 2;
        BoxController invisible = BoxTests.Box(scene, 3, 0, BoxType.Invisibox);
        BoxController normal = BoxTests.Box(scene, 5, 0, BoxType.Normal);
        scene.Play();
        // Position 100, 150 becomes 2.3, 3.3, which is each coordinate divided by 50 plus 0.3; the
        // asserts below tie z0 to the zone that collects the brick, z1 to its break trigger, and
        // 0.5 to the fall delay.
        brick.Deserialize(Data(new object[] { 100, 150 }, "z0", "z1", 1, 0.5));
        Assert.Equal(new Vector3(2.3f, 3.3f, 0), brick.transform.position);
        Assert.Equal(BrickType.dynamicBrick, brick.type);
        Assert.Equal(0.5f, brick.fallDT);
        Assert.Same(brick.tiles[1], brick.GetComponent<SpriteRenderer>().sprite);
        brick.ArmTriggers();
        Assert.Equal(new[] { brick.gameObject }, zones[0].entities);
        Assert.Same(zones[1], brick.onBreakTrigger);

        // An Invisibox does not stop the brick's collision step, while a Normal box does.
        Assert.False(brick.CollisionPreStep(new RaycastHit2D { collider = invisible.GetComponent<Collider2D>() }));
        Assert.True(brick.CollisionPreStep(new RaycastHit2D { collider = normal.GetComponent<Collider2D>() }));
        // Exploding fires the break trigger z1, so its script component exists after one step, and
        // every part carries the brick's tileset 2.
        brick.Explode();
        Host.Step();
        Assert.NotNull(Object.FindObjectOfType<MakeBricksFall>());
        Assert.All(Object.FindObjectsOfType<BrickPartController>(), p => Assert.Equal(2, p.tileset));
    }

    [Fact]
    public void BlocksBreakIntoFourPartsAndDeserializeWithAnOffset()
    {
        var scene = new Scene();
        BlockController block = scene.Box("Block", 0, 0, 1, 1, "Block").AddComponent<BlockController>();
        scene.Play();
        // A block with only pos data follows the same rule as bricks: 100, 50 becomes 2.3, 1.3.
        block.Deserialize(Data(new object[] { 100, 50 }));
        Assert.Equal(new Vector3(2.3f, 1.3f, 0), block.transform.position);
        block.Break();
        Host.Step();
        Assert.True(block == null);
        // Breaking leaves exactly four parts, and all of them are gone within three more seconds.
        Assert.Equal(4, Object.FindObjectsOfType<BrickPartController>().Length);
        Host.Run(3f);
        Assert.Empty(Object.FindObjectsOfType<BrickPartController>());
    }

    [Fact]
    public void GroundTilesPickTheirSpriteAndBreak()
    {
        var scene = new Scene();
        GameObject go = scene.Box("Tile", 0, 0, 1, 1, "Ground");
        go.AddComponent<SpriteRenderer>();
        GroundTileController tile = go.AddComponent<GroundTileController>();
        tile.tiles = new[] { new Sprite(), new Sprite() };
        tile.tiles2 = new[] { new Sprite(), new Sprite() };
        scene.Play();
        // With the default tileset the sprite comes from tiles; setting tileset 2 switches to
        // tiles2; index 5, past the end of both arrays, leaves the renderer with no sprite instead
        // of throwing.
        tile.SetTileIndex(1);
        Assert.Same(tile.tiles[1], go.GetComponent<SpriteRenderer>().sprite);
        tile.tileset = 2;
        tile.SetTileIndex(0);
        Assert.Same(tile.tiles2[0], go.GetComponent<SpriteRenderer>().sprite);
        tile.SetTileIndex(5);
        Assert.Null(go.GetComponent<SpriteRenderer>().sprite);
        tile.Break();
        Host.Step();
        Assert.True(tile == null);
        // Parts from a broken tile keep the tile's tileset 2.
        Assert.All(Object.FindObjectsOfType<BrickPartController>(), p => Assert.Equal(2, p.tileset));
    }

    [Fact]
    public void GroundGeneratorRebuildsItsTilesWhenTheSizeChanges()
    {
        var scene = new Scene();
        GameObject template = scene.Box("Tile", 0, 0, 1, 1, "Ground");
        template.AddComponent<SpriteRenderer>();
        GroundTileController tile = template.AddComponent<GroundTileController>();
        tile.tiles = new[] { new Sprite(), new Sprite() };
        // The template sits under a Prefabs object that is switched off after Play, so only the
        // generated tiles are live.
        template.transform.parent = scene.Add("Prefabs", 0, 0).transform;
        GroundGenerator generator = scene.Add("Generator", 10, 0).AddComponent<GroundGenerator>();
        generator.tile = template;
        // Width 3 by height 2 gives 3 × 2 = 6 children, three using each of the two sprites.
        generator.info.width = 3;
        generator.info.height = 2;
        scene.Play(0);
        template.transform.parent.gameObject.SetActive(false);
        Host.Step();
        Assert.Equal(6, generator.transform.childCount);
        var sprites = generator.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite).ToList();
        Assert.Equal(3, sprites.Count(s => s == tile.tiles[0]));
        Assert.Equal(3, sprites.Count(s => s == tile.tiles[1]));
        // A step with no size change keeps the same 6 children.
        Host.Step();
        Assert.Equal(6, generator.transform.childCount);
        // After widening to 4, the count reads 4 × 2 = 8 only after two steps, since
        // Object.Destroy takes effect only at the end of a frame.
        generator.info.width = 4;
        Host.Step();
        Host.Step();
        Assert.Equal(8, generator.transform.childCount);
    }

    [Fact]
    public void FallingGroundDropsAfterItsDelayWhenSteppedOn()
    {
        var scene = new Scene();
        GameObject go = scene.Box("Falling", 0, -0.5f, 2, 1, "FallingGround");
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        GroundController ground = go.AddComponent<GroundController>();
        ground.fallsWhenTouched = true;
        ground.fallDT = 0.5f;
        // The player starts just above the slab so that it stands on it.
        scene.Player(0, 0.05f);
        scene.Play(10);
        // With fallDT 0.5 the body is still kinematic at 0.4 s, has gravity scale 3 by 0.6 s, and
        // 0.5 s later has dropped below -1.5.
        Host.Run(0.4f);
        Assert.Equal(RigidbodyType2D.Kinematic, go.GetComponent<Rigidbody2D>().bodyType);
        Host.Run(0.2f);
        Assert.Equal(3f, go.GetComponent<Rigidbody2D>().gravityScale);
        Host.Run(0.5f);
        Assert.True(go.transform.position.y < -1.5f);
    }
}
