// The start: plays the host's part that Unity plays for these scripts. It lays out one small level
// in code, as a scene would hold it, and plays it with scripted key presses through UnityEngine.Host,
// printing what happens. Usage: dotnet run --project example [save folder]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SA1;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Every object Make builds, so Main can wake them all together once the level is wired up.
    /// </summary>
    static readonly List<GameObject> laidOut = new List<GameObject>();

    static GameObject Make(string name, float x, float y, string tag = "Untagged", string layer = "Ground")
    {
        var go = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(layer) };
        // Kept inactive until Main activates laidOut, so no script wakes while fields it reads are
        // still unset.
        go.SetActive(false);
        go.transform.position = new Vector3(x, y, 0);
        laidOut.Add(go);
        return go;
    }

    static GameObject Solid(string name, float x, float y, float w, float h, string tag = "Untagged", string layer = "Ground")
    {
        GameObject go = Make(name, x, y, tag, layer);
        go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        return go;
    }

    /// <summary>
    /// Not added to laidOut, so the state set here is final. The pause and death layers stay hidden
    /// until the UI shows them.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    static void Main(string[] args)
    {
        string saveFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "sa1-example");
        // The folder must exist before File.Delete, which throws for a missing folder but not for
        // a missing file.
        Directory.CreateDirectory(saveFolder);
        // Each run starts from fresh game data rather than from a save left by an earlier run.
        File.Delete(Path.Combine(saveFolder, "gameData.bin"));
        Host.Reset();
        Host.SetPersistentDataPath(saveFolder);
        SceneManager.LoadScene("Level_1_1");

        // The camera, with its edge colliders and bounds.
        GameObject cam = Make("Main Camera", 0, 5, "MainCamera", "Default");
        cam.AddComponent<Camera>();
        FollowTarget follow = cam.AddComponent<FollowTarget>();
        // Built with Solid so they join laidOut and are activated, then parented to the camera so
        // they move with it. Their CameraEdge layer is in the player's collisionMask, which keeps
        // the player inside the view.
        follow.LeftCollider = Solid("LeftEdge", 0, 5, 1, 20, "Untagged", "CameraEdge").GetComponent<Collider2D>();
        follow.RightCollider = Solid("RightEdge", 0, 5, 1, 20, "Untagged", "CameraEdge").GetComponent<Collider2D>();
        follow.LeftCollider.transform.parent = cam.transform;
        follow.RightCollider.transform.parent = cam.transform;
        follow.cameraMin = Make("CameraMin", -10, 0).transform;
        follow.cameraMax = Make("CameraMax", 100, 0).transform;

        // The persistent game state and the in-game UI.
        GameState state = Make("GameState", 0, 0).AddComponent<GameState>();
        Make("EventSystem", 0, 0).AddComponent<EventSystem>();
        GameObject canvas = Make("Canvas", 0, 0, "Untagged", "UI");
        UIGameSceneController ui = canvas.AddComponent<UIGameSceneController>();
        ui.pauseLayer = Child(canvas, "PauseLayer", false);
        ui.deathLayer = Child(canvas, "DeathLayer", false);
        ui.pauseBtn = Child(canvas, "PauseBtn", true);
        ui.livesCounterPauseLayer = Child(ui.pauseLayer, "Lives", true).AddComponent<Text>();
        ui.livesCounterDeathLayer = Child(ui.deathLayer, "Lives", true).AddComponent<Text>();
        ui.leftArrow = Child(canvas, "Left", true);
        ui.rightArrow = Child(canvas, "Right", true);
        ui.upArrow = Child(canvas, "Up", true);
        ui.downArrow = Child(canvas, "Down", false);
        ui.leftButton = ui.leftArrow.AddComponent<Image>();
        ui.rightButton = ui.rightArrow.AddComponent<Image>();
        ui.sfxBtnIcon = Child(canvas, "SFX", true).AddComponent<Image>();
        ui.BGMPlayer = canvas.AddComponent<AudioSource>();

        // The level: ground, a brick over the start, a box holding a red mushroom, a goomba.
        Solid("Ground", 40, -0.5f, 120, 1, "Ground");
        GameObject brickGo = Solid("Brick", 0, 2.5f, 1, 1, "Brick");
        brickGo.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        brickGo.AddComponent<SpriteRenderer>();
        BrickController brick = brickGo.AddComponent<BrickController>();
        GameObject boxGo = Make("Box", 4, 2.0f, "Box");
        boxGo.AddComponent<BoxCollider2D>().offset = new Vector2(0.5f, 0.5f);
        boxGo.AddComponent<SpriteRenderer>();
        BoxController box = boxGo.AddComponent<BoxController>();
        box.type = BoxType.Normal;
        box.payloadType = BoxPayload.RedMushroom;

        GameObject playerGo = Make("Player", 0, 0.5f, "Player", "Player");
        playerGo.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1f);
        playerGo.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        playerGo.AddComponent<SpriteRenderer>();
        playerGo.AddComponent<Animator>();
        Player player = playerGo.AddComponent<Player>();
        player.gravity = -30f;
        player.superSprite = new Sprite(1.6f, 2f);
        // One bit per layer index, so the player's rays stop only on ground, enemies and camera
        // edges.
        player.GetComponent<Controller2D>().collisionMask = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("CameraEdge"));
        follow.target = playerGo.transform;

        // Unity wakes a scene's objects once they are all laid out.
        foreach (GameObject go in laidOut) go.SetActive(true);
        // Read only after activation, once GameState has woken and loaded its gameData.
        state.currentSlot = state.gameData.saveSlots[0];
        state.currentSlot.Use();
        // Placed at x = 30, ahead of the player on the final run right.
        GameObject goomba = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/SA_1/RoundGoomba", typeof(GameObject)), new Vector3(30, 0.45f, 0), Quaternion.identity);

        Console.WriteLine("Level laid out: player at " + player.transform.position + ", lives " + state.currentSlot.lives);
        float t = 0;
        bool brickBroken = false, boxEmptied = false, mushroomSeen = false, super = false, dead = false;
        Action<string> say = s => Console.WriteLine(string.Format("[{0,5:F2}s] {1}", t, s));

        // The script: jump into the brick, run under the box and jump into it, wait for what comes
        // out, then run right. Each entry holds its keys until the given time.
        (float until, KeyCode[] keys)[] plan = {
            (0.5f, new KeyCode[0]), (1.0f, new[] { KeyCode.UpArrow }), (1.6f, new KeyCode[0]),
            (2.45f, new[] { KeyCode.RightArrow }), (2.85f, new[] { KeyCode.RightArrow, KeyCode.UpArrow }),
            (8f, new KeyCode[0]), (14f, new[] { KeyCode.RightArrow })
        };
        // Ends at 16 s of game time, or as soon as the death layer is shown.
        while (t < 16f && !ui.deathLayer.activeSelf)
        {
            // Past the last entry (14 s), FirstOrDefault gives a default tuple whose keys are
            // null, so no keys are held from then on.
            KeyCode[] keys = plan.FirstOrDefault(p => t < p.until).keys ?? new KeyCode[0];
            // Both keys are set every frame, so a key left out of an entry is released.
            foreach (KeyCode k in new[] { KeyCode.UpArrow, KeyCode.RightArrow }) Host.SetKey(k, keys.Contains(k));
            Host.Step();
            t += 1f / 60f;
            // Relies on Unity's null check, which is true for a destroyed object.
            if (!brickBroken && brick == null) { brickBroken = true; say("brick broken into " + GameObject.FindObjectsOfType<BrickPartController>().Length + " parts"); }
            if (!boxEmptied && box.type == BoxType.Empty) { boxEmptied = true; say("box emptied at " + box.transform.position); }
            RedMushroomController mushroom = GameObject.FindObjectOfType<RedMushroomController>();
            if (!mushroomSeen && mushroom != null) { mushroomSeen = true; say("a red mushroom came out of the box"); }
            // The normal collider is 1 high, so a height over 1.5 means the super form took
            // effect.
            if (!super && player.GetComponent<BoxCollider2D>().size.y > 1.5f) { super = true; say("player took the mushroom: super form at " + player.transform.position); }
            // The save was deleted above, so slot 0 starts fresh. Any drop below 5 lives counts as
            // the death.
            if (!dead && state.currentSlot.lives < 5) { dead = true; say("player died at " + player.transform.position + "; lives left " + state.currentSlot.lives); }
            // True on the first frame after each whole second, when t % 1 is below one step of
            // 1/60.
            if (Math.Abs(t % 1f) < 1f / 60f) say("player at " + player.transform.position + (goomba != null ? ", goomba at " + goomba.transform.position : "") + (mushroom != null ? ", mushroom at " + mushroom.transform.position : ""));
        }
        Console.WriteLine("Death layer shown: " + ui.deathLayer.activeSelf + " (" + ui.livesCounterDeathLayer.text + ")");
        Console.WriteLine("Save file " + Path.Combine(saveFolder, "gameData.bin") + ":");
        Console.WriteLine(File.ReadAllText(Path.Combine(saveFolder, "gameData.bin")));
    }
}
