/*
 * Drives the top bar of hearts, coins and stars, showing or hiding each group by current scene or
 * popup. Entering refreshes hearts and coins and subscribes to heart, coin, scene and popup
 * events; leaving removes the same handlers, so enter and leave must be paired or handlers are
 * added twice. Scene and popup events all end in SetUIByType, which also lifts the bar's camera
 * above an open popup.
 */
using UnityEngine;

public class MenuOverlayHandler : MonoBehaviour, IUIOverlay, IHandlerBase
{
	public enum Type
	{
		FULL,
		PACK,
		LEVEL,
		COIN_ONLY,
		HEART_COIN,
		HIDE
	}

	[SerializeField]
	Camera	cam;
	[SerializeField]
	GameObject	curtain;
	[SerializeField]GameObject	heartRoot;
	[SerializeField]GameObject	coinRoot;
	[SerializeField]GameObject	starRoot;
	[SerializeField]tk2dBaseSprite	heartCount;
	[SerializeField]tk2dTextMesh	heartTimeText;
	[SerializeField]tk2dTextMesh	coinCountText;
	[SerializeField]tk2dTextMesh	starCountText;
	Type	type;

	public void DoDataExchange()
	{

	}

	/// <summary>
	/// Sets the heart display on wake, before any event subscription exists.
	/// </summary>
	public void Awake()
	{
		OnHeartTimeElapsed();
	}

	public void OnEnterUIOveray(object param)
	{
		OnHeartTimeElapsed();
		OnUpdateCoin();

		HeartManager.onHeartTimeElapsed += OnHeartTimeElapsed;
		CoinManager.onUpdateCoin += OnUpdateCoin;
		Scene.onSceneEntered += OnSceneChanged;
		Scene.onSceneLeaved += OnSceneChanged;
		Scene.onPopupOpened += OnPopupOpened;
		Scene.onPopupClosed += OnPopupClosed;
	}

	public void OnLeaveUIOveray()
	{
        // Drops the camera back to depth 0 if it was raised over a popup.
        if (Scene.IsPopupOpen())
        {
			cam.depth = 0f;
        }

		HeartManager.onHeartTimeElapsed -= OnHeartTimeElapsed;
		CoinManager.onUpdateCoin -= OnUpdateCoin;
		Scene.onSceneEntered -= OnSceneChanged;
		Scene.onSceneLeaved -= OnSceneChanged;
		Scene.onPopupOpened -= OnPopupOpened;
		Scene.onPopupClosed -= OnPopupClosed;
	}

	void SetUIByType(Type type)
	{
        if (Scene.IsPopupOpen())
        {
			// One above the popup camera so the bar draws on top of the popup.
			cam.depth = Scene.PopupCamera.depth + 1f;
        }
        else
        {
			cam.depth = 0;
        }

		// All groups are shown first and each type then hides some, so FULL, PACK and LEVEL show
		// all three.
		heartRoot.SetActive (true);
		starRoot.SetActive (true);
		coinRoot.SetActive (true);
		// The star total, whichever type shows it.
		starCountText.text = DataContainer<Data.Root>.Data.TotalEarnedStarCount.ToString();

		if (type == Type.PACK)
        {
        }
        else if (type == Type.LEVEL)
        {

        }
		else if (type == Type.COIN_ONLY)
		{
			heartRoot.SetActive (false);
			starRoot.SetActive (false);
		}
		else if (type == Type.HEART_COIN)
		{
			starRoot.SetActive (false);
		}
		else if (type == Type.HIDE)
		{
			heartRoot.SetActive (false);
			starRoot.SetActive (false);
			coinRoot.SetActive (false);
		}
	}

	void OnHeartTimeElapsed()
	{
		if (HeartManager.IsUnlimitedOn())
		{
			heartCount.SetSprite("num_heart_unlimited");
		}
		else
		{
			// The sprite name is built from the count, e.g. 3 gives "num_heart_3".
			heartCount.SetSprite("num_heart_" + HeartManager.GetHeartCount());
		}

		heartTimeText.text = HeartManager.GetRemainTimeString();
	}

	void OnUpdateCoin()
	{
		coinCountText.text = string.Format("{0:d}", CoinManager.Amount());
	}

	void OnSceneChanged()
	{
		// MainScene and PlayScene hide the bar; any scene name not listed gets FULL.
		if (Scene.CurrentScene().name == "MainScene")
		{
			SetUIByType(Type.HIDE);
		}
        else if (Scene.CurrentScene().name == "LevelScene")
        {
			SetUIByType(Type.LEVEL);
        }
		else if (Scene.CurrentScene().name == "PackageScene")
        {
			SetUIByType(Type.PACK);	
        }
		else if (Scene.CurrentScene().name =="PlayScene")
        {
			SetUIByType(Type.HIDE);
        }
        else
        {
			SetUIByType(Type.FULL);
        }
	}

	void OnPopupOpened()
	{
		// Popups not listed here leave the bar as it was.
		if (Scene.CurrentPopup().name == "StorePopup")
		{
			SetUIByType(Type.HEART_COIN);
		}
		else if (Scene.CurrentPopup().name == "HeartPopup")
		{
			SetUIByType(Type.HEART_COIN);
		}
		else if (Scene.CurrentPopup().name == "ContinuePopup")
		{
			SetUIByType(Type.COIN_ONLY);
		}
		else if (Scene.CurrentPopup().name == "PurchaseItemPopup")
		{
			SetUIByType(Type.COIN_ONLY);
		}
	}

	void OnPopupClosed()
	{
		// Same scene mapping as OnSceneChanged, restoring the scene's layout once a popup closes.
		if (Scene.CurrentScene().name == "MainScene")
		{
			SetUIByType(Type.HIDE);
		}
		else if (Scene.CurrentScene().name == "LevelScene")
        {
			SetUIByType(Type.LEVEL);
        }
        else if (Scene.CurrentScene().name == "PackageScene")
        {
			SetUIByType(Type.PACK);
        }
     	else if (Scene.CurrentScene().name == "PlayScene")
        {
			SetUIByType(Type.HIDE);
        }
        else
        {
			SetUIByType(Type.FULL);
        }
	}

	void OnClickBack()
	{

        BMSoundHelper.Play("button_common", false, 1);
		// Passes the back press on to the scene's IHandlerBase handlers by message name.
		Scene.SendMessage<IHandlerBase>("OnClickBack");
	}

	void OnClickStore()
	{
		// Ignored while any popup is open, so a second popup is not opened over it.
		if (Scene.IsPopupOpen())
		{
			return;
		}

		BMSoundHelper.Play("button_common", false, 1);
		Scene.ShowPopup("StorePopup", "Overlay", (obj) =>
		{
		});
	}

	void OnClickHeart()
	{
		if (Scene.IsPopupOpen())
		{
			return;
		}

		BMSoundHelper.Play("button_common", false, 1);
		Scene.ShowPopup("HeartPopup", "Overlay", (obj) =>
		{
		});
	}
}
