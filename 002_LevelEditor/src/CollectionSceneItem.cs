/*
 * Shows one collection pack as a list row: a count out of 20 for each collectible, the pack's wing
 * art, and a reward that can be claimed once every count is full. Init binds the row to a package
 * by index, reading the package and its theme reward from shared data, and then draws the wings
 * and the state. UpdateItem redraws only the state, so Init must run first to set targetPack and
 * TargetReward. A claim tap is passed to the onClickClaim listener only after the same checks that
 * drive the button. PlayClaimEffect runs the stamp-and-particle animation when called.
 */
using UnityEngine;
using System;
using Data;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class CollectionSceneItem : BMRecycler
{
    /// <summary>
    /// collections and counts are indexed in step with the package's collectCount array, so each
    /// needs at least as many entries as that array has.
    /// </summary>
    [SerializeField] tk2dBaseSprite[] collections;
    [SerializeField] tk2dTextMesh[] counts;
    [SerializeField] tk2dTextMesh titleText;
    [SerializeField] tk2dBaseSprite rewardImage;
    [SerializeField] GameObject claimBtnRoot;
    [SerializeField] GameObject claimedRoot;

    [SerializeField] tk2dBaseSprite rightWing;
    [SerializeField] tk2dBaseSprite leftWing;

    [SerializeField] GameObject[] rightSubWing;
    [SerializeField] GameObject[] leftSubWing;

    public Data.CharacterItem TargetReward { get; private set; }
    public int PackIndex { get; private set; }

    [SerializeField] ParticleSystem claimEffect;
    [SerializeField] tk2dBaseSprite stateImage;

    private Package targetPack;

    /// <summary>
    /// Raised by OnClickClaim with this row as the argument; granting the reward is left to the
    /// listener, since nothing in this class changes a record.
    /// </summary>
    public Action<CollectionSceneItem> onClickClaim;

    /// <summary>
    /// Target count for each collectible. Counts are shown capped at this value, and a claim needs
    /// every count to reach it.
    /// </summary>
    private const int COLLECTION_ITEM_MAX = 20;

    public void Init(int index)
    {
        // The index must be below packages.Length. The same index also picks the theme reward, so
        // packages and themes are read in parallel by position.
        Debugger.Assert(index < DataContainer<Root>.Data.packages.Length,
            "CollectionSceneItem.Init - Package index is wrong");

        PackIndex = index;
        targetPack = DataContainer<Root>.Data.packages[PackIndex];
        TargetReward = ThemeManager.GetTheme(PackIndex).CollectionReward;

        Debugger.Assert(targetPack != null,
            "CollectionSceneItem.Init - targetPack is null");

        titleText.text = targetPack.display;

        SetWingImage();
        SetCollectionState();
    }

    public void UpdateItem()
    {
        SetCollectionState();
    }

    private void SetWingImage()
    {
        this.rightWing.SetSprite("right_wing_" + PackIndex);
        this.leftWing.SetSprite("left_wing_" + PackIndex);

        // Both scales are reset first because most cases below set only the right wing's scale; a
        // row re-initialised for another pack would otherwise keep the previous left scale. Pack
        // indexes outside 0 to 9 match no case and keep whatever position and rotation the wings
        // already had.
        this.leftWing.transform.localScale = Vector3.one;
        this.rightWing.transform.localScale = Vector3.one;
        // Hand-tuned position, rotation and scale for each pack index; packs 0, 1, 2 and 4 share
        // one layout.
        switch (PackIndex)
        {
            case 0:
            case 1:
            case 2:
            case 4:
                this.leftWing.transform.localPosition = new Vector3(-4.05f, -0.2f, 0f);
                this.leftWing.transform.localRotation = Quaternion.Euler(0f, 0f, 20f);

                this.rightWing.transform.localPosition = new Vector3(3.97f, 0.47f, 0f);
                this.rightWing.transform.localRotation = Quaternion.Euler(0f, 0f, 40f);
                this.rightWing.transform.localScale = Vector3.one * 1.2f;
                break;

            case 3:
                this.leftWing.transform.localPosition = new Vector3(-4.25f, 0.2f, 0f);
                this.leftWing.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

                this.rightWing.transform.localPosition = new Vector3(4.15f, 0.2f, 0f);
                this.rightWing.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                this.rightWing.transform.localScale = Vector3.one;
                break;

            case 5:
                this.leftWing.transform.localPosition = new Vector3(-3.85f, -0.38f, 0f);
                this.leftWing.transform.localRotation = Quaternion.Euler(0f, 0f, 60f);

                this.rightWing.transform.localPosition = new Vector3(3.85f, 0.35f, 0f);
                this.rightWing.transform.localRotation = Quaternion.Euler(0f, 0f, 40f);
                this.rightWing.transform.localScale = Vector3.one;
                break;


            case 6:

                this.leftWing.transform.localPosition = new Vector3(-4.25f, -0.08f, 0f);
                this.leftWing.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

                this.rightWing.transform.localPosition = new Vector3(4.35f, -0.05f, 0f);
                this.rightWing.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                this.rightWing.transform.localScale = Vector3.one;
                break;

            case 7:
                this.leftWing.transform.localPosition = new Vector3(-4.2f, 0.3f, 0f);
                this.leftWing.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                this.leftWing.transform.localScale = Vector3.one * 1.1f;

                this.rightWing.transform.localPosition = new Vector3(4.1f, 0.3f, 0f);
                this.rightWing.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                this.rightWing.transform.localScale = Vector3.one * 1f;
                break;

            case 8:
                this.leftWing.transform.localPosition = new Vector3(-4.2f, 0f, 0f);
                this.leftWing.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                this.leftWing.transform.localScale = Vector3.one * 1.1f;

                this.rightWing.transform.localPosition = new Vector3(4.2f, 0.15f, 0f);
                this.rightWing.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                this.rightWing.transform.localScale = Vector3.one * 1f;
                break;

            case 9:
                this.leftWing.transform.localPosition = new Vector3(-4.1f, -0.1f, 0f);
                this.leftWing.transform.localRotation = Quaternion.Euler(0f, 0f, 35f);
                this.leftWing.transform.localScale = Vector3.one * 1f;

                this.rightWing.transform.localPosition = new Vector3(4.15f, 0.12f, 0f);
                this.rightWing.transform.localRotation = Quaternion.Euler(0f, 0f, 35f);
                this.rightWing.transform.localScale = Vector3.one * 0.85f;
                break;
        }

        SetSubWingByIndex(PackIndex);
    }

    private void SetSubWingByIndex(int index)
    {
        // All sub wings are hidden first so only the pack's own pair stays visible. Pack 4 shows
        // entry 0 of each array, pack 5 shows entry 1, and every other pack shows none.
        foreach (var rw in rightSubWing)
        {
            rw.SetActive(false);
        }

        foreach (var lw in leftSubWing)
        {
            lw.SetActive(false);
        }

        if (index == 4)
        {
            rightSubWing[0].SetActive(true);
            leftSubWing[0].SetActive(true);
        }

        if (index == 5)
        {
            rightSubWing[1].SetActive(true);
            leftSubWing[1].SetActive(true);
        }
    }

    private void SetCollectionState()
    {
        Debugger.Assert(targetPack != null,
            "CollectionSceneItem.SetCollectionState - targetPack is null");

        for (int i = 0; i < targetPack.record.collectCount.Length; i++)
        {
            // Sprite names follow c_<pack>_<item>; for example, pack 3 item 1 loads c_3_1.
            collections[i].SetSprite("c_" + PackIndex + "_" + i);

            int count = targetPack.record.collectCount[i];
            // This cap affects display only: a stored count of 25 shows as 20/20 and a count of 7
            // as 7/20, and the record itself is left unchanged.
            if (count >= COLLECTION_ITEM_MAX)
            {
                count = COLLECTION_ITEM_MAX;
            }

            counts[i].text = string.Format("{0}/{1}", count, COLLECTION_ITEM_MAX);
        }

        // The reward sprite is named <category>_<name>_s. It is drawn at full alpha once collected
        // and at 0.4 while still outstanding.
        rewardImage.SetSprite(TargetReward.category + "_" + TargetReward.name + "_s");
        Color color = Color.white;
        color.a = TargetReward.record.isCollected ? 1f : 0.4f;
        rewardImage.color = color;

        // Exactly one of the claim button and the claimed marker is active. The button is enabled
        // or dimmed only while the reward has not been received.
        claimBtnRoot.SetActive(!HasReceivedReward());
        claimedRoot.SetActive(HasReceivedReward());

        if (!HasReceivedReward())
        {
            ActivateClaimBtn(claimBtnRoot, IsPossibleClaimReward());
        }
    }

    public void PlayClaimEffect()
    {
        // Stamps stateImage: it starts at alpha 0.2 and double size, then its colour and scale
        // tween together (both inserted at time 0) to white and normal size over 0.2 seconds while
        // claimEffect plays. The completion callback writes the final values again so the image
        // always ends in its resting state.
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
        seq.Insert(0f, HOTween.To(stateImage, duration, new TweenParms().Prop("color", Color.white)));
        seq.Insert(0f, HOTween.To(stateImage.transform, duration, new TweenParms().Prop("localScale", Vector3.one)));
        claimEffect.Play();

        seq.Play();
    }

    private bool HasReceivedReward()
    {
        return TargetReward.record.isCollected;
    }

    private bool IsPossibleClaimReward()
    {
        Debugger.Assert(targetPack != null,
            "CollectionSceneItem.IsPossibleClaimReward - targetPack is null");

        bool isPossible = true;
        // The reward is claimable only when no count is below 20. An empty collectCount array
        // leaves isPossible true.
        foreach (int count in targetPack.record.collectCount)
        {
            if (count < COLLECTION_ITEM_MAX)
            {
                isPossible = false;
                break;
            }
        }

        return isPossible;
    }

    private void OnClickClaim()
    {
        // Repeats the button's checks, so a tap is ignored while any count is below 20 or once the
        // reward is collected.
        if (!IsPossibleClaimReward())
        {
            return;
        }

        if (HasReceivedReward())
        {
            return;
        }

        if (onClickClaim != null)
        {
            onClickClaim(this);
        }
    }

    private void ActivateClaimBtn(GameObject go, bool activate)
    {
        // Disabling the BoxCollider stops taps on the button. The alpha then shows the same state:
        // 1 when active and 0.4 when not.
        go.GetComponent<BoxCollider>().enabled = activate;

        float alpha = activate ? 1f : 0.4f;

        var obj = CommonFunc.FindColoredObject(go);
        if (obj != null)
        {
            ChangeObjectAlpha(obj, alpha);
        }

        // Iterating a Transform visits only its direct children, so deeper descendants keep their
        // alpha.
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
        // Reads and writes a property named color through the GetPropValue and SetPropValue
        // helpers, so any colored object found above can be dimmed without its type being named
        // here.
        Color c = target.GetPropValue<Color>("color");
        c.a = targetAlpha;
        target.SetPropValue<Color>("color", c);
    }
}
