/*
 * Message popup shown after a package is cleared. Its bool param chooses between the
 * all-packages-done text and the next-package text, and close, OK and escape all just close it.
 */
using UnityEngine;

public class PackageClearPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private tk2dTextMesh clearText;

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		PriveLio.Diagnostics.Debugger.Assert(param != null, "PackageClearPopup.OnEnterPopup - param is null");

		// The param is unboxed straight to bool, so it must be a boxed bool.
		bool isLast = (bool)param;

		if (isLast == true) {
			clearText.text = "Completed all the packages!\nPlease wait new package.";
		}
		else {
			clearText.text = "Congratulations!\nChallenge next package!";
		}
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	private void OnEscape() {
		Scene.ClosePopup("PackageClearPopup");
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("PackageClearPopup");
	}

	private void OnClickOK() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("PackageClearPopup");
	}
}
