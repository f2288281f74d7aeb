/*
 * Confirms buying one item. The object[] param gives the item name and price, and SetUI shows the
 * picture, price and description. Purchase closes with true only when CoinManager reports enough
 * coins; otherwise it opens the store and this popup stays open. No coins are spent here.
 */
using UnityEngine;

public class PurchaseItemPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private tk2dBaseSprite itemImage;

	[SerializeField]
	private tk2dTextMesh itemDescText;

	[SerializeField]
	private tk2dTextMesh itemPriceText;

	private string itemName;

	private int itemPrice;

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		if (param != null && param is object[]) {
			var args = (object[])param;
			itemName = (string)args[0];
			itemPrice = (int)args[1];
		}

		SetUI();
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	private void SetUI() {
		itemImage.SetSprite("image_" + itemName);
		itemPriceText.text = itemPrice.ToString();

		string desc = string.Empty;
		// Names other than hint, shuffle, bomb and timer get no description text.
		switch (itemName) {
			case "hint": {
				desc = "It shows a pair of tiles!";
				break;
			}
			case "shuffle": {
				desc = "It shuffles tiles instantly!";
				break;
			}
			case "bomb": {
				desc = "It removes three random\npairs of tiles!";
				break;
			}
			case "timer": {
				desc = "It adds 30 seconds!";
				break;
			}
		}

		itemDescText.text = desc;
	}

	private void OnEscape() {
		Scene.ClosePopup("PurchaseItemPopup", false);
	}

	/// <summary>
	/// Unlike the other popups' handlers, close and purchase do not check Scene.IsPopupShowing.
	/// </summary>
	private void OnClickClose() {
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("PurchaseItemPopup", false);
	}

	private void OnClickPurchase() {
		if (CoinManager.HasEnoughCoin(itemPrice) == true) {
			BMSoundHelper.Play("button_buy");
			Scene.ClosePopup("PurchaseItemPopup", true);
		}
		else {
			BMSoundHelper.Play("button_common");
			Scene.ShowPopup("StorePopup");
		}
	}
}
