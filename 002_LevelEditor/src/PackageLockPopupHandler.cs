/*
 * Tells the player a package is locked, always with the same message. It closes with true from OK
 * and with false from close or escape.
 */
using UnityEngine;

public class PackageLockPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private tk2dTextMesh messageText;

	void Start () {
	
	}

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		// Only asserts that a param is given; its value is not used.
		PriveLio.Diagnostics.Debugger.Assert(param != null);
		messageText.text = "Clear the previous package\nto unlock this package.";
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	private void OnEscape() {
		Scene.ClosePopup("PackageLockPopup", false);
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("PackageLockPopup", false);
	}

	private void OnClickOK() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("PackageLockPopup", true);
	}
}
