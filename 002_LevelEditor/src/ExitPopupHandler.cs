/*
 * Asks the player to confirm quitting: the quit button closes the popup with true, while escape,
 * close and play-on all close it with false.
 */
using PriveLio.Diagnostics;
using UnityEngine;

public class ExitPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam = null;

    [SerializeField] private GameObject curtain = null;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    private void OnEscape()
    {
        Scene.ClosePopup("ExitPopup", false);
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("button_common");

        Scene.ClosePopup("ExitPopup", false);
    }

    private void OnClickQuit()
    {
        // Quit and play-on ignore taps while another popup is on top; escape and the close button
        // skip that check.
        if (true == Scene.IsPopupShowing)
            return;

        BMSoundHelper.Play("button_common");

        Scene.ClosePopup("ExitPopup", true);
    }

    private void OnClickPlayOn()
    {
        if (true == Scene.IsPopupShowing)
            return;

        BMSoundHelper.Play("button_common");

        Scene.ClosePopup("ExitPopup", false);
    }

}
