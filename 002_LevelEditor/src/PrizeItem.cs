/*
 * Shows one prize icon. Init turns the trail off, stores the type and sets a sprite and scale for
 * it, and SetTrailOn turns the trail on later. Type 99 is the coin, 0 to 4 are the item icons, and
 * 10 to 13 pick a pack-specific sprite.
 */
using UnityEngine;

public class PrizeItem : BMRecycler {
    [SerializeField]
    tk2dBaseSprite itemImage;
    [SerializeField]
    GameObject trail;

    int type;
    public int Type { get { return type; } }

    /// <summary>
    /// Any type outside the listed cases leaves the sprite and scale from the previous Init
    /// unchanged, though the trail is still switched off and the type still stored.
    /// </summary>
    public void Init(int packNum, int _type) {
        type = _type;
        trail.SetActive(false);
        switch (type) {
        case 99: // Coin
            itemImage.SetSprite("image_coin");
            itemImage.scale = new Vector3(0.35f, 0.35f, 1.0f);
            break;

        case 0: // Hint
            itemImage.SetSprite("image_hint");
            itemImage.scale = new Vector3(0.3f, 0.3f, 1.0f);
            break;

        case 1: // Shuffle
            itemImage.SetSprite("image_shuffle");
            itemImage.scale = new Vector3(0.3f, 0.3f, 1.0f);
            break;

        case 2: // Bomb
            itemImage.SetSprite("image_bomb");
            itemImage.scale = new Vector3(0.3f, 0.3f, 1.0f);
            break;

        case 3: // Timer
            itemImage.SetSprite("image_timer");
            itemImage.scale = new Vector3(0.3f, 0.3f, 1.0f);
            break;

        case 4: // Heart(Energy)
            itemImage.SetSprite("heart_big");
            itemImage.scale = new Vector3(0.3f, 0.3f, 1.0f);
            break;

        case 10:
        case 11:
        case 12:
        case 13:
            // The sprite name joins the pack number and the offset from 10, so packNum 3 with type
            // 12 gives c_3_2.
            itemImage.SetSprite("c_" + packNum + "_" + (type - 10));
            itemImage.scale = new Vector3(0.6f, 0.6f, 1.0f);
            break;

        }
    }

    public void SetTrailOn() {
        trail.SetActive(true);
    }
}
