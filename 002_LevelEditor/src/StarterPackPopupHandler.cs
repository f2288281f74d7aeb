using UnityEngine;

/// <summary>
/// The starter pack offer, and as WeekendSalePopupHandler the weekend sale's; each closes under its
/// own popup name. Buy closes with true, and the caller starts the purchase; close and escape close
/// with false.
/// </summary>
public class StarterPackPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	private void OnEscape() {
		Scene.ClosePopup(name, false);
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup(name, false);
	}

	private void OnClickBuy() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup(name, true);
	}
}
