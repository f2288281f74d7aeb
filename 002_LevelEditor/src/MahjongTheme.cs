/*
 * A per-theme set of inspector-assigned colours, a play-scene prefab and a reward sprite. The
 * colour properties copy their structs into new arrays in field order, so callers index by
 * position. In the package scene, 0 is bg, 1–6 are layers and 7–8 are pin lights. In the play
 * scene, 0 is outerBG, 1–4 are bg1–bg4 and 5–6 are the glass sets.
 */
using UnityEngine;

public class MahjongTheme : MonoBehaviour
{
    [System.Serializable]
    public struct PackageColorSet
    {
        public Color bg;
        public Color layer1;
        public Color layer2;
        public Color layer3;
        public Color layer4;
        public Color layer5;
        public Color layer6;
        public Color pinLight1;
        public Color pinLight2;
    }

    [System.Serializable]
    public struct PlayColorSet
    {
        public Color outerBG;
        public Color bg1;
        public Color bg2;
        public Color bg3;
        public Color bg4;
        public Color glassSet1;
        public Color glassSet2;
    }

    [SerializeField]
    private Color titleTextColor;
    
    [SerializeField]
    private PackageColorSet packageColorSet;

    [SerializeField]
    private PlayColorSet playColorSet;

    [SerializeField]
    private GameObject playSceneObject;

    [SerializeField]
    private Sprite reward;

    public Color TitleTextColor
    {
        get { return titleTextColor; }
    }

    public Color[] PackageSceneColors
    {
        get
        {
            // A new array is built on each read, so editing the returned array leaves the theme
            // unchanged.
            Color[] colors = new Color[]
            {
                packageColorSet.bg,
                packageColorSet.layer1,
                packageColorSet.layer2,
                packageColorSet.layer3,
                packageColorSet.layer4,
                packageColorSet.layer5,
                packageColorSet.layer6,
                packageColorSet.pinLight1,
                packageColorSet.pinLight2
            };
            return colors;
        }
    }

    public Color[] PlaySceneColors
    {
        get
        {
            Color[] colors = new Color[]
            {
                playColorSet.outerBG,
                playColorSet.bg1,
                playColorSet.bg2,
                playColorSet.bg3,
                playColorSet.bg4,
                playColorSet.glassSet1,
                playColorSet.glassSet2
            };
            return colors;
        }
    }

    public GameObject PlaySceneObject
    {
        get
        {
            return playSceneObject;
        }
    }

    public Data.CharacterItem CollectionReward
    {
        get
        {
            // Takes the text between the first and second underscores of the sprite name, so
            // "reward_panda" gives "panda", and looks up the character by that name. A name
            // without an underscore makes the [1] index throw.
            string characterName = reward.name.Split('_')[1];
            return DataContainer<Data.Root>.Data.GetCharacterItemWithName(characterName);
        }
    }
}
