/*
 * Help popup that plays sounds on open and close. Close and OK play the button sound and close it;
 * Escape closes it without a sound.
 */
using UnityEngine;

using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;

using Data;

public class CollectionHelpPopupHandler : MonoBehaviour, IPopupWnd {

	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	#region IPopupWnd implementation
	public void DoDataExchange ()
	{
	
	}
		
	public void OnEnterPopup (object param)
	{
		BMSoundHelper.Play("popup_in");
	}
	
	public void OnLeavePopup ()
	{
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	void OnEscape(){
		Scene.ClosePopup("CollectionHelpPopup",null);
	}

	#region handler
	void OnClickClose(){
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("CollectionHelpPopup", null);
	}
	
	void OnClickOK(){
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("CollectionHelpPopup", null);
	}
	#endregion
}
