/*
 * Drives the package selection screen: a horizontal pager with one page per published package, and
 * a pooled "Rolly" animator that jumps between unlocked pages. On entry, OnEnterScene rebuilds the
 * pager and then decides between the daily spin and the daily reward popups. After that it
 * refreshes the starter pack, weekend sale, daily and collection widgets. Page changes come in
 * through the IScrollLevel callbacks and the pager's down, up and swipe-complete handlers. These
 * share currentPage, rollyOnPage and swipeFromScroll, and the blocker object is shown while a page
 * change is in flight. Offer buttons are kept up to date by coroutines started by name, which are
 * restarted each time a button is refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using PriveLio.Context;
using Data;

/// <summary>
/// Scene controller for choosing a package; it also acts as the pager's callback target through
/// IScrollLevel.
/// </summary>
public class PackageSceneHandler : MonoBehaviour, IGameScene, IScrollLevel
{
	//Resource 
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	[SerializeField] private tk2dTextMesh titleText;
	[SerializeField] private GameObject starCountRoot; 
	[SerializeField] private tk2dTextMesh starCount; 
	[SerializeField] private GameObject dailySpinButton;
	[SerializeField] private GameObject starterPackButton;
	[SerializeField] private tk2dTextMesh starterPackTime;
	[SerializeField] private GameObject weekendSaleButton;
	[SerializeField] private tk2dTextMesh weekendSaleTime;
	
	[SerializeField] private GameObject comingSoon;
	
	[SerializeField] private tk2dUIScrollPage pager;
	[SerializeField] private GameObject contents;
	[SerializeField] private GameObject rightBtn;
	[SerializeField] private GameObject leftBtn;
	[SerializeField] private GameObject blocker;
	
	[SerializeField] private GameObject dailyBtn;
	[SerializeField] private GameObject dailyBadge;
	[SerializeField] private GameObject collectionBadge;
	
	[SerializeField] private BackgroundChanger bgChanger;
	
	/// <summary>
	/// Indexed by package index: entry i is the effect for package i, and any entry may be null.
	/// </summary>
	[SerializeField] private GameObject[] effectItems; 
	
	/// <summary>
	/// Pooled animator that is replaced rather than reused whenever the page setup runs or Rolly
	/// jumps.
	/// </summary>
	private Animator rolly;
	/// <summary>
	/// Page Rolly currently stands on; it can differ from currentPage until a swipe completes on an
	/// unlocked package.
	/// </summary>
	private int rollyOnPage;
	/// <summary>
	/// Last page index seen by OnChangedPage, used to detect an actual page change.
	/// </summary>
	private int currentPage;
	
	private List<PackageItem> itemList = new List<PackageItem>();
	private Vector3 rollyOrigin;
	
	private const float START_Y = 5.8f;
	private const float ITEM_GAP_Y = 2.9f;
	
	//Scene
	public void DoDataExchange()
	{

	}
	
	public void OnEnterScene(object param)
	{		
		if (!BMSoundHelper.IsPlaying("bgm_main"))
		{	
			BMSoundHelper.PlayBGM("bgm_main");
		}
		
		// Package data must be prepared before SetupPackagePager reads DataContainer packages and
		// their records.
		Director.SetupPackages();
		SetupPackagePager();

		// Before the seven-day reward period expires, the daily spin button is hidden and the
		// daily reward popup is offered instead.
		if (CommonFunc.IsSevenDayRewardExpired())
		{
			if (CommonFunc.IsTodayFirstSession())
			{
				CommonFunc.UpdateSessionDate();
				
				// Only the first session of a day opens the spin popup on its own; the session
				// date is stored first so that re-entering the scene the same day does not open it
				// again.
				Scene.ShowPopup("DailySpinPopup", null, (obj) =>
				{
					SetDailySpinButton();
				});
			}
			else
			{
				SetDailySpinButton();
			}
		}
		else
		{
			dailySpinButton.SetActive(false);
		

			if (HasDailyReward())
			{
				ShowDailyRewardPopup();
			}
		}
		
		SetStarterPackButton();
		SetWeekendSaleButton();
		
		
		UpdateDailyButton();
		UpdateDailyBadge();
		UpdateCollectionBadge();
	}
	
	public void OnLeaveScene()
	{
		// Rebind resets the animator's state so the pooled Rolly does not keep a running jump
		// animation.
		if (rolly != null)
			rolly.Rebind();
	}
	
	private void OnEscape()
	{
		Scene.ChangeTo("MainScene");
	}
	
	private void ShowDailyRewardPopup()
	{	
		Scene.ShowPopup("DailyRewardPopup", null, (obj) =>
		{
			Scene.ShowPopup("DailyRewardReceivePopup", obj);
		});
	}
	
	bool HasDailyReward()
	{
		// Days since install select the reward slot, e.g. installed 3 days and 5 hours ago gives
		// position 3, which checks dailyRewardReceived[3]; from day 7 on no reward is offered.
		DateTime first = BMPlatform.installed.ToLocalTime();
		TimeSpan diff = DateTime.Now.ToLocalTime() - first;
		int position = diff.Days;
		if (position >= 7) return false;
		
		return !DataContainer<Data.Root>.Data.gameData.record.dailyRewardReceived[position];
	}
	
	/// <summary>
	/// False only for the page change started by the left or right button, so that change skips the
	/// slide sound; OnChangedPage sets it back to true.
	/// </summary>
	bool swipeFromScroll = true;
	private void SetupPackagePager(int targetPage = -1)
    {
		blocker.SetActive(false);
		swipeFromScroll = true;
		
        // Earlier items are returned to the pool so repeated scene entries do not stack pages.
        if (itemList.Count > 0)
        {
            foreach (var item in itemList)
            {
                BMPool.Abandon(item.gameObject);
            }

            itemList.Clear();
        }

        int itemCount = DataContainer<Data.Root>.Data.packages.Length;

        // Only published packs are pages: the unpublished ones are the last packs, not out yet.
        pager.PageCount = DataContainer<Data.Root>.Data.packages.Count(p => p.isPublished);

        // Sized by all packages but filled only at published indices, so a page index maps
        // directly to its package index and unpublished slots stay null.
        GameObject[] tempArray = new GameObject[itemCount];
        for (int i = 0; i < tempArray.Length; i++)
        {
            if (DataContainer<Data.Root>.Data.packages[i].isPublished == false)
            {
				continue;
            }

            PackageItem item = BMPool.GetItem("PackageItem", this.contents.transform).GetComponent<PackageItem>();
            item.Init(i);

            // Each item sits at its package index times the page gap, e.g. package 2 at x = 2 *
            // pageGap.
            item.transform.localPosition = new Vector3(i * pager.pageGap, 0, -0.1f);
            tempArray[i] = item.gameObject;
            itemList.Add(item);
        }

        pager.customPages = tempArray;

		if (targetPage == -1)
		{
			rollyOnPage = DataContainer<Data.Root>.Data.gameData.record.lastPlayedPack;
	        // Clamps a stale last-played pack index to the last page.
	        if (rollyOnPage >= pager.PageCount)
	        {
	            rollyOnPage = pager.PageCount - 1;
	        }
		}
		else
		{
			rollyOnPage = targetPage;
		}

        this.currentPage = rollyOnPage;
        // Rolly starts on the same page the pager opens on, so no jump is played on entry.
        pager.ChangePage(rollyOnPage, false, 0.5f);

		SetTitleText(rollyOnPage);
		SetPackageEffect(rollyOnPage);
		SetPageButton(rollyOnPage);
        if (rolly == null)
        {
            rolly = BringNewRolly();
        }
        else
        {
            BMPool.Abandon(rolly.gameObject);
            rolly = BringNewRolly();
        }

        rolly.Play("idle");
    }
	
	public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
	{	
		// The blocker is raised only for a real page change and is lowered again in
		// OnCompleteSwipe.
		if (pageIndex != currentPage)
		{
			blocker.SetActive(true);
			
			if (swipeFromScroll) BMSoundHelper.Play("slide");
			else swipeFromScroll = true;
			
			currentPage = pageIndex;
		}
		if (pageIndex >= 0 && pageIndex < pager.PageCount)
		{
			if (pageIndex < DataContainer<Data.Root>.Data.packages.Length)
			{
				PackageItem item = pager.customPages[pageIndex].GetComponent<PackageItem>();
				// Re-inits the page item so it reflects the current package record.
				item.Init(pageIndex);

				SetTitleText(pageIndex);
				
				bgChanger.SetBackground(pageIndex);
				
				SetPackageEffect(pageIndex);
			}
			
			
			SetPageButton(pageIndex);
		}
		
	
	}
	
	public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
	{
		
	}


	public void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
	{
		enable = true;
	}
	
	private void SetTitleText(int packNum)
	{		
		Data.Package package = DataContainer<Data.Root>.Data.packages[packNum];
		titleText.gameObject.SetActive(true);
		titleText.text = package.display;
			
		titleText.color = ThemeManager.GetTheme(packNum).TitleTextColor;
		
		
		if (package.record.isLocked)
		{
			starCountRoot.gameObject.SetActive(false);
		}
		else
		{
			starCountRoot.gameObject.SetActive(true);
			starCount.text = string.Format("{0} / {1}", package.EarnedStarCount, package.TotalStarCount);
		}
	}
	
	private void SetPageButton(int pageIndex)
	{
		// Hides the right arrow on the last page and the left arrow on the first; with a single
		// page both are hidden.
		rightBtn.SetActive(!(pageIndex == pager.PageCount - 1));
		leftBtn.SetActive(!(pageIndex == 0));
	}
	
	private void SetPackageEffect(int index)
	{
		// Past the package range every effect is hidden; unlike the loop below, this path does not
		// skip null entries.
		if (index >= DataContainer<Data.Root>.Data.packages.Length)
		{
			for (int j = 0; j < effectItems.Length; j++)
			{
				effectItems[j].SetActive(false);
			}
			
			return;
		}
		
		Data.Package package = DataContainer<Data.Root>.Data.packages[index];
		for (int i = 0; i < effectItems.Length; i++)
		{
			if (effectItems[i] == null) continue;
			
			// At most one effect stays on: the one at the shown index, and only if that package is
			// unlocked.
			effectItems[i].SetActive(!package.record.isLocked && i == index);
		}
	}
	
	private void DisablePackageEffect()
	{
		for (int i = 0; i < effectItems.Length; i++)
		{
			effectItems[i].SetActive(false);
		}
	}
	
	/// <summary>
	/// Lets OnUpPager avoid re-enabling effects that are already visible.
	/// </summary>
	private bool IsPackageEffectOn()
	{
		bool isAnyEffectOn = false;
		for (int i = 0; i < effectItems.Length; i++)
		{
			if (effectItems[i].activeSelf)
			{
				isAnyEffectOn = true;
				break;
			}
		}
		
		return isAnyEffectOn;
	}
	
	private Animator BringNewRolly()
	{
		Animator rolly = BMPool.GetItem<Animator>("Rolly");
        rolly.transform.parent = contents.transform;
		Vector3 checkPos = contents.transform.localPosition;
        // The negated x of contents cancels the scroll offset, so Rolly appears at x = -0.727 in
        // the parent of contents whatever page is scrolled to.
        rolly.transform.localPosition = new Vector3(-checkPos.x - 0.727f, -2.003f, -5);
        rolly.gameObject.GetComponent<Rolly>().Init();
        rolly.transform.localScale = Vector3.one;
        rolly.Rebind();

		return rolly;
	}
	
	private void JumpRolly()
	{
		int toIndex = pager.PageIndex;
		
		if (rolly == null)
        {
            rolly = BringNewRolly();
        }
        else
        {
            BMPool.Abandon(rolly.gameObject);
            rolly = BringNewRolly();
        }

		// Moving to a lower index plays the backward jump, e.g. from page 3 to page 1 gives
		// "jumpBack"; equal or higher gives "jumpNext".
		string jumpMotionId = rollyOnPage > toIndex ? "jumpBack" : "jumpNext";

		BMSoundHelper.Play("rolly_jump");
		rolly.Play(jumpMotionId);

		// Updated after the motion is chosen, because the comparison above needs the old page.
		rollyOnPage = toIndex;
	}
	
	//Handlers
	// Also sent with no item by the menu bar's back button.
	private void OnClickBack(tk2dUIItem item)
	{
		// A null item (the menu bar case) skips the pressed check and always leaves the scene.
		if (item != null && item.IsPressed) return;
		
		BMSoundHelper.Play("button_common");
		Scene.ChangeTo("MainScene");
	}
	
	
	private void OnDownPager()
	{	
		// Effects are hidden while the user drags the pager.
		DisablePackageEffect();
	}
	
	private void OnUpPager()
	{
		// On release without a page change the effect is restored; a real change restores it in
		// OnChangedPage instead.
		if (currentPage == pager.PageIndex && !IsPackageEffectOn())
		{
			SetPackageEffect(currentPage);
		}
	}
	
	private void OnCompleteSwipe()
	{
		blocker.SetActive(false);
		
		// Rolly jumps only to a new page, within range, whose package is unlocked; otherwise it
		// stays where it was.
		if (pager.PageIndex == rollyOnPage) return;
		if (pager.PageIndex == pager.PageCount) return;
		
		Data.Package package = DataContainer<Data.Root>.Data.packages[pager.PageIndex];
		if (package.record.isLocked) return;

		JumpRolly();
	}
	
	private void OnClickRight(tk2dUIItem item)
	{
		if (item.IsPressed) return;

		// Marks this change as button-driven so OnChangedPage plays the button sound only, not the
		// slide sound.
		swipeFromScroll = false;
		
		BMSoundHelper.Play("button_common");
		DisablePackageEffect();
		pager.GoToNextPage();
		blocker.SetActive(true);
	}
	
	private void OnClickLeft(tk2dUIItem item)
	{
		if (item.IsPressed) return;

		swipeFromScroll = false;

		BMSoundHelper.Play("button_common");
		DisablePackageEffect();
		pager.GoToPrevPage();
		blocker.SetActive(true);
	}
	
	private void OnClickDaily(tk2dUIItem item)
	{
		if (item.IsPressed) return;

		BMSoundHelper.Play("button_common");
		Scene.ChangeTo("DailyScene", DailySceneHandler.PrevScene.PACKAGE);
	}
	
	private void OnClickCollection(tk2dUIItem item)
	{
		if (item.IsPressed) return;
		
		BMSoundHelper.Play("button_common");
		Scene.ChangeTo("CollectionScene");	
	}
	
	private void OnClickCharacter(tk2dUIItem item)
	{
		if (item.IsPressed) return;
		
		BMSoundHelper.Play("button_common");
		Scene.ChangeTo("CharacterScene");
	}
	
	private void OnClickStore(tk2dUIItem item)
	{
		if (Scene.IsPopupShowing) return;
		
		if (item.IsPressed) return;
		
		
		
		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("StorePopup", null, null);
	}
	
	private void OnClickDailySpin(tk2dUIItem item)
	{		
		if (Scene.IsPopupShowing) return;
		
		if (item.IsPressed) return;
		// Availability is checked again because it depends on saved time and ad state, not on
		// whether the button is visible.
		if (!IsDailySpinAvailable()) return;
		
		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("DailySpinPopup", null, (obj) =>
		{
			SetDailySpinButton();
		});
	}
	
	private void OnClickStarterPack(tk2dUIItem item)
	{
		if (Scene.IsPopupShowing) return;
		
		if (item.IsPressed) return;

		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("StarterPackPopup", null, (obj) =>
		{
			// The popup's result is cast to bool, and true starts the purchase; the button is
			// refreshed when the popup closes, without waiting for the purchase callback.
			if ((bool)obj)
			{
				CommonFunc.PurchaseItem("starterpack", (success) =>
				{
					if (success)
					{
						// 86400 seconds gives one day of unlimited hearts.
						HeartManager.ActivateUnlimitedHeart(86400f);
					}
				});
			}
			
			SetStarterPackButton();
		});
		
	}
	
	private void OnClickWeekendSale(tk2dUIItem item)
	{
		if (Scene.IsPopupShowing) return;
		
		if (item.IsPressed) return;

		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("WeekendSalePopup", null, (obj) =>
		{
			if ((bool)obj)
			{
				CommonFunc.PurchaseItem("weekendpack", (success) =>
				{
					if (success)
					{
						HeartManager.ActivateUnlimitedHeart(86400f);
					}
				});
			}
			
			SetWeekendSaleButton();
		});
		
	}
	
	private void OnClickStar()
	{
		
	}
	
	private void OnClickTitle()
	{
	}
	
	private void UpdateCollectionBadge()
	{
		// A package counts as complete when every collect count reaches 20; a package with no
		// counts counts as complete, since its loop never runs.
		int minCount = 20;
		bool isCompleteSomething = false;
		
		for (int i = 0; i < DataContainer<Data.Root>.Data.packages.Length; i++)
		{
			Data.Package package = DataContainer<Data.Root>.Data.packages[i];
			
			bool complete = true;
			foreach (int cnts in package.record.collectCount)
			{
				if (cnts < minCount)
				{
					complete = false;
					break;
				}
			}
			
			bool rwd = package.record.hasRewardReceived;
			// The badge shows when any completed package still has its reward unclaimed.
			if (complete && !rwd)
			{
				isCompleteSomething = true;
				break;
			}
		}
		
		collectionBadge.SetActive(isCompleteSomething);
	}
	
	private void UpdateDailyButton()
	{	
		dailyBtn.SetActive(DailyGameManager.IsDailyGameAvailable());
	}
	
	private void UpdateDailyBadge()
	{
		dailyBadge.SetActive(!DailyGameManager.IsTodayGameCleared());
	}
	
	private const string SPIN_KEY = "MFJ_DAILY_SPIN";
	private const string SPIN_AD_KEY = "MFJ_DAILY_AD_SPIN";

	private void SetDailySpinButton()
	{
		if (IsDailySpinAvailable())
		{
			dailySpinButton.SetActive(true);	
		}
		else
		{
			dailySpinButton.SetActive(false);
		}		
	}
	
	private bool IsDailySpinAvailable()
	{
		string str = PlayerPrefs.GetString(SPIN_KEY, string.Empty);
		if (str == string.Empty)
		{
			return true;
		}
		else
		{
			DateTime lastSpinTime;
			if (DateTime.TryParse(str, out lastSpinTime))
			{
				// Days > 0 needs 24 full hours since the last spin, not a new calendar day; e.g.
				// 23 hours later Days is 0, so the ad-spin flag decides. After 24 hours the flag
				// is reset to 0 and a spin is allowed.
				if ((DateTime.Now - lastSpinTime).Days > 0)
				{
					PlayerPrefs.SetInt(SPIN_AD_KEY, 0);
					PlayerPrefs.Save();

					return true;
				}
				else
				{
					return PlayerPrefs.GetInt(SPIN_AD_KEY, 0) == 1;
				}
			}
			else
			{
				// A stored value that cannot be parsed is treated the same as no earlier spin.
				return true;
			}
		}
	}
	
	void SetStarterPackButton()
	{
		if (CommonFunc.IsStarterPackAvailable())
		{
			starterPackButton.SetActive(true);
			// In Unity, stopping by name before starting keeps only one timer running when this
			// method is called again, such as after the popup closes.
			StopCoroutine("CoStarterPackTimer");
			StartCoroutine("CoStarterPackTimer");
		}
		else
		{
			StopCoroutine("CoStarterPackTimer");
			starterPackButton.SetActive(false);
		}
	}
	
	void SetWeekendSaleButton()
	{	
		// The weekend sale never shows until the starter pack has been exposed, and it shows only
		// once the starter pack is no longer available.
		if (!CommonFunc.HasStarterPackExposed())
		{
			weekendSaleButton.SetActive(false);
			return;
		}
					
		if (!CommonFunc.IsStarterPackAvailable() && CommonFunc.IsPossibleToStartWeekendSale())
		{
			weekendSaleButton.SetActive(true);
			StopCoroutine("CoWeekendSaleTimer");
			StartCoroutine("CoWeekendSaleTimer");
		}
		else
		{
			StopCoroutine("CoWeekendSaleTimer");
			weekendSaleButton.SetActive(false);
		}
		 
	}

	IEnumerator CoStarterPackTimer()
	{
		// The remaining time is refreshed every 0.1 seconds while the offer lasts, and the button
		// hides itself when the offer ends.
		while (CommonFunc.IsStarterPackAvailable())
		{
			starterPackTime.text = CommonFunc.GetStarterPackRemainTime();
			
			yield return new WaitForSeconds(0.1f);
		}
		
		starterPackButton.SetActive(false);
	}
	
	IEnumerator CoWeekendSaleTimer()
	{
		while (CommonFunc.IsWeekendSaleOn())
		{
			weekendSaleTime.text = CommonFunc.GetWeekendSaleRemainTime();
			
			yield return new WaitForSeconds(0.1f);
		}
		
		weekendSaleButton.SetActive(false);
	}
	
}
