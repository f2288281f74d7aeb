/*
 * Shows the heart popup: the heart count or unlimited state, the time to the next heart, a
 * free-heart button backed by a rewarded video and a coin-paid full refill. OnEnterPopup sets the
 * title from its string param and subscribes UpdateUI to HeartManager.onHeartTimeElapsed so the
 * timer keeps changing. OnLeavePopup unsubscribes, so the two calls must stay paired. Disabled
 * buttons are drawn at 0.4 alpha with their BoxCollider off.
 */
using UnityEngine;
using PriveLio;

public class HeartPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private tk2dTextMesh titleText;

	[SerializeField]
	private tk2dBaseSprite freeBtn;

	[SerializeField]
	private tk2dBaseSprite freeBtnIcon;

	[SerializeField]
	private tk2dTextMesh freeBtnText;

	[SerializeField]
	private GameObject fullHeartRoot;

	[SerializeField]
	private GameObject normalHeartRoot;

	[SerializeField]
	private tk2dTextMesh normalHeartText;

	[SerializeField]
	private tk2dTextMesh heartTimeText;

	[SerializeField]
	private GameObject fullRefillPurchase;

	[SerializeField]
	private tk2dBaseSprite heartCount;


	/// <summary>
	/// Coin cost of a full refill, checked and spent in OnClickRefill.
	/// </summary>
	private int FULL_REFILL_PRICE = 90;

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		// Any other string, or no string, leaves the title as it was.
		if (param != null && param is string) {
			string type = (string)param;
			if (type == "Overlay") {
				titleText.text = "Get more Hearts";
			}
			else if (type == "Level") {
				titleText.text = "No more Hearts!";
			}
		}

		SetFreeBtn();
		HeartManager.onHeartTimeElapsed += UpdateUI;
		UpdateUI();
	}

	/// <summary>
	/// The free button is dimmed and unclickable when hearts are full or no video can be shown. The
	/// icon and text take the button's color, so all three fade together.
	/// </summary>
	private void SetFreeBtn() {
		bool isMax = HeartManager.IsHeartMaximum();
		var color = freeBtn.color;

		if (isMax == true || PriveLio.Context.AdManager.IsPossibleToShowVideo() == false) {
			color.a = 0.4f;
			freeBtn.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		else {
			color.a = 1f;
			freeBtn.gameObject.GetComponent<BoxCollider>().enabled = true;
		}

		freeBtn.color = color;
		freeBtnIcon.color = color;
		freeBtnText.color = color;
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");

		HeartManager.onHeartTimeElapsed -= UpdateUI;
	}

	/// <summary>
	/// Heart sprite names come from the count; for example, 3 hearts gives heart_b_3. Unlimited
	/// mode uses its own sprite and always disables the refill.
	/// </summary>
	private void UpdateUI() {
		if (HeartManager.IsUnlimitedOn() == true) {
			fullHeartRoot.SetActive(false);
			normalHeartRoot.SetActive(true);
			heartCount.SetSprite("heart_b_unlimited");

			normalHeartText.text = "Remaining time";

			ActivatePurchaseBtn(fullRefillPurchase, false);
		}
		else {
			bool isFull = HeartManager.IsHeartMaximum();

			fullHeartRoot.SetActive(isFull);
			normalHeartRoot.SetActive(!isFull);
			heartCount.SetSprite("heart_b_" + HeartManager.GetHeartCount());

			normalHeartText.text = "Time to next heart";

			ActivatePurchaseBtn(fullRefillPurchase, !isFull);
		}

		heartTimeText.text = HeartManager.GetRemainTimeString();
	}

	/// <summary>
	/// Sets alpha on the colored object of go and of each direct child; grandchildren are not
	/// touched.
	/// </summary>
	private void ActivatePurchaseBtn(GameObject go, bool activate) {
		go.GetComponent<BoxCollider>().enabled = activate;
		float alpha = activate == true ? 1f : 0.4f;

		object obj = CommonFunc.FindColoredObject(go);
		if (obj != null) {
			ChangeObjectAlpha(obj, alpha);
		}

		foreach (Transform child in go.transform) {
			obj = CommonFunc.FindColoredObject(child.gameObject);
			if (obj != null) {
				ChangeObjectAlpha(obj, alpha);
			}
		}
	}

	/// <summary>
	/// Reads and writes the property by the name color, so target must expose a Color property with
	/// that name.
	/// </summary>
	private void ChangeObjectAlpha(object target, float targetAlpha) {
		Color color = target.GetPropValue<Color>("color");
		color.a = targetAlpha;
		target.SetPropValue("color", color);
	}

	private void OnEscape() {
		Scene.ClosePopup("HeartPopup");
	}

	private void OnClickClose(tk2dUIItem item) {
		if (item.IsPressed == true) return;
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("HeartPopup");
	}

	private void OnClickOne(tk2dUIItem item) {
		if (item.IsPressed == true) return;
		if (Scene.IsPopupShowing == true) return;

		if (PriveLio.Context.AdManager.IsPossibleToShowVideo() == false) return;
		BMSoundHelper.Play("button_common");

		// Whether or not the video succeeded, the callback skips the next interstitial and
		// re-evaluates the free button.
		PriveLio.Context.AdManager.ShowVideo("videoReward", (bool success) => {
			PriveLio.Context.AdManager.SkipInterstitial();
			if (success == true) {
				HeartManager.GainHeart(1);
				UpdateUI();
			}

			SetFreeBtn();
		});
	}

	private void OnClickRefill(tk2dUIItem item) {
		if (item.IsPressed == true) return;
		if (Scene.IsPopupShowing == true) return;

		// Without enough coins the store popup opens instead and nothing is spent.
		if (CoinManager.HasEnoughCoin(FULL_REFILL_PRICE) == false) {
			Scene.ShowPopup("StorePopup");

			BMSoundHelper.Play("button_common");
		}
		else {
			// Disables the refill button before spending, and it stays disabled until UpdateUI
			// next runs.
			ActivatePurchaseBtn(item.gameObject, false);
			BMSoundHelper.Play("button_buy");

			CoinManager.Use(FULL_REFILL_PRICE, "Heart_refill");
			HeartManager.GainHeart(6);
			SetFreeBtn();
		}
	}
}
