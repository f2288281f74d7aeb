/*
 * Confirmation popup for restarting or quitting a board. The string param picks the texts and
 * decoration. The popup closes with true only from yes, and with false from close, no and escape;
 * PausePopupHandler opens it with Restart or Exit and acts only on true.
 */
using UnityEngine;

public class NewBoardPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private GameObject decoRoot;

	[SerializeField]
	private tk2dTextMesh title;

	[SerializeField]
	private tk2dTextMesh btnText;

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		// A missing or non-string param fails an assert and leaves the texts as they were.
		if (param != null && param is string) {
			string type = (string)param;
			SetUI(type);
		}
		else {
			PriveLio.Diagnostics.Debugger.Assert(false, "NewBoardPopup.OnEnterPopup - Param is null");
		}
	}

	private void SetUI(string type) {
		// Restart hides the decoration and Exit shows it; any other string only asserts.
		if (type == "Restart") {
			title.text = "Restart Game?";
			btnText.text = "Restart";
			decoRoot.SetActive(false);
		}
		else if (type == "Exit") {
			title.text = "Quit Game?";
			btnText.text = "Quit";
			decoRoot.SetActive(true);
		}
		else {
			PriveLio.Diagnostics.Debugger.Assert(false, "NewBoardPopup.SetUI - type is wrong");
		}
	}


	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	private void OnEscape() {
		Scene.ClosePopup("NewBoardPopup", false);
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("NewBoardPopup", false);
	}

	private void OnClickNo() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("NewBoardPopup", false);
	}

	private void OnClickYes() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("NewBoardPopup", true);
	}
}
