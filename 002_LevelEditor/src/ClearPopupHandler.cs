/*
 * Runs the level-clear result popup. OnEnterPopup unpacks score, level, item-use counts and a
 * daily flag from an object array, picks the normal or daily button layout and looks up its
 * buttons, then starts the star sound and star effect coroutines. When the effect ends, its
 * callback saves the level record and, for normal packs, may open the daily-reward and gift popups
 * and mark the pack cleared. All buttons stay inactive until a prize box is clicked. Close,
 * Replay, Next and Escape then share one guard, gather the prizes, release the boxes and close the
 * popup with a result string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using Holoville.HOTween;

using PriveLio.Context;
using System;
using System.Globalization;

using Data;

public class ClearPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	[SerializeField] tk2dTextMesh scoreText;
	[SerializeField] ParticleSystem flowerEffect;
	[SerializeField] Animator uiAnimator;
	[SerializeField] GameObject uiRoot;
	[SerializeField] tk2dTextMesh lvNumTitle;
	[SerializeField] GameObject decoRoot;
	[SerializeField] tk2dSprite bestBadge;
	[SerializeField] ParticleSystem bestEffect;
	[SerializeField] PrizeBox[] prizeBoxes;
	/// <summary>
	/// The button roots and buttons from here down to closeBtn are looked up again under the active
	/// layout on every entry, replacing the serialized values.
	/// </summary>
	[SerializeField] GameObject perfectRoot;
	[SerializeField] GameObject retryRoot;
	[SerializeField] GameObject normalBtnRoot;
	[SerializeField] GameObject nextBtn;
	[SerializeField] tk2dTextMesh btnText;

	[SerializeField] GameObject dailyBtnRoot;
	[SerializeField] GameObject replayBtn;
	[SerializeField] GameObject closeBtn;

	[SerializeField] CoinViewItem coinViewItem;
	[SerializeField] Transform prizeDest;
	[SerializeField] ParticleSystem itemGetParticle;
	[SerializeField] GameObject rollyRoot;
	/// <summary>
	/// Pooled instance taken in OnEnterPopup; stays hidden until PopRolly's sequence starts.
	/// </summary>
	Animator rolly;

	int score;
	int starCount = 1;
	int bestScore;
	/// <summary>
	/// Replaced by the array passed on entry; the item-use log reads indexes 0 to 3, so it needs at
	/// least four entries.
	/// </summary>
	int[] itemUsed = new int[4];
	/// <summary>
	/// Prize box clicks since InitBoxes; while zero, every close path returns early.
	/// </summary>
	int boxOpened;
	/// <summary>
	/// True when the level had never been cleared; read before SaveLevelData increments clearCount.
	/// </summary>
	bool isFirstCleared;
	/// <summary>
	/// Latch so only one close path runs per entry.
	/// </summary>
	bool hasClaimed;

	bool isDaily;

	Package currentPack;
	DailyPack currentDailyPack;
	Level currentLevel;

	/*
	 * Events
	 */
	public static System.Action<int> onChangeTotalStarCount;
	/// <summary>
	/// Both events fire from SaveLevelData after the level record has been saved.
	/// </summary>
	public static System.Action<Level> onClearedLevel;

	/// <summary>
	/// The result UI stays hidden until the star effect finishes; the coin view appears with the
	/// first box click.
	/// </summary>
	void Awake()
	{
		uiRoot.SetActive(false);
		coinViewItem.gameObject.SetActive(false);
	}

	#region IPopupWnd implementation
	public void DoDataExchange ()
	{
		
	}

	/// <summary>
	/// Expects object[] {int score, Level, int[] itemUsed, bool isDaily}; a null or non-array param
	/// leaves only the reset widgets, and elements of other types make the casts throw.
	/// </summary>
	public void OnEnterPopup (object param)
	{
		BMSoundHelper.Play("popup_in");
		BMSoundHelper.Play("popup_clear");
		currentPack = null;
		bestBadge.gameObject.SetActive(false);
		normalBtnRoot.SetActive(false);
		dailyBtnRoot.SetActive(false);
		// On re-entry the previous instance goes back to the pool and a fresh one is taken.
		if(rolly == null){
			rolly = BringNewRolly();	
		}else{
			BMPool.Abandon(rolly.gameObject);	
			DataContainer<Root>.Data.gameData.SaveContext();
			rolly = BringNewRolly();
		}
		rolly.gameObject.SetActive(false);
		if(param != null && param is object[]){
			object[] p = param as object[];
			score = (int)p[0];
			currentLevel = (Level)p[1];
			itemUsed = (int[])p[2];
			isDaily = (bool)p[3];
			Debugger.Assert(currentLevel != null);
			Debugger.Assert(currentLevel.PackNumber >= 0);
			Debugger.Assert(currentLevel.LevelNumber >= 0);

			Data.Level lv = null;

			// Removing before adding keeps a single subscription across repeated entries;
			// OnLeavePopup removes it again.
			GiftPopupHandler.onClickReward -= OnClickReward;
			GiftPopupHandler.onClickReward += OnClickReward;

			normalBtnRoot.SetActive(!isDaily);
			dailyBtnRoot.SetActive(isDaily);

			if(isDaily){
				perfectRoot = dailyBtnRoot.transform.Find("PerfectRoot").gameObject;
				retryRoot = dailyBtnRoot.transform.Find("RetryRoot"). gameObject;

				currentDailyPack = DataContainer<Root>.Data.dailyPacks[currentLevel.PackNumber];
				lv = currentDailyPack.levels[currentLevel.LevelNumber];

				if(currentLevel.StarCount == 3)
				{
					perfectRoot.SetActive(true);
					retryRoot.SetActive(false);
					closeBtn = perfectRoot.transform.Find("Close").gameObject;
					// The perfect layout has no Replay button, so the field is cleared here.
					replayBtn = null;
				}
				else
				{
					perfectRoot.SetActive(false);
					retryRoot.SetActive(true);
					replayBtn =  retryRoot.transform.Find("Replay").gameObject;
					closeBtn = retryRoot.transform.Find("Close").gameObject;
				}

				CommonFunc.ActivateBtn(replayBtn, false);
				CommonFunc.ActivateBtn(closeBtn, false);
				var dt = DailyGameManager.GetDailyMonthDateTime(currentLevel.PackNumber);
				int m = dt.Month;
				// For example month 3 and LevelNumber 4 give "March 5" under an English culture.
				lvNumTitle.text = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(m) + " " + (currentLevel.LevelNumber + 1);
				decoRoot.SetActive(false);
			}else{
				perfectRoot = normalBtnRoot.transform.Find("PerfectRoot").gameObject;
				retryRoot = normalBtnRoot.transform.Find("RetryRoot"). gameObject;

				currentPack = DataContainer<Root>.Data.packages[currentLevel.PackNumber];
				if(currentLevel.StarCount == 3)
				{
					perfectRoot.SetActive(true);
					retryRoot.SetActive(false);
					nextBtn = perfectRoot.transform.Find("Next").gameObject;
					btnText = perfectRoot.transform.Find("Next/Text").GetComponent<tk2dTextMesh>();
					replayBtn = null;
				}
				else
				{
					perfectRoot.SetActive(false);
					retryRoot.SetActive(true);
					replayBtn =  retryRoot.transform.Find("Replay").gameObject;
					nextBtn = retryRoot.transform.Find("Next").gameObject;
					btnText = retryRoot.transform.Find("Next/Text").GetComponent<tk2dTextMesh>();
				}

				// lastLevelIndex
				currentPack.record.lastLevelIndex = currentLevel.LevelNumber;
				currentPack.SaveContext();

				lv = currentPack.levels[currentLevel.LevelNumber];

				CommonFunc.ActivateBtn(replayBtn, false);
				CommonFunc.ActivateBtn(nextBtn, false);

				// The last level of a pack labels the button Close; OnClickNext uses the same test
				// to return "Clear".
				if(currentLevel.LevelNumber == currentPack.levels.Length -1){
					btnText.text = "Close";
				}else{
					btnText.text = "Next";
				}
				lvNumTitle.text = "Level " + (currentLevel.LevelNumber + 1);
				decoRoot.SetActive(true);
			}
			InitBoxes(lv);
			// Must run here: the effect callback's SaveLevelData increments clearCount, after
			// which this test would be false.
			isFirstCleared = (lv.record.clearCount == 0);

			scoreText.text = string.Format("{0:n0}", score);

			if(isDaily){
				SendItemUsedData(currentDailyPack);
			}else{
				SendItemUsedData(currentPack);
			}

			// Both coroutines run at the same time. The callback saves first. ShowGiftPopup must
			// run before SavePackageClearData, because that call sets record.isCleared and
			// IsFirstPackageClear would then return false, so "clear" and "last" gifts could never
			// be chosen.
			StartCoroutine(CoPlayClearSound(currentLevel.StarCount));
			StartCoroutine(CoPlayClearEffect(currentLevel.StarCount, ()=>{
				SaveLevelData(lv);
				if(isDaily){
					SaveDailyPackageClearData();
				}else{
					ShowDailyRewardPopup();
					ShowGiftPopup();
					SavePackageClearData();
				}
			}));
		}
	}

	/// <summary>
	/// Parents the pooled Animator under rollyRoot at the local origin with unit scale, initialises
	/// its Rolly component and rebinds the Animator to reset its state.
	/// </summary>
	Animator BringNewRolly(){
		Animator result = BMPool.GetItem<Animator>("Rolly", null);
		result.transform.parent = rollyRoot.transform;
		result.transform.localPosition = Vector3.zero;
		result.gameObject.GetComponent<Rolly>().Init();
		result.transform.localScale = Vector3.one;
		result.Rebind();
		return result;
	}

	/// <summary>
	/// On start the rolly appears at scale 1.1, tilted 10 degrees. It bounces to (-2.29, 4.45) over
	/// 0.5s, and the pop sound plays at 0.4s.
	/// </summary>
	void PopRolly(){
		var seqParam = new SequenceParms();
		seqParam.OnStart(()=>{
			rolly.gameObject.SetActive(true);
			rolly.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
			rolly.transform.localRotation = Quaternion.Euler(0, 0, 10);
		});
		Sequence seq = new Sequence (seqParam);
		TweenParms tweenParam = new TweenParms ();
		var to = new Vector3(-2.29f, 4.45f, 0);
		tweenParam.Prop("localPosition", to);
		tweenParam.Ease(EaseType.EaseOutBounce);
		seq.Append(HOTween.To(rolly.transform, .5f, tweenParam));
		seq.InsertCallback(.4f, ()=>{
			BMSoundHelper.Play("rolly_pop");
		});
		seq.Play();
	}

	/// <summary>
	/// Shown only after the first clear of pack 0 level 0, while reward slot 0 is unreceived and
	/// install was under 7 days ago. The first popup's result is forwarded to
	/// DailyRewardReceivePopup.
	/// </summary>
	void ShowDailyRewardPopup(){
		if(currentLevel.PackNumber != 0 || currentLevel.LevelNumber != 0){
			return;
		}

		if(!isFirstCleared){
			return;
		}

		if(HasReceivedFirstReward()){
			return;
		}

		if(!CanShowDailyReward()){
			return;
		}

		Scene.ShowPopup("DailyRewardPopup", null, (o)=>{
			Scene.ShowPopup("DailyRewardReceivePopup", o);
		});
	}

	bool HasReceivedFirstReward(){
		return DataContainer<Root>.Data.gameData.record.dailyRewardReceived[0];
	}

	bool CanShowDailyReward(){
		DateTime installed = BMPlatform.installed.ToLocalTime();
		DateTime now = DateTime.Now.ToLocalTime();
		TimeSpan span = now - installed;
		// Whole days, truncated: 6 days 23 hours gives 6 (shown) and 7 days gives false; a clock
		// set before install time gives negative days, so the popup shows.
		int days = span.Days;
		if(days >= 7){ return false;}
		return true;
	}

	#endregion

	/// <summary>
	/// Unlocks the next level for normal packs only. The star count is only ever raised (record 2
	/// with a 3-star clear becomes 3; record 3 with a 1-star clear stays 3). A strictly higher
	/// score sets the best score and runs the badge animation. clearCount rises on every clear,
	/// then the record is saved and both events fire.
	/// </summary>
	void SaveLevelData(Data.Level lv){
		// unlock next level
		if(!isDaily){
			if(lv.index + 1 < currentPack.levels.Length){

				var nextLv = currentPack.levels[currentLevel.LevelNumber + 1];

	
				if(!nextLv.record.isOpened){
				nextLv.record.isOpened = true;
					nextLv.SaveContext();
				}
			}
		}

		// update earned star
		if(lv.record.earnedStar == 0 || lv.record.earnedStar < currentLevel.StarCount){
			lv.record.earnedStar = currentLevel.StarCount;
		}

		// update best score & effect
		if(lv.record.bestScore < this.score){
			lv.record.bestScore = this.score;
			AnimateBestBadge();
		}

		// update clear count
		lv.record.clearCount++;
		lv.SaveContext();

		if(onClearedLevel != null){
			onClearedLevel(this.currentLevel);
		}

		if(onChangeTotalStarCount != null){
			onChangeTotalStarCount(DataContainer<Root>.Data.TotalEarnedStarCount);
		}
	}

	/// <summary>
	/// Time until the UI shows and the callback runs: 1 star 0.5+0.53 = 1.03s, 2 stars 1.3s, 3
	/// stars 1.7s; any other count uses the 1-star wait with trigger "star"+count.
	/// </summary>
	IEnumerator CoPlayClearEffect(int starCount, Action callback=null){
		uiRoot.SetActive(false);

		flowerEffect.Play();
		yield return new WaitForSeconds(0.5f);
		string trigger = "star" + starCount.ToString();
		uiAnimator.SetTrigger(trigger);
		float wait = 0.53f; // star1

		if(starCount == 2){
			wait = 0.8f;
		}
		else if (starCount == 3){
			wait = 1.2f;
		}

		yield return new WaitForSeconds(wait);

		uiRoot.SetActive(true);

		// The trigger is cleared so it does not stay set for the next entry.
		uiAnimator.ResetTrigger(trigger);

		PopRolly();

		if(callback != null){
			callback();
		}
	}

	/// <summary>
	/// Plays clear_star1 to clear_starN, one every 0.4s; a count of zero plays nothing.
	/// </summary>
	IEnumerator CoPlayClearSound(int count){
		for(int i = 0; i<count; ++i){
			yield return new WaitForSeconds(0.4f);
			string sound = "clear_star" + (i+1).ToString();
			BMSoundHelper.Play(sound);
		}
	}

	void ShowGiftPopup(){

		// 기프팅 레벨 체크
		if(GiftManager.IsGiftLevel(currentLevel.PackNumber, currentLevel.LevelNumber)){
			
			// A gift that has already been received is neither offered nor shown again.
			if(GiftManager.IsGiftReceived(currentLevel.PackNumber, currentLevel.LevelNumber)){
				return;
			}
			
			// "gift" is the normal case claimed through a reward video (OnClickReward). "clear"
			// and "last" mark the first full clear of a pack, or of the final pack, and are
			// granted immediately, as is the heart gift, which GiftPopup offers with Get only.
			string type = "gift";
			if(IsFirstPackageClear()){
				if(currentLevel.PackNumber == DataContainer<Root>.Data.packages.Length-1)
				{
					type = "last";
				}
				else
				{
					type = "clear";
				}
			}
			
			var giftInfo = GiftManager.GetGiftInfo(currentLevel.PackNumber, currentLevel.LevelNumber);
			var param = new object[]{type, giftInfo.Key, giftInfo.Value};
			// These types are granted before the popup opens. A non-heart "gift" is granted only
			// when the video succeeds in OnClickReward.
			if(type != "gift" || giftInfo.Key == "heart"){
				GiftManager.GetGift(currentLevel.PackNumber, currentLevel.LevelNumber);
			}
			Scene.ShowPopup("GiftPopup", param);
		}
	}

	/// <summary>
	/// Called for daily clears; it does nothing.
	/// </summary>
	void SaveDailyPackageClearData(){

	}

	/// <summary>
	/// On a first full clear it flags the pack, points lastPlayedPack at the next pack (or keeps
	/// the final pack) and logs collection data. A first clear of a single level only records the
	/// current pack.
	/// </summary>
	void SavePackageClearData(){
		if(isDaily){ return; }
		if(IsFirstPackageClear()){
			currentPack.record.isCleared = true;
			currentPack.SaveContext();
			if(currentLevel.PackNumber + 1 < DataContainer<Root>.Data.packages.Length){
				DataContainer<Root>.Data.gameData.record.lastPlayedPack = currentLevel.PackNumber + 1;
			}else{
				DataContainer<Root>.Data.gameData.record.lastPlayedPack = currentLevel.PackNumber;
			}
			DataContainer<Root>.Data.gameData.SaveContext();

			SendPackageClearData(currentPack);
		}else if(isFirstCleared){
			DataContainer<Root>.Data.gameData.record.lastPlayedPack = currentLevel.PackNumber;
			DataContainer<Root>.Data.gameData.SaveContext();
		}
	}

	/// <summary>
	/// Spaces are stripped from the display name: for example "Sweet Land" at LevelNumber 2 gives
	/// "ItemUsed_SweetLand_2", logged with a value such as "1,0,2,0".
	/// </summary>
	void SendItemUsedData(Data.Package pack){
		string display = pack.display.Replace(" ", string.Empty);
		string eventName = "ItemUsed_" + display + "_" + currentLevel.LevelNumber;
		string val = string.Format("{0},{1},{2},{3}", itemUsed[0], itemUsed[1], itemUsed[2], itemUsed[3]);
		
		DWATTHelper.logEvent(eventName, val);
	}

	/// <summary>
	/// The event is keyed by the current culture's month name for the daily pack instead of a
	/// display name.
	/// </summary>
	void SendItemUsedData(Data.DailyPack pack){
		var dt = DailyGameManager.GetDailyMonthDateTime(currentLevel.PackNumber);
		int m = dt.Month;
		string currentMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(m);
		string eventName = "ItemUsed_" + currentMonth + "_" + currentLevel.LevelNumber;
		string val = string.Format("{0},{1},{2},{3}", itemUsed[0], itemUsed[1], itemUsed[2], itemUsed[3]);
		
		DWATTHelper.logEvent(eventName, val);
	}

	/// <summary>
	/// Logs the pack's first four collectCount entries as comma-separated values.
	/// </summary>
	void SendPackageClearData(Data.Package pack){
		string display = pack.display.Replace(" ", string.Empty);
		string eventName = "CollectionData_" + display;
		int[] c = pack.record.collectCount;
		string val = string.Format("{0},{1},{2},{3}", c[0], c[1], c[2], c[3]);
		DWATTHelper.logEvent(eventName, val);
	}
	
	/// <summary>
	/// Scans the levels after the current one in the same normal pack for one with clearCount 0.
	/// The last level has nothing to scan, so it returns false.
	/// </summary>
	bool HasNotClearedLevel(Level current){
		int packIndex = current.PackNumber;
		int level = current.LevelNumber + 1;
		bool ret = false;
		for(int i = level; i < DataContainer<Root>.Data.packages[packIndex].levels.Length; ++i){
			if(DataContainer<Root>.Data.packages[packIndex].levels[i].record.clearCount == 0){
				ret = true;
				break;
			}
		}

		return ret;
	}

	void SkipEffects(){

	}

	/// <summary>
	/// The badge starts transparent at scale 5 and is activated when the sequence starts. Over 0.2s
	/// it scales to 1 (EaseOutBack) and fades in at the same time, then plays the effect and sound.
	/// </summary>
	void AnimateBestBadge(){
		Color from = bestBadge.color;
		Color to = bestBadge.color;
		
		from.a = 0;
		to.a = 1;

		bestBadge.color = from;
		bestBadge.scale = new Vector3(5, 5, 1);
		
		SequenceParms parms = new SequenceParms();
		parms.OnStart(()=>{
			bestBadge.gameObject.SetActive(true);
		});
		parms.OnComplete(()=>{
			bestEffect.Play();
			BMSoundHelper.Play("goal_complete");
		});
		Sequence seq = new Sequence(parms);
		seq.Insert(0, HOTween.To(bestBadge, 0.2f, new TweenParms().Prop("scale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutBack)));
		seq.Insert(0, HOTween.To(bestBadge, 0.2f, new TweenParms().Prop("color", to)));
		seq.Play();
	}

	/// <summary>
	/// The rolly is only rebound here; the next entry returns it to the pool.
	/// </summary>
	public void OnLeavePopup ()
	{
		BMSoundHelper.Play("popup_out");
		GiftPopupHandler.onClickReward -= OnClickReward;
		coinViewItem.gameObject.SetActive(false);
		if(rolly != null){
			rolly.Rebind();
		}
	}

	/// <summary>
	/// Unlike the buttons, it skips the IsPopupShowing check and the button sound.
	/// </summary>
	void OnEscape(){
		// Escape is ignored until a box is opened, and claims once, the same rules the buttons apply.
		if(boxOpened == 0){ return; }
		if(hasClaimed){ return; }

		hasClaimed = true;
		SealBoxes();

		StartCoroutine(CoGatherPrizes(()=>{
			this.OnBeforeClosePopup();
			Scene.ClosePopup("ClearPopup", "Exit");
		}));
	}

	#region Handler/event
	/// <summary>
	/// Ignored while another popup shows, before any box is opened, or after a claim. hasClaimed is
	/// set before the 1.2s gather so that repeated clicks do nothing.
	/// </summary>
	void OnClickClose(){
		if(Scene.IsPopupShowing){ return; }
		if(boxOpened == 0){ return; }
		if(hasClaimed){ return; }

		hasClaimed = true;
		SealBoxes();

		BMSoundHelper.Play("button_common");

		StartCoroutine(CoGatherPrizes(()=>{
			this.OnBeforeClosePopup();
			Scene.ClosePopup("ClearPopup", "Exit");
		}));
	}

	void OnClickReplay(){
		if(Scene.IsPopupShowing){ return; }
		if(boxOpened == 0){ return; }
		if(hasClaimed){ return; }

		hasClaimed = true;
		SealBoxes();

		BMSoundHelper.Play("button_common");

		StartCoroutine(CoGatherPrizes(()=>{
			this.OnBeforeClosePopup();
			Scene.ClosePopup("ClearPopup", "Replay");
		}));
	}

	/// <summary>
	/// currentPack is set only for the normal layout, which is the only one holding a Next button.
	/// </summary>
	void OnClickNext(){
		if(Scene.IsPopupShowing){ return; }
		if(boxOpened == 0){ return; }
		if(hasClaimed){ return; }

		hasClaimed = true;

		SealBoxes();

		BMSoundHelper.Play("button_common");

		StartCoroutine(CoGatherPrizes(()=>{
			this.OnBeforeClosePopup();
			if(currentLevel.LevelNumber == this.currentPack.levels.Length-1){
				Scene.ClosePopup("ClearPopup", "Clear");
			}else{
				Scene.ClosePopup("ClearPopup", "Next");
			}
		}));
	}

	/// <summary>
	/// Raised by GiftPopupHandler. A successful video grants the gift and closes GiftPopup, a
	/// failed one only logs and leaves it open, and an unavailable video closes it without a grant.
	/// Interstitials are skipped for 30 after any video result.
	/// </summary>
	void OnClickReward(){

		if(AdManager.IsPossibleToShowVideo()){
			
			AdManager.ShowVideo("videoReward",(bool success) =>{
				
				AdManager.SkipInterstitial(30f);
				
				if(success){
					
					Debug.Log("--------------  currentLevel : " + currentLevel.PackNumber+ " , LevelNumber : " + currentLevel.LevelNumber);
					
					GiftManager.GetGift(currentLevel.PackNumber, currentLevel.LevelNumber);
					
					DWATTHelper.logEvent("RewardAds", "GiftPopup", "Receive");
					
					Scene.ClosePopup("GiftPopup", null);
				}else{
					
					DWATTHelper.logEvent("RewardAds", "GiftPopup", "Fail");
				}
			});
			
		}else{
			DWATTHelper.logEvent("RewardAds", "GiftPopup", "RequestFail");			
			Scene.ClosePopup("GiftPopup", null);
		}
		
	}
	#endregion

	/// <summary>
	/// Unsubscribes from and releases every box before the popup closes.
	/// </summary>
	void OnBeforeClosePopup(){
		ClearBoxes();
		flowerEffect.Stop();
	}

	/// <summary>
	/// True only for a normal pack whose cleared-level count equals its level count and that is not
	/// yet flagged cleared; daily packs always give false.
	/// </summary>
	bool IsFirstPackageClear(){
		if(isDaily){ return false; }
		bool isCleared = currentPack.levels.Length == currentPack.ClearedLevelCount;
		bool hasBeenCleared = currentPack.record.isCleared;
		return isCleared && !hasBeenCleared;
	}

	/// <summary>
	/// Resets the counters and subscribes to each box. ClearBoxes removes the same handlers on
	/// close.
	/// </summary>
	void InitBoxes(Data.Level lv){
		boxOpened = 0;
		hasClaimed = false;
		foreach(var box in prizeBoxes){
			if(isDaily){
				box.Init(lv);
			}else{
				box.Init(currentPack, lv);
			}

			box.onClickPrizeBox += OnClickPrizeBox;
		}

	}
	
	void SealBoxes(){
		foreach(var box in prizeBoxes){
			box.SealTheBox();
		}
	}

	void ClearBoxes(){
		foreach(var box in prizeBoxes){
			box.onClickPrizeBox -= OnClickPrizeBox;
			box.Release();
		}
	}

	void UpdateBoxes(){
		// For example, after two opens each box receives 60.
		int additionalRewardCount = boxOpened * 30;
		foreach(var box in prizeBoxes){
			box.UpdateItem(additionalRewardCount);
		}
	}

	/// <summary>
	/// The first click enables this layout's buttons and shows the coin view; later clicks only
	/// raise the count and update the boxes.
	/// </summary>
	void OnClickPrizeBox(){
		boxOpened++;
		UpdateBoxes();
		if(isDaily){
			CommonFunc.ActivateBtn(this.replayBtn, true);
			CommonFunc.ActivateBtn(this.closeBtn, true);
		}else{
			CommonFunc.ActivateBtn(this.replayBtn, true);
			CommonFunc.ActivateBtn(this.nextBtn, true);
		}
		coinViewItem.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sends every box's items toward prizeDest, then runs the callback after 0.9 + 0.3 = 1.2s.
	/// </summary>
	IEnumerator CoGatherPrizes(Action callback=null){
		foreach(var box in prizeBoxes){
			box.PrizeItemsToTop(prizeDest.position);
		}

		BMSoundHelper.Play("reward_move");

		yield return new WaitForSeconds(0.9f);

		BMSoundHelper.Play("reward_get");

		itemGetParticle.Play();

		yield return new WaitForSeconds(0.3f);

		if(callback != null){
			callback();
		}
	}

}
