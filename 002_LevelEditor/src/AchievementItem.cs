/*
 * Shows one quest as an achievement row with a plain or progress layout and one of three reward
 * looks: an inactive claim button, an active button, or claimed. The claimed flag lives in
 * PlayerPrefs under Key, with 1 meaning claimed. A claim tap sets the flag, grants coins through
 * CoinManager and plays a HOTween sequence tagged with Key, which later redraws finish early
 * through HOTween.Complete. Init must run first, since the other members read the quest and layout
 * it stores.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;

public class AchievementItem : BMRecycler
{
    /// <summary>
    /// Packs group and position into one number: group 2, quest 5 gives 205, which stays unique
    /// while quest indexes are below 100.
    /// </summary>
    public int Index
    {
        get
        {
            Debugger.Assert(mq != null);
            return mq.GroupIndex * 100 + mq.Index;
        }
    }

    /// <summary>
    /// PlayerPrefs key for the claimed flag; for index 205 it is MFJ_ACHIEVE_205.
    /// </summary>
    public string Key { get { return PREFIX + Index; } }

    private MahjongQuest mq;
    /// <summary>
    /// Layout that is currently shown; SetState looks up Title and Desc under it, so it must be set
    /// before SetState runs.
    /// </summary>
    private GameObject root;

    [SerializeField] private GameObject normalRoot;
    [SerializeField] private GameObject progressRoot;
    
	[SerializeField] private tk2dTextMesh title;
    [SerializeField] private tk2dTextMesh desc;
    [SerializeField] private tk2dTextMesh progressText;
    [SerializeField] private Transform progressMask;

    [SerializeField] private GameObject claimBtnRoot;
    [SerializeField] private GameObject claimedRoot;
    [SerializeField] private tk2dTextMesh rewardAmount;
    [SerializeField] private ParticleSystem claimEffect;
    [SerializeField] private GameObject claimButton;
    [SerializeField] private tk2dBaseSprite checkMark;

    [SerializeField] private GameObject newBadge;

    [SerializeField] private GameObject claimedBG;
    [SerializeField] private GameObject[] glows;
    [SerializeField] private tk2dBaseSprite claimedBadge;

    private string PREFIX = "MFJ_ACHIEVE_";

    private bool isTestMode = false;
    
    public void Init(MahjongQuest quest)
    {
        mq = quest;
        
        if (quest.IsNeedProgress)
        {
            root = progressRoot;
            
            normalRoot.SetActive(false);
            progressRoot.SetActive(true);
            SetProgress();
        }
        else
        {
            root = normalRoot;
            
            normalRoot.SetActive(true);
            progressRoot.SetActive(false);
        }

        SetState();
    }
	
	/// <summary>
	/// Rebuilds the row from the quest already stored.
	/// </summary>
	public void Reset()
	{
		Init(mq);
	}

	public void ResetClaimed()
	{
	}
    
    private void SetProgress()
    {
        Debugger.Assert(mq != null, "AchievementItem.SetProgress - mq is null");
        
        // Mask width is the remaining share: Progress 0.25 gives an x scale of 0.75.
        progressMask.localScale = new Vector3(1f - mq.Progress, 1f, 1f);
        progressText.text = mq.GetProgress();
    }	

	private void SetState()
    {
        Debugger.Assert(mq != null, "AchievementItem.SetState - mq is null");
        
        title = root.transform.Find("Title").GetComponent<tk2dTextMesh>();
        desc = root.transform.Find("Desc").GetComponent<tk2dTextMesh>();

        title.text = mq.Title;
        desc.text = mq.Description;

        // Achieved quests are claimable while the stored flag is 0 or missing; any other value
        // shows the claimed look.
        if (mq.State == Quest.STATE.ACHIEVED)
        {
            SetRewardState(PlayerPrefs.GetInt(Key, 0) == 0);
        }
        else
        {
            DeactiveReward();
        }
    }
	
	/// <summary>
	/// Unfinished quests still show the reward count, but the claim button is shown inactive.
	/// </summary>
	private void DeactiveReward()
	{
		claimBtnRoot.SetActive(true);
		claimedRoot.SetActive(false);
		claimButton.SetActive(true);
		CommonFunc.ActivateBtn(claimButton, false);
		rewardAmount.gameObject.SetActive(true);
		rewardAmount.text = "x" + mq.RewardCount.ToString();
	}

    private void SetRewardState(bool isAvailable)
    {
        claimBtnRoot.SetActive(isAvailable);
        claimedRoot.SetActive(!isAvailable);

        // Jumps any running claim animation to its end, so the badge is not left mid-tween when
        // the row is redrawn.
        HOTween.Complete(Key);

        claimedBadge.scale = new Vector3(1.05f, 1.05f, 1f);
        if (isAvailable)
        {
            claimButton.SetActive(true);
            CommonFunc.ActivateBtn(claimButton, true);
            rewardAmount.gameObject.SetActive(true);
            rewardAmount.text = "x" + mq.RewardCount.ToString();
        }
        else
        {
            claimButton.SetActive(false);
            rewardAmount.gameObject.SetActive(false);
        }
    }

    public void SwitchNewBadge(bool isNew)
    {
        newBadge.SetActive(isNew);
    }

    private void OnClickClaim(tk2dUIItem item)
    {
        // Taps are ignored once the flag is 1, so coins are granted at most once per key.
        if (PlayerPrefs.GetInt(Key, 0) == 1)
        {
            return;
        }
        PlayerPrefs.SetInt(Key, 1);
        PlayerPrefs.Save();

        claimBtnRoot.SetActive(false);
        claimedRoot.SetActive(true);
        PlayClaimEffect();
        CoinManager.Add(mq.RewardCount);
        
        if (newBadge.activeSelf)
        {
            newBadge.SetActive(false);
        }
    }

    private void PlayClaimEffect()
    {
        HOTween.Complete(Key);

        var claimedBadgePos = claimedBadge.transform.localPosition;
        Color fromColor = claimedBadge.color;
        Color toColor = claimedBadge.color;
        fromColor.a = 0f;
        toColor.a = 1f;
        claimedBadge.color = fromColor;
        // Badge starts invisible, four times larger and pulled forward to z -10, then shrinks to
        // 1.05 and fades in over 0.25 s after a 0.1 s delay.
        claimedBadge.transform.localScale = new Vector3(4f, 4f, 1f);
        SequenceParms parms = new SequenceParms();

        claimedBadgePos.z = -10f;
        claimedBadge.transform.localPosition = claimedBadgePos;
        claimedBadge.gameObject.SetActive(true);

        foreach (var glow in glows)
        {
            glow.SetActive(false);
        }

        claimedBG.SetActive(false);

        // When the tween ends, the badge drops back to z -0.1, and the particles, sound, glows and
        // background hidden above are turned on.
        parms.OnComplete(delegate
        {
            claimedBadgePos.z = -0.1f;
            claimedBadge.transform.localPosition = claimedBadgePos;
            claimEffect.Play();
            BMSoundHelper.Play("goal_complete");
            foreach (var glow in glows)
            {
                glow.SetActive(true);
            }
            claimedBG.SetActive(true);

            claimedBadge.transform.localScale = new Vector3(1.05f, 1.05f, 1f);
        });

        var seq = new Sequence(parms);
        // The id lets HOTween.Complete(Key) find and finish this sequence.
        seq.id = Key;
        seq.Insert(0.1f, HOTween.To(claimedBadge.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1.05f, 1.05f, 1f)).Ease(EaseType.EaseInCubic)));
        seq.Insert(0.1f, HOTween.To(claimedBadge, 0.25f, new TweenParms().Prop("color", toColor)));

        seq.Play();
    }
}
