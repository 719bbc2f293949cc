// Stand-in for the Unity engine's modules: UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.SceneManagement, UnityEngine.Events and UnityEngine.Analytics. They keep the state the
// scripts set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public GameObject currentSelectedGameObject { get; private set; }

        public static EventSystem current
        {
            get
            {
                foreach (EventSystem e in World.Live<EventSystem>()) if (e.enabledState) return e;
                return null;
            }
        }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void ClearHandlers() { sceneUnloaded = null; }

        public static Scene GetActiveScene() { return new Scene { name = World.sceneName }; }

        // Unloads the active scene: sceneUnloaded is raised, every object not kept by
        // DontDestroyOnLoad is destroyed, and the named scene becomes the active one. Scenes are
        // engine files and are not here: the host lays out a scene's objects in code.
        public static void LoadScene(string sceneName)
        {
            Scene old = GetActiveScene();
            sceneUnloaded?.Invoke(old);
            World.LoadScene(sceneName);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Host.AnalyticsEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}
