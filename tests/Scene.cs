/*
 * Builds test worlds in code and drives them through Host. The constructor resets Host and the
 * static singletons, gives each Scene its own temporary persistent-data folder and loads a named
 * scene. Unless bare, it then lays a camera, a GameState and a UI canvas. Add and Box create
 * inactive objects recorded in pending, and Play activates them all at once, gives the state slot
 * 0 if none is current, and steps frames. Run, Hold and Press set key state around Play and
 * Host.Run, so objects laid out after an earlier Play are woken by the next of these calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SA1;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Lays out a scene in code as a level would hold it, then plays it through Host. Objects are
/// made inactive, filled in, and woken together by Play, as Unity loads a scene.
/// </summary>
public class Scene
{
    /// <summary>
    /// Objects wait here inactive until Play, so their components wake together only after every
    /// field has been filled in.
    /// </summary>
    readonly List<GameObject> pending = new List<GameObject>();
    public readonly string dataPath;
    public Camera camera;
    public FollowTarget follow;
    public GameState state;
    public UIGameSceneController ui;
    public Player player;

    /// <summary>
    /// The layers the player and enemies collide with.
    /// </summary>
    public static readonly int Solid = Mask("Ground", "Enemy");

    public static int Mask(params string[] layers)
    {
        int mask = 0;
        foreach (string l in layers) mask |= 1 << LayerMask.NameToLayer(l);
        return mask;
    }

    /// <summary>An empty world with its own save folder, and, unless bare, the camera, the
    /// game state with slot 0 in use, and the in-game UI.</summary>
    public Scene(bool bare = false, string sceneName = "Level_1_1")
    {
        // Clears global state left by an earlier test: the host, the static singletons, and the ad
        // class's load count and recorded calls.
        Host.Reset();
        GameState.instance = null;
        UIGameSceneController.instance = null;
        AppodealAds.Unity.Api.Appodeal.loaded = 0;
        AppodealAds.Unity.Api.Appodeal.calls.Clear();
        // A new folder per Scene keeps one test's save file out of the next.
        dataPath = Path.Combine(Path.GetTempPath(), "sa1-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Host.SetPersistentDataPath(dataPath);
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        if (bare) return;
        LayCamera();
        // LayState returns the canvas. The UI controller is added to it before LayUI, because
        // LayUI fills that controller's fields.
        GameObject canvas = LayState();
        ui = canvas.AddComponent<UIGameSceneController>();
        LayUI(canvas);
    }

    /// <summary>The main camera with FollowTarget, its edge colliders and bounds.</summary>
    public void LayCamera()
    {
        GameObject cam = Add("Main Camera", 0, 5, "MainCamera", "Default");
        camera = cam.AddComponent<Camera>();
        follow = cam.AddComponent<FollowTarget>();
        // Both edge colliders start at the camera's position and are parented to it, so they move
        // with it. The player's collision mask includes CameraEdge, so these edges block the
        // player.
        follow.LeftCollider = Box("LeftEdge", 0, 5, 1, 20, "Untagged", "CameraEdge").GetComponent<Collider2D>();
        follow.RightCollider = Box("RightEdge", 0, 5, 1, 20, "Untagged", "CameraEdge").GetComponent<Collider2D>();
        follow.LeftCollider.transform.parent = cam.transform;
        follow.RightCollider.transform.parent = cam.transform;
        // The camera's bounds run from x = -10 to 200.
        follow.cameraMin = Add("CameraMin", -10, 0).transform;
        follow.cameraMax = Add("CameraMax", 200, 0).transform;
    }

    GameObject LayState()
    {
        state = Add("GameState", 0, 0).AddComponent<GameState>();
        Add("EventSystem", 0, 0).AddComponent<EventSystem>();
        return Add("Canvas", 0, 0, "Untagged", "UI");
    }

    void LayUI(GameObject canvas)
    {
        // Children are not pending, so these flags take effect at once. The pause and death layers
        // and the down arrow start hidden.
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
        ui.SFXOnSprite = new Sprite();
        ui.SFXOffSprite = new Sprite();
        ui.BGMPlayer = canvas.AddComponent<AudioSource>();
    }

    /// <summary>
    /// The object is deactivated before anything else so that no component added later wakes before
    /// Play. The layer defaults to Ground.
    /// </summary>
    public GameObject Add(string name, float x, float y, string tag = "Untagged", string layer = "Ground")
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.tag = tag;
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = new Vector3(x, y, 0);
        pending.Add(go);
        return go;
    }

    /// <summary>
    /// The given flag is final, but the child still only wakes once its parent is active.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, bool active)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    /// <summary>A solid box centred at (x, y).</summary>
    public GameObject Box(string name, float x, float y, float w, float h, string tag = "Untagged", string layer = "Ground")
    {
        GameObject go = Add(name, x, y, tag, layer);
        go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        return go;
    }

    /// <summary>Ground whose top is at y = 0, from x0 to x1.</summary>
    public GameObject Ground(float x0 = -20, float x1 = 60)
    {
        // The box is 1 thick at y = -0.5, so its top lies at y = 0. The defaults give a box 80
        // wide centred at x = 20.
        return Box("Ground", (x0 + x1) / 2, -0.5f, x1 - x0, 1, "Ground");
    }

    /// <summary>The player, standing with its feet at y.</summary>
    public Player Player(float x = 0, float y = 0)
    {
        // The centre sits 0.5 above y because the collider is 1 tall.
        GameObject go = Add("Player", x, y + 0.5f, "Player", "Player");
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1f);
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        player = go.AddComponent<Player>();
        // The Controller2D read here is not added by this method.
        player.GetComponent<Controller2D>().collisionMask = Solid | Mask("CameraEdge");
        player.superSprite = new Sprite(1.6f, 2f);
        player.deathSoundClip = Clip("death");
        player.jumpSoundClip = Clip("jump");
        // Requires the camera to have been laid; in a bare Scene follow is null.
        follow.target = go.transform;
        return player;
    }

    /// <summary>A walking enemy from its prefab, placed with its centre at (x, y).</summary>
    public GameObject Prefab(string path, float x, float y)
    {
        // Instantiate bypasses pending, so the prefab is active immediately instead of waiting for
        // Play.
        var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/" + path, typeof(GameObject)), new Vector3(x, y, 0), Quaternion.identity);
        return go;
    }

    public static AudioClip Clip(string name, float seconds = 1f)
    {
        // One channel at 1000 samples per second, so a 2 s clip has 2000 samples.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    /// <summary>Wakes what was laid out, then plays the given number of frames.</summary>
    public void Play(int frames = 1)
    {
        foreach (GameObject go in pending) go.SetActive(true);
        pending.Clear();
        // If no slot is current, slot 0 is taken and marked in use, which gives it the 5 lives the
        // tests count down from.
        if (state != null && state.currentSlot == null)
        {
            state.currentSlot = state.gameData.saveSlots[0];
            state.currentSlot.Use();
        }
        for (int i = 0; i < frames; i++) Host.Step();
    }

    /// <summary>
    /// Play(0) wakes pending objects without stepping, then Host.Run advances the time.
    /// </summary>
    public void Run(float seconds) { Play(0); Host.Run(seconds); }

    /// <summary>Holds a key for the given time.</summary>
    public void Hold(KeyCode key, float seconds)
    {
        Host.SetKey(key, true);
        Run(seconds);
        Host.SetKey(key, false);
    }

    /// <summary>
    /// Keeps the key down for exactly one frame.
    /// </summary>
    public void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Play(1);
        Host.SetKey(key, false);
    }
}
