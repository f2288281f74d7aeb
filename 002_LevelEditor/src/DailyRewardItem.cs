/*
 * Displays one reward whose type, amount and slot index are set in the inspector, exposes them
 * read-only, and marks the reward with a check or failure sprite through SetClaimState.
 */
using UnityEngine;

public class DailyRewardItem : MonoBehaviour 
{
    public enum State
    {
        NOT_YET,
        CLAIMED,
        NOT_CLAIMED,
    }

    public enum RewardType
    {
        COIN,
        HINT,
        SHUFFLE,
        BOMB,
        TIMER,
    }

    [SerializeField] RewardType type;
    [SerializeField] int amount;

    [SerializeField] tk2dBaseSprite itemImage;
    [SerializeField] tk2dBaseSprite claimCheck;

    [SerializeField] int index;

    public string ImageName
    {
        get
        {
            // BOMB reports the fixed name image_bomb; every other type reports whichever sprite
            // itemImage currently shows.
            if (type == RewardType.BOMB)
            {
                return "image_bomb";
            }

            return itemImage.spriteName;
        }
    }

    public int Amount
    {
        get { return amount; }
    }

    public int Index
    {
        get { return index; }
    }

    public RewardType Type
    {
        get { return type; }
    }

    public void SetClaimState(State state)
    {
        // NOT_YET hides the mark. CLAIMED and NOT_CLAIMED both show it, with the checked or the
        // failed sprite respectively.
        if (state == State.NOT_YET)
        {
            claimCheck.gameObject.SetActive(false);
        }
        else
        {
            claimCheck.gameObject.SetActive(true);
            if (state == State.CLAIMED)
            {
                claimCheck.SetSprite("checked");
            }
            else if (state == State.NOT_CLAIMED)
            {
                claimCheck.SetSprite("failed");
            }
        }
    }
}
