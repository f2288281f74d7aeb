/*
 * Holds the serialized themes on a singleton. Initialize and GetTheme both hide every theme's
 * play-scene object, and GetTheme then returns the theme at the index without showing it.
 */
using PriveLio;

using UnityEngine;

public class ThemeManager : SingletonMonoBehaviour<ThemeManager>
{
    [SerializeField]
    MahjongTheme[] themes;

    public static void Initialize()
    {
        foreach (var element in Instance.themes)
        {
            element.PlaySceneObject.SetActive(false);
        }
    }

    public static MahjongTheme GetTheme(int index)
    {
        foreach (var element in Instance.themes)
        {
            element.PlaySceneObject.SetActive(false);
        }

        return Instance.themes[index];
    }
}
