/*
 * Shows a gift or package-clear popup with one reward. OnEnterPopup stores a type string and an
 * optional item type and amount from an object[] param, then SetUI picks the texts, decoration,
 * reward picture and visible buttons. The gift type offers a reward button plus close, while the
 * other types show a single get button, and a heart item always ends on the get button. Reward
 * clicks call whatever the static onClickReward holds. Close and get close the popup once per
 * showing, guarded by alreadyClosed.
 */
using System;
using UnityEngine;

public class GiftPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private tk2dTextMesh titleText;

	[SerializeField]
	private tk2dTextMesh descText;

	[SerializeField]
	private GameObject decoRoot;

	[SerializeField]
	private GameObject heartRoot;

	[SerializeField]
	private GameObject itemRoot;

	[SerializeField]
	private GameObject closeBtn;

	[SerializeField]
	private GameObject getBtn;

	[SerializeField]
	private GameObject rewardBtn;

	[SerializeField]
	private tk2dBaseSprite itemImage;

	[SerializeField]
	private tk2dTextMesh amountText;

	private string type;

	private string itemType;

	private int itemAmount;

	/// <summary>
	/// Shared by all instances; OnClickReward does nothing while it is null.
	/// </summary>
	public static Action onClickReward;

	/// <summary>
	/// Reset on each entry so that close and get call ClosePopup at most once per showing.
	/// </summary>
	private bool alreadyClosed;

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");
		BMSoundHelper.Play("popup_gift");

		alreadyClosed = false;

		// A non-array param keeps type, itemType and itemAmount from the last entry.
		if (param != null && param is object[]) {
			var args = (object[])param;
			type = (string)args[0];
			// With a single argument no item is given, so itemType becomes null and the amount 0.
			if (args.Length > 1) {
				itemType = (string)args[1];
				itemAmount = (int)args[2];
			}
			else {
				itemType = null;
				itemAmount = 0;
			}
		}

		SetUI();
	}

	private void SetUI() {
		if (type == "gift") {
			titleText.text = "Rolly's Gift!";
			descText.text = "Thank you for helping me!\nHere is a little gift.";
			decoRoot.SetActive(true);
			SetRewardButton(true);
		}
		else if (type == "clear") {
			titleText.text = "Package Clear!";
			descText.text = "Congratulations!\nChallenge next package!";
			decoRoot.SetActive(false);
			SetRewardButton(false);
		}
		else if (type == "last") {
			titleText.text = "Package Clear!";
			descText.text = "Completed all the packages!\nPlease wait new package.";
			decoRoot.SetActive(false);
			SetRewardButton(false);
		}
		else {
			PriveLio.Diagnostics.Debugger.Assert(false, "GiftPopupHandler.SetUI - type is wrong");
		}

		// Runs after the type branch, so a heart item overrides the reward buttons chosen above.
		if (itemType == "heart") {
			heartRoot.SetActive(true);
			itemRoot.SetActive(false);
			SetRewardButton(false);
		}
		else {
			heartRoot.SetActive(false);
			itemRoot.SetActive(true);

			// 이미지 설정
			if (itemType == "coin") {
				itemImage.SetSprite("coin_1350");
			}
			else {
				// Other items use image_ plus the item type; for example, bomb gives image_bomb.
				itemImage.SetSprite("image_" + itemType);
			}
			// The amount shows as x plus the number; for example, 3 gives x3.
			amountText.text = "x" + itemAmount.ToString();
		}
	}

	private void SetRewardButton(bool isReward) {
		if (isReward == true) {
			closeBtn.SetActive(true);
			rewardBtn.SetActive(true);
			getBtn.SetActive(false);

			// 광고 이벤트
			DWATTHelper.logEvent("RewardAds", "GiftPopup", "Show");
		}
		else {
			closeBtn.SetActive(false);
			rewardBtn.SetActive(false);
			getBtn.SetActive(true);
		}
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		if (alreadyClosed == true) return;
		alreadyClosed = true;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("GiftPopup");
	}

	private void OnClickGet() {
		if (Scene.IsPopupShowing == true) return;
		if (alreadyClosed == true) return;
		alreadyClosed = true;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("GiftPopup");
	}

	/// <summary>
	/// Unlike close and get, this checks neither IsPopupShowing nor alreadyClosed, and it does not
	/// close the popup.
	/// </summary>
	public void OnClickReward(tk2dUIItem item) {
		if (item.IsPressed == true) return;
		
		// 광고 이벤트
		DWATTHelper.logEvent("RewardAds", "GiftPopup", "Click");

		if (onClickReward != null) {
			onClickReward();
		}
	}
}
