/*
 * Shows a static help popup that only plays open and close sounds; the close and OK buttons both
 * close it with a null result, and so does escape.
 */
using PriveLio.Diagnostics;
using PriveLio.Context;
using UnityEngine;

public class DailyGameHelpPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    private Camera cam = null;

    [SerializeField]
    private GameObject curtain = null;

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

    /// <summary>
    /// Escape closes it without the button sound.
    /// </summary>
    private void OnEscape()
    {
        Scene.ClosePopup("DailyGameHelpPopup", null);
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("DailyGameHelpPopup", null);
    }

    private void OnClickOK()
    {
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("DailyGameHelpPopup", null);
    }

}
