/*
 * Plays the ribbon-clear celebration: stops the background music, plays its sound, shows the
 * firework for the animator's current state length and then closes itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PriveLio.Diagnostics;
using PriveLio.Context;

using Data;

public class ClearRibbonPopupHandler : MonoBehaviour, IPopupWnd {

	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	[SerializeField] ParticleSystem fireWork;
	[SerializeField] Animator animator;

    void Awake()
    {
        fireWork.gameObject.SetActive(false);
    }

	#region IPopupWnd implementation

	public void DoDataExchange ()
	{

	}

	public void OnEnterPopup (object param)
	{
		BMSoundHelper.StopBGM(0, true, 0.5f);
		BMSoundHelper.Play("popup_ribbonclear", false);
		StartCoroutine(CoClearAnimation());
	}

	#endregion

	public void OnLeavePopup ()
	{
	}

	IEnumerator CoClearAnimation(){
        fireWork.gameObject.SetActive(true);
		fireWork.Play();
		// Length of the state on layer 0 on the entry frame; it sets how long the firework plays.
		var animLength = animator.GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds(animLength);
		fireWork.Stop();
        fireWork.gameObject.SetActive(false);
		Scene.ClosePopup("ClearRibbonPopup", null);
	}
}
