/*
 * Drives the on-screen display of one mission goal and, separately, an in-game item button.
 * MissionItem.Init binds to a Mission and subscribes UpdateMissionItem to its onUpdateMission
 * event. Init then styles the goal text by ItemType and picks an icon for the mission type. Each
 * update redraws the remaining amount: TIME missions start or stop a looping red pulse near the
 * end, and other types switch to a checked or failed sprite when they finish. Abandon removes the
 * subscription before the object goes back to the pool. PlayItem reads its unlock state through a
 * per-variant tutorial index table, mirrors the wallet count, and for the hint item shows a lure
 * effect after nine idle seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using Data;

/// <summary>
/// Pooled view bound to one Mission at a time; mission stays null until Init runs, so Type and
/// every update path depend on Init having been called first.
/// </summary>
public class MissionItem : BMRecycler {
    [SerializeField] tk2dBaseSprite icon = null;
    [SerializeField] tk2dTextMesh goalText = null;
    [SerializeField] tk2dBaseSprite stateImage = null;

    [SerializeField] ParticleSystem completeEffect = null;
    [SerializeField] ParticleSystem completeEffect2 = null;

    [SerializeField] tk2dFontData normalFont = null;
    [SerializeField] tk2dFontData playUIFont = null; // for overlay popup

    Mission mission = null;
    /// <summary>
    /// Colour the warning pulse fades the text back to: white by default, pale yellow for TIME
    /// missions, chosen near the end of Init.
    /// </summary>
    Color textOriginColor;
    /// <summary>
    /// True while the looping warning sequence runs; the per-tick check reads it so the pulse is
    /// started only once and stopped only once.
    /// </summary>
    bool onWarning = false;
    /// <summary>
    /// Remaining seconds from the previous TIME update, compared with the new value to tell a
    /// countdown tick from added time; Init does not reset it.
    /// </summary>
    double prevRemain = 0;
    #region Public Method
    public Mission.MType Type
    {
        get
        {
            Debugger.Assert(mission != null, "MissionItem.Type - mission is null");
            return mission.Type;
        }
    }

    /// <summary>
    /// Each Init must be paired with Abandon, which removes the handler added here. Order matters:
    /// InitGoalText shows the text before the FAIL branch hides it, and StopTimeWarningEffect
    /// resets scale and colour before the type-specific styling below overrides them.
    /// </summary>
    public void Init(Mission _mission, ItemType type)
    {
        mission = _mission;
        mission.onUpdateMission += UpdateMissionItem;
        onWarning = false;
        InitGoalText(_mission.Type);

        if (stateImage != null) {
            stateImage.gameObject.SetActive(false);
        }
         
        StopTimeWarningEffect();

        if (type == ItemType.OVERLAY) {
            // TIME missions in the overlay keep their current font, scale and position; every
            // other type switches to the overlay font at 0.9 scale.
            if (mission.Type != Mission.MType.TIME) {
                goalText.font = playUIFont;
                goalText.scale = new Vector3(0.9f, 0.9f, 1f);
                goalText.color = Color.white;
                goalText.transform.localPosition = new Vector3(0.47f, -0.53f, -0.2f);
            }
        }
        else if (type == ItemType.READY) {
            goalText.font = normalFont;
            goalText.scale = new Vector3(0.5f, 0.5f, 1f);
            goalText.color = Color.white;
            goalText.transform.localPosition = new Vector3(0.47f, -0.46f, -0.2f);
        }
        else if (type == ItemType.FAIL) {
            // Hides the text that InitGoalText has just shown and shows the failed sprite in its
            // place.
            goalText.gameObject.SetActive(false);
            if (stateImage != null) {
                stateImage.gameObject.SetActive(true);
                stateImage.SetSprite("failed");
            }
        }

        // Replaced only in the TIME branch below, so every other type pulses back to white.
        textOriginColor = Color.white;

        // icon spr change
        if (_mission.Type == Mission.MType.CLEAR)
        {
            icon.SetSprite("mission_tile");
            // Rotation is set in every branch so that a reused item does not keep the tilt from
            // its previous mission type; tile and gold icons lean -15 degrees, the others stay
            // upright.
            icon.transform.localRotation = Quaternion.Euler(0f, 0f, -15f);
        }
        else if (_mission.Type == Mission.MType.GOLD)
        {
            icon.SetSprite("mission_gold");
            icon.transform.localRotation = Quaternion.Euler(0f, 0f, -15f);
        }
        else if (_mission.Type == Mission.MType.BABYBIRD)
        {
            icon.SetSprite("mission_babybird");
            icon.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else if (_mission.Type == Mission.MType.TIME)
        {
            icon.SetSprite("mission_time");
            icon.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            // The same pale yellow that StopTimeWarningEffect and PauseTimeWarningEffect apply, so
            // a TIME label looks the same after a pulse as after a reset.
            textOriginColor = new Color32(245, 255, 137, 255);
        }
        else
        {
            // An unknown type only asserts; the icon keeps whatever sprite and rotation it already
            // had.
            Debugger.Assert(false, "MissionItem.Init - mission type is wrong");
        }
    }

    /// <summary>
    /// Unsubscribing before the pool takes the object back keeps a recycled item from reacting to
    /// updates from the old mission.
    /// </summary>
    public void Abandon()
    {
        mission.onUpdateMission -= UpdateMissionItem;
        BMPool.Abandon(this.gameObject);
    }
    #endregion

    #region Private Method
    /// <summary>
    /// TIME treats the remaining amount as seconds and shows mm:ss, e.g. 75 becomes 01:15; the
    /// hours part is never shown, so 3700 becomes 01:40. Every other type shows X and the count,
    /// e.g. X12.
    /// </summary>
    private void InitGoalText(Mission.MType type)
    {
        int itemValue = mission.GetRemainAmount();

        this.goalText.gameObject.SetActive(true);
        if (type == Mission.MType.TIME)
        {
            TimeSpan timeSpan = System.TimeSpan.FromSeconds(itemValue);
            goalText.text = string.Format( "{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            goalText.text = "X" + itemValue;
        }
    }

    /// <summary>
    /// Handler for the mission's update event. It routes by mission type, so TIME missions never
    /// touch stateImage and other types never pulse.
    /// </summary>
    public void UpdateMissionItem(Mission.MState state)
    {
        if (mission.Type == Mission.MType.TIME)
        {
            UpdateTimeMissionState(state);
        }
        else
        {
            UpdateMissionState(state);
        }
    }

    private void UpdateTimeMissionState(Mission.MState state)
    {
        int itemValue = mission.GetRemainAmount();
        TimeSpan timeSpan = System.TimeSpan.FromSeconds(itemValue);
        this.goalText.gameObject.SetActive(true);
        goalText.text = string.Format( "{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
        // True when the remaining time rose since the last update. Because prevRemain starts at 0,
        // the first update also counts as a rise whenever any time is left.
        bool isIncrease = prevRemain < timeSpan.TotalSeconds;
        if (state == Mission.MState.ONGOING) {
            // Dropping to ten seconds or less starts the pulse once, and onWarning keeps it from
            // restarting on every tick. Going back above ten stops it, and so does any state other
            // than ONGOING.
            if (timeSpan.TotalSeconds <= 10 && !onWarning) {
                // The alert sound plays only when the clock counts down into the warning zone and
                // not when time was added; the pulse starts in both cases.
                if (!isIncrease) {
                    BMSoundHelper.Play("time_alert", false, 1);
                }
                PlayTimeWarningEffect();
            }
            else if (timeSpan.TotalSeconds > 10 && onWarning) {
                StopTimeWarningEffect();
            }
        }
        else {
            StopTimeWarningEffect();
        }

        // Stored after the checks, so the next update compares against this tick's value.
        prevRemain = timeSpan.TotalSeconds;
    }

    /// <summary>
    /// Non-TIME update: the count is refreshed first. ONGOING shows the text; any other state hides
    /// both text and sprite. SUCCESS plays a sound and hands the checked sprite to
    /// CoPlayCompleteEffect, which reveals it. FAILED shows the failed sprite at once, and any
    /// other state leaves both hidden.
    /// </summary>
    private void UpdateMissionState(Mission.MState state)
    {
        int itemValue = mission.GetRemainAmount();
        this.goalText.text = "X" + itemValue;

        if (state == Mission.MState.ONGOING)
        {
            this.stateImage.gameObject.SetActive(false);
            goalText.gameObject.SetActive(true);
        }
        else
        {
            stateImage.gameObject.SetActive(false);
            goalText.gameObject.SetActive(false);

            if (state == Mission.MState.SUCCESS)
            {
                BMSoundHelper.Play("goal_complete", false, 1);
                stateImage.SetSprite("checked");
                StartCoroutine(CoPlayCompleteEffect());
            }
            else if (state == Mission.MState.FAILED)
            {
                stateImage.SetSprite("failed");
                stateImage.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Plays the first particle burst and waits 0.2 s. The checked sprite then appears at 20% alpha
    /// and double scale and tweens to opaque white at scale 1 over 0.2 s, while the second burst
    /// plays.
    /// </summary>
    private IEnumerator CoPlayCompleteEffect()
    {
        completeEffect.Play();

        yield return new WaitForSeconds(0.2f);

        Holoville.HOTween.SequenceParms seqParms = new Holoville.HOTween.SequenceParms();
        // The completion callback sets the end colour and scale again, so the sprite finishes
        // exactly at white and scale 1.
        seqParms.OnComplete(() => {
            stateImage.color = Color.white;
            stateImage.transform.localScale = Vector3.one;
        });

        Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence(seqParms);

        float stepLength = 0.2f;
        // Only the alpha is lowered at this point; the colour keeps its RGB until the tween moves
        // it to white.
        var startColor = stateImage.color;
        startColor.a = 0.2f;
        stateImage.color = startColor;
        stateImage.transform.localScale = new Vector3(2f, 2f, 1f);
        stateImage.gameObject.SetActive(true);
        seq.Insert(0f, Holoville.HOTween.HOTween.To(stateImage, stepLength, new Holoville.HOTween.TweenParms().Prop("color", new Color(1, 1, 1, 1))));
        seq.Insert(0f, Holoville.HOTween.HOTween.To(stateImage.transform, stepLength, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))));

        completeEffect2.Play();

        seq.Play();
    }

    /// <summary>
    /// Builds a 0.6 s pulse: for the first 0.3 s the text tweens to red and 1.2 scale, and for the
    /// next 0.3 s it returns to textOriginColor and scale 1. loops = -1 repeats it until it is
    /// killed by its id.
    /// </summary>
    private void PlayTimeWarningEffect() {
        onWarning = true;
        Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence();

        float dur = 0.3f;
        Color color = Color.red;
        Vector3 scale = new Vector3(1.2f, 1.2f, 1f);

        seq.Insert(0f, Holoville.HOTween.HOTween.To(goalText, dur, new Holoville.HOTween.TweenParms().Prop("color", color)));
        seq.Insert(0f, Holoville.HOTween.HOTween.To(goalText.transform, dur, new Holoville.HOTween.TweenParms().Prop("localScale", scale)));

        // Reassigned only after the first two tweens have been built with red and 1.2, so the
        // second half reads the return values.
        color = textOriginColor;
        scale = Vector3.one;

        seq.Insert(dur, Holoville.HOTween.HOTween.To(goalText, dur, new Holoville.HOTween.TweenParms().Prop("color", color)));
        seq.Insert(dur, Holoville.HOTween.HOTween.To(goalText.transform, dur, new Holoville.HOTween.TweenParms().Prop("localScale", scale)));

        seq.loops = -1;
        // No reference to the sequence is kept, so Stop and Pause reach it only through this id.
        seq.id = "missionWarning";

        seq.Play();
    }

    /// <summary>
    /// Does nothing unless this is a TIME mission that is currently pulsing; otherwise it performs
    /// the same reset as StopTimeWarningEffect.
    /// </summary>
    public void PauseTimeWarningEffect() {
        if (Type != Mission.MType.TIME || !onWarning) {
            return;
        }

        // Killing by id reaches every tween with this id, including those on other mission items;
        // the next tick at ten seconds or less starts a new one.
        Holoville.HOTween.HOTween.Kill("missionWarning");
        goalText.transform.localScale = Vector3.one;
        goalText.color = new Color32(245, 255, 137, 255);
        onWarning = false;
    }

    /// <summary>
    /// Runs unconditionally. Init relies on it to reset scale and colour for every mission type,
    /// and READY and non-TIME OVERLAY items then set the colour back to white.
    /// </summary>
    private void StopTimeWarningEffect() {
        Holoville.HOTween.HOTween.Kill("missionWarning");
        goalText.transform.localScale = Vector3.one;
        goalText.color = new Color32(245, 255, 137, 255);
        onWarning = false;
    }
    #endregion

    #region Enum
    /// <summary>
    /// Chooses the goal-text styling in Init: READY and OVERLAY differ in font, scale and position,
    /// and FAIL hides the text and shows the failed sprite.
    /// </summary>
    public enum ItemType
    {
        READY,
        OVERLAY,
        FAIL
    }
    #endregion
}

/// <summary>
/// Button for one play item. Its id must be a key of tutorialDict for the current data variant,
/// because Init and UpdateItem index that table directly.
/// </summary>
public class PlayItem : MonoBehaviour {
    [SerializeField] string id = string.Empty;
    [SerializeField] tk2dBaseSprite itemImage = null;
    [SerializeField] GameObject lockedRoot = null;
    [SerializeField] GameObject badgeRoot = null;
    [SerializeField] GameObject plusRoot = null;
    [SerializeField] GameObject amountRoot = null;
    [SerializeField] tk2dTextMesh amountText = null;

    [SerializeField] GameObject lureEffect = null;
    [SerializeField] ParticleSystem selectParticle = null;

    /// <summary>
    /// Loop flag for CoWaitTimer; clearing it ends the loop at its next check, and while it is set
    /// UpdateItem does not start a second timer.
    /// </summary>
    bool onWaitTimer = false;
    /// <summary>
    /// Tracks whether the lure is shown, so idle time triggers it once and a key press hides it
    /// once.
    /// </summary>
    bool onLureEffect = false;

    bool isItemUnlocked = false;

    /// <summary>
    /// Maps item id to the index passed to IsItemUnlocked; SetTutorialDic rebuilds it on every
    /// Init.
    /// </summary>
    Dictionary<string, int> tutorialDict = new Dictionary<string, int>();
    List<int> itemTutorialIndex = new List<int>();

    #region Properties

    public string Id
    {
        get
        {
            return this.id;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Resets the flags, rebuilds the table, reads the unlock state, subscribes to wallet changes
    /// (Release undoes this) and draws the UI; only an unlocked hint item starts the idle timer.
    /// </summary>
    public void Init()
    {
        onWaitTimer = false;
        onLureEffect = false;

        SetTutorialDic();

        isItemUnlocked = DataContainer<Root>.Data.gameData.IsItemUnlocked(tutorialDict[id]);

        PriveLio.Wallet.itemChangedCallback += OnItemChange;
        SetItemUI();

        if (this.id == "hint" && (isItemUnlocked))
        {
            // Started by name so that StopTimer and Release can end it with StopCoroutine(string).
            StartCoroutine("CoWaitTimer");
        }
    }

    /// <summary>
    /// forceUnlock marks the item unlocked without checking saved data and starts the hint timer if
    /// it is not already running; otherwise the unlock state is read again, and it can come back as
    /// locked.
    /// </summary>
    public void UpdateItem(bool forceUnlock = false)
    {
        if (forceUnlock)
        {
            isItemUnlocked = true;

            if (this.id == "hint" && !onWaitTimer)
            {
                StartCoroutine("CoWaitTimer");
            }
        }
        else
        {
            isItemUnlocked = DataContainer<Root>.Data.gameData.IsItemUnlocked(tutorialDict[id]);
        }
        
        SetItemUI();
    }

    /// <summary>
    /// Clearing the flag along with stopping the coroutine lets UpdateItem(true) start it again
    /// later.
    /// </summary>
    public void StopTimer()
    {
        onWaitTimer = false;
        StopCoroutine("CoWaitTimer");
    }

    public void Release()
    {
        PriveLio.Wallet.itemChangedCallback -= OnItemChange;
        this.onWaitTimer = false;
        this.StopCoroutine("CoWaitTimer");
    }

    /// <summary>
    /// Stopping first makes a repeated tap restart the particles from the beginning.
    /// </summary>
    public void PlaySelectParticle()
    {
        if (selectParticle.isPlaying) {
            selectParticle.Stop();
        }
        selectParticle.Play();
    }
    #endregion

    #region Event Handler
    /// <summary>
    /// The wallet callback fires for every item; only changes to this id trigger a redraw.
    /// </summary>
    private void OnItemChange(PriveLio.InventoryItem item, int count)
    {
        if (item.id == this.id)
        {
            SetItemUI();
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Indexes depend on the data variant: hint, for example, is 4 for A and 3 for B and C. Any
    /// other postfix leaves the table empty, and the lookups in Init and UpdateItem then throw
    /// KeyNotFoundException.
    /// </summary>
    void SetTutorialDic()
    {
        tutorialDict.Clear();

        if (DataContainer<Root>.GetPostfix() == "A")
        {
            tutorialDict.Add("shuffle", 2);
            tutorialDict.Add("hint", 4);
            tutorialDict.Add("bomb", 5);
            tutorialDict.Add("timer", 7);
        }
        else if (DataContainer<Root>.GetPostfix() == "B")
        {
            tutorialDict.Add("shuffle", 1);
            tutorialDict.Add("hint", 3);
            tutorialDict.Add("bomb", 4);
            tutorialDict.Add("timer", 8);
        }
        else if (DataContainer<Root>.GetPostfix() == "C")
        {
            tutorialDict.Add("shuffle", 1);
            tutorialDict.Add("hint", 3);
            tutorialDict.Add("bomb", 4);
            tutorialDict.Add("timer", 9);
        }
    }

    /// <summary>
    /// A locked item shows the lock and hides the badge. The amount label shows when the wallet
    /// holds at least one; otherwise the plus sign shows, so a count of 0 shows only the plus. The
    /// lure is hidden without clearing onLureEffect, so it comes back only after a key press resets
    /// the idle count and another nine idle seconds pass.
    /// </summary>
    void SetItemUI()
    {
        lockedRoot.SetActive(!isItemUnlocked);
        badgeRoot.SetActive(isItemUnlocked);

        int itemCount = PriveLio.Wallet.GetItemCount(this.id);
        if (lureEffect != null) {
            lureEffect.SetActive(false);
        }
        amountRoot.SetActive((itemCount > 0));
        amountText.text = itemCount.ToString();
        plusRoot.SetActive(itemCount <= 0);
    }

    /// <summary>
    /// Runs once per frame while onWaitTimer holds. Any key or mouse button press resets the idle
    /// count and hides the lure; otherwise Time.deltaTime accumulates, and the lure appears once
    /// the total passes 9 seconds.
    /// </summary>
    IEnumerator CoWaitTimer()
    {
        var noInputTime = 0f;
        onWaitTimer = true;
        while (onWaitTimer)
        {
            if (Input.anyKeyDown)
            {
                noInputTime = 0f;
                if (onLureEffect) {
                    StopLureEffect();
                    onLureEffect = false;
                }
            }
            else
            {
                noInputTime += Time.deltaTime;
                if (!onLureEffect && noInputTime > 9f)
                {
                    onLureEffect = true;
                    PlayLureEffect();
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// The lure object is optional; when it is null the timer still runs but nothing appears.
    /// </summary>
    private void PlayLureEffect() {
        if (lureEffect == null) {
            return;
        }
        lureEffect.SetActive(true);
        lureEffect.transform.localScale = Vector3.one;
    }

    private void StopLureEffect() {
        if (lureEffect == null) {
            return;
        }
        lureEffect.SetActive(false);
    }
    #endregion
}
