/*
 * Drives the on-screen side of a Mahjong solitaire board. It builds tile views from the Mahjong
 * model, then scales and centres the board. Taps become model calls such as Match, Bomb, Shuffle
 * and Hint. The model reports back through the public callback methods (OnMatchTile,
 * OnChangeTileState, OnUseHint, OnShuffle, OnGameOver and others), which find tile views by grid
 * position and animate them. OnSetup must run before any other call, and Reset releases handlers
 * and pooled tiles so OnSetup can run again. Coroutines share the tileOnAnimation counter and
 * mahjong.IsShuffleOn, which acts as an input lock during entry, shuffle and spread animations.
 */
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implements IMahjongInterface so the model can call back into the view; the serialized fields are
/// scene references assigned in the Unity inspector.
/// </summary>
public class UIController : MonoBehaviour, IMahjongInterface
{
    [SerializeField] private PlayOverlayHandler playOverlay;
    [SerializeField] private Transform boardRoot;
    [SerializeField] private Transform board;
    [SerializeField] private GameObject blocker;
    [SerializeField] private GameObject tutorialBlocker;

    [SerializeField] private GameObject missionRoot;

    [SerializeField] private GameObject timeMissionRoot;
    [SerializeField] private MissionItem timeMissionItem;

    [SerializeField] private ScoreProgress scoreProgress;
    [SerializeField] private tk2dTextMesh scoreText;
    [SerializeField] private ComboTimer comboTimer;

    [SerializeField] private PlaySceneBackgroundChanger bgChanger;
    [SerializeField] private ParticleSystem bombEffect;
    [SerializeField] private ParticleSystem timerEffect;

    [SerializeField] private GameObject rollyRoot;
    [SerializeField] private Animator rolly;
    
    /// <summary>
    /// Raised from CoWaitTimer once the player has pressed nothing for more than 8.5 seconds, and
    /// only while the PlayerPrefs flag it checks is still 0 and a listener is attached.
    /// </summary>
    public static Action onNoInputOverEightSeconds;

    public tk2dCamera tk2dCam;
    /// <summary>
    /// Raised once the entry animation of OnSetup has finished and the timers have been restarted.
    /// </summary>
    public Action onGameStart;
    /// <summary>
    /// Raised from CoWaitForGameOver with the final state, after pending match animations and any
    /// end-of-level tile clearing are done.
    /// </summary>
    public Action<Mahjong.GameState> onGameOver;

    private Mahjong mahjong;
    private List<TileUI> tiles = new List<TileUI>();
    private List<MissionItem> missionItems = new List<MissionItem>();

    /// <summary>
    /// First tile of a pair in progress; cleared when the pair matches, when the same tile is
    /// tapped again, and by Hint and Bomb before they run.
    /// </summary>
    private TileUI selectedTile;

    /// <summary>
    /// True only while CoStartAnimation runs; Hint, Bomb, Shuffle and tile clicks all return early
    /// while it is set.
    /// </summary>
    private bool isEnterAnimationOn;
    private bool onCheat;
    /// <summary>
    /// When true, CoTimer keeps ticking without counting time; set by PauseTime and for the
    /// duration of CoIncreaseTime.
    /// </summary>
    private bool onPauseTime;
    /// <summary>
    /// Tracks whether the idle character has been shown by CoWaitTimer, so it is shown and hidden
    /// only once per idle spell.
    /// </summary>
    private bool onShowRolly;

    /// <summary>
    /// False when no game is set up; otherwise true while a bomb or a shuffle (including the entry
    /// animation, which also sets IsShuffleOn) is in progress.
    /// </summary>
    public bool IsOnItemUse
    {
        get
        {
            if (mahjong == null) return false;
            return mahjong.IsBombOn || mahjong.IsShuffleOn;
        }
    }

    #region MAHJONG_SETTING

    /// <summary>
    /// Space the board may fill, in world units; filled by InitBoard from the camera size and read
    /// by GetBoardScale.
    /// </summary>
    private Vector2 CAMERA_BOUNDS = Vector2.zero;

    private Vector2 TILE_UI_EXTENTS = new Vector2(0.9f, 1.2f);

    /// <summary>
    /// World size of the span of unmatched tiles before scaling; rewritten on every GetBoardScale
    /// call.
    /// </summary>
    private Vector2 BOARD_BOUNDS = Vector2.zero;

    /// <summary>
    /// Distance per ground unit of the model grid. Horizontal neighbours sit two units apart (see
    /// PlayUnSelectableTiles and CoSpreadTwoTiles), so their centres end up 1.5 apart.
    /// </summary>
    public const float TILE_GAP_X = 0.75f;

    public const float TILE_GAP_Y = 1.04f;
    
    /// <summary>
    /// Each layer shifts a tile left and up by these amounts, so a tile on a higher layer leaves
    /// the edge of the tile below it visible.
    /// </summary>
    public const float SHADOW_GAP_X = - 0.15f;

    public const float SHADOW_GAP_Y = 0.24f;

    /// <summary>
    /// Base depth for tile views; InitTiles subtracts a per-tile depth from it, so higher layers
    /// get smaller z values.
    /// </summary>
    private const float START_Z = 2f;

    /// <summary>
    /// Board scale is clamped between these two values by GetBoardScale; MAX_BOARD_ZOOM also
    /// narrows the camera width in InitBoard and scales the centring factor in
    /// GetCurrentLevelCenter.
    /// </summary>
    private const float MIN_BOARD_ZOOM = 0.6f;

    private const float MAX_BOARD_ZOOM = 0.85f;

    private float DEFAULT_ZOOM_FACTOR = 0.6f;

    #endregion

    /// <summary>
    /// Blocks a second Zoom while one is tweening; cleared by the sequence's completion callback.
    /// </summary>
    private bool isOnZooming;

    /// <summary>
    /// Banner height in world units, measured in OnSetup; InitBoard and GetCurrentLevelCenter use
    /// it to keep the board clear of the banner.
    /// </summary>
    private float bannerHeight;
        
    private Vector3 boardRootOrigin;

    private void Awake ()
    {
        boardRootOrigin = boardRoot.position;
    }

    private void Update ()
    {
    }

    public void StartCheat()
    {
    }

    /// <summary>
    /// Plays the board out one matchable pair every half second until none are left. It stops at
    /// once if the model returns a pair with a null entry.
    /// </summary>
    private IEnumerator CoCheat()
    {
        do
        {
            Tile[] pair = mahjong.GetMatchablePair();
            if (pair[0] == null || pair[1] == null) yield break;
            mahjong.Match(pair[0], pair[1]);
            yield return new WaitForSeconds(0.5f);
        } while (mahjong.GetMatchablePairCount() > 0);
        onCheat = false;
    }

    private void StartShuffleTest()
    {
        StartCoroutine(CoShuffleTest());
    }

    /// <summary>
    /// Runs 100 full shuffles back to back at ten times speed. Time.timeScale also shortens every
    /// WaitForSeconds inside CoShuffle, and the scale is set back to 1 when the loop ends.
    /// </summary>
    private IEnumerator CoShuffleTest()
    {
        Time.timeScale = 10;
        for (int i = 0; i < 100; ++i)
        {
            yield return CoShuffle();
        }
        Time.timeScale = 1;
    }

    /// <summary>
    /// Count of running tile animations. CoMatchedTile, OnUpdateBabyBirdMission and PlayRemainMatch
    /// raise it, and each lowers it when its animation ends. CoBomb, CoWaitForGameOver and
    /// CoShowNextTutorial poll it every 0.1 s and wait for zero. OnSetup resets it.
    /// </summary>
    private int tileOnAnimation = 0;

    #region MAHJONG_CALLBACK

    /// <summary>
    /// The order matters. bannerHeight must be known before InitBoard, and InitTiles must come
    /// before InitBoard because board scale and centre are computed from the tile views. The
    /// blocker stays up until the entry animation ends. StopTimer runs before StartTimer so a
    /// CoTimer or CoWaitTimer left from an earlier game is not running twice.
    /// </summary>
    public void OnSetup(Mahjong _mahjong)
    {
        Debugger.Assert(_mahjong != null);

        mahjong = _mahjong;
        blocker.SetActive(true);

        isOnZooming = false;
        tileOnAnimation = 0;

        bannerHeight = CommonFunc.BannerHeightInWorld(tk2dCam);

		// Daily games always use background 0; other levels pick the background by pack number.
		if(mahjong.IsDailyGame)
		{
			bgChanger.SetBackground(0);
		}
		else
		{
			bgChanger.SetBackground(_mahjong.CurrentLevel.PackNumber);
		}

        InitRolly();

        InitTiles(_mahjong.Tiles);
        InitBoard();
        InitMissions(_mahjong.CurrentLevel.Missions);
        InitOverlay();
        InitTutorial();

        PlayStartAnimation(() =>
        {
            blocker.SetActive(false);
            comboTimer.StartTimer();

            StopTimer();
            StartTimer();

            if (onGameStart != null) onGameStart();
        });
    }

    /// <summary>
    /// CAMERA_BOUNDS starts as the full camera size (extents doubled). Width keeps 85% and height
    /// keeps 70% minus the banner. Example: extents (5, 8) give (10, 16), then x = 8.5 and y = 16 ×
    /// 0.7 − 1 = 10.2 with a banner of 1. The board is then centred with the scale just set,
    /// because -1 makes GetCurrentLevelCenter read the current scale.
    /// </summary>
    private void InitBoard()
    {
        CAMERA_BOUNDS = CommonFunc.CamExtents(tk2dCam.ScreenCamera) * 2f;
        CAMERA_BOUNDS.x *= MAX_BOARD_ZOOM;
        CAMERA_BOUNDS.y = (CAMERA_BOUNDS.y * 0.7f) - bannerHeight;
        
        boardRoot.localScale = GetBoardScale();
        boardRoot.localPosition = GetCurrentLevelCenter(-1f);
        
        bombEffect.Stop();
        timerEffect.Stop();
    }
    
    /// <summary>
    /// Fits the span of unmatched tiles into CAMERA_BOUNDS and takes the smaller of the two axis
    /// ratios, clamped to 0.6–0.85. Example: X 0..10 and Y 0..6 give 11 × 7 units, or 8.25 × 7.28
    /// world units. Against 8.5 × 10.2 that is ratios 1.03 and 1.40, so 1.03 is taken and clamped
    /// to 0.85. Enumerable.Min throws on an empty list, so at least one unmatched tile must remain.
    /// </summary>
    private Vector3 GetBoardScale()
    {
        float boardZoom = 1f;

        List<TileUI> remainTiles = new List<TileUI>();
        foreach (var tile in tiles)
        {
            if (mahjong[tile.X, tile.Y, tile.Z].State == Tile.TileState.MATCHED)
                continue;
            remainTiles.Add(tile);
        }

        float left = remainTiles.Min(t => t.X);
        float right = remainTiles.Max(t => t.X);
        float bottom = remainTiles.Min(t => t.Y);
        float top = remainTiles.Max(t => t.Y);
        float boardWidth = Mathf.Abs(left - right) + 1;
        float boardHeight = Mathf.Abs(bottom - top) + 1;

        BOARD_BOUNDS = new Vector2(TILE_GAP_X * (boardWidth), TILE_GAP_Y * (boardHeight));

        float widthZoom = CAMERA_BOUNDS.x / BOARD_BOUNDS.x;
        float heightZoom = CAMERA_BOUNDS.y / BOARD_BOUNDS.y;

        boardZoom = (widthZoom < heightZoom) ? widthZoom : heightZoom;
        boardZoom = Mathf.Clamp(boardZoom, MIN_BOARD_ZOOM, MAX_BOARD_ZOOM);

        return new Vector3(boardZoom, boardZoom, 1f);
    }

    /// <summary>
    /// Places one pooled view per model tile around the centre of the ground bounding box. Depth is
    /// layer × 3 plus 0.2 per ground x minus 0.2 per ground y, so layer dominates and, within a
    /// layer, tiles further right or lower get larger z. Example: ground (4,2) on layer 1 with
    /// centre (5,3) gives x = −0.75 − 0.15 = −0.9, y = −1.04 + 0.24 = −0.8, and z = 3 + 0.8 − 0.4 =
    /// 3.4, which becomes a local z of −1.4.
    /// </summary>
    private void InitTiles(List<Tile> _tiles)
    {
        Debugger.Assert(_tiles != null);
        // The list is emptied here; returning earlier views to the pool is Reset's job.
        if (tiles.Count != 0) tiles.Clear();

        float left = _tiles.Min(t => t.Ground.x);
        float right = _tiles.Max(t => t.Ground.x);
        float bottom = _tiles.Min(t => t.Ground.y);
        float top = _tiles.Max(t => t.Ground.y);

        float centerX = (left + right) / 2f;
        float centerY = (bottom + top) / 2f;

        for (int i = 0; i < _tiles.Count; i++)
        {
            Tile t = _tiles[i];

            TileUI tileUI = BMPool.GetItem("TileUI", board).GetComponent<TileUI>();
            tileUI.Init(t);
            tileUI.onClickTile += OnClickTile;

            float x = (t.Ground.x - centerX) * TILE_GAP_X + t.LayerIndex * SHADOW_GAP_X;
            float y = (t.Ground.y - centerY) * TILE_GAP_Y + t.LayerIndex * SHADOW_GAP_Y;
            float z = t.LayerIndex * 3 + t.Ground.x * (0.2f) - t.Ground.y * (0.2f);

            Vector3 localPos = new Vector3(x, y, START_Z - z);
            
            // OriginLocalPos keeps the resting spot, because entry and shuffle animations move the
            // transform away from it.
            tileUI.OriginLocalPos = localPos;
            tileUI.transform.localPosition = localPos;

            tileUI.SetMatchable(t.State == Tile.TileState.MATCHABLE);

            tiles.Add(tileUI);
        }
    }

    /// <summary>
    /// Pooled mission items from the last game are released first. A TIME mission uses the fixed
    /// timeMissionItem; other missions get pooled items in one of two slots at x −0.7 and 0.7. With
    /// only one mission, or alongside a time mission, the first slot is centred. Example: [TIME,
    /// GOLD] puts GOLD at x 0, while [GOLD, BABYBIRD] puts them at −0.7 and 0.7. Only two slots
    /// exist, so at most two non-time missions fit.
    /// </summary>
    private void InitMissions(List<Mission> missions)
    {
        if (missionItems.Count > 0)
        {
            foreach(var item in missionItems)
            {
                item.Abandon();
            }
            missionItems.Clear();
        }

        timeMissionRoot.SetActive(false);
        
        Vector3[] positions = new Vector3[2]
        {new Vector3(-0.7f, 0f, -1f), new Vector3(0.7f, 0f, -1f)};

        if (missions.Count == 1 || mahjong.HasMissionType(Mission.MType.TIME))
            positions[0].x = 0f;

        for (int i = 0; i < missions.Count; ++i)
        {
            MissionItem missionItem = null;
            if (missions[i].Type == Mission.MType.TIME)
            {
                timeMissionRoot.SetActive(true);
                missionItem = timeMissionItem;
            }
            else
            {
                missionItem = BMPool.GetItem("MissionItem", missionRoot.transform).GetComponent<MissionItem>();
                // The slot index is the number of non-time items already added, so the time item
                // does not take up a slot.
                missionItem.transform.localPosition = positions[missionItems.Count(m => m.Type != Mission.MType.TIME)];
                missionItem.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
            }
            
            missionItem.Init(missions[i], MissionItem.ItemType.OVERLAY);
            missionItems.Add(missionItem);
        }
    }

    /// <summary>
    /// The star-count handler added here is removed in Reset, so each OnSetup and Reset pair leaves
    /// exactly one subscription.
    /// </summary>
    private void InitOverlay()
    {
        Debugger.Assert(mahjong != null, "UIController.InitOverlay - mahjong is null");

        scoreProgress.Init(mahjong.CurrentLevel.StarScores);
        scoreProgress.onChangeStarCount += OnChangeStarCount;
        scoreText.text = "0";

        UpdatePlayItems();
    }

    /// <summary>
    /// Decides which in-play items the overlay unlocks. Examples: pack 0, level 12 gives NONE. Pack
    /// 0, level 17 gives NORMAL, or TIMER when the level has a time mission. Any other pack follows
    /// the same NORMAL or TIMER rule. A daily game is always NORMAL. It runs again after a tutorial
    /// ends, so items hidden during the tutorial can appear.
    /// </summary>
    private void UpdatePlayItems()
    {
        PlayOverlayHandler.ItemForceUnlockType itemUnlockType = PlayOverlayHandler.ItemForceUnlockType.NONE;
        if (mahjong.CurrentLevel.PackNumber == 0)
        {
            if (mahjong.CurrentLevel.LevelNumber >= 17)
            {
                itemUnlockType = PlayOverlayHandler.ItemForceUnlockType.NORMAL;
                if (mahjong.HasMissionType(Mission.MType.TIME))
                    itemUnlockType = PlayOverlayHandler.ItemForceUnlockType.TIMER;
            }
            else itemUnlockType = PlayOverlayHandler.ItemForceUnlockType.NONE;
        }
        else
        {
            itemUnlockType = PlayOverlayHandler.ItemForceUnlockType.NORMAL;
            if (mahjong.HasMissionType(Mission.MType.TIME))
                itemUnlockType = PlayOverlayHandler.ItemForceUnlockType.TIMER;
        }
		
		if(mahjong.IsDailyGame) 
		{
			itemUnlockType = PlayOverlayHandler.ItemForceUnlockType.NORMAL;
		}

        playOverlay.UpdateItems(itemUnlockType);
    }

    /// <summary>
    /// A tutorial is prepared only for non-daily pack 0 levels that TutorialManager lists as
    /// tutorial levels. Its static events are wired to this controller, and the tutorial blocker
    /// covers the board until the last step.
    /// </summary>
    private void InitTutorial()
    {
        tutorialBlocker.SetActive(false);

        if (mahjong.IsDailyGame)
            return;

        if (mahjong.CurrentLevel.PackNumber == 0)
        {
            int levelNumber = mahjong.CurrentLevel.LevelNumber;
            if (TutorialManager.IsTutorialLevel(levelNumber))
            {
                TutorialManager.onClickTarget += OnClickTutorialMask;
                TutorialManager.onFullfillTarget += OnFullfillTarget;
                TutorialManager.ReadyTutorial(levelNumber, this);
                tutorialBlocker.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Tears down one game so OnSetup can be called again. Tile handlers are removed before the
    /// views go back to the pool, so a reused view cannot call into this controller. Views flagged
    /// IsPrepared are kept out of the pool. Clearing mahjong makes Pause, Resume, Hint, Bomb,
    /// Shuffle and AddExtraTime return early until the next OnSetup.
    /// </summary>
    public void Reset()
    {
        comboTimer.ResetTimer();
        // Quits any tutorial that is ready, waiting or in progress, so its static state does not
        // carry into the next level.
        if (TutorialManager.State == TutorialManager.TutorialState.ONGOING || TutorialManager.State == TutorialManager.TutorialState.WAIT ||
            TutorialManager.State == TutorialManager.TutorialState.READY)
            TutorialManager.QuitTutorial();
        scoreProgress.onChangeStarCount -= OnChangeStarCount;
        scoreProgress.Clear();

        StopTimer();
        // The items' coroutines, started by name, end with the board they work on.
        StopCoroutine("CoBomb");
        StopCoroutine("CoShuffle");
        StopCoroutine("CoSpreadTwoTiles");
        StopCoroutine("CoIncreaseTime");

        foreach (TileUI t in tiles)
        {
            t.onClickTile -= OnClickTile;
            if (!t.IsPrepared) BMPool.Abandon(t.gameObject);
        }
        tiles.Clear();
        selectedTile = null;

        mahjong = null;
    }

    /// <summary>
    /// Freezes the combo timer and the model and stops the warning effect of any time mission;
    /// Resume restarts the first two.
    /// </summary>
    public void Pause()
    {
        if (mahjong == null) return;
        comboTimer.PauseTimer();
        mahjong.PauseGame();

        PauseTimeWarningEffect();
    }

    private void PauseTimeWarningEffect()
    {
        foreach (var item in missionItems)
        {
            if (item.Type == Mission.MType.TIME)
            {
                item.PauseTimeWarningEffect();
            }
        }
    }

    public void Resume()
    {
        if (mahjong == null) return;
        comboTimer.ResumeTimer();
        mahjong.ResumeGame();
    }

    public void ForceGameOver()
    {
        if (mahjong == null) return;
        StopTimer();
        comboTimer.StopTimer();

        mahjong.ForceGameOver();
    }

    #endregion

    #region UICONTROLLER

    /// <summary>
    /// Started by name because Unity's StopCoroutine(string) only stops coroutines that were
    /// started with the string overload, which is how StopTimer ends them.
    /// </summary>
    public void StartTimer()
    {
        StartCoroutine("CoTimer");
        StartCoroutine("CoWaitTimer");
    }

    public void StopTimer()
    {
        StopCoroutine("CoTimer");
        StopCoroutine("CoWaitTimer");
    }

    private void PlayStartAnimation(Action callback = null)
    {
        StartCoroutine(CoStartAnimation(callback));
    }

    /// <summary>
    /// Lifts every unmatched view to y = 20, waits half a second, then drops the views layer by
    /// layer from the bottom, in random order within each layer. IsShuffleOn is held the whole
    /// time, which locks items and freezes the idle counter of CoWaitTimer. If a tutorial is READY
    /// it starts 0.5 s after the drop, before the callback runs.
    /// </summary>
    private IEnumerator CoStartAnimation(Action callback = null)
    {
        isEnterAnimationOn = true;
        int totalLayer = mahjong.CurrentLevel.TopLayerIndex;

        mahjong.IsShuffleOn = true;

        for (int i = totalLayer; i >= 0; --i)
        {
            foreach (TileUI t in tiles)
            {
                if (mahjong[t.X, t.Y, t.Z].State == Tile.TileState.MATCHED)
                    continue;
                Vector3 pos = t.OriginLocalPos;
                pos.y = 20f;
                t.transform.localPosition = pos;
            }
        }

        yield return new WaitForSeconds(0.5f);

        List<TileUI> targetTiles = new List<TileUI>();
        int currentCount = 0;
        int waitAmount = 0;

        for (int i = 0; i <= totalLayer; ++i)
        {
            // Only active views are taken, since views of matched tiles are switched off at the
            // end of their match effect.
            targetTiles = tiles.FindAll(t => t.LayerIndex == i && t.gameObject.activeSelf);

            // Pauses come every waitAmount tiles, and currentCount carries across layers. Example:
            // 30 tiles with TopLayerIndex 2 give waitAmount = 6 + 3 = 9, so a short random pause
            // and the fall sound come at the 10th, 19th and 28th tile.
            waitAmount = (targetTiles.Count / 5) + (totalLayer + 1);

            while (targetTiles.Count > 0)
            {
                TileUI t = targetTiles[UnityEngine.Random.Range(0, targetTiles.Count)];

                if (mahjong[t.X, t.Y, t.Z].State == Tile.TileState.MATCHED)
                {
                    targetTiles.Remove(t);
                    continue;
                }

                t.PlayEnterAnim();

                if (currentCount == waitAmount)
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.05f));
                    BMSoundHelper.Play("tile_fall");
                    currentCount = 0;
                }

                targetTiles.Remove(t);
                ++currentCount;
            }
        }
        mahjong.IsShuffleOn = false;

        isEnterAnimationOn = false;

        if (TutorialManager.State == TutorialManager.TutorialState.READY)
        {
            yield return new WaitForSeconds(0.5f);
            TutorialManager.StartTutorial();
        }

        if (callback != null) callback();
    }

    /// <summary>
    /// Slides unmatched views in from the sides instead of from above. It waits half a second, then
    /// settles them one layer at a time with 0.2 s between layers, and starts the timers itself at
    /// the end.
    /// </summary>
    private IEnumerator CoStartAnimation2()
    {
        int totalLayer = mahjong.CurrentLevel.TopLayerIndex;

        // The middle column uses model X, so it can be compared with tile.Pos.x in
        // GetStartAnimPos.
        int minX = tiles.Min(t => t.X);
        int maxX = tiles.Max(t => t.X);
        int centerX = (minX + maxX) / 2;

        List<TileUI> shuffleTiles = new List<TileUI>();

        mahjong.IsShuffleOn = true;

        if (mahjong.IsHintOn)
            HintOff();

        for (int i = totalLayer; i >= 0; --i)
        {
            foreach (TileUI t in tiles)
            {
                if (mahjong[t.X, t.Y, t.Z].State == Tile.TileState.MATCHED)
                    continue;

                t.transform.localPosition = GetStartAnimPos(t, centerX);
            }
        }

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < totalLayer; ++i)
        {
            shuffleTiles = tiles.FindAll(t => t.LayerIndex == i && t.gameObject.activeSelf);
            foreach (TileUI t in shuffleTiles)
            {
                if (mahjong[t.X, t.Y, t.Z].State == Tile.TileState.MATCHED)
                    continue;

                t.PlayShuffleEndAnim();
            }
            if (shuffleTiles.Count > 0)
                BMSoundHelper.Play("item_shuffle");
            yield return new WaitForSeconds(0.2f);
        }

        mahjong.IsShuffleOn = false;
        StartTimer();
    }

    /// <summary>
    /// Places a tile 15 units out on the side of the middle column it belongs to, keeping its
    /// resting y. A tile on the middle column picks a side by layer parity. Example: with centre 5,
    /// x 3 goes to −15, x 7 to +15, x 5 on layer 2 to −15, and x 5 on layer 1 to +15.
    /// </summary>
    private Vector3 GetStartAnimPos(TileUI tile, int center)
    {
        Vector3 pos = tile.Pos;

        float distance = 15f;
        Vector3 result = Vector3.zero;
        if (pos.x < center)
        {
            result.x = -distance;
        }
        else if (pos.x > center)
        {
            result.x = distance;
        }
        else
        {
            result.x = (tile.LayerIndex % 2 == 0) ? -distance : distance;
        }
        result.y = tile.OriginLocalPos.y;

        return result;
    }

    /// <summary>
    /// Ticks every 0.1 s but counts only while the game is in PLAY and has a time mission. Every
    /// tenth counted tick adds 1 to the TIME mission, so about one unit per second. While
    /// onPauseTime is set, ticks are skipped without resetting elapsedCount. The failure check runs
    /// on every counted tick.
    /// </summary>
    private IEnumerator CoTimer()
    {
        int elapsedCount = 0;

        // A fresh start clears the time pause, except during a running tutorial, which keeps its
        // own pause.
        if (TutorialManager.State != TutorialManager.TutorialState.ONGOING) onPauseTime = false;

        while (true)
        {
            if (mahjong != null && mahjong.State == Mahjong.GameState.PLAY &&
                mahjong.HasMissionType(Mission.MType.TIME))
            {
                if (onPauseTime)
                {
                    yield return new WaitForSeconds(0.1f);
                    continue;
                }

                elapsedCount++;

                if (elapsedCount == 10)
                {
                    mahjong.UpdateMission(Mission.MType.TIME, 1);
                    elapsedCount = 0;
                }

                if (mahjong.IsTimeMissionFailed())
                {
                    mahjong.TimeOver();
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Runs every frame. A key or mouse press resets the idle time and hides the character. While
    /// IsShuffleOn is set the idle time is frozen, not reset. Past 8.5 s the character is shown
    /// once, and the static event may fire, until the next press.
    /// </summary>
    private IEnumerator CoWaitTimer()
    {
        float noInputTime = 0f;
        while (true)
        {
            if (Input.anyKeyDown)
            {
                noInputTime = 0f;
                if (onShowRolly)
                {
                    onShowRolly = false;
                    HideRolly();
                }
            }
            else
            {
                if (mahjong.IsShuffleOn)
                {
                    yield return null;
                    continue;
                }

                noInputTime += Time.deltaTime;

                if (!onShowRolly && noInputTime > 8.5f)
                {
                    if(PlayerPrefs.GetInt("Q_NoInputAchievement",0) == 0 && onNoInputOverEightSeconds != null)
                    {
                        onNoInputOverEightSeconds();
                    }

                    onShowRolly = true;
                    ShowRolly();
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Brings the character's animator back to its default pose and hides it upright, ready for the
    /// first ShowRolly.
    /// </summary>
    private void InitRolly()
    {
        rolly.gameObject.GetComponent<Rolly>().Init();
        rolly.Rebind();
        rollyRoot.SetActive(false);
        rollyRoot.transform.localRotation = Quaternion.Euler(0, 0, 0);

    }
    
    /// <summary>
    /// Skipped for the "B" and "C" postfixes. Running tweens on the root are completed first so a
    /// show and a hide never fight. The root is switched on at tween start and swings to −30° over
    /// 0.3 s.
    /// </summary>
    private void ShowRolly()
    {
        if (DataContainer<Root>.GetPostfix() == "B" || DataContainer<Root>.GetPostfix() == "C") return;

        HOTween.Complete(rollyRoot.transform);
        
        TweenParms parms = new TweenParms();
        parms.OnStart(() =>
        {
            rollyRoot.SetActive(true);
            rolly.transform.localScale = new Vector3(1f, 1f, 1f);
            rollyRoot.transform.localRotation = Quaternion.Euler(0, 0, 0);
        });

        Quaternion rot = Quaternion.Euler(0f, 0f, -30f);
        parms.Prop("localRotation", rot);

        HOTween.To(rollyRoot.transform, 0.3f, parms);
    }

    /// <summary>
    /// Swings back to 0° over 0.3 s, then hides the root and rebinds the animator so the next show
    /// starts from a fresh pose.
    /// </summary>
    private void HideRolly()
    {
        if (DataContainer<Root>.GetPostfix() == "B" || DataContainer<Root>.GetPostfix() == "C") return;

        HOTween.Complete(rollyRoot.transform);

        TweenParms parms = new TweenParms();
        parms.OnComplete(() =>
        {
            rollyRoot.SetActive(false);
            rolly.transform.localScale = new Vector3(1f, 1f, 1f);
            rollyRoot.transform.localRotation = Quaternion.Euler(0, 0, 0);
            rolly.Rebind();
        });

        Quaternion rot = Quaternion.Euler(0f, 0f, 0f);
        parms.Prop("localRotation", rot);

        HOTween.To(rollyRoot.transform, 0.3f, parms);
    }

    #endregion

    #region USE_ITEMS

    /// <summary>
    /// Refused while paused, during a bomb, a shuffle or the entry animation, and when a hint is
    /// already showing the only matchable pair. Otherwise any old hint and the current selection
    /// are cleared before the model picks a pair and reports it through OnUseHint. Only a purchase
    /// made during play counts towards HintUsed.
    /// </summary>
    public void Hint(bool purchaseOnPlay = false)
    {
        if (mahjong == null) return;
        if (mahjong.State == Mahjong.GameState.PAUSE) return;
        if (mahjong.IsHintOn && mahjong.GetMatchablePairCount() == 1) return;
        if (mahjong.IsShuffleOn) return;
        if (mahjong.IsBombOn) return;
        if (isEnterAnimationOn) return;
        if (mahjong.IsHintOn) HintOff();

        if (selectedTile != null)
        {
            selectedTile.Unselect();
            selectedTile = null;
        }

        if (purchaseOnPlay)
        {
            mahjong.HintUsed++;
        }

        mahjong.Hint();
    }

    /// <summary>
    /// Stops the hint animation on every view that has one and clears the model flag, so a new hint
    /// or a match starts clean.
    /// </summary>
    private void HintOff()
    {
        foreach (TileUI t in tiles)
        {
            if (t.IsHintOn) t.StopHintAnim();
        }
        mahjong.IsHintOn = false;
    }

    /// <summary>
    /// Adds 30 units of time through CoIncreaseTime. It is started by name so Reset can stop it.
    /// </summary>
    public void AddExtraTime(bool purchaseOnPlay = false)
    {
        if (mahjong == null) return;

        int timeAdded = 30;

        if (purchaseOnPlay)
        {
            mahjong.TimerUsed++;
        }

        StartCoroutine("CoIncreaseTime", timeAdded);
        timerEffect.Play();
    }

    /// <summary>
    /// Re-fits the board to the tiles still in play, tweening position and scale together over
    /// CAMERA_ZOOM_TIME. It does nothing while a zoom runs, when no pair can be matched, or when
    /// the new scale equals the current one exactly. The target centre is computed with the new
    /// scale, not the current one.
    /// </summary>
    public void Zoom()
    {
        if (isOnZooming) return;

        if (mahjong.GetMatchablePairCount() <= 0) return;

        Vector3 currentLevelScale = GetBoardScale();
        Vector3 currentLevelCenter = GetCurrentLevelCenter(currentLevelScale.x);

        if (boardRoot.transform.localScale.x == currentLevelScale.x) return;

        isOnZooming = true;

        HOTween.Complete(boardRoot.transform);
        SequenceParms parms = new SequenceParms();
        parms.OnComplete(() =>
        {
            isOnZooming = false;
        });

        Sequence seq = new Sequence(parms);

        seq.Insert(0f, HOTween.To(boardRoot.transform, AnimationTime.CAMERA_ZOOM_TIME, new TweenParms().Prop("localPosition", currentLevelCenter)));
        seq.Insert(0f, HOTween.To(boardRoot.transform, AnimationTime.CAMERA_ZOOM_TIME, new TweenParms().Prop("localScale", currentLevelScale)));
        seq.Play();
    }

    public void PauseTime()
    {
        onPauseTime = true;
    }

    public void ResumeTime()
    {
        onPauseTime = false;
    }

    /// <summary>
    /// Adds time in steps of 5 every 0.1 s, so 30 takes six steps and about 0.6 s. The clock is
    /// held meanwhile. Because the loop checks before each step, an amount that is not a multiple
    /// of 5 rounds up; for example 32 adds 35.
    /// </summary>
    private IEnumerator CoIncreaseTime(int amount)
    {
        int added = 0;

        onPauseTime = true;
        
        while (added < amount)
        {
            mahjong.AddExtraTime(5);
            added += 5;
            yield return new WaitForSeconds(0.1f);
        }

        onPauseTime = false;
    }

    /// <summary>
    /// Unlike Hint and Shuffle, which refuse only a paused game, Bomb needs the game to be exactly
    /// in PLAY. IsBombOn is set before the coroutine starts, so the guards of Hint, Shuffle and
    /// Bomb block any other item during the first frame.
    /// </summary>
    public void Bomb(bool purchaseOnPlay = false)
    {
        if (mahjong == null) return;
        if (mahjong.State != Mahjong.GameState.PLAY) return;
        if (mahjong.IsShuffleOn) return;
        if (mahjong.IsBombOn) return;
        if (isEnterAnimationOn) return;

        if (selectedTile != null)
        {
            selectedTile.Unselect();
            selectedTile = null;
        }

        if (mahjong.IsHintOn) HintOff();

        mahjong.IsBombOn = true;

        StartCoroutine("CoBomb", purchaseOnPlay);
    }

    /// <summary>
    /// Removes up to BOMB_MATCH_COUNT pairs, 0.3 s apart. It takes a matchable pair when one exists
    /// and a random pair otherwise. Both views are marked matchable before the model removes them,
    /// so the match effect plays on a lit tile. When the loop finishes, it waits for all match
    /// animations before clearing IsBombOn and asking the model to check the game state.
    /// </summary>
    private IEnumerator CoBomb(bool purchaseOnPlay)
    {
        bombEffect.Play();

        int matched = 0;

        if(purchaseOnPlay)
        {
            mahjong.BombUsed++;
        }

        Tile[] pair = new Tile[2];

        do
        {
            // Stops early once the board or the target missions of a gold or baby bird level are
            // cleared, and lets Mahjong settle the result.
            if (mahjong.IsAllTileMatched() ||
                ((mahjong.HasMissionType(Mission.MType.GOLD) || mahjong.HasMissionType(Mission.MType.BABYBIRD)) &&
                mahjong.IsAllTargetMissionCleared()))
            {
                mahjong.IsBombOn = false;
                mahjong.CheckGameState();
                yield break;
            }

            if (mahjong.GetMatchablePairCount() > 0)
            {
                pair = mahjong.GetMatchablePair();
            }
            else
            {
                pair = mahjong.GetRandomPair();
            }

            // Views are keyed by (ground x, ground y, layer), the same triple GetTileByPos
            // compares against TileUI.Pos.
            Vector3 tu1Pos = new Vector3(pair[0].Ground.x, pair[0].Ground.y, pair[0].LayerIndex);
            Vector3 tu2Pos = new Vector3(pair[1].Ground.x, pair[1].Ground.y, pair[1].LayerIndex);

            GetTileByPos(tu1Pos).SetMatchable(true);
            GetTileByPos(tu2Pos).SetMatchable(true);

            mahjong.Bomb(pair[0], pair[1]);
            ++matched;

            yield return new WaitForSeconds(0.3f);

            // Leaving PLAY stops the effect. A pause is waited out in 0.1 s steps.
            if (mahjong.State != Mahjong.GameState.PLAY)
            {
                bombEffect.Stop();
                while (mahjong.State == Mahjong.GameState.PAUSE)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                // A game that ended during the bomb ends the bomb too.
                if (mahjong.State != Mahjong.GameState.PLAY)
                {
                    mahjong.IsBombOn = false;
                    yield break;
                }
            }
        }
        while (matched < BOMB_MATCH_COUNT);
        bombEffect.Stop();

        while (tileOnAnimation > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }

        mahjong.IsBombOn = false;
        mahjong.CheckGameState();
    }

    private const float BOMB_MATCH_COUNT = 3;

    /// <summary>
    /// A STUCK board gets the two-tile spread; any other state gets a full shuffle. The sound plays
    /// in both cases. Only a purchase made during play counts towards ShuffleUsed.
    /// </summary>
    public void Shuffle(bool purchaseOnPlay = false)
    {
        if (mahjong == null) return;
        if (mahjong.State == Mahjong.GameState.PAUSE) return;
        if (mahjong.IsShuffleOn) return;
        if (mahjong.IsBombOn) return;
        if (isEnterAnimationOn) return;

        if (purchaseOnPlay)
        {
            mahjong.ShuffleUsed++;
        }

        BMSoundHelper.Play("item_shuffle");
        
        if (mahjong != null && mahjong.State == Mahjong.GameState.STUCK)
        {
            StartCoroutine("CoSpreadTwoTiles");
        }
        else
        {
            StartCoroutine("CoShuffle");
        }
    }
    
    /// <summary>
    /// Expects exactly two unmatched tiles. Each one is force-matched in the model, and its image
    /// moves to a model tile on layer 0 at ground (offset, 0), which is created and added if none
    /// is there. The view is then bound to the new tile. Offsets 0 and 2 send the views to x 0 and
    /// 1.5, with z 0 and −0.2, laying the pair side by side.
    /// </summary>
    private IEnumerator CoSpreadTwoTiles()
    {
        List<TileUI> shuffleTiles = new List<TileUI>();

        mahjong.IsShuffleOn = true;

        if (mahjong.IsHintOn) HintOff();

        comboTimer.PauseTimer();

        shuffleTiles = tiles.FindAll(t => mahjong[t.X, t.Y, t.Z].State != Tile.TileState.MATCHED);

        Debugger.Assert(shuffleTiles.Count == 2, "UIController.SpreadTwoTiles - tile count is not 2");

        foreach (TileUI t in shuffleTiles)
        {
            t.PlayShuffleStartAnim();
        }

        yield return new WaitForSeconds(0.1f);

        int offset = 0;

        foreach (TileUI t in shuffleTiles)
        {
            Tile oldTile = mahjong[t.X, t.Y, t.Z];
            int imgIndex = oldTile.ImageIndex;
            oldTile.ForceMatched();

            Tile newTile = mahjong[offset, 0, 0];
            if (newTile == null)
            {
                newTile = new Tile();
                mahjong.GetLayer(0).Tiles.Add(newTile);
            }

            newTile.Init(imgIndex, new Point(offset, 0), 0, mahjong);
            newTile.SetMatchable(true);
            t.Init(newTile);

            Vector3 targetPos = Vector3.zero;
            targetPos.x = offset * TILE_GAP_X;
            targetPos.z = -0.1f * offset;

            t.PlaySpreadAnim(targetPos);
            offset += 2;
        }

        yield return new WaitForSeconds(0.5f);

        mahjong.IsShuffleOn = false;

        comboTimer.ResumeTimer();
    }
    /// <summary>
    /// First lifts views from the top layer down, then shows the shuffling popup. It waits (layers
    /// + 1) × 0.4 s, for example 1.6 s for TopLayerIndex 3, and then waits while any popup is
    /// showing. After the model shuffles, which changes faces through OnShuffle, the views settle
    /// from the bottom layer up. The combo timer is paused for the whole run, and the pause counter
    /// carries across both passes.
    /// </summary>
    private IEnumerator CoShuffle()
    {
        int totalLayer = mahjong.CurrentLevel.TopLayerIndex;

        List<TileUI> shuffleTiles = new List<TileUI>();

        mahjong.IsShuffleOn = true;

        if (mahjong.IsHintOn) HintOff();

        comboTimer.PauseTimer();

        int currentCount = 0;
        int waitAmount = 0;

        for (int layer = totalLayer; layer >= 0; --layer)
        {
            foreach (TileUI t in tiles)
            {
                if (t.LayerIndex == layer &&  mahjong[t.X,t.Y,t.Z].State != Tile.TileState.MATCHED)
                {
                    shuffleTiles.Add(t);
                }
            }

            if (shuffleTiles.Count == 0)
                continue;

            waitAmount = (shuffleTiles.Count / 5) + (totalLayer + 1);

            while (shuffleTiles.Count > 0)
            {
                TileUI t = shuffleTiles[UnityEngine.Random.Range(0, shuffleTiles.Count)];
                if (mahjong[t.X, t.Y, t.Z].State == Tile.TileState.MATCHED)
                    continue;
                t.PlayShuffleStartAnim();

                if (currentCount == waitAmount)
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.05f));
                    currentCount = 0;
                }

                shuffleTiles.Remove(t);
                ++currentCount;
            }
        }

        // The popup is shown only if it is not open already.
        if (!Scene.IsPopupOpen("ShufflingPopup"))
        {
            Scene.ShowPopup("ShufflingPopup");
        }

        yield return new WaitForSeconds((totalLayer+1) * 0.4f);

        while (Scene.IsPopupShowing)
            yield return null;

        Scene.ClosePopup("ShufflingPopup");

        mahjong.Shuffle();

        for (int layer = 0; layer <= totalLayer; ++layer)
        {
            foreach (TileUI t in tiles)
            {
                if (t.LayerIndex == layer && mahjong[t.X, t.Y, t.Z].State != Tile.TileState.MATCHED)
                {
                    shuffleTiles.Add(t);
                }
            }

            if (shuffleTiles.Count == 0)
                continue;

            waitAmount = (shuffleTiles.Count / 5) + (totalLayer + 1);

            while (shuffleTiles.Count > 0)
            {
                TileUI t = shuffleTiles[UnityEngine.Random.Range(0, shuffleTiles.Count)];
                if (mahjong[t.X, t.Y, t.Z].State == Tile.TileState.MATCHED)
                    continue;

                t.PlayShuffleEndAnim();

                if (currentCount == waitAmount)
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.05f));
                    BMSoundHelper.Play("tile_fall");
                    currentCount = 0;
                }

                shuffleTiles.Remove(t);
                ++currentCount;
            }
        }

        mahjong.IsShuffleOn = false;

        comboTimer.ResumeTimer();
    }

    #endregion

    #region EVENT_HANDLER

    /// <summary>
    /// Order matters. A paused game ignores taps. A tap on an unmatchable tile still plays the
    /// shake feedback, even during shuffles, and then returns. A first tap selects. Tapping the
    /// selected tile again deselects it. A second tile either matches, through TileUtil's pairing
    /// rule, or becomes the new selection. A running non-item tutorial is told which position was
    /// tapped, but only on paths that reach the end.
    /// </summary>
    private void OnClickTile(TileUI tile)
    {
        Debugger.Assert(tile != null);
        Debugger.Assert(mahjong != null);

        if (mahjong.State == Mahjong.GameState.PAUSE) return;

        if (mahjong[tile.X, tile.Y, tile.Z].State == Tile.TileState.UNMATCHABLE)
        {
            PlayUnSelectableTiles(tile);
            return;
        }

        if (mahjong.IsShuffleOn) return;
        if (isEnterAnimationOn) return;

        if (selectedTile == null)
        {
            selectedTile = tile;
            tile.Select();
        }
        else
        {
            if (selectedTile == tile)
            {
                // A memorial tile that is not flipped stays selected when tapped again.
                if (!selectedTile.IsFlip && selectedTile.IsMemorialTile)
                    return;

                if (selectedTile.IsHintOn)
                    HintOff();
                
                selectedTile = null;
                tile.Unselect();
            }
            else
            {
                Tile target = mahjong[selectedTile.X, selectedTile.Y, selectedTile.Z];
                Tile enter = mahjong[tile.X, tile.Y, tile.Z];

                if(TileUtil.IsTwoTileMatchable(target,enter))
                {
                    if (target.Type == Tile.TileType.GOLD)
                        BMSoundHelper.Play("goldtile_match");
                    else
                        BMSoundHelper.Play("tile_combo1");

                    HintOff();

                    // Called on the tapped tile before Match, so it runs ahead of the match
                    // animation that Match starts.
                    tile.SelectMemorialTile(null);

                    mahjong.Match(target, enter);
                    selectedTile.Unselect();
                    selectedTile = null;
                }
                else
                {
                    // A failed pair moves the selection to the new tile, and FlippedTileToMemory
                    // then turns other flipped memorial tiles back.
                    selectedTile.Unselect();
                    selectedTile = tile;
                    tile.Select();

                    FlippedTileToMemory(tile);
                }
            }
        }

        if (TutorialManager.State == TutorialManager.TutorialState.ONGOING &&
            !TutorialManager.IsItemTutorial())
            TutorialManager.SetTargetSelect(tile.Pos);
    }

    /// <summary>
    /// Builds the set of tiles to shake when an unmatchable tile is tapped. The set is the tile
    /// itself, at most one unmatched neighbour on each side, and the unmatched tiles on the next
    /// layer that cover any of its bounds.
    /// </summary>
    private void PlayUnSelectableTiles(TileUI tile)
    {
        Vector3 target = tile.Pos;

        // Neighbours sit two ground units away. On each side, the row above is checked first, then
        // the row below, then the same row, and the first unmatched tile found wins.
        Vector3 left = new Vector3(target.x - 2, target.y, target.z);
        Vector3 right = new Vector3(target.x + 2, target.y, target.z);

        Vector3[] adjs = new Vector3[2]
            {
                left,
                right
            };

        Vector3[] areas = new Vector3[3]
            {
                Vector3.up,
                -Vector3.up,
                Vector3.zero
            };

        List<TileUI> playSet = new List<TileUI>();

        playSet.Add(tile);

        // Example: a tap at (6,4,1) tries (4,5,1), (4,3,1) and (4,4,1) on the left, then the same
        // rows at x 8 on the right. Negative coordinates are clamped to 0, so near the edge a
        // lookup may land on another tile's cell.
        foreach (Vector3 adj in adjs)
        {
            foreach (Vector3 area in areas)
            {
                Vector3 pos = adj + area;
                if (pos.x < 0) pos.x = 0f;
                if (pos.y < 0) pos.y = 0f;
                if (pos.z < 0) pos.z = 0f;

                Tile adjTile = mahjong[(int)pos.x, (int)pos.y, (int)pos.z];
                if (adjTile == null)
                    continue;
                if (adjTile.State == Tile.TileState.MATCHED)
                    continue;

                TileUI adjTileUI = GetTileByPos(pos);
                if (adjTileUI != null) playSet.Add(adjTileUI);
                break;
            }
        }

        // The covering search runs only below the top layer, since nothing can lie above the top
        // one.
        if (target.z < mahjong.CurrentLevel.TopLayerIndex)
        {
            Tile self = mahjong[(int)target.x, (int)target.y, (int)target.z];

            List<Tile> coveredTiles = new List<Tile>();

            foreach (Point bound in self.Bounds)
            {
                Tile ct = mahjong.Tiles.Find(t => t.LayerIndex == self.LayerIndex + 1 && t.ContainPoint(bound));
                if (ct != null && ct.State != Tile.TileState.MATCHED)
                {
                    TileUI tu = GetTileByPos(new Vector3(ct.Ground.x, ct.Ground.y, ct.LayerIndex));
                    if (tu != null && playSet.Contains(tu) == false)
                        playSet.Add(tu);
                }
            }
        }

        BMSoundHelper.Play("tile_cannot");
        foreach (TileUI pt in playSet)
        {
            pt.PlayNotSelectable(0.39f, 18f);
        }
    }
    /// <summary>
    /// After a wrong second pick, every other flipped, unmatched tile that the model marks as
    /// memorial plays its flip back.
    /// </summary>
    private void FlippedTileToMemory(TileUI _select)
    {
        foreach (var tileUI in tiles)
        {
            if (tileUI == _select) continue;
            if (tileUI.IsFlip == false) continue;

            Tile modelData = mahjong[tileUI.X, tileUI.Y, tileUI.Z];

            if (modelData.State == Tile.TileState.MATCHED) continue;

            if (modelData.IsMemorialTile == true)
            {
                tileUI.PlayFlipToMemorialTile();
            }
        }
    }
    #endregion

    #region MAHJONG_CALLBACK

    /// <summary>
    /// Missing views are skipped; the hint flag is set either way, so HintOff will clear it.
    /// </summary>
    public void OnUseHint(Vector3 tilePos, Vector3 tile2Pos)
    {
        mahjong.IsHintOn = true;
        TileUI t1 = GetTileByPos(tilePos);
        TileUI t2 = GetTileByPos(tile2Pos);

        if (t1 != null) t1.PlayHintAnim();
        if (t2 != null) t2.PlayHintAnim();
    }

    /// <summary>
    /// Gives the view at the shuffled position its new face. The view must exist, since the result
    /// is used without a check.
    /// </summary>
    public void OnShuffle(Vector3 tilePos, int imgIndex)
    {
        TileUI t = GetTileByPos(tilePos);
        t.UpdateImage(imgIndex);
    }

    /// <summary>
    /// The match animation runs in a coroutine so the model's call returns at once.
    /// </summary>
    public void OnMatchTile(Vector3 tilePos, Vector3 tile2Pos, Tile.TileType type)
    {
        StartCoroutine(CoMatchedTile(tilePos,tile2Pos,type));
    }

    /// <summary>
    /// Raises tileOnAnimation for its whole run and turns off both colliders so the tiles cannot be
    /// tapped again. It waits 0.3 s more when the second tile is a memorial tile. Score is granted
    /// after the bump. Example: gold earns 500, a baby bird earns 0, and any other tile earns 10 ×
    /// ComboMultiplier, so 30 at ×3.
    /// </summary>
    private IEnumerator CoMatchedTile(Vector3 tilePos, Vector3 tile2Pos, Tile.TileType type)
    {
        TileUI tile1 = GetTileByPos(tilePos);
        TileUI tile2 = GetTileByPos(tile2Pos);

        Debugger.Assert(tile1 != null);
        Debugger.Assert(tile2 != null);

        ++tileOnAnimation;

        int earnedScore = 0;

        tile1.DisableCollider();
        tile2.DisableCollider();

        if(tile2.IsMemorialTile)
        {
            yield return new WaitForSeconds(0.3f);
        }
        
        Sequence matchSeq = PlayMatchEffect(tile1, tile2, type == Tile.TileType.GOLD);

        matchSeq.Play();
        comboTimer.IncreaseComboTime();
        yield return new WaitForSeconds(AnimationTime.TILE_BUMP_TIME);
        BMSoundHelper.Play("tile_bump");

        if (type == Tile.TileType.GOLD)
            earnedScore = 500;
        else if (type != Tile.TileType.GOLD && type != Tile.TileType.BABYBIRD)
            earnedScore = 10 * comboTimer.ComboMultiplier;
        
        PlayMatchScoreBox(tile1, tile2, earnedScore);
        mahjong.UpdateScore(earnedScore);

        // The empty branch keeps auto-zoom off while a tutorial is running or waiting.
        if (TutorialManager.State == TutorialManager.TutorialState.ONGOING ||
            TutorialManager.State == TutorialManager.TutorialState.WAIT)
        {
        }
        else if (DataContainer<Root>.Data.gameData.record.setting.isAutoZoomOn)
        {
            Zoom();
        }

        yield return new WaitForSeconds(AnimationTime.BUMP_WAIT_TIME);

        tile1.SwitchMatchEffect(true);
        tile2.SwitchMatchEffect(true);

        yield return new WaitForSeconds(AnimationTime.TILE_MOVE_TIME + 0.05f);

        tile1.SwitchMatchEffect(false);
        tile2.SwitchMatchEffect(false);

        --tileOnAnimation;
    }

    /// <summary>
    /// The score box appears halfway between the two tiles, 0.2 higher and 20.1 nearer in z, so it
    /// draws in front of them.
    /// </summary>
    private void PlayMatchScoreBox(TileUI tile1, TileUI tile2, int score)
    {
        Vector3 pos1 = tile1.transform.localPosition;
        Vector3 pos2 = tile2.transform.localPosition;
        Vector3 targetPos = Vector3.Lerp(pos1, pos2, 0.5f);
        targetPos.y += 0.2f;
        targetPos.z -= 20.1f;

        ScoreBox box = BMPool.GetItem("ScoreBox", boardRoot).GetComponent<ScoreBox>();
        box.Init(score, targetPos);
        box.Play();
    }

    /// <summary>
    /// Ignores the amount and shows the model's running total. With format "n0", 12345 shows as
    /// "12,345" under a culture that groups by commas.
    /// </summary>
    public void OnUpdateScore(int amount)
    {
        scoreProgress.SetScoreProgress(mahjong.Score);
        
        scoreText.text = string.Format("{0:n0}", mahjong.Score);
    }

    private void PlayMatchParticle(Vector3 position, bool isGoldTile)
    {
        ParticleSystem particle = null;

        if (isGoldTile)
        {
            particle = BMPool.GetItem("GoldMatch", board).GetComponent<ParticleSystem>();
        }
        else
        {
            particle = BMPool.GetItem("BlockMatch", board).GetComponent<ParticleSystem>();
        }

        particle.transform.position = position;
        particle.Play();
    }

    /// <summary>
    /// Both tiles swing out on curved paths and meet at their midpoint at z −30, in front of the
    /// board. The particle position is mapped from board-local space to world space, then to screen
    /// space, then into the overlay's space. Both tweens use the first path's length as their time
    /// scale. After the bump and BUMP_WAIT_TIME, both shrink to zero over 0.17 s and are switched
    /// off when the sequence completes. The caller plays the sequence.
    /// </summary>
    private Sequence PlayMatchEffect(TileUI tile1, TileUI tile2, bool isGoldTile)
    {
        Vector3 pos1 = tile1.transform.localPosition;
        Vector3 pos2 = tile2.transform.localPosition;

        Vector3 centerPos = Vector3.Lerp(pos1, pos2, 0.5f);
        centerPos.z = -30f;

        Vector3[] path1 = GetMatchPath(pos1, centerPos);
        Vector3[] path2 = GetMatchPath(pos2, centerPos);

        float length = GetPathLength(path1);

        Vector3 particlePos = boardRoot.TransformPoint(centerPos);
        particlePos = tk2dCam.ScreenCamera.WorldToScreenPoint(particlePos);

        particlePos = playOverlay.GetPlayOverlayPosition(particlePos);

        SequenceParms parms = new SequenceParms();
        parms.OnComplete(() =>
        {
            tile1.gameObject.SetActive(false);
            tile2.gameObject.SetActive(false);
        });

        Sequence seq = new Sequence(parms);

        TweenParms parms1 = new TweenParms()
                                    .Prop("localPosition", new PlugVector3Path(path1, PathType.Curved))
                                    .Ease(EaseType.EaseInQuad)
                                    .TimeScale(length);

        TweenParms parms2 = new TweenParms()
                                    .Prop("localPosition", new PlugVector3Path(path2, PathType.Curved))
                                    .Ease(EaseType.EaseInQuad)
                                    .TimeScale(length);

        seq.Insert(0f, HOTween.To(tile1.transform, AnimationTime.TILE_BUMP_TIME, parms1));
        seq.Insert(0f, HOTween.To(tile2.transform, AnimationTime.TILE_BUMP_TIME, parms2));
        seq.InsertCallback(AnimationTime.TILE_BUMP_TIME, () =>
        {
            PlayMatchParticle(particlePos, isGoldTile);
        });

        seq.AppendInterval(AnimationTime.BUMP_WAIT_TIME);

        float duration = seq.fullDuration;

        seq.Insert(duration, HOTween.To(tile1.transform, 0.17f, new TweenParms().Prop("localScale", Vector3.zero)));
        seq.Insert(duration, HOTween.To(tile2.transform, 0.17f, new TweenParms().Prop("localScale", Vector3.zero)));
        return seq;
    }

    /// <summary>
    /// Returns two path points. The first swings three gaps (2.25) to the far side of the tile at
    /// mid height. The second stops one gap short of the centre, so the two tiles meet side by
    /// side. The tile coming from the left sits 0.1 further back in z. Example: start (−3,0) and
    /// centre (0,1,−30) give (−5.25, 0.5, −30), then (−0.75, 1, −29.9). On a shared column, the
    /// upper tile takes the left side.
    /// </summary>
    private Vector3[] GetMatchPath(Vector3 start, Vector3 center)
    {
        Vector3[] path = new Vector3[2];

        float xOffset = TILE_GAP_X * 3f;

        float valueX = 0f;

        if(center.x > start.x)
        {
            valueX = start.x - xOffset;
        }
        else if (center.x < start.x)
        {
            valueX = start.x + xOffset;
        }
        else
        {
            valueX = (start.y > center.y) ? start.x - xOffset : start.x + xOffset;
        }

        path[0] = new Vector3(valueX, (center.y + start.y) / 2f, center.z);

        if (center.x > start.x)
        {
            center.x = center.x - TILE_GAP_X;
            center.z = center.z + 0.1f;
        }
        else if(center.x < start.x)
        {
            center.x = center.x + TILE_GAP_X;
        }
        else
        {
            center.x = (start.y > center.y) ? center.x - TILE_GAP_X : center.x + TILE_GAP_X;
            center.z = (start.y > center.y) ? center.z + 0.1f : center.z;
        }

        path[1] = center;

        return path;
    }

    /// <summary>
    /// Sums the straight segments between points; a two-point path is just their distance.
    /// </summary>
    private float GetPathLength(Vector3[] path)
    {
        float length = 0f;
        for (int i = 0; i < path.Length - 1; ++i)
        {
            length += Vector3.Distance(path[i], path[i + 1]);
        }
        return length;
    }

    /// <summary>
    /// Missing views are skipped without error.
    /// </summary>
    public void OnChangeTileState(Vector3 tilePos, bool isMatchable)
    {
        TileUI tileUI = GetTileByPos(tilePos);

        if (tileUI != null)
            tileUI.SetMatchable(isMatchable);
    }

    /// <summary>
    /// A freed baby bird earns 100 points and one mission step. The animation counter drops when
    /// the bird animation calls back, so game-over and tutorial steps wait for it.
    /// </summary>
    public void OnUpdateBabyBirdMission(Vector3 tilePos)
    {
        TileUI target = GetTileByPos(tilePos);

        ++tileOnAnimation;

        mahjong.UpdateScore(100);
        mahjong.UpdateMission(Mission.MType.BABYBIRD, 1);

        BMSoundHelper.Play("babybird_get");

        if (target != null)
        {
            target.PlayBabyBird(() =>
            {
                --tileOnAnimation;
            });
        }
    }

    public void OnChangeStarCount(int starCount)
    {
        Debugger.Assert(mahjong != null, "UIController.OnChangeStarCount - mahjong is null");
        mahjong.CurrentLevel.StarCount = starCount;
    }

    public void OnGameOver(Mahjong.GameState state)
    {
        comboTimer.StopTimer();
        PauseTimeWarningEffect();
        StartCoroutine(CoWaitForGameOver(state));
    }

    /// <summary>
    /// The blocker covers the board while match animations finish; a TIMEOVER skips that wait. If
    /// every tile is matched, the game ends at once. A WIN with tiles left clears them for bonus
    /// points first. Any other state is reported as it is. An active tutorial in WAIT is ended on
    /// both winning paths.
    /// </summary>
    private IEnumerator CoWaitForGameOver(Mahjong.GameState state)
    {
        blocker.SetActive(true);

        if (state != Mahjong.GameState.TIMEOVER)
        {
            while (tileOnAnimation > 0)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        blocker.SetActive(false);

        if (mahjong.IsAllTileMatched())
        {
            if(TutorialManager.State == TutorialManager.TutorialState.WAIT)
            {
                TutorialManager.EndTutorial();
                UpdatePlayItems();
            }

            StopTimer();
            playOverlay.StopWaitTimer();

            if (onGameOver != null) onGameOver(state);
        }
        else if (state == Mahjong.GameState.WIN)
        {   
            StopTimer();
            playOverlay.StopWaitTimer();

            if (TutorialManager.State == TutorialManager.TutorialState.WAIT)
            {
                TutorialManager.EndTutorial();
                UpdatePlayItems();
            }

            yield return StartCoroutine(CoMatchRemainTiles(() =>
            {
                if(onGameOver != null) onGameOver(state);
            }));
        }
        else
        {
            if (onGameOver != null) onGameOver(state);
        }
    }

    /// <summary>
    /// Clears the tiles left after a win, from the top layer down and in random order within each
    /// layer, 0.1 s apart. Before each removal, matchability is recomputed for the unmatched tiles
    /// so each one lights as it goes. Ordering by a random key and taking the full count keeps
    /// every index once.
    /// </summary>
    private IEnumerator CoMatchRemainTiles(Action onComplete = null)
    {
        List<Tile> remainTiles = new List<Tile>();
        System.Random rnd = new System.Random();
        for (int i = mahjong.CurrentLevel.TopLayerIndex; i >= 0; --i)
        {
            TileLayer targetLayer = mahjong.GetLayer(i);
            List<Tile> currentLayerTiles = targetLayer.GetRemainTiles();

            List<int> shuffledIndices = Enumerable.Range(0, currentLayerTiles.Count)
           .OrderBy(x => rnd.Next())
           .Take(currentLayerTiles.Count)
           .ToList();

            for (int j = 0; j < shuffledIndices.Count; ++j)
            {
                Tile t = currentLayerTiles[shuffledIndices[j]];
                remainTiles.Add(t);
            }
        }

        foreach (Tile t in remainTiles)
        {
            foreach (Tile t2 in remainTiles)
            {
                if(t2.State == Tile.TileState.MATCHED) continue;
                t2.SetMatchable(TileUtil.IsTileMatchable(remainTiles, t2));
            }
            PlayRemainMatch(t);

            yield return new WaitForSeconds(0.1f);
        }

        if(onComplete != null) onComplete();
    }

    /// <summary>
    /// Each leftover tile earns 25 points, so 8 tiles add 200. The model tile is force-matched only
    /// when its view animation finishes.
    /// </summary>
    private void PlayRemainMatch(Tile t)
    {
        ++tileOnAnimation;

        int remainTileScore = 25;
        TileUI tileUI = GetTileByPos(new Vector3(t.Ground.x, t.Ground.y, t.LayerIndex));
        ScoreBox box = BMPool.GetItem("ScoreBox", boardRoot).GetComponent<ScoreBox>();
        box.Init(remainTileScore, tileUI.transform.localPosition);
        tileUI.SetMatchable(true);

        box.Play();

        mahjong.UpdateScore(remainTileScore);
        BMSoundHelper.Play("tile_remain");

        tileUI.PlayRemainMatch(() =>
        {
            t.ForceMatched();
            --tileOnAnimation;
        });
    }

    #endregion

    /// <summary>
    /// Linear search on TileUI.Pos, keyed as (ground x, ground y, layer); Unity's Vector3 == allows
    /// a tiny tolerance. Returns null when no view is at that spot.
    /// </summary>
    public TileUI GetTileByPos(Vector3 pos)
    {
        return tiles.Find(t => t.Pos == pos);
    }

    /// <summary>
    /// A zoom of −1 means use the current scale. The result is the negated centre of the unmatched
    /// tiles' local positions, times 0.45 × zoom / 0.85, so the tiles' centre moves toward the
    /// origin. The vertical term is lowered by the banner height. Example: at zoom 0.85 the factor
    /// is 0.45, and x from −3 to 5 gives −(2 × 0.45) = −0.9. With no tiles left it returns zero.
    /// </summary>
    private Vector3 GetCurrentLevelCenter(float currentZoom = -1f)
    {
        float scoreBoardHalfHeight = 0;

        if (currentZoom == -1f)
        {
            currentZoom = boardRoot.transform.localScale.x;
        }

        scoreBoardHalfHeight += bannerHeight;

        List<Vector3> positions = new List<Vector3>();

        foreach (var tileUI in tiles)
        {
            if (mahjong[tileUI.X, tileUI.Y, tileUI.Z].State == Tile.TileState.MATCHED)
                continue;
            positions.Add(tileUI.transform.localPosition);
        }

        if (positions.Count == 0) return Vector3.zero;

        float width_left = positions.Min(t => t.x);
        float width_right = positions.Max(t => t.x);
        float height_bottom = positions.Min(t => t.y);
        float height_top = positions.Max(t => t.y);

        float factor = 0.45f * (currentZoom / MAX_BOARD_ZOOM);

        Debug.Log(string.Format("minX : {0}, maxX : {1}", width_left, width_right));

        return - new Vector3((width_left+width_right) * factor, (height_bottom + height_top - scoreBoardHalfHeight) * factor, 0f);
    }

    /// <summary>
    /// The view must exist, since no null check guards the call.
    /// </summary>
    public void SetForceMatchable(Vector3 pos, bool matchable)
    {
        TileUI target = GetTileByPos(pos);
        target.SetMatchable(matchable);

    }

    /// <summary>
    /// A tap on the tutorial mask's target runs through the normal click path for the tile at that
    /// position.
    /// </summary>
    private void OnClickTutorialMask(Vector3 pos)
    {
        TileUI tile = GetTileByPos(pos);
        OnClickTile(tile);
    }

    private void OnFullfillTarget()
    {
        StartCoroutine(CoShowNextTutorial());
    }

    /// <summary>
    /// When another step exists, it is shown only after all match animations end. Otherwise the
    /// tutorial waits for its end and the tutorial blocker comes down.
    /// </summary>
    private IEnumerator CoShowNextTutorial()
    {
        if (TutorialManager.HasNextStep())
        {
            while (tileOnAnimation > 0)
            {
                yield return new WaitForSeconds(0.1f);
            }
            TutorialManager.ShowNextStep();
        }
        else
        {
            TutorialManager.WaitTutorialEnd();
            tutorialBlocker.SetActive(false);

        }
    }
}
