using UnityEngine;

/// <summary>
/// The settings, opened from the pause menu. The close button and the back key close it.
/// </summary>
public class SettingPopupHandler : MonoBehaviour, IPopupWnd {
	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	private void OnEscape() {
		Scene.ClosePopup("SettingPopup");
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("SettingPopup");
	}
}
