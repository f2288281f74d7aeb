/*
 * Colours the play-scene background layers from the theme of a given package and turns on that
 * theme's scene object. SetBackground walks the theme's PlaySceneColors and uses each colour's
 * index to choose a sprite group from GetPackageSprite.
 */
using UnityEngine;
using Data;

public class PlaySceneBackgroundChanger : MonoBehaviour {
    [SerializeField] tk2dBaseSprite outerBG = null;
    [SerializeField] tk2dBaseSprite[] bg1 = null;
    [SerializeField] tk2dBaseSprite[] bg2 = null;
    [SerializeField] tk2dBaseSprite bg3 = null;
    [SerializeField] tk2dBaseSprite[] bg4 = null;
    [SerializeField] tk2dBaseSprite[] grassSet1 = null;
    [SerializeField] tk2dBaseSprite[] grassSet2 = null;

    [SerializeField] GameObject[] packageObject = null;

    #region Public Methods
    public void SetBackground(int packIndex)
    {
        var currentTheme = ThemeManager.GetTheme(packIndex);

        var bgColors = currentTheme.PlaySceneColors;

        for (var bgIndex = 0; bgIndex < bgColors.Length; bgIndex++)
        {
            var packageSpr = GetPackageSprite(bgIndex);
            for (var i = 0; i < packageSpr.Length; i++) {
                packageSpr[i].color = bgColors[bgIndex];
            }
        }

        //show current package
        currentTheme.PlaySceneObject.SetActive(true);
    }
    #endregion

    #region Private Method

    /// <summary>
    /// Maps a colour index to a sprite group: single sprites are wrapped in one-element arrays so
    /// every group loops the same way. Any index outside 0–6 returns null.
    /// </summary>
    private tk2dBaseSprite[] GetPackageSprite(int index) {
        tk2dBaseSprite[] bg = null;
        switch(index) {
            case 0: bg = new tk2dBaseSprite[]{outerBG}; break;
            case 1: bg = bg1; break;
            case 2: bg = bg2; break;
            case 3: bg = new tk2dBaseSprite[]{bg3}; break;
            case 4: bg = bg4; break;
            case 5: bg = grassSet1; break;
            case 6: bg = grassSet2; break;
        }
        return bg;
    }
    #endregion
}
