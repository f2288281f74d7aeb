/*
 * Runs the in-level tutorial overlay. It decides whether a level index is a not-yet-cleared
 * tutorial level for the active data set (A, B or C), then shows each tutorial step as a popup
 * with a character line, plus highlighted tiles or an item button. Callers go through the static
 * wrappers in order: IsTutorialLevel, which also selects the level list, then ReadyTutorial and
 * StartTutorial, then ShowNextStep while HasNextStep holds, and finally EndTutorial or
 * QuitTutorial. The A set takes its step tables from GetNewTutorials and the B and C sets from
 * GetCSetTutorials, with B patched by ReplaceMaskBSet. The speech tables are built the same way,
 * so both are indexed by the same tutorial and step numbers. Taps on masks, the curtain or item
 * buttons are checked against the current step and reported through the static onClickTarget and
 * onFullfillTarget callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
    /// <summary>
    /// Camera that renders the overlay; GetCurrentCameraPos maps tile positions from the game
    /// camera into this camera's world space so masks line up with tiles.
    /// </summary>
    [SerializeField]
    private Camera tutorialCam;

    [SerializeField]
    private GameObject curtain;

    [SerializeField]
    private GameObject popupObj;

    [SerializeField]
    private GameObject timerMask;

    [SerializeField]
    private GameObject tapToContinue;

    /// <summary>
    /// Character sprite in the popup; CoShowStep switches it between "tutorial_cry" and
    /// "tutorial_normal" by the step's Character value.
    /// </summary>
    [SerializeField]
    private tk2dBaseSprite rolly;

    [SerializeField]
    private tk2dTextMesh msg;

    /// <summary>
    /// Highlight masks placed over tiles: the i-th mask covers the step's MaskPos[i], and masks
    /// beyond MaskPos.Length are hidden. The loop runs over this list, so positions beyond its
    /// count are not shown.
    /// </summary>
    [SerializeField]
    private List<GameObject> maskObjects;

    /// <summary>
    /// Item buttons indexed by item type: 0 hint, 1 bomb, 2 shuffle, 3 timer, as
    /// OnClickTutorialItem dispatches them. lureEffects and selectEffects are indexed by the same
    /// number.
    /// </summary>
    [SerializeField]
    private List<GameObject> items;

    [SerializeField]
    private GameObject[] lureEffects;

    [SerializeField]
    private ParticleSystem[] selectEffects;

    /// <summary>
    /// Raised with the tile grid position of a tapped mask on a target step; cleared by EndTutorial
    /// and QuitTutorial.
    /// </summary>
    public static Action<Vector3> onClickTarget;

    /// <summary>
    /// Raised when a step's goal is met: both targets chosen, the curtain tapped on a message step,
    /// or an item used. Cleared together with onClickTarget.
    /// </summary>
    public static Action onFullfillTarget;


    private static bool skip;

    public static bool Skip
    {
        get { return false; }
        set { skip = value; }
    }

    /// <summary>
    /// Step type of target steps, where the player must pick tiles. Types 0 to 3 are item steps;
    /// any other value, such as 98 in the tables, is a message step closed by tapping the curtain.
    /// </summary>
    private const int TYPE_STEP = 99;

    private Vector3 imageDefaultPos = new Vector3(-0.9f, -1.25f, 0);
    /// <summary>
    /// Maps a data-set postfix ("A", "B", "C") to its list of tutorial level indices; a level's
    /// position in that list is the index into the tutorial tables, the speech tables and the saved
    /// cleared flags.
    /// </summary>
    private Dictionary<string, List<int>> tutorialDict = new Dictionary<string, List<int>>();
    /// <summary>
    /// Set by IsTutorialLevelInternal from the active postfix. ReadyTutorialInternal looks the
    /// level up here, so IsTutorialLevel must have run first for the same level.
    /// </summary>
    private List<int> currentTutorialList = new List<int>();

    /// <summary>
    /// Entry n of each list is the level of tutorial n. For A and B, the entry at position 9 is
    /// never treated as a tutorial level.
    /// </summary>
    private List<int> tutorialLevelsA = new List<int>{ 0, 1, 3, 4, 6, 9, 11, 12, 17, 99 };
    private List<int> tutorialLevelsB = new List<int>{ 0, 2, 7, 8, 11, 19, 29, 49, 50, 99 };
    private List<int> tutorialLevelsC = new List<int>{ 0, 2, 7, 8, 11, 14, 19, 29, 49, 50 };

    /// <summary>
    /// One tutorial step: its type, character face, popup position and the grid positions of the
    /// tiles it highlights. A null mask array becomes an empty one, so MaskPos can always be
    /// iterated.
    /// </summary>
    protected class Step
    {
        public Step(int t, int c, Vector3 popupPos, Vector3[] maskPos)
        {
            Type = t;
            Character = c;
            PopupPos = popupPos;
            if (maskPos != null)
                MaskPos = maskPos;
            else
                MaskPos = new Vector3[0];
        }

        public int Type { get; private set; }
        public int Character { get; private set; }
        public Vector3 PopupPos { get; private set; }
        public Vector3[] MaskPos { get; private set; }

        public bool IsItemTutorial { get { return Type >= 0 && Type < 4; } }
        public bool IsTargetTutorial { get { return Type == TYPE_STEP; } }

        /// <summary>
        /// Selection flags for the first two masks only; a target step is satisfied when both are
        /// set.
        /// </summary>
        private bool[] targetSelected = new bool[2];
        public bool IsBothTargetSelected()
        {
            return targetSelected[0] && targetSelected[1];
        }

        /// <summary>
        /// Toggles rather than sets, so tapping the same target twice deselects it. From
        /// [false,false], selecting 0 then 1 gives both true; selecting 0, 0, 1 gives [false,true].
        /// </summary>
        public void SetTargetSelected(int index)
        {
            targetSelected[index] = !targetSelected[index];
        }

        /// <summary>
        /// Returns the index of the mask whose grid position equals pos after each component is
        /// truncated to int, or -1 if none does. For example, (7.6, 20.2, 0) becomes (7, 20, 0) and
        /// matches MaskPos[0] of A-set tutorial 0, step 1.
        /// </summary>
        public int GetMaskIndex(Vector3 pos)
        {
            int index = -1;
            for (int i = 0; i < MaskPos.Length; i++)
            {
                if (new Vector3((int)pos.x, (int)pos.y, (int)pos.z) == MaskPos[i])
                {
                    index = i;
                    break;
                }
            }

            return index;
        }
    }

    /// <summary>
    /// Step tables for the active set; tutorials[n] holds the steps of tutorial n.
    /// </summary>
    private List<Step[]> tutorials = new List<Step[]>();

    /// <summary>
    /// Steps of the running tutorial. It is null outside a tutorial, which every input handler
    /// checks first.
    /// </summary>
    private Step[] currentTutorial;
    private int tutorialIndex;
    private int currentStep;
    public enum TutorialState
    {
        NONE,
        READY,
        ONGOING,
        WAIT,
        END
    }
    /// <summary>
    /// NONE after Awake, READY after ReadyTutorial, ONGOING after StartTutorial, WAIT after
    /// WaitTutorialEnd, END after EndTutorial or QuitTutorial.
    /// </summary>
    public static TutorialState State;

    /// <summary>
    /// True from the moment a step is requested until half a second after its UI is laid out; the
    /// tap handlers ignore input meanwhile.
    /// </summary>
    private bool isStepOnLoading;
    /// <summary>
    /// Set once the current step's goal is met, so later taps on the same step are ignored;
    /// CoShowStep clears it when the next step finishes loading.
    /// </summary>
    private bool isTargetSatisfied;

    /// <summary>
    /// Hides every overlay piece and builds the initial tables. isASet is still false here, so the
    /// B/C tables are built until ReadyTutorial picks the set.
    /// </summary>
    private new void Awake()
    {
        HideTutorialUI();
        ResetTutorialItems();
        tutorials = GetTutorials();

        State = TutorialState.NONE;

        tutorialDict.Clear();
        tutorialDict.Add("A", tutorialLevelsA);
        tutorialDict.Add("B", tutorialLevelsB);
        tutorialDict.Add("C", tutorialLevelsC);
    }

    private bool isASet;
    private UIController targetController;

    /// <summary>
    /// The time-limit tutorial of the B and C sets, followed by the timer one. B drops C's entry 7,
    /// so its two come one place earlier.
    /// </summary>
    private int TimeTutorialIndex
    {
        get { return DataContainer<Data.Root>.GetPostfix() == "B" ? 7 : 8; }
    }

    /// <summary>
    /// Static entry point that also selects the current level list; see currentTutorialList.
    /// </summary>
    public static bool IsTutorialLevel(int lvIndex)
    {
        return Instance.IsTutorialLevelInternal(lvIndex);
    }
    private bool IsTutorialLevelInternal(int lvIndex)
    {
        currentTutorialList = tutorialDict[DataContainer<Data.Root>.GetPostfix()];
        bool currentLevelInTutorialList = currentTutorialList.Contains(lvIndex);
        if (currentLevelInTutorialList == false)
            return false;

        // Position of the level in the set's list; it indexes both the tutorial tables and the
        // saved tutorialCleared flags.
        int currentTutorialIndex = currentTutorialList.IndexOf(lvIndex);
        if (DataContainer<Data.Root>.GetPostfix() == "A" || DataContainer<Data.Root>.GetPostfix() == "B")
        {
            if (currentTutorialIndex == 9)      //A,B의 경우는 9번째 인덱스 무시
                return false;
        }

        // A level counts only while its tutorial's cleared flag is unset, so a cleared tutorial is
        // not offered again.
        bool cleared = DataContainer<Data.Root>.Data.gameData.record.tutorialCleared[currentTutorialIndex];

        return (!cleared && currentLevelInTutorialList);
    }

    public static void ReadyTutorial(int lvIndex, UIController controller)
    {
        Instance.ReadyTutorialInternal(lvIndex, controller);
    }
    /// <summary>
    /// Prepares the tutorial for a level without showing anything. It picks the table set, resets
    /// the step to 0 and keeps the controller that CoShowStep and the handlers drive.
    /// </summary>
    private void ReadyTutorialInternal(int lvIndex, UIController controller)
    {
        if (DataContainer<Data.Root>.GetPostfix() == "A")
            isASet = true;
        else
            isASet = false;

        // Rebuilt after isASet is set, so A gets GetNewTutorials and B/C get GetCSetTutorials.
        tutorials = GetTutorials();

        State = TutorialState.READY;

        tutorialIndex = currentTutorialList.IndexOf(lvIndex);
        currentTutorial = tutorials[tutorialIndex];
        currentStep = 0;

        targetController = controller;

        HideTutorialUI();
        ResetTutorialItems();
    }

    public static void StartTutorial()
    {
        Instance.StartTutorialInternal();
    }

    private void StartTutorialInternal()
    {
        State = TutorialState.ONGOING;
        ShowStep();
    }

    public static bool IsItemTutorial()
    {
        return Instance.IsItemTutorialInternal();
    }
    /// <summary>
    /// Reports whether the shown step is an item step (types 0 to 3); meaningful only between
    /// ReadyTutorial and EndTutorial/QuitTutorial.
    /// </summary>
    private bool IsItemTutorialInternal()
    {
        return currentTutorial[currentStep].IsItemTutorial;
    }

    public static void QuitTutorial()
    {
        Instance.QuitTutorialInternal();
    }
    /// <summary>
    /// Leaves the tutorial without saving progress, unlike EndTutorialInternal. The static
    /// callbacks are dropped so handlers from this level no longer fire.
    /// </summary>
    private void QuitTutorialInternal()
    {
        HideTutorialUI();
        ResetTutorialItems();

        State = TutorialState.END;

        currentTutorial = null;
        tutorialIndex = 0;
        currentStep = 0;

        targetController = null;
        onClickTarget = null;
        onFullfillTarget = null;
    }

    public static void EndTutorial()
    {
        Instance.EndTutorialInternal();
    }
    private void EndTutorialInternal()
    {
        HideTutorialUI();
        ResetTutorialItems();

        State = TutorialState.END;

        // The tutorial is marked cleared and saved only when it ends on its last step; ending
        // earlier leaves it to show again. For a three-step tutorial, currentStep must be 2.
        if (currentStep == currentTutorial.Length - 1)
        {
            DataContainer<Data.Root>.Data.gameData.record.tutorialCleared[tutorialIndex] = true;
            DataContainer<Data.Root>.Data.gameData.SaveContext();
        }
        
        currentTutorial = null;
        tutorialIndex = 0;
        currentStep = 0;

        targetController = null;
        onClickTarget = null;
        onFullfillTarget = null;
    }

    public static void WaitTutorialEnd()
    {
        Instance.WaitTutorialEndInternal();
    }

    /// <summary>
    /// Only changes State; the overlay and step data stay as they are.
    /// </summary>
    private void WaitTutorialEndInternal()
    {
        State = TutorialState.WAIT;
    }

    #region UI Show / Hide
    /// <summary>
    /// Hides the curtain, popup, all masks, timer mask and tap prompt, but not the item buttons,
    /// which ResetTutorialItems handles.
    /// </summary>
    private void HideTutorialUI()
    {
        curtain.SetActive(false);
        popupObj.SetActive(false);
        foreach (var item in maskObjects)
            item.SetActive(false);
        timerMask.SetActive(false);
        tapToContinue.SetActive(false);
    }
    /// <summary>
    /// Hides every item button and its lure effect. lureEffects is indexed with the indices of
    /// items, so it needs at least as many entries.
    /// </summary>
    private void ResetTutorialItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].SetActive(false);
            lureEffects[i].SetActive(false);
        }
    }

    private void SetItemActivate(int index, bool activate)
    {
        items[index].SetActive(activate);
    }

    private void SetEffectActivate(int index, bool activate)
    {
        lureEffects[index].SetActive(activate);
    }
    #endregion

    #region Flow Control
    public static bool HasNextStep()
    {
        return Instance.HasNextStepInternal();
    }
    /// <summary>
    /// True while a step after the current one exists: with three steps, step 1 gives true and step
    /// 2 gives false. Returns false when no tutorial is running.
    /// </summary>
    private bool HasNextStepInternal()
    {
        if (currentTutorial == null)
            return false;

        return (currentStep + 1 < currentTutorial.Length);
    }

    public static void ShowNextStep()
    {
        Instance.ShowNextStepInternal();
    }
    /// <summary>
    /// Advances without a bounds check, so callers test HasNextStep first.
    /// </summary>
    private void ShowNextStepInternal()
    {
        currentStep++;
        ShowStep();
    }

    /// <summary>
    /// Marks the step as loading before the coroutine starts, so taps in the same frame are already
    /// ignored.
    /// </summary>
    private void ShowStep()
    {
        isStepOnLoading = true;
        StartCoroutine(CoShowStep());
    }

    /// <summary>
    /// Lays out the current step. It pauses the timer for the time-limit tutorials, shows the popup
    /// with its line and face, then either activates the item button or, after a short wait, places
    /// masks over the step's tiles. Input stays blocked until half a second after layout.
    /// </summary>
    private IEnumerator CoShowStep()
    {
        if (currentTutorial == null)
            yield break;

        Step cs = currentTutorial[currentStep];

        // Time-limit and timer tutorials are A-set 6 and 7, and TimeTutorialIndex and the one
        // after it in the other sets. OnClickCurtain resumes time for the same indices.
        if ((isASet && (tutorialIndex == 6 || tutorialIndex == 7)) ||
            (!isASet && (tutorialIndex == TimeTutorialIndex || tutorialIndex == TimeTutorialIndex + 1)))
        {
            targetController.PauseTime();
        }

        curtain.SetActive(true);
        popupObj.SetActive(true);

        BMSoundHelper.Play("popup_tutorial");

        popupObj.transform.localPosition = cs.PopupPos;

        // Character 1 shows the crying face; any other value shows the normal one.
        string imageName = cs.Character == 1 ? "tutorial_cry" : "tutorial_normal";
        rolly.SetSprite(imageName);
        // B and C share GetRollyLineCSet, which applies B's changes itself.
        if (!isASet)
            msg.text = GetRollyLineCSet(tutorialIndex, currentStep);
        else
            msg.text = GetRollyLine(tutorialIndex, currentStep);

        // Item steps: the step type is the item index, so type 2 shows the shuffle button and its
        // lure effect.
        if (cs.IsItemTutorial)
        {
            SetItemActivate(cs.Type, true);
            SetEffectActivate(cs.Type, true);
        }
        else
        {
            yield return new WaitForSeconds(.1f);
            // On the time-limit tutorial only the timer mask is shown, and no tiles are
            // highlighted.
            if ((isASet && tutorialIndex == 6) ||
                (!isASet && tutorialIndex == TimeTutorialIndex))
            {
                timerMask.SetActive(true);
            }
            else
            {
                timerMask.SetActive(false);

                foreach (var mask in maskObjects)
                    mask.SetActive(true);

                // Shows one mask per MaskPos entry, hides the rest, and forces each highlighted
                // tile to be matchable.
                for (int i = 0; i < maskObjects.Count; i++)
                {
                    maskObjects[i].SetActive((i < cs.MaskPos.Length));
                    if (i >= cs.MaskPos.Length)
                        continue;

                    targetController.SetForceMatchable(cs.MaskPos[i], true);
                    Vector3 pos = targetController.GetTileByPos(cs.MaskPos[i]).transform.position;
                    // The tile is drawn by the game camera and the mask by tutorialCam, so the
                    // position passes through screen space to land on the same spot.
                    pos = GetCurrentCameraPos(pos);

                    maskObjects[i].transform.position = pos;
                    // After placement in world space, local z is set to 1 so every mask sits at
                    // the same depth in the overlay.
                    pos = maskObjects[i].transform.localPosition;
                    pos.z = 1;
                    maskObjects[i].transform.localPosition = pos;
                    if (!isASet && tutorialIndex == 7)
                        maskObjects[i].transform.localScale = new Vector3(0.9f, 0.9f, 1);
                    else
                        maskObjects[i].transform.localScale = Vector3.one;

                    // The third mask blinks its sprite children on target steps of A-set tutorial
                    // 8 or of the other sets' tutorial 7.
                    bool isBlocked = cs.IsTargetTutorial &&
                        (isASet && (tutorialIndex == 8 && i == 2) ||
                        !isASet && (tutorialIndex == 7 && i == 2));
                    SetBlockLineBlink(maskObjects[i], isBlocked);
                }
            }

            // Non-target steps show a blinking tap prompt; target steps stop its tween because the
            // player must tap tiles instead.
            tapToContinue.SetActive(!cs.IsTargetTutorial);
            if (!cs.IsTargetTutorial)
            {
                CommonFunc.Blink(tapToContinue, .5f);
            }
            else
            {
                CommonFunc.KillColorTween(tapToContinue);
            }
        }

        // 튜토리얼 각 스텝이 계속보이고 있을때, 모든 타겟에 대한 처리가 끝난 시점 체크용 플래그
        yield return new WaitForSeconds(.5f);
        // Only now are taps accepted, and the previous step's satisfied flag is cleared.
        isStepOnLoading = false;
        isTargetSatisfied = false;
    }

    /// <summary>
    /// Blinks, or stops the tween on, each direct child that has a SpriteRenderer; other children
    /// are left alone.
    /// </summary>
    private void SetBlockLineBlink(GameObject parent, bool activate)
    {
        foreach (Transform item in parent.transform)
        {
            if (item.GetComponent<SpriteRenderer>() != null)
            {
                if (activate)
                    CommonFunc.Blink(item.gameObject, .85f, .4f);
                else
                    CommonFunc.KillColorTween(item.gameObject);
            }
        }
    }

    /// <summary>
    /// Converts a world position seen by the game's tk2d camera into the world position under the
    /// same screen pixel in tutorialCam.
    /// </summary>
    private Vector3 GetCurrentCameraPos(Vector3 pos)
    {
        pos = targetController.tk2dCam.ScreenCamera.WorldToScreenPoint(pos);
        pos = tutorialCam.ScreenToWorldPoint(pos);

        return pos;
    }

    public static void SetTargetSelect(Vector3 pos)
    {
        Instance.SetTargetSelectInternal(pos);
    }
    /// <summary>
    /// Called with a tapped tile's position on target steps; returns without effect when no
    /// tutorial is running or the step is past the end.
    /// </summary>
    private void SetTargetSelectInternal(Vector3 pos)
    {
        if (currentTutorial == null)
            return;

        if (currentStep > currentTutorial.Length - 1)
            return;

        #region 캐시 6번째 튜토리얼 강제 종료
        if (!isASet && tutorialIndex == 5)  //캐시 6번째 튜토리얼은 그냥 타겟을 찍어서 보는 식으로.
        {
            isTargetSatisfied = true;
            HideTutorialUI();
            if (onFullfillTarget != null)
                onFullfillTarget();
            return;
        }
        #endregion

        // Marks the matching mask as selected; once the first two masks are both selected, the
        // overlay hides and onFullfillTarget fires.
        var cs = currentTutorial[currentStep];
        int maskIndex = cs.GetMaskIndex(pos);
        cs.SetTargetSelected(maskIndex);

        if (cs.IsBothTargetSelected())
        {
            isTargetSatisfied = true;
            HideTutorialUI();
            if (onFullfillTarget != null)
                onFullfillTarget();
        }
    }
    #endregion

    #region Tutorials
    #region Get Tutorials
    /// <summary>
    /// Chooses the tables by isASet, so that flag must be set beforehand.
    /// </summary>
    private List<Step[]> GetTutorials()
    {
        if (isASet)
            return GetNewTutorials();
        else
            return GetCSetTutorials();
    }
    #endregion

    #region Event
    /// <summary>
    /// Tap on a mask: on target steps, forwards the mask's grid position through onClickTarget. The
    /// third mask of tutorial 8 is ignored for every set.
    /// </summary>
    private void OnClickMask(tk2dUIItem item)
    {
        if (currentTutorial == null)
            return;

        if (isStepOnLoading)
            return;

        if (isTargetSatisfied)
            return;

        Step cs = currentTutorial[currentStep];

        // maskObjects order matches MaskPos order, as CoShowStep placed them.
        int index = maskObjects.IndexOf(item.gameObject);

        if (cs.IsTargetTutorial)
        {
            if (tutorialIndex == 8 && index == 2)
                return;

            if (onClickTarget != null)
                onClickTarget(cs.MaskPos[index]);
        }
    }

    private void OnClickCurtain(tk2dUIItem item)
    {
        if (currentTutorial == null)
            return;

        if (isStepOnLoading)
            return;

        if (isTargetSatisfied)
            return;

        Step cs = currentTutorial[currentStep];

        // Only message steps close on a curtain tap; item and target steps need their own action.
        if (!cs.IsItemTutorial && !cs.IsTargetTutorial)
        {
            isTargetSatisfied = true;
            HideTutorialUI();
            if (isASet)
            {
                if (tutorialIndex == 6 || tutorialIndex == 7)
                    targetController.ResumeTime();

                // A-set tutorial 8 undoes the forced matchability that CoShowStep set on its
                // tiles.
                if (tutorialIndex == 8)
                {
                    foreach (var pos in cs.MaskPos)
                        targetController.SetForceMatchable(pos, false);
                }
            }
            else
            {
                if (tutorialIndex == TimeTutorialIndex || tutorialIndex == TimeTutorialIndex + 1)
                    targetController.ResumeTime();
            }
            

            if (onFullfillTarget != null)
                onFullfillTarget();
        }
    }

    /// <summary>
    /// Tap on an item button: stops its lure effect and hides the overlay. Unless the controller is
    /// already using an item, it then plays the select effect, sound and item action and fires
    /// onFullfillTarget; otherwise no callback is raised.
    /// </summary>
    private void OnClickTutorialItem(tk2dUIItem item)
    {
        if (currentTutorial == null)
            return;

        if (isStepOnLoading)
            return;

        if (isTargetSatisfied)
            return;

        int index = items.IndexOf(item.gameObject);
        SetEffectActivate(index, false);

        HideTutorialUI();

        if (targetController.IsOnItemUse)
            return;

        selectEffects[index].Play();

        switch (index)
        {
            case 0:
                BMSoundHelper.Play("item_hint");
                targetController.Hint(false);
                break;
            case 1:
                BMSoundHelper.Play("item_bomb");
                targetController.Bomb(false);
                break;
            case 2:
                BMSoundHelper.Play("item_shuffle");
                targetController.Shuffle(false);
                break;
            case 3:
                BMSoundHelper.Play("item_timer");
                targetController.AddExtraTime(false);
                break;
        }

        if (onFullfillTarget != null)
            onFullfillTarget();
    }
    #endregion

    #region Tutorials
    /// <summary>
    /// A-set tables. Position n is tutorial n and matches the rows of GetRollyLine. Type 99 is a
    /// target step, 0 to 3 an item step and 98 a message step; mask vectors are tile grid
    /// positions.
    /// </summary>
    private List<Step[]> GetNewTutorials()
    {
        List<Step[]> tutorials = new List<Step[]>
        {
            new Step[]{ new Step(98, 1, new Vector3(0, 4, -1), null),
                        new Step(TYPE_STEP, 0, new Vector3(0, 0, -1), new Vector3[]{new Vector3(7, 20, 0),
                                                                        new Vector3(13, 20, 0)}),
                        new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(6, 16, 1),
                                                                        new Vector3(14, 16, 1)})},

            new Step[]{ new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(9, 13, 1),
                                                                        new Vector3(13, 13, 1)}),
                        new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(6, 13, 0),
                                                                        new Vector3(16, 13, 0)})},

            new Step[]{ new Step(2, 0, new Vector3(0, 5.5f, -1), null)},

            new Step[]{ new Step(98, 1, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(6, 13, 0),
                                                                        new Vector3(10, 16, 0),
                                                                        new Vector3(14, 13, 0),
                                                                        new Vector3(10, 10, 0),
                                                                        new Vector3(10, 13, 1)}),
                        new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(8, 13, 1),
                                                                        new Vector3(12, 13, 1)})},

            new Step[]{ new Step(0, 0, new Vector3(0, 5.5f, -1), null)},

            new Step[]{ new Step(1, 0, new Vector3(0, 5.5f, -1), null)},

            new Step[]{ new Step(98, 0, new Vector3(0, 4, -1), null)},

            new Step[]{ new Step(3, 0, new Vector3(0, 4, -1), null)},

            new Step[]{ new Step(98, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(10, 15, 0),
                                                                        new Vector3(10, 13, 0)})},

            new Step[]{ new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(9, 14, 4)})},
        };

        return tutorials;
    }
    /// <summary>
    /// B/C tables, in the row order of GetRollyLineCSet; for B they are patched before being
    /// returned.
    /// </summary>
    private List<Step[]> GetCSetTutorials()
    {
        List<Step[]> tutorials = new List<Step[]>
        {
            new Step[]{ new Step(98, 1, new Vector3(0, 4, -1), null),
                        new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(9, 14, 1),
                                                                        new Vector3(13, 14, 1)}),
                        new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(11, 13, 1),
                                                                        new Vector3(16, 14, 0)})},

            new Step[]{ new Step(2, 0, new Vector3(0, 5.5f, -1), null)},

            new Step[]{ new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(7, 12, 3),
                                                                        new Vector3(13, 12, 3)}),
                        new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(9, 12, 3),
                                                                        new Vector3(11, 12, 3)})},

            new Step[]{ new Step(0, 0, new Vector3(0, 5.5f, -1), null)},

            new Step[]{ new Step(1, 0, new Vector3(0, 5.5f, -1), null)},

            new Step[]{ new Step(98, 0, new Vector3(0, 7, -1), new Vector3[]{new Vector3(7, 16, 1),
                                                                        new Vector3(15, 16, 1),
                                                                        new Vector3(7, 10, 1),
                                                                        new Vector3(15, 10, 1)}),
            },                                                                                     

            new Step[]{ new Step(98, 1, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(12, 11, 1)}),
                        new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(10, 11, 1),
                                                                        new Vector3(14, 11, 1)})},

            new Step[]{ new Step(98, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(10, 13, 0),
                                                    new Vector3(10, 11, 0)})},

            new Step[]{ new Step(98, 0, new Vector3(0, 4, -1), null)},

            new Step[]{ new Step(3, 0, new Vector3(0, 4, -1), null)},
        };

        if (DataContainer<Data.Root>.GetPostfix() == "B")
            ReplaceMaskBSet(ref tutorials);

        return tutorials;
    }

    /// <summary>
    /// Turns the C tables into B's. Tutorial 0 becomes a three-step version ending on a message
    /// step, tutorial 2 gets other target tiles, and C's tutorial 7 is dropped. The result has nine
    /// tutorials, so B's time-limit tutorial sits at 7, as TimeTutorialIndex expects.
    /// </summary>
    private void ReplaceMaskBSet(ref List<Step[]> tutorials)
    {
        tutorials.RemoveAt(0);
        Step[] s1 = new Step[] {
            new Step(98, 1, new Vector3(0, 4, -1), null),
            new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(04, 14,        0),
                new Vector3(16, 14, 0)}),
            new Step(98, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(10, 13, 0),
                new Vector3(10, 15, 0)})
        };
        tutorials.Insert(0, s1);

        // Index 2 is taken after the insert at 0, which replaced one entry with one, so it is
        // still the original tutorial 2.
        tutorials.RemoveAt(2);
        Step[] s3 = new Step[] {
            new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(8, 13, 3),
                new Vector3(14, 13, 3)}),
            new Step(TYPE_STEP, 0, new Vector3(0, 5.5f, -1), new Vector3[]{new Vector3(10, 13, 3),
                new Vector3(12, 13, 3)}),
        };
        tutorials.Insert(2, s3);

        tutorials.RemoveAt(7);
    }

    /// <summary>
    /// Popup line for an A-set step. The rows match GetNewTutorials, so both indices must be in
    /// range of those tables.
    /// </summary>
    private string GetRollyLine(int tutorialIndex, int stepIndex)
    {
        List<string[]> rollySpeeches = new List<string[]>
        {
            new string[] {
                "Hi! I'm Rolly.\nI lost all my food.\nHelp me to find them.",
                "Select two free tiles\nwith same symbol\nto remove them.",
                "Good job!\nRemove the top tiles\nto free the under tiles."},
            new string[] {
                "You can match\n'Flower' tiles although\nthey look different.",
                "Also, You can match\n'Season' tiles although\nthey look different."},
            new string[] {
                "Try 'Shuffle' as many as\nyou want. It shuffles\ntiles instantly!"},
            new string[] {
                "Oh! Baby birds are stuck\nbetween the tiles.\nLet's save them!",
                "Remove the two tiles\nat the side of the\nbaby bird!"},
            new string[] {
                "Try 'Hint' as many as\nyou want.\nIt shows a pair of tiles!"},
            new string[] {
                "Try 'Bomb' as many as\nyou want. It removes\nthree random pairs!"},
            new string[] {
                "This level has a time\nlimit. Clear the level\nwithin the time!"},
            new string[] {
                "Try 'Timer' as many as\nyou want.\nIt adds 30 seconds!"},
            new string[] {
                "There are gold acorns!\nCollect them by\nmatching themselves."},
            new string[]{
                "You can touch\nthe tile to see\nthe tile type."}
        };

        return rollySpeeches[tutorialIndex][stepIndex];
    }
    
    // C Set 대사진 풀 로그 변경
    private string GetRollyLineCSet(int tutorialIndex, int stepIndex)
    {
        List<string[]> rollySpeeches = new List<string[]>
        {
            new string[] {
                "Hi! I'm Rolly.\nI lost all my food.\nHelp me to find them.",
                "Select two free tiles\nwith same symbol\nto remove them.",
                "Good job!\nRemove the top tiles\nto free the under tiles."},
            new string[] {
                "Try 'Shuffle' as many as\nyou want. It shuffles\ntiles instantly!"},
            new string[] {
                "You can match\n'Flower' tiles although\nthey look different.",
                "Also, You can match\n'Season' tiles although\nthey look different."},
            new string[] {
                "Try 'Hint' as many as\nyou want.\nIt shows a pair of tiles!"},
            new string[] {
                "Try 'Bomb' as many as\nyou want. It removes\nthree random pairs!"},
            new string[]{
                "You can touch\nthe tile to see\nthe tile type."},
            new string[] {
                "Oh! Baby birds are stuck\nbetween the tiles.\nLet's save them!",
                "Remove the two tiles\nat the side of the\nbaby bird!"},
            new string[] {
                "There are gold acorns!\nCollect them by\nmatching themselves."},
            new string[] {
                "This level has a time\nlimit. Clear the level\nwithin the time!"},
            new string[] {
                "Try 'Timer' as many as\nyou want.\nIt adds 30 seconds!"},
        };

        // B's lines get the same changes as its step tables, so both stay indexed alike.
        if (DataContainer<Data.Root>.GetPostfix() == "B")
            ReplaceTextBSet(ref rollySpeeches);

        return rollySpeeches[tutorialIndex][stepIndex];
    }

    /// <summary>
    /// Replaces row 0 with a three-line version whose third line goes with B's new message step,
    /// then drops row 7, mirroring ReplaceMaskBSet.
    /// </summary>
    private void ReplaceTextBSet(ref List<string[]> rollySpeeches)
    {
        rollySpeeches.RemoveAt(0);
        string[] s1 = new string[] {
                "Hi! I'm Rolly.\nI lost all my food.\nHelp me to find them.",
                "Select two free tiles\nwith same symbol\nto remove them.",
                "Look! There are\ngold acorns!\nthem by matching\nthemselves."
        };
        rollySpeeches.Insert(0, s1);

        rollySpeeches.RemoveAt(7);
    }

    #endregion
    #endregion
}
