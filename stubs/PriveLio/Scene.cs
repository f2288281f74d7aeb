// Stand-in for the maker's scene framework (Scene): scenes, popups and overlays by name. A name X
// is loaded as a GameObject named X carrying the class XHandler (through the engine stand-in's
// Prefab loader); a name with no handler class is a plain named screen. Handlers are driven through
// DoDataExchange and OnEnterScene/OnEnterPopup/OnEnterUIOveray, and the matching OnLeave calls.
// Popups stack; ClosePopup hands its result to the callback ShowPopup was given. An overlay that
// the scene holds as one of its objects is shown and hidden in place.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scene
{
    class Popup
    {
        public GameObject go;
        public Action<object> onClosed;
    }

    static GameObject scene;
    static readonly List<Popup> popups = new List<Popup>();
    static readonly Dictionary<string, GameObject> overlays = new Dictionary<string, GameObject>();
    static Camera popupCamera;
    static int transitions;

    public static event Action onSceneEntered;
    public static event Action onSceneLeaved;
    public static event Action onPopupOpened;
    public static event Action onPopupClosed;

    static Scene()
    {
        EngineHost.Resetting += () =>
        {
            scene = null;
            popups.Clear();
            overlays.Clear();
            popupCamera = null;
            transitions = 0;
            IsLocked = false;
            onSceneEntered = onSceneLeaved = onPopupOpened = onPopupClosed = null;
        };
    }

    /// <summary>True only while a popup is being opened or closed.</summary>
    public static bool IsPopupShowing { get { return transitions > 0; } }

    public static bool IsLocked { get; private set; }

    /// <summary>The message shown while locked.</summary>
    public static string LockMessage { get; private set; }

    public static Camera PopupCamera
    {
        get
        {
            if (popupCamera == null)
            {
                popupCamera = new GameObject("PopupCamera").AddComponent<Camera>();
                popupCamera.depth = 10f;
            }
            return popupCamera;
        }
    }

    public static GameObject CurrentScene() { return scene; }

    public static GameObject CurrentPopup() { return popups.Count > 0 ? popups[popups.Count - 1].go : null; }

    /// <summary>The open popups, the oldest first.</summary>
    public static IEnumerable<GameObject> Popups { get { return popups.Select(p => p.go).ToArray(); } }

    public static IEnumerable<GameObject> Overlays { get { return overlays.Values.ToArray(); } }

    public static bool IsPopupOpen(string popupName = null)
    {
        return popups.Any(p => popupName == null || p.go.name == popupName);
    }

    static GameObject Load(string name)
    {
        return Prefab.Load(name, Prefab.FindType(name + "Handler"));
    }

    static object Param(object[] param)
    {
        if (param == null || param.Length == 0) return null;
        return param.Length == 1 ? param[0] : param;
    }

    public static void ChangeTo(string sceneName, params object[] param)
    {
        foreach (var p in popups.ToArray()) Leave(p.go, "OnLeavePopup");
        popups.Clear();
        if (scene != null)
        {
            Leave(scene, "OnLeaveScene");
            if (onSceneLeaved != null) onSceneLeaved();
        }
        scene = Load(sceneName);
        Enter(scene, "OnEnterScene", Param(param));
        if (onSceneEntered != null) onSceneEntered();
    }

    public static void ShowPopup(string popupName, object param = null, Action<object> onClosed = null)
    {
        transitions++;
        try
        {
            var go = Load(popupName);
            popups.Add(new Popup { go = go, onClosed = onClosed });
            Enter(go, "OnEnterPopup", param);
        }
        finally { transitions--; }
        if (onPopupOpened != null) onPopupOpened();
    }

    public static void ClosePopup(string popupName, object result = null)
    {
        var p = popups.LastOrDefault(x => x.go.name == popupName);
        if (p == null) return;
        transitions++;
        try
        {
            popups.Remove(p);
            Leave(p.go, "OnLeavePopup");
        }
        finally { transitions--; }
        if (onPopupClosed != null) onPopupClosed();
        if (p.onClosed != null) p.onClosed(result);
    }

    /// <summary>An overlay that is an object of the current scene is shown there; any other is loaded.</summary>
    public static void ShowOverlay(string overlayName, object param = null)
    {
        CloseOverlay(overlayName);
        var type = Prefab.FindType(overlayName + "Handler");
        var inScene = type == null ? null : EngineHost.FindAll<Component>().FirstOrDefault(c => c.GetType() == type);
        var go = inScene != null ? inScene.gameObject : Load(overlayName);
        go.name = overlayName;
        go.SetActive(true);
        overlays[overlayName] = go;
        Enter(go, "OnEnterUIOveray", param);
    }

    public static void CloseOverlay(string overlayName)
    {
        GameObject go;
        if (!overlays.TryGetValue(overlayName, out go)) return;
        overlays.Remove(overlayName);
        if (go.transform.parent == null)
        {
            Leave(go, "OnLeaveUIOveray");
            return;
        }
        go.SendMessage("OnLeaveUIOveray", null, SendMessageOptions.DontRequireReceiver);
        go.SetActive(false);
    }

    static void Enter(GameObject go, string message, object param)
    {
        go.SendMessage("DoDataExchange", null, SendMessageOptions.DontRequireReceiver);
        go.SendMessage(message, param, SendMessageOptions.DontRequireReceiver);
    }

    static void Leave(GameObject go, string message)
    {
        go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
        UnityEngine.Object.Destroy(go);
    }

    public static void Lock(string message)
    {
        IsLocked = true;
        LockMessage = message;
    }

    public static void Unlock()
    {
        IsLocked = false;
        LockMessage = null;
    }

    /// <summary>The handlers in front: the popups from the top down, then the scene.</summary>
    static IEnumerable<MonoBehaviour> Front()
    {
        var list = popups.Select(p => p.go).Reverse().ToList();
        if (scene != null) list.Add(scene);
        return list.SelectMany(go => go.GetComponents<MonoBehaviour>());
    }

    /// <summary>Calls the method on the frontmost handler of type T.</summary>
    public static void SendMessage<T>(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        var target = Front().OfType<T>().Cast<MonoBehaviour>().FirstOrDefault();
        if (target != null && EngineHost.Send(target, methodName, value)) return;
        if (options == SendMessageOptions.RequireReceiver) Debug.LogError("Scene.SendMessage " + methodName + " has no receiver of " + typeof(T).Name);
    }

    /// <summary>The device's back key: OnEscape to the top popup, or else to the scene.</summary>
    public static void Escape()
    {
        var front = CurrentPopup() ?? scene;
        if (front != null) front.SendMessage("OnEscape", null, SendMessageOptions.DontRequireReceiver);
    }
}
