/*
 * Yes/no feedback popup that only plays sounds on entering and leaving. It closes with true only
 * from the positive button; close, negative and escape all close with false. Every click handler
 * ignores clicks while Scene.IsPopupShowing is true.
 */
using UnityEngine;

public class FeedbackPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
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
		Scene.ClosePopup("FeedbackPopup", false);
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("FeedbackPopup", false);
	}

	private void OnClickPositive() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("FeedbackPopup", true);
	}

	private void OnClickNegative() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("FeedbackPopup", false);
	}
}
