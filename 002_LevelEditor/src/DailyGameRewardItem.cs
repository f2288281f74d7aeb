/*
 * Shows one of three milestone rewards for a daily pack: after 10 cleared levels, after 20, and
 * after all of the pack's levels. Init reads the reward type and amount for its slot from the
 * pack. SetUI then draws the image, amount, dimming and claim button from two checks: whether the
 * pack records the reward as received, and whether ClearedLevelCount has reached the milestone.
 * OnClickClaim grants the reward by type, marks it received in the pack record, saves, redraws and
 * plays the stamp animation.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class DailyGameRewardItem : MonoBehaviour
{
    [SerializeField] tk2dBaseSprite rewardImage;
    [SerializeField] tk2dTextMesh rewardAmount;

    [SerializeField] tk2dTextMesh dayText;

    [SerializeField] GameObject claimBtnRoot;
    [SerializeField] GameObject claimedRoot;

    [SerializeField] ParticleSystem claimEffect;
    [SerializeField] tk2dBaseSprite stateImage;

    /// <summary>
    /// Milestone slot 0, 1 or 2. It indexes the pack's rewardTypes, rewardAmounts and
    /// isRewardReceived arrays.
    /// </summary>
    private int index;
    private string type;
    private int amount;

    private DailyPack targetPack;
    private Data.CharacterItem rewardCloth;

    public void Init(DailyPack _targetPack, int _index)
    {
        targetPack = _targetPack;
        index = _index;

        type = targetPack.rewardTypes[index];
        amount = targetPack.rewardAmounts[index];

        // init rewardCloth
        rewardCloth = null;

        // rewardCloth is cleared just above so that a cloth from an earlier Init cannot be
        // granted; SetUI sets it again only for the cloth type.
        SetDayText();

        SetUI();
    }

    private void SetDayText()
    {
        if (index == 0)
        {
            dayText.text = "10th";
        }
        else if (index == 1)
        {
            dayText.text = "20th";
        }
        else if (index == 2)
        {
            // The last milestone is labelled with the pack's level count; for example, a 30-level
            // pack shows 30th.
            dayText.text = targetPack.levels.Length + "th";
        }
        else
        {
            Debugger.Assert(false, "DailyGameRewardItem.SetDayText - index is wrong");
        }
    }

    private void SetUI()
    {
        stateImage.gameObject.SetActive(HasReceivedReward());
        rewardAmount.gameObject.SetActive(!HasReceivedReward());
        
        switch (type)
        {
            case "coin":
                rewardImage.SetSprite("coin_200");
                rewardImage.scale = new Vector3(0.85f, 0.85f, 1f);
                rewardAmount.text = "x" + amount;
                break;

            case "hint":
            case "shuffle":
            case "bomb":
            case "timer":
                rewardImage.SetSprite("image_" + type);
                rewardImage.scale = new Vector3(0.5f, 0.5f, 1f);
                rewardAmount.text = "x" + amount;
                break;

            case "cloth":
                // A cloth amount packs two numbers as pack*100 + item. For example, 305 gives pack
                // 3 and item 5, and the sprite is named <pack>_<cloth name>_s.
                int packIndex = amount / 100;
                int clothIndex = amount % 100;

                rewardCloth = DataContainer<Root>.Data.GetCharacterItemWithNumber(packIndex, clothIndex);

                rewardImage.SetSprite(packIndex + "_" + rewardCloth.name + "_s");
                rewardImage.scale = new Vector3(0.9f, 0.9f, 1f);
                // For cloth the amount label stays hidden, because the amount holds indexes rather
                // than a quantity.
                rewardAmount.gameObject.SetActive(false);
                break;

            default:
                Debugger.Assert(false, "DailyGameRewardItem.Init - type is wrong");
                break;
        }

        // The image and amount stay at full alpha when the reward is received or claimable, and
        // drop to 0.4 only while the milestone is still ahead.
        Color color = Color.white;
        if (HasReceivedReward())
        {
            color.a = 1f;
        }
        else if (IsPossibleClaimReward())
        {
            color.a = 1f;
        }
        else
        {
            color.a = 0.4f;
        }

        rewardImage.color = color;
        rewardAmount.color = color;

        claimBtnRoot.SetActive(!HasReceivedReward());
        claimedRoot.SetActive(HasReceivedReward());

        if (!HasReceivedReward())
        {
            ActivateClaimBtn(claimBtnRoot, IsPossibleClaimReward());
        }
    }

    public void PlayClaimEffect()
    {
        SequenceParms sp = new SequenceParms();
        sp.OnComplete(() =>
            {
                stateImage.color = Color.white;
                stateImage.transform.localScale = Vector3.one;
            });

        Sequence seq = new Sequence(sp);

        float duration = 0.2f;
        Color c = stateImage.color;
        c.a = 0.2f;
        stateImage.color = c;
        stateImage.transform.localScale = new Vector3(2f, 2f, 1f);
        stateImage.gameObject.SetActive(true);
        // Besides the stamp animation, this hides the amount label so the stamp stands alone over
        // the reward image.
        rewardAmount.gameObject.SetActive(false);
        seq.Insert(0f, HOTween.To(stateImage, duration, new TweenParms().Prop("color", Color.white)));
        seq.Insert(0f, HOTween.To(stateImage.transform, duration, new TweenParms().Prop("localScale", Vector3.one)));
        claimEffect.Play();

        seq.Play();
    }

    private bool HasReceivedReward()
    {
        return targetPack.record.isRewardReceived[index];
    }

    private bool IsPossibleClaimReward()
    {
        Debugger.Assert(targetPack != null,
            "DailyGameRewardItem.IsPossibleClaimReward - targetPack is null");

        // Milestone for this slot: 10 cleared levels, 20 cleared levels, or every level of the
        // pack for slot 2. For example, a 30-level pack with 20 levels cleared allows slots 0 and
        // 1 but not slot 2.
        int count = 0;

        if (index == 0)
        {
            count = 10;
        }
        else if (index == 1)
        {
            count = 20;
        }
        else if (index == 2)
        {
            count = targetPack.levels.Length;
        }
        else
        {
            Debugger.Assert(false, "DailyGameRewardItem.IsPossibleClaimReward - index is wrong");
        }

        return (targetPack.ClearedLevelCount >= count);
    }

    private void ActivateClaimBtn(GameObject go, bool activate)
    {
        go.GetComponent<BoxCollider>().enabled = activate;

        float alpha = activate ? 1f : 0.4f;

        var obj = CommonFunc.FindColoredObject(go);
        if (obj != null)
        {
            ChangeObjectAlpha(obj, alpha);
        }

        foreach (Transform tr in go.transform)
        {
            obj = CommonFunc.FindColoredObject(tr.gameObject);
            if (obj != null)
            {
                ChangeObjectAlpha(obj, alpha);
            }
        }
    }

    private void ChangeObjectAlpha(object target, float targetAlpha)
    {
        Color c = target.GetPropValue<Color>("color");
        c.a = targetAlpha;
        target.SetPropValue<Color>("color", c);
    }

    public void OnClickClaim()
    {
        if (!IsPossibleClaimReward())
        {
            return;
        }

        if (HasReceivedReward())
        {
            return;
        }

        BMSoundHelper.Play("goal_complete");

        switch (type)
        {
            case "coin":
                CoinManager.Add(amount);
                break;

            case "hint":
            case "shuffle":
            case "bomb":
            case "timer":
                Wallet.Gain(type, amount);
                Wallet.Save();
                break;

            case "cloth":
                // Without a resolved rewardCloth the method returns before the received flag is
                // written, so the reward remains claimable.
                if (rewardCloth == null)
                {
                    return;
                }

                rewardCloth.record.isCollected = true;
                rewardCloth.SaveContext();
                break;

            default:
                Debugger.Assert(false, "DailyGameRewardItem.Init - type is wrong");
                break;
        }

        // The received flag is set and saved only after the grant. SetUI then swaps the button for
        // the claimed marker before the stamp animation plays over it.
        targetPack.record.isRewardReceived[index] = true;
        targetPack.SaveContext();

        SetUI();
        PlayClaimEffect();
    }
}
