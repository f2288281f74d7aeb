/*
 * Static lookups over four sprite arrays of character clothing, going through the singleton
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class Closet : SingletonMonoBehaviour<Closet>
{
    [SerializeField] Sprite[] headAcc;
    [SerializeField] Sprite[] faceAcc;
    [SerializeField] Sprite[] clothes;
    [SerializeField] Sprite[] bodyAcc;

    public static Sprite SearchCloth(int category, string name)
    {
        return Instance.GetClothByName(category, name);
    }

    public static int GetClothCategory(Sprite cloth)
    {
        return Instance.GetCategory(cloth);
    }

	Sprite GetClothByName(int category, string name)
    {
        Sprite[] sprites = null;
        Sprite target = null;

        // Category constants from Data.CharacterItem choose the array; the search is by exact
        // sprite name and returns null when nothing matches.
        if (category == Data.CharacterItem.Category.AccessoryHead)
        {
            sprites = headAcc;
        }
        else if (category == Data.CharacterItem.Category.AccessoryFace)
        {
            sprites = faceAcc;
        }
        else if (category == Data.CharacterItem.Category.Cloth)
        {
            sprites = clothes;
        }
        else if (category == Data.CharacterItem.Category.AccessoryBody)
        {
            sprites = bodyAcc;
        }

        foreach (var cl in sprites)
        {
            if (cl.name == name)
            {
                target = cl;
                break;
            }
        }

        return target;
    }
    
    /// <summary>
    /// Returns the list position (0 head, 1 face, 2 clothes, 3 body), or -1 when no sprite shares
    /// the name. The outer loop goes on after a match, so a name found in several lists yields the
    /// last of them.
    /// </summary>
    int GetCategory(Sprite sprite)
    {
        var categories = new List<Sprite[]> { headAcc, faceAcc, clothes, bodyAcc };

        int retIndex = -1;
        for (int catIndex = 0; catIndex < categories.Count; catIndex++)
        {
            foreach (var cl in categories[catIndex])
            {
                if (cl.name == sprite.name)
                {
                    retIndex = catIndex;
                    break;
                }
            }
        }

        return retIndex;
    }
}
