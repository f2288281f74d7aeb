/*
 * Shows the continue offer after a mahjong game ends by running out of moves or out of time.
 * OnEnterPopup unpacks the caller's parameters and sets the coin price and whether continuing is
 * still allowed. SetUIWithType then uses those values to pick the shuffle or timer panel and the
 * buttons to show. Each button handler closes the popup with a result string ("GiveUp", "ShowAd",
 * "Free", "Coin", "Use") for the opener to act on. Only the coin path spends anything inside this
 * class.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;

public class ContinuePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    private Camera cam = null;

    [SerializeField]
    private GameObject curtain = null;

    [SerializeField]
    private tk2dTextMesh titleText = null;

    [SerializeField]
    private tk2dTextMesh descText = null;

    [SerializeField]
    private GameObject shuffleRoot = null;

    [SerializeField]
    private GameObject timerRoot = null;

    [SerializeField]
    private GameObject adBtn = null;

    [SerializeField]
    private GameObject useBtnRoot = null;

    [SerializeField]
    private GameObject coinBtnRoot = null;

    [SerializeField]
    private tk2dTextMesh coinAmount = null;

    [SerializeField]
    private GameObject normalBtnRoot = null;

    [SerializeField]
    private GameObject tutorialBtnRoot = null;

    /// <summary>
    /// isTutorial, hasItem, canContinue and needCoin are all set during OnEnterPopup and read later
    /// by the button layout and the click handlers.
    /// </summary>
    private bool isTutorial = false;
    private bool hasItem = false;
    /// <summary>
    /// isDone is reset on each opening and makes the first accepted button press the only one for
    /// that opening.
    /// </summary>
    private bool isDone = false;
    private bool canContinue = true;

    private int needCoin = 0;
    private Mahjong.GameState type;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        BMSoundHelper.Play("popup_continue");

        Debugger.Assert(param != null, "ContinuePopup.OnEnterScene - param is null");

        isDone = false;

        // param is object[] { GameState, continue count, continues used up, isTutorial }; once the
        // continues are used up, only giving up is offered.
        if (param != null && param is object[])
        {
            object[] array = (object[])param;
            type = (Mahjong.GameState)array[0];                                             // GameState
            int continueCount = (int)array[1];
            // Each continue already used raises the price by 10 coins: a count of 0 costs 60, and
            // a count of 2 costs 60 + 2 * 10 = 80.
            needCoin = 60 + continueCount * 10;

            canContinue = !(bool)array[2];

            isTutorial = (bool)array[3];
            // The layout is only rebuilt when param is an object array; needCoin and canContinue
            // must already be assigned because SetUIWithType reads both.
            SetUIWithType(type);
        }

        bool hasAd = AdManager.IsPossibleToShowVideo();
        if(true == hasAd)
        {
            DWATTHelper.logEvent("RewardAds", new object[] { "ContinuePopup", "Show" });
        }

        // The ad button needs both a playable video and continues left, while the "Show" event
        // above is logged whenever a video is available, even if the button stays hidden.
        adBtn.SetActive(hasAd && canContinue);
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    private void SetUIWithType(Mahjong.GameState type)
    {
        // STUCK and LOSE share the shuffle layout; hasItem comes from the wallet count of the
        // matching item and decides between the use button and the coin button.
        if (type == Mahjong.GameState.STUCK || type == Mahjong.GameState.LOSE)
        {
            hasItem = Wallet.GetItemCount("shuffle") > 0;
            shuffleRoot.SetActive(true);
            timerRoot.SetActive(false);
            titleText.text = "Out of Moves!";
            descText.text = "No more possible moves!\nShuffle to continue.";
        }
        else if (type == Mahjong.GameState.TIMEOVER)
        {
            hasItem = Wallet.GetItemCount("timer") > 0;
            shuffleRoot.SetActive(false);
            timerRoot.SetActive(true);
            titleText.text = "Out of Time!";
            descText.text = "Time is over!\nGet extra time to continue.";
        }
        else
        {
            // Any other state leaves the panels and texts as they were and keeps hasItem from the
            // previous opening.
            Debugger.Assert(false, "ContinuePopup.SetUIWithType - type is wrong");
        }

        // In tutorial mode only the tutorial buttons are switched on, and the use and coin buttons
        // keep whatever active state they already had.
        if (isTutorial)
        {
            normalBtnRoot.SetActive(false);
            tutorialBtnRoot.SetActive(true);
        }
        else
        {
            normalBtnRoot.SetActive(true);
            tutorialBtnRoot.SetActive(false);
            useBtnRoot.SetActive(hasItem && canContinue);
            coinBtnRoot.SetActive(!hasItem && canContinue);
            // The price label is only written when the coin button can be the one offered.
            if (hasItem == false)
            {
                coinAmount.text = needCoin.ToString();
            }
        }
    }

    /// <summary>
    /// Escape gives up directly, without the isDone guard or a button sound.
    /// </summary>
    private void OnEscape()
    {
        Scene.ClosePopup("ContinuePopup", "GiveUp");
    }

    // Buttons
    private void OnClickGiveUp()
    {
        // Every button handler ignores taps while another popup sits on top, then uses isDone so
        // that only one choice is sent per opening.
        if (true == Scene.IsPopupShowing)
            return;

        if (isDone)
            return;

        isDone = true;
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("ContinuePopup", "GiveUp");
    }

    private void OnClickShowAd()
    {
        if (true == Scene.IsPopupShowing)
            return;

        if (isDone)
            return;

        isDone = true;
        BMSoundHelper.Play("button_common");
        DWATTHelper.logEvent("RewardAds", new object[] { "ContinuePopup", "Click" });
        Scene.ClosePopup("ContinuePopup", "ShowAd");
    }

    private void OnClickFree()
    {
        if (true == Scene.IsPopupShowing)
            return;

        if (isDone)
            return;

        isDone = true;
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("ContinuePopup", "Free");
    }

    private void OnClickCoin()
    {
        if (true == Scene.IsPopupShowing)
            return;

        // The coin check runs before the isDone guard, so a player without enough coins can visit
        // the store and tap again afterwards.
        if (CoinManager.HasEnoughCoin(needCoin) == false)
        {
            BMSoundHelper.Play("button_common");
            Scene.ShowPopup("StorePopup", null, null);
            return;
        }

        if (isDone)
            return;

        isDone = true;
        BMSoundHelper.Play("button_buy");

        // The spending reason names the item the continue replaces; for example, a time-over
        // continue is logged as "Continue_timer".
        string itemId = type == Mahjong.GameState.TIMEOVER ? "timer" : "shuffle";
        CoinManager.Use(needCoin, string.Format("Continue_{0}", itemId));
        Scene.ClosePopup("ContinuePopup", "Coin");
    }

    private void OnClickUse()
    {
        if (true == Scene.IsPopupShowing)
            return;

        if (isDone)
            return;

        isDone = true;
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("ContinuePopup", "Use");
    }
}
