using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store: coins for money or a video on the coin tab; hearts for coins, packs and ad removal
/// for money, and the premium bundles on the item tab. It opens on the coin tab, and a coin item
/// the player cannot afford sends it back there (ToCoinTap).
/// </summary>
public class StorePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private GameObject coinTap;

	[SerializeField]
	private GameObject itemTap;

	[SerializeField]
	private StoreItem[] storeItems;

	[SerializeField]
	private Transform bundleRoot;

	private string[] bundleNames = { "packagebundle", "packagebundle2" };

	private List<BundleStoreItem> bundleItems = new List<BundleStoreItem>();

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		foreach (StoreItem item in storeItems) {
			item.SetUI();
		}

		// The bundles are stacked one under another, each as tall as its background.
		bool isWeekendSaleOn = CommonFunc.IsWeekendSaleOn();
		float y = 0f;
		foreach (string bundleName in bundleNames) {
			BundleStoreItem bundle = BMPool.GetItem("BundleStoreItem", bundleRoot).GetComponent<BundleStoreItem>();
			bundle.Init(bundleName, isWeekendSaleOn);

			float height = bundle.GetBGSize().y * 2f;
			bundle.transform.localPosition = new Vector3(0f, y, 0f);
			y -= height;
			bundleItems.Add(bundle);
		}

		ToCoinTap();
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");

		foreach (BundleStoreItem bundle in bundleItems) {
			BMPool.Abandon(bundle.gameObject);
		}
		bundleItems.Clear();
	}

	private void ToCoinTap() {
		coinTap.SetActive(true);
		itemTap.SetActive(false);
	}

	private void OnClickCoinTap(tk2dUIItem item) {
		if (item.IsPressed == true) return;
		BMSoundHelper.Play("button_common");

		ToCoinTap();
	}

	private void OnClickItemTap(tk2dUIItem item) {
		if (item.IsPressed == true) return;
		BMSoundHelper.Play("button_common");

		coinTap.SetActive(false);
		itemTap.SetActive(true);
	}

	private void OnEscape() {
		Scene.ClosePopup("StorePopup");
	}

	private void OnClickClose(tk2dUIItem item) {
		if (item.IsPressed == true) return;
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("StorePopup");
	}
}
