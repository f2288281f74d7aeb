/*
 * Runs a prize box in either clear or daily form. Init sets it up for a package level or as a
 * daily box, and UpdateItem offers either a free video-ad open or a coin price. OnClickPrizeBox
 * settles payment before CoClickPrizeBox opens the box, picks prizes through RandomPrizePicker and
 * spawns a pooled PrizeItem for each one, each flung out on a curved path and bounced into place.
 * PrizeItemsToTop later flies every spawned item to a destination and grants it when its flight
 * ends, and Release returns the items to the pool.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Context;
using Data;

public class PrizeBox : MonoBehaviour {
    #region Fields
    [SerializeField]
    private Animator boxAnimator = null;

    [SerializeField]
    private tk2dBaseSprite topImage = null;

    [SerializeField]
    private tk2dBaseSprite bodyImage = null;

    [SerializeField]
    private GameObject freeBtnRoot = null;

    [SerializeField]
    private GameObject priceBtnRoot = null;

    [SerializeField]
    private tk2dTextMesh priceText = null;

    public Action onClickPrizeBox = null;

    /// <summary>
    /// Range for the random landing spot of each prize in local units; the y range, -1.2 to -0.5,
    /// always puts it below the box.
    /// </summary>
    private const float ANIM_MIN_X = -0.8f;
    private const float ANIM_MAX_X = 0.8f;
    private const float ANIM_MIN_Y = -1.2f;
    private const float ANIM_MAX_Y = -0.5f;

    private List<PrizeItem> prizeItems = new List<PrizeItem>();
    private int price = 0;
    /// <summary>
    /// Counts spawned items so that each lands 0.1 further toward negative z, e.g. the third at
    /// -0.4, and no two share a depth.
    /// </summary>
    private int lastItemZ = 0;

    private bool isDailyBox = false;
    private bool hasOpened = false;
    /// <summary>
    /// Set by UpdateItem; decides whether a click goes to the video ad or to coins.
    /// </summary>
    private bool isVideoBox = false;

    private Package pack;
    private Data.Level lv;
    private int packNum;
    #endregion

    #region Public Method
    /// <summary>
    /// Package-level box: packNum comes from the level's package and is passed to each PrizeItem.
    /// The collider is enabled again because SealTheBox may have turned it off.
    /// </summary>
    public void Init(Package _pack, Data.Level _lv)
    {
        lv = _lv;
        pack = _pack;
        packNum = DataContainer<Root>.Data.GetPackageIndex(lv);

        price = 0;
        lastItemZ = 0;
        isDailyBox = false;
        hasOpened = false;
        isVideoBox = false;
        SetBoxImage(isDailyBox);
        priceBtnRoot.SetActive(false);
        freeBtnRoot.SetActive(false);
        this.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Daily box with no package: pack is null and packNum is -1, and prize picking receives the
    /// null pack with isDailyBox set.
    /// </summary>
    public void Init(Data.Level _lv)
    {
        lv = _lv;
        pack = null;
        packNum = -1;

        price = 0;
        lastItemZ = 0;
        isDailyBox = true;
        hasOpened = false;
        isVideoBox = false;
        SetBoxImage(isDailyBox);
        priceBtnRoot.SetActive(false);
        freeBtnRoot.SetActive(false);
        this.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Returns every spawned prize to the pool and forgets it, so the list starts empty on the next
    /// open.
    /// </summary>
    public void Release()
    {
        if (prizeItems.Count > 0) {
            foreach(var prizeItem in prizeItems)
            {
                BMPool.Abandon(prizeItem.gameObject);
            }
            prizeItems.Clear();
        }
    }

    /// <summary>
    /// Once the box is opened, both buttons stay hidden. Otherwise a positive price with a video
    /// available shows the free button and logs a show event; a price of 0, or no video, shows the
    /// coin button with the price.
    /// </summary>
    public void UpdateItem(int _price)
    {
        if (hasOpened) {
            priceBtnRoot.SetActive(false);
            freeBtnRoot.SetActive(false);
            return;
        }

        price = _price;
        if (_price > 0 && AdManager.IsPossibleToShowVideo()) {
            DWATTHelper.logEvent("RewardAds", new object[]{"ClearPopup", "Show"});
            isVideoBox = true;
            freeBtnRoot.SetActive(true);
            priceBtnRoot.SetActive(false);
        }
        else {
            isVideoBox = false;
            freeBtnRoot.SetActive(false);
            priceBtnRoot.SetActive(true);
            priceText.text = _price.ToString();    
        }
    }

    /// <summary>
    /// Disables the BoxCollider that both Init overloads enable.
    /// </summary>
    public void SealTheBox() {
        this.GetComponent<BoxCollider>().enabled = false;
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// The video path checks availability again at click time and only logs if the video is gone.
    /// On success the box opens for free; on failure UpdateItem(price) re-evaluates the buttons and
    /// may switch to the coin price. The coin path only checks the balance here, the coins are
    /// spent in CoClickPrizeBox, and a short balance opens the store popup.
    /// </summary>
    public void OnClickPrizeBox()
    {
        if (hasOpened) {
            return;
        }

        if (isVideoBox) {
            if (!AdManager.IsPossibleToShowVideo()) {
                DWATTHelper.logEvent("RewardAds", new object[]{"ClearPopup", "RequestFail"});
                return;
            }
            BMSoundHelper.Play("button_common");
            DWATTHelper.logEvent("RewardAds", new object[]{"ClearPopup", "Click"});
            AdManager.ShowVideo("videoBox", delegate (bool success) {
                AdManager.SkipInterstitial(30f);
                if (success) {
                    DWATTHelper.logEvent("RewardAds", new object[]{"ClearPopup", "Receive"});
                    StartCoroutine(CoClickPrizeBox());
                }
                else {
                    DWATTHelper.logEvent("RewardAds", new object[]{"ClearPopup", "Fail"});
                    UpdateItem(price);
                }
            });
        }
        else {
            var buyValid = CoinManager.HasEnoughCoin(price);
            if (buyValid)
            {
                BMSoundHelper.Play("box_open");
                StartCoroutine(CoClickPrizeBox());
            }
            else
            {
                BMSoundHelper.Play("button_common");
                Scene.ShowPopup("StorePopup");
            }
        }
    }

    /// <summary>
    /// Each prize is credited in its own tween callback, so it counts only once its flight
    /// completes. Coins are counted beforehand for a single log entry with the total, and each
    /// flight lasts 0.8–0.9 s plus TotheTop's random delay.
    /// </summary>
    public void PrizeItemsToTop(Vector3 destination) {
        var fallingCoinCount = 0;
        foreach (var prizeItem in prizeItems) {
            if (prizeItem.Type == (int)RandomPrizePicker.PrizeType.COIN) {
                fallingCoinCount++;
            }

            prizeItem.SetTrailOn();

            var duration = UnityEngine.Random.Range(0.8f, 0.9f);
            TotheTop(prizeItem.gameObject, duration, destination, delegate() {
                ClaimSinglePrize(prizeItem.Type);
            });
        }

        if (fallingCoinCount > 0) {
            DWATTHelper.logEvent("Buy_Item", new object[]{"Coin", fallingCoinCount, "PrizeBox"});
        }
    }

    private void SetBoxImage(bool isDaily)
    {
        if (isDaily) {
            topImage.SetSprite("prize_daily_close");
            bodyImage.SetSprite("prize_daily_open");
        }
        else {
            topImage.SetSprite("prize_clear_close");
            bodyImage.SetSprite("prize_clear_open");
        }
    }

    /// <summary>
    /// COIN adds one coin per item. Values 0–3 are wallet items named by GetItemNameByIndex and
    /// saved at once, which is how ITEM prizes arrive. Collectables raise the package record's
    /// count at typeInt minus COLLECTABLE_0, e.g. COLLECTABLE_2 raises index 2, and then save the
    /// package.
    /// </summary>
    private void ClaimSinglePrize(int typeInt)
    {
        switch (typeInt)
        {
            case (int)RandomPrizePicker.PrizeType.COIN:
                CoinManager.Add(1);
                break;
            case 0:
            case 1:
            case 2:
            case 3:
                var itemName = RandomPrizePicker.GetItemNameByIndex(typeInt);
                PriveLio.Wallet.Gain(itemName, 1);
                PriveLio.Wallet.Save();
                break;
            case (int)RandomPrizePicker.PrizeType.COLLECTABLE_0:
            case (int)RandomPrizePicker.PrizeType.COLLECTABLE_1:
            case (int)RandomPrizePicker.PrizeType.COLLECTABLE_2:
            case (int)RandomPrizePicker.PrizeType.COLLECTABLE_3:
                var animalIndex = typeInt - (int)RandomPrizePicker.PrizeType.COLLECTABLE_0;
                var animalArr = pack.record.collectCount;
                animalArr[animalIndex]++;
                pack.record.collectCount = animalArr;
                pack.SaveContext();
                break;
        }
    }

    /// <summary>
    /// Moves the target along a curved path from its current position through points 25%, 50% and
    /// 75% of the way to the top. The x of those points is pushed out by 1%, 1.5% and 1% of its own
    /// value, so a midpoint x of 2 becomes 2.03. After a random 0–0.1 s delay and dur seconds of
    /// ease-in, the target is hidden and then the callback runs.
    /// </summary>
    private Holoville.HOTween.Tweener TotheTop(GameObject target, float dur, Vector3 top,
            System.Action callback = null)
    {
        var parms = new Holoville.HOTween.TweenParms();
        parms.OnComplete(() => {
            target.SetActive(false);
            if (callback != null) {
                callback();
            }
        });

        Vector3 t = target.transform.position;
        Vector3 r = Vector3.Lerp(t, top, 0.25f);
        Vector3 l = Vector3.Lerp(t, top, 0.5f);
        Vector3 e = Vector3.Lerp(t, top, 0.75f);
        r.x += r.x * 0.01f;
        l.x += l.x * 0.015f;
        e.x += e.x * 0.01f;
        var dest = new[] { t, r, l, e, top };
        parms.Delay(UnityEngine.Random.Range(0f, 0.1f));
        parms.Prop(
            "position",
            new Holoville.HOTween.Plugins.PlugVector3Path(dest, Holoville.HOTween.EaseType.EaseInQuad, Holoville.HOTween.PathType.Curved)
        );
        return Holoville.HOTween.HOTween.To(target.transform, dur, parms);
    }
    #endregion

    #region Coroutine
    /// <summary>
    /// hasOpened is set first so that repeat clicks return at once. Coins are spent only on the
    /// coin path; then the animator plays, UpdateItem(0) hides both buttons through the hasOpened
    /// branch, and the listener is notified. After 0.15 s the prizes are picked and each pair is
    /// spawned.
    /// </summary>
    private IEnumerator CoClickPrizeBox()
    {
        hasOpened = true;
        if (!isVideoBox) {
            CoinManager.Use(price, "prizeBox");
        }
        boxAnimator.SetTrigger("play");
        UpdateItem(0);

        if (onClickPrizeBox != null) {
            onClickPrizeBox();
        }

        yield return new WaitForSeconds(0.15f);
        var prizes = RandomPrizePicker.PickPrizes(pack, lv, isDailyBox);
        foreach (var kvp in prizes)
        {
            InitAndAnimatePrize(kvp);
        }
    }

    /// <summary>
    /// The key is the prize type. For COIN and the collectables the value is a count, so COIN with
    /// a value of 5 spawns five coins; for ITEM the value is the item index and becomes the spawned
    /// type. Any other key spawns nothing.
    /// </summary>
    private void InitAndAnimatePrize(KeyValuePair<int, int> kvp)
    {
        switch(kvp.Key)
        {
            case (int)RandomPrizePicker.PrizeType.COIN:
                for(var i = 0; i < kvp.Value; i++) {
                    InitAndAnimateSingleItem(kvp.Key);
                }
                break;

            case (int)RandomPrizePicker.PrizeType.ITEM:
                InitAndAnimateSingleItem(kvp.Value);
                break;

            case (int)RandomPrizePicker.PrizeType.COLLECTABLE_0:
            case (int)RandomPrizePicker.PrizeType.COLLECTABLE_1:
            case (int)RandomPrizePicker.PrizeType.COLLECTABLE_2:
            case (int)RandomPrizePicker.PrizeType.COLLECTABLE_3:
                for (var i = 0; i < kvp.Value; i++) {
                    InitAndAnimateSingleItem(kvp.Key);
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// Takes a PrizeItem from the pool under this box and starts it at scale 0 at the box top. The
    /// sequence is a random 0–0.1 s wait, a 0.6 s curved ease-in path and a 0.1 s pop to full scale
    /// that overlaps the start of the path, followed by a bounce.
    /// </summary>
    private void InitAndAnimateSingleItem(int type, System.Action callback = null)
    {
        var prizeItem = 
            BMPool.GetItem("PrizeItem", this.transform)
                  .GetComponent<PrizeItem>();
        
        prizeItem.Init(packNum, type);
        prizeItems.Add(prizeItem);

        var firstPos = new Vector3(0.0f, 0.9f, 0.1f);
        prizeItem.transform.localPosition = firstPos;
        prizeItem.transform.localScale = Vector3.zero;


        var x = UnityEngine.Random.Range(ANIM_MIN_X, ANIM_MAX_X);
        var y = UnityEngine.Random.Range(ANIM_MIN_Y, ANIM_MAX_Y);

        // The path's middle point rises: with y between -1.2 and -0.5, -y*2 + 0.9 falls between
        // 1.9 and 3.3 and x is halved, so x 0.6 with y -1.0 gives (0.3, 2.9).
        var destPos1 = new Vector3(x * 0.5f, (-y * 2.0f) + 0.9f, -0.1f);
        var destPos2 = Vector3.zero;
        destPos2.x = x;
        destPos2.y = y;
        destPos2.z = -0.2f - (lastItemZ * 0.1f);
        lastItemZ++;

        var destPos = new Vector3[]{firstPos, destPos1, destPos2};
        
        var seqParms = new Holoville.HOTween.SequenceParms();
        seqParms.OnStart(() => {
            BMSoundHelper.Play("tile_remain", false, 1);
        });

        seqParms.OnComplete(() => {
            if (callback != null) {
                callback();
            }
        });


        var seq = new Holoville.HOTween.Sequence(seqParms);

        var tweenParms = new Holoville.HOTween.TweenParms();
        tweenParms.Ease(Holoville.HOTween.EaseType.EaseInQuad);
        tweenParms.Prop(
            "localPosition",
            new Holoville.HOTween.Plugins.PlugVector3Path(destPos, Holoville.HOTween.PathType.Curved));

        var delay = UnityEngine.Random.Range(0f, 0.1f);
        seq.AppendInterval(delay);
        seq.Append(Holoville.HOTween.HOTween.To(prizeItem.transform, 0.6f, tweenParms));
        seq.Insert(delay, Holoville.HOTween.HOTween.To(prizeItem.transform, 0.1f, new Holoville.HOTween.TweenParms().Prop( "localScale", Vector3.one)));

        // The integer Range excludes its upper bound, so count is 1 or 2 and period 0.2 or 0.4 s.
        // The offset -(y*period) is positive because y is negative, so y -1.0 with count 2 lifts
        // the item by 0.4.
        var count = UnityEngine.Random.Range(1, 3);
        var period = count * 0.2f;

        seq.Append(Bounce(prizeItem.gameObject, destPos2, -(y * period),
                count, period));
        seq.Play();
    }

    /// <summary>
    /// Calls HOTween.Complete on the transform first, then tweens pos to pos plus offsetY and back
    /// along a curved path over period seconds with EaseOutBounce, repeated count times.
    /// </summary>
    private Holoville.HOTween.Tweener Bounce(GameObject go, Vector3 pos,
            float offsetY, int count, float period = 0.2f)
    {
        Holoville.HOTween.HOTween.Complete(go.transform);
        var lower = pos;
        lower.y += offsetY;

        var parms = new Holoville.HOTween.TweenParms()
            .Prop("localPosition",
                    new Holoville.HOTween.Plugins.PlugVector3Path(
                        new Vector3[] { pos, lower, pos }, false, Holoville.HOTween.PathType.Curved))
            .Ease(Holoville.HOTween.EaseType.EaseOutBounce, 0f)
            .Loops(count);

        return Holoville.HOTween.HOTween.To(go.transform, period, parms);
    }
    #endregion
}
