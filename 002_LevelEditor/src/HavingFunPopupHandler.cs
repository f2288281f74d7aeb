/*
 * Yes/no popup that only plays sounds on entering and leaving. It closes with true only from the
 * positive button; close, negative and escape close with false. Every click handler ignores clicks
 * while Scene.IsPopupShowing is true.
 */
using UnityEngine;

public class HavingFunPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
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
		Scene.ClosePopup("HavingFunPopup", false);
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("HavingFunPopup", false);
	}

	private void OnClickPositive() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("HavingFunPopup", true);
	}

	private void OnClickNegative() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("HavingFunPopup", false);
	}
}
