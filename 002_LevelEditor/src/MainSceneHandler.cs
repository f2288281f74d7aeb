using UnityEngine;

/// <summary>
/// The title screen, the first scene: play goes to the package list, and the back key asks
/// whether to quit.
/// </summary>
public class MainSceneHandler : MonoBehaviour, IGameScene
{
	public void DoDataExchange()
	{
	}

	public void OnEnterScene(object param)
	{
		if (!BMSoundHelper.IsPlaying("bgm_main"))
		{
			BMSoundHelper.PlayBGM("bgm_main");
		}
	}

	public void OnLeaveScene()
	{
	}

	private void OnClickPlay(tk2dUIItem item)
	{
		if (item.IsPressed) return;

		BMSoundHelper.Play("button_common");
		Scene.ChangeTo("PackageScene");
	}

	private void OnEscape()
	{
		Scene.ShowPopup("ExitPopup", null, (obj) =>
		{
			if ((bool)obj)
			{
				Application.Quit();
			}
		});
	}
}
