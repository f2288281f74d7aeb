/*
 * Plays a short reward pop-in that closes itself. OnEnterPopup reads the reward type and amount,
 * sets the matching image and the "X" amount text, and starts CoClosePopup. CoClosePopup scales
 * the reward in, holds it, fades it out and closes the popup after about 1.3 seconds. OnLeavePopup
 * stops the fades and shrinks the root to zero again so the next opening starts from scratch.
 */
using PriveLio.Diagnostics;
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardReceivePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam = null;

    [SerializeField] private GameObject curtain = null;

    [SerializeField] private GameObject rewardRoot = null;

    [SerializeField] private GameObject shine = null;

    [SerializeField] private tk2dBaseSprite image = null;

    [SerializeField] private tk2dTextMesh amountText = null;

    private void Awake()
    {
        // Starting at zero scale keeps the reward hidden until the pop-in tween grows it.
        rewardRoot.transform.localScale = Vector3.zero;
        shine.SetActive(false);
    }

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("daily_get");

        // Without an object array the popup shows the coin image with amount 0.
        DailyRewardItem.RewardType type = DailyRewardItem.RewardType.COIN;
        int amount = 0;
        if (null != param && param is object[])
        {
            object[] array = param as object[];
            type = (DailyRewardItem.RewardType)array[0];
            amount = (int)array[1];
        }

        SetUI(type, amount);
        StartCoroutine(CoClosePopup());
    }

    private IEnumerator CoClosePopup()
    {
        shine.SetActive(true);
        // The reward grows from zero to full size in 0.1 seconds with an overshooting ease.
        HOTween.To(rewardRoot.transform, 0.1f,
            new TweenParms()
                .Prop("localScale", Vector3.one)
                .Ease(EaseType.EaseOutBack));

        yield return new WaitForSeconds(1f);
        float fadeOutLength = 0.2f;
        shine.SetActive(false);
        // The fade is applied to the root and to each direct child, because each one is faded on
        // its own.
        CommonFunc.FadeOut(rewardRoot, fadeOutLength, 0f);
        foreach (Transform tr in rewardRoot.transform)
        {
            CommonFunc.FadeOut(tr.gameObject, fadeOutLength, 0f);
        }

        // Waiting the fade length plus 0.1 seconds lets the fade finish before the popup closes.
        yield return new WaitForSeconds(fadeOutLength + 0.1f);

        Scene.ClosePopup("DailyRewardReceivePopup", null);
    }

    public void OnLeavePopup()
    {
        CommonFunc.KillColorTween(rewardRoot);
        // The colour tweens are killed and the scale reset so a reopened popup animates again from
        // zero.
        rewardRoot.transform.localScale = Vector3.zero;

        foreach (Transform tr in rewardRoot.transform)
        {
            CommonFunc.KillColorTween(tr.gameObject);
        }

        shine.SetActive(false);
    }

    private void SetUI(DailyRewardItem.RewardType type, int amount)
    {
        switch (type)
        {
            case DailyRewardItem.RewardType.COIN:
                image.SetSprite("image_coin_big");
                break;
            case DailyRewardItem.RewardType.HINT:
                image.SetSprite("image_hint");
                break;
            case DailyRewardItem.RewardType.SHUFFLE:
                image.SetSprite("image_shuffle");
                break;
            case DailyRewardItem.RewardType.BOMB:
                image.SetSprite("image_bomb");
                break;
            case DailyRewardItem.RewardType.TIMER:
                image.SetSprite("image_timer");
                break;
        }

        amountText.text = "X" + amount.ToString();
    }
}
