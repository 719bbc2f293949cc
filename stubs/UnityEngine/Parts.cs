// Stand-in for the Unity engine: time, input, screen, application, logging, the camera, and the
// parts that have no output here (renderers, sprites, animator, audio, particles). They keep the
// state the scripts set so that a host or a test can read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1f;
    }

    public enum KeyCode { Alpha2, UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();

        public static int touchCount { get; internal set; }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down) held.Add(key);
            else held.Remove(key);
        }

        internal static void BeginFrame()
        {
            frameKeys.Clear();
            frameKeys.UnionWith(held);
        }

        internal static void EndFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(frameKeys);
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            frameKeys.Clear();
            touchCount = 0;
        }

        public static bool GetKey(KeyCode key) { return frameKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return frameKeys.Contains(key) && !heldLastFrame.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !frameKeys.Contains(key) && heldLastFrame.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        // The arrow keys, as Unity's default input axes.
        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            if (axisName == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
            throw new ArgumentException("No input axis is named " + axisName);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 until the host sets them; Unity reports the real window or screen
        /// size.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string persistentDataPath { get; internal set; } = System.IO.Path.GetTempPath();
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
    }

    public static class Debug
    {
        /// <summary>
        /// Log and LogError only add a line to Host.Logs, where Unity writes to the console.
        /// </summary>
        public static void Log(object message) { Host.Logs.Add(Convert.ToString(message)); }
        public static void LogError(object message) { Host.Logs.Add("Error: " + message); }
        /// <summary>
        /// Draws nothing here, nor do the Gizmos methods; Unity draws these in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;
        float? fixedAspect;

        // Width over height of the screen, unless set.
        public float aspect
        {
            get { return fixedAspect ?? (float)Screen.width / Screen.height; }
            set { fixedAspect = value; }
        }

        // The enabled camera on the object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in World.Live<Camera>())
                    if (c.enabledState && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        /// <summary>A blank sprite of the given size in world units.</summary>
        public Sprite(float width = 1f, float height = 1f)
        {
            bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f));
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
        public Color color = Color.white;

        public Bounds bounds
        {
            get
            {
                // Scale is applied but not rotation; Unity's renderer bounds enclose the rotated
                // sprite.
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Vector3 scale = transform.lossyScale;
                Vector3 size = sprite.bounds.size;
                return new Bounds(transform.position, new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0f));
            }
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last asked for with Play.</summary>
        public int currentState;

        public void Play(int stateNameHash) { currentState = stateNameHash; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char ch in name) hash = (hash ^ ch) * 16777619;
                return hash;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;

        /// <summary>
        /// Play and PlayOneShot only record the clip, ignoring mute and volumeScale, and make no
        /// sound.
        /// </summary>
        public void Play() { Host.PlayedClips.Add(clip); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { Host.PlayedClips.Add(clip); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public float simulatedTime;
        internal float rate;

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public float rateOverTime { get { return system.rate; } set { system.rate = value; } }
        }

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        public void Play() { isPlaying = true; }
        /// <summary>
        /// Only adds t; Unity's Simulate, with its default arguments, restarts the system and
        /// advances its particles.
        /// </summary>
        public void Simulate(float t) { simulatedTime += t; }
    }

    public class ParticleSystemRenderer : Renderer { }
}
