/*
 * Drives one store entry whose behaviour is chosen by its serialized type and id. SetUI sets the
 * button state: ad entries depend on whether a video can be shown (and, for hearts, on hearts not
 * being full), the coin heart refill depends on hearts not being full, and one-time purchases hide
 * the entry or swap in the purchased button. OnClickItem does the action for each type: it shows a
 * reward video, starts a purchase through CommonFunc.PurchaseItem, or spends coins and grants the
 * reward through GetHeartById. Unlimited-heart durations are given in seconds.
 */
using PriveLio;
using PriveLio.Context;


using Holoville.HOTween;
using Holoville.HOTween.Plugins;

using UnityEngine;

public class StoreItem : MonoBehaviour
{
    public enum Type
    {
        /// <summary>
        /// AD types reward a watched video, COIN spends in-game coins, and IAP goes through a
        /// purchase.
        /// </summary>
        AD_COIN, AD_HEART,
        COIN, IAP
    }

    [SerializeField]
    Type type;
    [SerializeField]
    string id;

    [SerializeField]
    GameObject btn;
    [SerializeField]
    GameObject purchasedBtn;

    /// <summary>
    /// The coin cost, used only by the COIN type.
    /// </summary>
    [SerializeField]
    int price;

    public void SetUI()
    {
        if (type == Type.AD_COIN)
        {
            //동영상 보고 코인 받기
            bool enable = AdManager.IsPossibleToShowVideo();
            SetBtnState(enable);
        }
        else if (type == Type.AD_HEART)
        {
            //동영상 보고 하트 받기
            bool adEnable = AdManager.IsPossibleToShowVideo();
            bool isHeartFull = HeartManager.IsHeartMaximum();
            SetBtnState(adEnable && !isHeartFull);
        }
        else if (type == Type.COIN)
        {
            //코인 소모
            if (id == "heart_refill")
            {
                //하트 보충
                bool isHeartFull = HeartManager.IsHeartMaximum();
                SetBtnState(!isHeartFull);
            }
        }
        else if (type == Type.IAP)
        {
            //구입
            if (id == "adfree")
            {
                //광고 제거
                bool purchased = (Wallet.GetItemCount("adfree") > 0);
                // adfree hides the whole entry once owned. maxheart swaps the normal button for
                // purchasedBtn.
                gameObject.SetActive(!purchased);
            }
            else if (id == "maxheart")
            {
                //하트 ​​최대 보충
                bool purchased = (Wallet.GetItemCount("maxheart") > 0);
                btn.SetActive(!purchased);
                purchasedBtn.SetActive(purchased);
            }
        }
    }

    /// <summary>
    /// Disabling switches off the button's BoxCollider and dims every child sprite and text mesh to
    /// alpha 0.4. Enabling restores alpha 1.
    /// </summary>
    void SetBtnState(bool enable)
    {
        BoxCollider col = btn.GetComponent<BoxCollider>();
        col.enabled = enable;
        tk2dBaseSprite[] spr = btn.GetComponentsInChildren<tk2dBaseSprite>();
        tk2dTextMesh[] textmesh = btn.GetComponentsInChildren<tk2dTextMesh>();
        foreach(tk2dBaseSprite s in spr)
        {
            Color c = s.color;
            if(enable)
            {
                c.a = 1.0f;
            }
            else
            {
                c.a = 0.4f;
            }
            s.color = c;
        }
        foreach(tk2dTextMesh t in textmesh)
        {
            Color c = t.color;
            if(enable)
            {
                c.a = 1.0f;
            }
            else
            {
                c.a = 0.4f;
            }
            t.color = c;
        }
    }

    void OnClickItem()
    {
        if (type == Type.AD_COIN || type == Type.AD_HEART)
        {
            //동영상 보고 코인 받기
            BMSoundHelper.Play("button_common");
            
			DWATTHelper.logEvent("RewardAds", "StorePopup", "Click");

			if (AdManager.IsPossibleToShowVideo())
            {   AdManager.ShowVideo("videoReward", delegate(bool success)
                    {
						// This call runs for a successful and a failed video alike.
						AdManager.SkipInterstitial(30.0f);
						
						if(success)
						{
							DWATTHelper.logEvent("RewardAds", "StorePopup", "Receive");
							// Only coins_10 and heart_video grant a reward.
							if (id == "coins_10")
							{
								CoinManager.Add(10, "Store_ad");
							}
							else if (id == "heart_video")
							{
								HeartManager.GainHeart(1);
							}
						}
						else
						{
							DWATTHelper.logEvent("RewardAds", "StorePopup", "Fail");
						}
                    }
                );

                // The button is refreshed right after ShowVideo is called, without waiting for the
                // callback.
                if (type == Type.AD_COIN)
                {
                    bool adEnable = AdManager.IsPossibleToShowVideo();
                    SetBtnState(adEnable);
                }
                else
                {
                    bool adEnable = AdManager.IsPossibleToShowVideo();
                    bool isHeartFull = HeartManager.IsHeartMaximum();
                    SetBtnState(adEnable && !isHeartFull);
                }
            }
			else
			{
				DWATTHelper.logEvent("RewardAds", "StorePopup", "RequestFail");
			}
        }
        else if (type == Type.IAP)
        {
            //구입
            BMSoundHelper.Play("button_common");
			CommonFunc.PurchaseItem(id, delegate (bool success)
                {
                    if (success)
                    {
                        // Durations are in seconds: 3600 is one hour, 86400 is one day, and 259200
                        // is 3 × 86400.
                        if (id == "adfree")
                        {
                            gameObject.SetActive(false);
                        }
                        else if (id == "coins_1350")
                        {
                            HeartManager.ActivateUnlimitedHeart(3600.0f);
                            //하트 무제한 1시간
                        }
                        else if (id == "coins_2900")
                        {
                            HeartManager.ActivateUnlimitedHeart(7200.0f);
                            //하트 무제한 2시간
                        }
                        else if (id == "coins_7750")
                        {
                            HeartManager.ActivateUnlimitedHeart(10800.0f);
                            //하트 무제한 3시간
                        }
                        else if (id == "maxheart")
                        {
                            HeartManager.GainHeart(1);
                            // SetUI reads the wallet again to decide which of the two buttons to
                            // show.
                            SetUI();
                        }
                        else if (id == "rollyspack")
                        {
                            //하트 무제한 1일
                            HeartManager.ActivateUnlimitedHeart(86400.0f);
                        }
                        else if (id == "journeypack")
                        {
                            //하트 무제한 3일
                            HeartManager.ActivateUnlimitedHeart(259200.0f);
                        }
                    }
                }
            );
        }
        else if (type == Type.COIN)
        {
            // Coins are spent before the reward is granted. Without enough coins, the ToCoinTap
            // message goes to StorePopupHandler.
            if (CoinManager.HasEnoughCoin(price))
            { 
                BMSoundHelper.Play("button_buy");

                // 코인 소비
                CoinManager.Use(price, string.Format("Store_{0}", id));

                // 상품 획득
                GetHeartById();
            }
            else
            {
                BMSoundHelper.Play("button_common");
                Scene.SendMessage<StorePopupHandler>("ToCoinTap");
            }
        }
    }

    /// <summary>
    /// heart_refill adds 6 hearts and calls SetUI, which disables the button once hearts are full.
    /// The other ids grant unlimited hearts for 86400, 259200 and 604800 seconds (1, 3 and 7 days).
    /// </summary>
    void GetHeartById()
    {
        switch(id)
        {
        case "heart_refill":
            //Heart 6개 충전.
            HeartManager.GainHeart(6);
            SetUI();
            break;
        case "heart_1d":
            HeartManager.ActivateUnlimitedHeart(86400.0f);
            break;
        case "heart_3d":
            HeartManager.ActivateUnlimitedHeart(259200.0f);
            break;
        case "heart_7d":
            HeartManager.ActivateUnlimitedHeart(604800.0f);
            break;
        }
    }
}
