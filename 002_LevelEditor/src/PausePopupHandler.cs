/*
 * Pause popup during play. It shows the music, sound and auto-zoom toggles from the saved
 * settings, saves each toggle change at once, and opens the settings, restart and exit flows.
 * Restart and exit go through NewBoardPopup and close this popup, with Restart or Exit as result,
 * only when it returns true. Play, close and escape close it with Play.
 */
using UnityEngine;

public class PausePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private tk2dUIToggleButton musicToggle;

	[SerializeField]
	private tk2dUIToggleButton soundToggle;

	[SerializeField]
	private tk2dUIToggleButton zoomToggle;

	/// <summary>
	/// Cached on entry. OnClickZoomToggle writes through it, while music and sound go through
	/// DataContainer directly.
	/// </summary>
	private Data.Setting setting;

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		setting = DataContainer<Data.Root>.Data.gameData.record.setting;

		musicToggle.IsOn = setting.isMusicOn;
		soundToggle.IsOn = setting.isSoundOn;
		zoomToggle.IsOn = setting.isAutoZoomOn;
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("PausePopup", "Play");
	}

	private void OnEscape() {
		Scene.ClosePopup("PausePopup", "Play");
	}

	/// <summary>
	/// Turning music on starts the scene's BGM, chosen by scene name, only if it is not already
	/// playing. Turning it off fades the BGM out over 0.5.
	/// </summary>
	private void OnClickMusicBtn(tk2dUIToggleButton toggle) {
		BMSoundHelper.Play("button_common");

		DataContainer<Data.Root>.Data.gameData.record.setting.isMusicOn = toggle.IsOn;
		DataContainer<Data.Root>.Data.gameData.SaveContext();

		BMSoundHelper.EnableBGM = toggle.IsOn;

		if (toggle.IsOn == true) {
			if (Scene.CurrentScene().name == "MainScene" && BMSoundHelper.IsPlaying("bgm_main") == false) {
				BMSoundHelper.PlayBGM("bgm_main", 0, true);
			}
			else if (Scene.CurrentScene().name == "PlayScene" && BMSoundHelper.IsPlaying("bgm_play") == false) {
				BMSoundHelper.PlayBGM("bgm_play", 0, true);
			}
		}
		else {
			BMSoundHelper.StopBGM(0, true, 0.5f);
		}
	}

	/// <summary>
	/// The click sound plays after the new SFX setting is applied.
	/// </summary>
	private void OnClickSoundBtn(tk2dUIToggleButton toggle) {
		DataContainer<Data.Root>.Data.gameData.record.setting.isSoundOn = toggle.IsOn;
		DataContainer<Data.Root>.Data.gameData.SaveContext();

		BMSoundHelper.EnableSFX = toggle.IsOn;

		BMSoundHelper.Play("button_common");
	}

	private void OnClickZoomToggle(tk2dUIToggleButton toggle) {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		setting.isAutoZoomOn = toggle.IsOn;
		DataContainer<Data.Root>.Data.gameData.SaveContext();
	}

	private void OnClickSetting() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ShowPopup("SettingPopup");
	}

	private void OnClickRestart() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		// Restarting needs a heart; with none, the heart popup opens in Level mode.
		if (HeartManager.HasRemainHeart() == true) {
			Scene.ShowPopup("NewBoardPopup", "Restart", (obj) => {
				if ((bool)obj == true) {
					// 게임을 처음부터 다시 시작함
					Scene.ClosePopup("PausePopup", "Restart");
				}
			});
		}
		else {
			Scene.ShowPopup("HeartPopup", "Level");
		}
	}

	private void OnClickPlay() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("PausePopup", "Play");
	}

	private void OnClickExit() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		// On confirm, the play-scene BGM is faded out before this popup closes with Exit.
		Scene.ShowPopup("NewBoardPopup", "Exit", (obj) => {
			if ((bool)obj == true) {
				if (BMSoundHelper.IsPlaying("bgm_play") == true) {
					BMSoundHelper.StopBGM(0, true, 0.5f);
				}
				Scene.ClosePopup("PausePopup", "Exit");
			}
		});
	}

	/// <summary>
	/// Resets the toggle from the saved setting.
	/// </summary>
	private void ToggleMusicButton() {
		musicToggle.IsOn = DataContainer<Data.Root>.Data.gameData.record.setting.isMusicOn;
	}

	private void ToggleSoundButton() {
		soundToggle.IsOn = DataContainer<Data.Root>.Data.gameData.record.setting.isSoundOn;
	}
}
