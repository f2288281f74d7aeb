/*
 * Tints the layered scene background with a pack's theme colors, one color per sprite group, with
 * alpha taken from a fixed per-group table.
 */
using UnityEngine;

public class BackgroundChanger : MonoBehaviour 
{
    [SerializeField] private tk2dBaseSprite outerBG;
    [SerializeField] private tk2dBaseSprite[] treeLayer1;
    [SerializeField] private tk2dBaseSprite[] treeLayer2;
    [SerializeField] private tk2dBaseSprite[] treeLayer3;
    [SerializeField] private tk2dBaseSprite[] treeLayer4;
    [SerializeField] private tk2dBaseSprite[] treeLayer5;
    [SerializeField] private tk2dBaseSprite[] treeLayer6;
    [SerializeField] private tk2dBaseSprite pinLight;
    [SerializeField] private tk2dBaseSprite pinLight2;

    float[] alphaSet = { 1f, 0.6f, 0.8f, 0.85f, 0.9f, 1f, 1f, 1f, 1f };//이미지 파일의 경우 각 패키지의 테마 컬러별로 차이가 발생하여 수동으로 수정함.

    //패키지 인덱스는 0부터 시작함.
    public void SetBackground(int packIndex)
    {
        // Each color index i picks both a sprite group and alphaSet[i]; alphaSet has nine entries,
        // matching groups 0 to 8 that GetPackageSprite knows.
        MahjongTheme theme = ThemeManager.GetTheme(packIndex);
        Color[] skyColors = theme.PackageSceneColors;
        for (int i = 0; i < skyColors.Length; i++)
        {
            tk2dBaseSprite[] sprites = GetPackageSprite(i);
            foreach (var sprite in sprites)
            {
                // Theme alpha is replaced: color 1 goes to every treeLayer1 sprite at alpha 0.6.
                skyColors[i].a = alphaSet[i];
                sprite.color = skyColors[i];
            }
        }
    }

    /// <summary>
    /// Group order: 0 outer background, 1 to 6 the tree layers, 7 and 8 the two pin lights. Single
    /// sprites are wrapped in one-element arrays so the caller can loop the same way; other indexes
    /// give null.
    /// </summary>
    tk2dBaseSprite[] GetPackageSprite(int index)
    {
        tk2dBaseSprite[] retSprite = null;
        switch (index)
        {
            case 0:
                retSprite = new tk2dBaseSprite[] { outerBG };
                break;
            case 1:
                retSprite = treeLayer1;
                break;
            case 2:
                retSprite = treeLayer2;
                break;
            case 3:
                retSprite = treeLayer3;
                break;
            case 4:
                retSprite = treeLayer4;
                break;
            case 5:
                retSprite = treeLayer5;
                break;
            case 6:
                retSprite = treeLayer6;
                break;
            case 7:
                retSprite = new tk2dBaseSprite[] { pinLight };
                break;
            case 8:
                retSprite = new tk2dBaseSprite[] { pinLight2 };
                break;
        }
        return retSprite;
    }
}
