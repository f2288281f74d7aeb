// Stand-in for the maker's object pool (BMPool, BMRecycler): GetItem(name) hands out a GameObject
// carrying the game class of that name, made through the engine stand-in's Prefab loader, or one
// given back earlier with Abandon. Abandon hides the object, keeps it for reuse and calls Reset.
using System.Collections.Generic;
using UnityEngine;

public class BMRecycler : MonoBehaviour
{
    /// <summary>True while the item waits in the pool, false while it is handed out.</summary>
    public bool IsPrepared { get; internal set; }

    public virtual void Reset() { }
}

public static class BMPool
{
    static readonly Dictionary<string, Stack<GameObject>> pool = new Dictionary<string, Stack<GameObject>>();
    static readonly Dictionary<GameObject, string> names = new Dictionary<GameObject, string>();
    static GameObject root;

    static BMPool()
    {
        EngineHost.Resetting += () => { pool.Clear(); names.Clear(); root = null; };
    }

    public static GameObject GetItem(string name, Transform parent)
    {
        Stack<GameObject> free;
        GameObject go = null;
        while (pool.TryGetValue(name, out free) && free.Count > 0 && go == null) go = free.Pop();
        if (go == null)
        {
            go = Prefab.Load(name, parent);
            names[go] = name;
        }
        else
        {
            go.transform.SetParent(parent);
            go.SetActive(true);
        }
        foreach (var r in go.GetComponents<BMRecycler>()) r.IsPrepared = false;
        return go;
    }

    public static T GetItem<T>(string name, Transform parent = null) where T : Component
    {
        var go = GetItem(name, parent);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public static void Abandon(GameObject go)
    {
        string name;
        if (go == null || !names.TryGetValue(go, out name)) return;
        var recyclers = go.GetComponents<BMRecycler>();
        foreach (var r in recyclers) if (r.IsPrepared) return;
        foreach (var r in recyclers) r.IsPrepared = true;
        if (root == null)
        {
            root = new GameObject("BMPool");
            root.SetActive(false);
        }
        go.transform.SetParent(root.transform);
        foreach (var r in recyclers) r.Reset();
        Stack<GameObject> free;
        if (!pool.TryGetValue(name, out free)) pool[name] = free = new Stack<GameObject>();
        free.Push(go);
    }
}
