// Stand-in for the maker's singleton base (SingletonMonoBehaviour<T>): Instance is the one live
// component of T, made through the Prefab loader when first asked for.
using System.Linq;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null) instance = EngineHost.FindAll<T>().FirstOrDefault();
            if (instance == null) instance = Prefab.Load(typeof(T).Name, typeof(T)).GetComponent<T>();
            return instance;
        }
    }

    protected void Awake()
    {
        if (instance == null) instance = this as T;
    }
}
