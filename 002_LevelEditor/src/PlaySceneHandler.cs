using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;
using Debugger = PriveLio.Diagnostics.Debugger;
using System.Globalization;

/// <summary>
/// PlayScene을 컨트롤하는 class
/// </summary>
public class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase {

	#region Constant & Enum declaration

	#endregion

	#region Static field declaration

	#endregion

	#region Public field declaration

	#endregion

	#region Private field declaration

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private UIController controller;

	private Mahjong mahjong;

	// 테스트 및 타일 만들기 
	private bool isEditorMode;
	private LevelEditor.TestLevelInfo lvInfo;

	private bool isOnProcessItem;

	private bool isDaily;

	// 패키지 스크린샷 캡쳐
	private bool onPackScreenShot;

	#endregion

	#region Constructor & Destructor & Instantiate declaration
	#endregion

	#region Unity overridden method

	void Awake () { }

	// Update is called once per frame
	void Update ()
	{
#if UNITY_EDITOR
        if (Input.GetKeyDown (KeyCode.A)) {
			StartCoroutine (CoLevelStartTest ());
		}
#endif
    }

    IEnumerator CoLevelStartTest () {
        Time.timeScale = 2f;
        for (int i = 0; i < 100; i++) {
            RestartGame ();
            yield return new WaitForSeconds (3f);
#if UNITY_EDITOR
            Debug.LogError ("CoLevelStartTest " + (i + 1));
#endif
        }
        Time.timeScale = 1f;
    }

    IEnumerator CoPackageScreenShot () {
		onPackScreenShot = true;
		Time.timeScale = 3;
		for(int p = 8; p < DataContainer<Data.Root>.Data.packages.Length; p++) {
			var pack = DataContainer<Data.Root>.Data.packages [p];
			for (int lv = 0; lv < pack.levels.Length; lv++) {
				StartGame (p, lv);
				yield return new WaitForSeconds(3f);
				TakeScreenShot ();
				yield return new WaitForSeconds(3f);
			}
		}
		Time.timeScale = 1f;
	}

	void TakeScreenShot () {
		if ( !Directory.Exists (Application.dataPath + "/../ScreenShot")) {
			Directory.CreateDirectory (Application.dataPath + "/../ScreenShot");
		}
		string packageName = DataContainer<Data.Root>.Data.packages[mahjong.CurrentLevel.PackNumber].display;
		int levelNum = mahjong.CurrentLevel.LevelNumber;
		string path = Application.dataPath + "/../ScreenShot/" + packageName + "_" + levelNum + ".png";

		Application.CaptureScreenshot (path);

		Debug.Log ("ScreenShot Success!! " + path);
	}
	#endregion

	#region Interface implement

	public void DoDataExchange() {
		// do nothing
	}

    public void OnEnterScene (object param) {
        int packNum = 0;

        isEditorMode = false;
        if (param != null && param is object[]) {
            object[] objs = (object[])param;
            packNum = (int)objs [0];
            int levelNum = (int)objs [1];

            if (objs.Length == 3) {
                isDaily = (bool)objs [2];
            } else {
                isDaily = false;
            }
            StartGame (packNum, levelNum);
        }
    }

	public void OnLeaveScene() {
		Scene.CloseOverlay ("PlayOverlay");
        if (mahjong != null) {
            Reset();
        }
    }

	#endregion

	#region Public method declaration

	private void OnEscape () {
		if (!Scene.IsPopupOpen ("PausePopup")) {
			PauseGame ();
			Scene.ShowPopup ("PausePopup", null, OnClosePausePopup);
		}
	}

	#endregion

	#region Private method declaration

	private void StartGame (int packNum, int levelNum) {
		if (mahjong != null) {
			Reset ();
		}
		if (isDaily) {
			Scene.ShowOverlay ("PlayOverlay", 0);
		} else {
			Scene.ShowOverlay ("PlayOverlay", packNum);
		}
		CommonFunc.ShowIndicator ();
		SetupController ();

		mahjong = new Mahjong (packNum, levelNum, this.controller, isDaily);

		SetupGame ();


		CommonFunc.HideIndicator ();
	}

    void SetupController () {
		controller.onGameStart += OnGameStart;
		controller.onGameOver  += OnGameOver;
	}

	void SetupGame () {
		Debugger.Assert (mahjong != null);

		if( !BMSoundHelper.IsPlaying("bgm_play") ) {
			BMSoundHelper.PlayBGM( "bgm_play", 0, true, true);
		}

        SendStageStartEvent();
    }

    void Reset () {
		controller.Reset ();

		controller.onGameStart -= OnGameStart;
		controller.onGameOver  -= OnGameOver;

		mahjong = null;
        isOnProcessItem = false;
    }

	void RestartGame () {
		int packNum = mahjong.CurrentLevel.PackNumber;
		int levelNum = mahjong.CurrentLevel.LevelNumber;

		if (!isEditorMode) {
			StartGame (packNum, levelNum);
		}
	}

    void OnApplicationPause (bool isPaused) {
        if (isPaused) {
            PauseGame();
            if (mahjong != null && Scene.IsPopupOpen("ContinuePopup")) {
                return;
            }
        }
        else {
            if (Scene.IsPopupOpen ())
                return;
            ResumeGame ();
        }
    }

    void OnApplicationQuit() {
        // Quitting a level costs a heart, unless it was won.
        if (mahjong == null || mahjong.State != Mahjong.GameState.WIN)
            HeartManager.UseHeart(1);
    }

	void PauseGame () {
		if (mahjong == null || mahjong.State != Mahjong.GameState.PLAY) {
			return;
		} else if (mahjong.State == Mahjong.GameState.PAUSE) {
			return;
		}

		controller.Pause ();
	}

	void ResumeGame () {
		if (mahjong == null || mahjong.State != Mahjong.GameState.PAUSE) {
			return;
		}

		controller.Resume ();
	}

	#endregion

	#region Handling events

    void OnClickPause () {
		if (!IsButtonEnable ()) {
			return;
		}
		if (Scene.IsPopupShowing) {
			return;
		}
		BMSoundHelper.Play ("button_common", false, 1.0f);
		PauseGame ();
		Scene.ShowPopup ("PausePopup", null, OnClosePausePopup);
	}

	void OnClosePausePopup (object obj) {
		string action = (string)obj;
		if (action == "Restart") {
			DWATTHelper.endStageEvent (false); // 로그
			HeartManager.UseHeart (1);
			RestartGame ();
		}else if (action == "Play") {
			ResumeGame ();
		} else if (action == "Exit") {
            DWATTHelper.endStageEvent(false); // 로그
			object[] args = new object[]{mahjong.CurrentLevel, isDaily };
			Scene.ShowPopup ("FailPopup", args, OnCloseFailPopup);
		}
	}

	void OnClickHint (tk2dUIItem item) {
		if (!IsButtonEnable ()) {
			return;
		}
		if (Scene.IsPopupShowing) {
			return;
		}
        if ( mahjong != null && TutorialManager.IsTutorialLevel(mahjong.CurrentLevel.LevelNumber) ) {
            if (TutorialManager.State == TutorialManager.TutorialState.ONGOING) {
                return;
            }
        }

        PlayItem itemSc = item.GetComponent<PlayItem>();
        ProcessClickItem (itemSc, (bool purchased) => {
            this.controller.Hint(purchased);
            isOnProcessItem = false;
        });
    }

	void OnClickShuffle (tk2dUIItem item) {
		if (!IsButtonEnable ()) {
			return;
		}
		if (Scene.IsPopupShowing) {
			return;
		}
		if (this.controller.IsOnItemUse) {
			return;
		}
        if ( mahjong != null && TutorialManager.IsTutorialLevel(mahjong.CurrentLevel.LevelNumber) ) {
            if (TutorialManager.State == TutorialManager.TutorialState.ONGOING) {
                return;
            }
        }
        PlayItem itemSc = item.GetComponent<PlayItem>();
        ProcessClickItem (itemSc, (bool purchased) => {
            this.controller.Shuffle(purchased);
            isOnProcessItem = false;
        });
    }

	void OnClickBomb (tk2dUIItem item) {
		if (!IsButtonEnable ()) {
			return;
		}
		if (Scene.IsPopupShowing) {
			return;
		}
		if (controller.IsOnItemUse) {
			return;
		}
        if (mahjong != null && TutorialManager.IsTutorialLevel(mahjong.CurrentLevel.LevelNumber) ) {
            if (TutorialManager.State == TutorialManager.TutorialState.ONGOING) {
                return;
            }
        }
        PlayItem itemSc = item.GetComponent<PlayItem>();
        ProcessClickItem (itemSc, (bool purchased) => {
            this.controller.Bomb(purchased);
            isOnProcessItem = false;
        });
	}

	void OnClickTime (tk2dUIItem item) {
		if (!IsButtonEnable ()) {
			return;
		}
		if (Scene.IsPopupShowing) {
			return;
		}
		Debugger.Assert (mahjong != null, "PlayScene.OnClickTime - mahjong is null");

        if (mahjong != null && TutorialManager.IsTutorialLevel(mahjong.CurrentLevel.LevelNumber) ) {
            if (TutorialManager.State == TutorialManager.TutorialState.ONGOING) {
                return;
            }
        }

        PlayItem itemSc = item.GetComponent<PlayItem>();
        ProcessClickItem (itemSc, (bool purchased) => {
            this.controller.AddExtraTime(purchased);
            isOnProcessItem = false;
        });
    }

    void ProcessClickItem (PlayItem item, Action<bool> callback = null) {
        if (isOnProcessItem) {
            return;
        }
        isOnProcessItem = true;

        string itemName = item.Id;
        int itemCount = Wallet.GetItemCount (itemName);

        if (itemCount == 0) {
            int itemPrice = this.GetItemPrice(itemName);

            this.PauseGame();
            Scene.ShowPopup("PurchaseItemPopup", new object[]{itemName, itemPrice}, (object obj) => {
                bool result = (bool)obj;
                this.ResumeGame();

                if (result) {  // 구매 됨
                    CoinManager.Use(itemPrice, "Play_" + itemName);
                    BMSoundHelper.Play("item_" + itemName, false, 1f);

                    if (callback != null) {
                        callback(true);
                    }
                }
                else {         // 구매 취소
                    this.isOnProcessItem = false;
                }
            });
        }
        else {
            BMSoundHelper.Play("item_" + itemName, false, 1f);
            item.PlaySelectParticle();
            Wallet.Use(itemName, 1);
            Wallet.Save();

            if (callback != null) {
                callback(false);
            }
        }
    }

    //새로운 아이템 가격 체크
    int GetItemPrice (string itemName) {
        int price = 0;
        int num = 0;
        Debugger.Assert (mahjong != null, "PlaySceneHandler.GetItemPrice - mahjong is null");
        switch (itemName) {
            case "hint":
                price = 15;
                break;

            case "shuffle":
                num = mahjong.ShuffleUsed;
                if(num > 4)
                    num = 4;
                price = 60 + (num * 10);
                break;

            case "bomb":
                num = mahjong.BombUsed;
                if(num > 4)
                    num = 4;
                price = 70 + (num * 10);
                break;

            case "timer":
                num = mahjong.TimerUsed;
                if(num > 4)
                    num = 4;
                price = 60 + (num * 10);
                break;
        }

        return price;
    }

    void OnClickCheat () {
	}

	void OnClickToEditor () {
	}

	#endregion

	#region Custom Event

	void OnGameStart () {}

    private void SendStageStartEvent()
    {
        string packageName = string.Empty;

        if ( isDaily )
        {
            DateTime currDate = DailyGameManager.GetDailyMonthDateTime(mahjong.CurrentLevel.PackNumber);
            int month = currDate.Month;
            packageName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
        }
        else
        {
            packageName = DataContainer<Data.Root>.Data.packages[mahjong.CurrentLevel.PackNumber].display;
        }

        int levelNum = mahjong.CurrentLevel.LevelNumber;
		string stageName = string.Format( "{0}_{1}", packageName, levelNum) ;

		DWATTHelper.startStageEvent( stageName ) ;
    }

	
	bool IsButtonEnable () {
		if (mahjong == null ||mahjong.State == Mahjong.GameState.WIN || mahjong.State == Mahjong.GameState.LOSE || mahjong.State == Mahjong.GameState.STUCK) {
			return false;
        }
        return true;
	}

	void OnGameOver (Mahjong.GameState state) {
		if (state == Mahjong.GameState.WIN) {
			DWATTHelper.endStageEvent (true, mahjong.CurrentLevel.StarCount) ; // log send
            // clear ribbon popup
            Scene.ShowPopup("ClearRibbonPopup", null, (obj) => {
                int[] itemUsed = new int[] { mahjong.HintUsed, mahjong.BombUsed, mahjong.ShuffleUsed, mahjong.TimerUsed };
                var args = new object[] { mahjong.Score, mahjong.CurrentLevel, itemUsed, isDaily };
                Scene.ShowPopup("ClearPopup", args, OnCloseClearPopup);
            });
        }
        else if (state == Mahjong.GameState.FAIL) {
            DWATTHelper.endStageEvent(false); // 로그
			object[] args = new object[]{mahjong.CurrentLevel, isDaily };
			Scene.ShowPopup ("FailPopup", args, OnCloseFailPopup);
		}
		else {
			// 컨티뉴 수치 올리기
			SendContinueShowData();
			int useItem = 0;
			bool isTutorial = false;
            if (mahjong.State == Mahjong.GameState.STUCK || mahjong.State == Mahjong.GameState.LOSE) {
                isTutorial = TutorialManager.IsTutorialLevel(mahjong.CurrentLevel.LevelNumber) ? 
                    (mahjong.CurrentLevel.PackNumber == 0 && mahjong.CurrentLevel.LevelNumber == 3 ) : false;
                useItem = mahjong.ShuffleUsed;
            }
			else if (mahjong.State == Mahjong.GameState.TIMEOVER) {
                isTutorial = TutorialManager.IsTutorialLevel(mahjong.CurrentLevel.LevelNumber) ? 
                    (mahjong.CurrentLevel.PackNumber == 0 && mahjong.CurrentLevel.LevelNumber == 12) : false;
                useItem = mahjong.TimerUsed;
            }

            if (isDaily == true) {
                isTutorial = false;
            }

			Scene.ShowPopup ("ContinuePopup", new object[] { state, useItem, mahjong.HasContinue >= 2, isTutorial }, OnCloseContinuePopup);
		}
	}

	void OnCloseClearPopup (object obj) {
		string action = (string)obj;
		int currentPack = mahjong.CurrentLevel.PackNumber;
		int currentLevel = mahjong.CurrentLevel.LevelNumber;

        if (action == "Next") {
			int nextLevel = 0;
            if ( (currentLevel + 1) < DataContainer<Data.Root>.Data.packages[currentPack].levels.Length) {
                nextLevel = currentLevel + 1;
			}

			Scene.ShowPopup ("ReadyPopup", new object[]{currentPack, nextLevel, true}, (object readyResult) => {
				if ((string)readyResult == "Play") {
					StartGame (currentPack, nextLevel);
				} else if ((string)readyResult == "Cancel") {
                    Director.BuildLevelMeshDic (mahjong.CurrentLevel.PackNumber, () => {
						Scene.ChangeTo ("LevelScene", new object[] { mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber});
                    });
				}
			});

		} else if (action == "Clear") {
            Director.BuildLevelMeshDic (currentPack, () => {
				Scene.ChangeTo ("LevelScene", new object[] { currentPack, 0 });
            });

		} else if (action == "Exit") {
			if ( isDaily ) {
				Scene.ChangeTo ("DailyScene", new object[] { DailySceneHandler.PrevScene.PLAY, mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber });
			} else {
                Director.BuildLevelMeshDic(mahjong.CurrentLevel.PackNumber, () => {
					Scene.ChangeTo ("LevelScene", new object[] { mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber });
                });
			}
		} else {
			RestartGame ();
		}
	}

	void OnCloseContinuePopup (object obj) {
		string action = (string)obj;

		mahjong.HasContinue += 1;
		// Asking for an ad with no video to show gives up.
		if (action == "ShowAd" && !AdManager.IsPossibleToShowVideo()) {
            DWATTHelper.logEvent("RewardAds", new object[] { "ContinuePopup", "RequestFail" });
            action = "GiveUp";
		}
		if (action == "GiveUp") {
            DWATTHelper.endStageEvent (false); // 로그
            object[] args = new object[]{ mahjong.CurrentLevel, isDaily };
			Scene.ShowPopup ("FailPopup", args, OnCloseFailPopup);
		}else if (action == "ShowAd") {
            //보상형 광고 보기
            try {
                AdManager.ShowVideo("videoReward", (bool success) => {
                    AdManager.SkipInterstitial(30);
                    if (success) {
                        //아이템 증정
                        if (mahjong.State == Mahjong.GameState.TIMEOVER) {
                            // 타이머 1분 추가
                            this.controller.AddExtraTime(true);
                            this.controller.Resume();

                        } else if (mahjong.State == Mahjong.GameState.STUCK || mahjong.State == Mahjong.GameState.LOSE) {
                            // 셔플 1was
                            this.controller.Shuffle(true);
                            this.controller.Resume();
                        }
                        DWATTHelper.logEvent("RewardAds", new object[] { "ContinuePopup", "Receive" });
                    } else {
                        DWATTHelper.endStageEvent(false);
                        DWATTHelper.logEvent("RewardAds", new object[] { "ContinuePopup", "Fail" });
                        object[] args = new object[] { mahjong.CurrentLevel, isDaily };
                        Scene.ShowPopup("FailPopup", args, OnCloseFailPopup);
                    }
                }, 0);
            } catch (System.Exception) {
                if (mahjong.State == Mahjong.GameState.TIMEOVER) {
                    // 타이머 1분 추가
                    this.controller.AddExtraTime(true);
                    this.controller.Resume();

                } else if (mahjong.State == Mahjong.GameState.STUCK || mahjong.State == Mahjong.GameState.LOSE) {
                    // 셔플 1was
                    this.controller.Shuffle(true);
                    this.controller.Resume();
                }
            }
        } else if (action == "Use") {
			if (mahjong.State == Mahjong.GameState.TIMEOVER) {
				Wallet.Use ("timer", 1);
				Wallet.Save ();

				// 타이머 1분 추가
				this.controller.AddExtraTime(false);
				this.controller.Resume();
			}
			else if (mahjong.State == Mahjong.GameState.STUCK || mahjong.State == Mahjong.GameState.LOSE) {
				Wallet.Use ("shuffle", 1);
				Wallet.Save ();

				// 셔플 1was
				this.controller.Shuffle(false);
				this.controller.Resume();
			}
		}	else if (action == "Coin") {
			if (mahjong.State == Mahjong.GameState.TIMEOVER) {
				// 타이머 1분 추가
				this.controller.AddExtraTime(true);
				this.controller.Resume();
			}
			else if (mahjong.State == Mahjong.GameState.STUCK || mahjong.State == Mahjong.GameState.LOSE) {
				// 셔플 1was
				this.controller.Shuffle(true);
				this.controller.Resume();
			}
		}  else if (action == "Free") {
			if (mahjong.State == Mahjong.GameState.TIMEOVER) {
				// 타이머 1분 추가
				this.controller.AddExtraTime(false);
				this.controller.Resume();
			} else if (mahjong.State == Mahjong.GameState.STUCK || mahjong.State == Mahjong.GameState.LOSE) {
				// 셔플 1was
				this.controller.Shuffle(false);
				this.controller.Resume();
			}
		}
	}

	void OnCloseFailPopup (object obj) {
		string action = (string)obj;

		if (action == "Replay") {
			// retry 처리
			HeartManager.UseHeart (1);
			RestartGame ();
        } else if (action == "Close") {
            HeartManager.UseHeart(1);
            if (isDaily) {
				Scene.ChangeTo ("DailyScene", new object[] { DailySceneHandler.PrevScene.PLAY, mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber } );
			} else {
                Director.BuildLevelMeshDic(mahjong.CurrentLevel.PackNumber, () => {
					Scene.ChangeTo ("LevelScene", new object[] { mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber });
                });
			}

		} else if (action == "DailyAd") {
			AdManager.ShowVideo ("videoReward", (bool success) => {
                AdManager.SkipInterstitial(30);
                if (success) {
					HeartManager.UseHeart (1);
					DWATTHelper.logEvent ("RewardAds", new object[] { "FailPopup", "Receive" });
					RestartGame ();
				} else {
					DWATTHelper.logEvent ("RewardAds", new object[] { "FailPopup", "Fail" });
					Scene.ChangeTo ("DailyScene", new object[] { DailySceneHandler.PrevScene.PLAY, mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber});
				}
			}, 0);
		} else if (action == "DailyFree") {
			HeartManager.UseHeart (1);
			RestartGame ();
		}
	}

    #endregion

    #region etc

    void SendContinueShowData()
    {
        // A daily board's level is in the daily packs, named by its month as in SendStageStartEvent.
        Data.Level data_level;
        string packageName;
        if (isDaily) {
            data_level = DataContainer<Data.Root>.Data.dailyPacks[mahjong.CurrentLevel.PackNumber].levels[mahjong.CurrentLevel.LevelNumber];
            packageName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DailyGameManager.GetDailyMonthDateTime(mahjong.CurrentLevel.PackNumber).Month);
        } else {
            Data.Package data_pack = DataContainer<Data.Root>.Data.packages[mahjong.CurrentLevel.PackNumber];
            data_level = data_pack.levels[mahjong.CurrentLevel.LevelNumber];
            packageName = data_pack.display;
        }

        string eventName = string.Format("LevelContinue_{0}_{1}", packageName, data_level.index);
        data_level.record.continueCount += 1;
        data_level.SaveContext();
        string cnt = string.Format("{0}", data_level.record.continueCount);

        DWATTHelper.logEvent(eventName, cnt);
    }

    bool IsPackageCleared (int packNumber) {
		Data.Package pack = DataContainer<Data.Root>.Data.packages [packNumber];
		return pack.levels.Length == pack.ClearedLevelCount;
	}

	int GetNextNotClearedLevel (int packNum, int current) {
		int nextLevel = 0;
		for (int i = current; i < DataContainer<Data.Root>.Data.packages [packNum].levels.Length; i++) {
			if (DataContainer<Data.Root>.Data.packages [packNum].levels [i].record.clearCount == 0) {
				nextLevel = i;
				break;
			}
		}

		return nextLevel;
	}

	#endregion


}
