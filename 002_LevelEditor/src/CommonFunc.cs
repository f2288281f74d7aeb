/*
 * Static helpers: board size and a cached local date, camera measurements that allow for the
 * banner, HOTween color and scale animations, store purchase flows, and date checks for weekend
 * sales, seven-day rewards, sessions and a starter pack. Every color helper finds its target with
 * FindColoredObject and then reads and writes its "color" property through GetPropValue and
 * SetPropValue. Purchase flows lock the scene, ask UncleBill, grant rewards into Wallet, then
 * unlock and call back. Date checks read Today and keep their state in the game data record or in
 * PlayerPrefs.
 */
using System;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store;
using PriveLio.Context;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using Data;

public class CommonFunc
{
	/// <summary>
	/// -1 means unset, and the getter asserts that the size was assigned before it is read.
	/// </summary>
	private static int currentBoardSize = -1;
	static Action<string[]> aim;
	private static DateTime DAILY_START_DATE = new DateTime(2018, 2, 1);

	public static int CurrentBoardSize {get {
			Debugger.Assert(currentBoardSize != -1);
			return currentBoardSize;
		}
		set {
			currentBoardSize = value;
		}
	}

	private static System.Globalization.Calendar calendar = new System.Globalization.GregorianCalendar();
	public static System.Globalization.Calendar MahjongCalendar {
		get { 
			return calendar;
		}
	}

	/// <summary>
	/// The sentinel year means nothing is cached yet; Today refills it on the first read and
	/// whenever the local date changes.
	/// </summary>
	private static DateTime today = new DateTime(1900, 1, 1);
	public static DateTime Today {
		get {
			// commonfunc 는 싱글톤이 아니고 메모리 hold 하지 않고 있어서 매번 체크하는 것이 좋음
			if (today.Year == 1900 // 최초 초기화
				|| today.Date != DateTime.Today.ToLocalTime().Date) // 날짜가 변경될 경우
			{
				// 오늘 날짜의 00시
				today = DateTime.Today.ToLocalTime().Date;
			}
			return today;
		}
	}

	public static Vector2 CamExtents(Camera cam)
	{
		Debugger.Assert(cam.orthographic, "CommonFunc.CamExtents - camera is not orthographic");

		// Half-width is the orthographic size times the aspect ratio: size 5 on a 1920x1080 screen
		// gives (8.89, 5).
		return new Vector2(cam.orthographicSize * Screen.width / Screen.height, cam.orthographicSize);
	}

	private static Camera bannerCam = null;
	private static float bannerGap = -1f;
	/// <summary>
	/// bannerCam is never set, so the gap is worked out again on every call, from whether the banner
	/// is shown now.
	/// </summary>
	public static float GetBannerGap(Camera cam)
	{
		Debugger.Assert(cam != null);

		Debugger.Assert(Scene.CurrentScene() != null);

		if (bannerCam == null || bannerCam != cam)
		{
			float pixel = 0f;
			float height = 0f;
			const float baseHeight = -10f;


			if (BannerAnchor.BannerActive)
			{
				pixel = AdManager.GetBannerHeightInPixel();
				height = BMCommon.BMTool.ConvertPixelToWorldLength(cam, pixel);
			}

			tk2dCamera tk2dCam = cam.GetComponent<tk2dCamera>();
			if (tk2dCam.InheritConfig != null)
			{
				tk2dCam = tk2dCam.InheritConfig;
			}
			// This finds the world y of the screen's bottom edge, raised by the banner height:
			// with a bottom-left origin ext.y is the bottom offset, otherwise the bottom lies half
			// the extent height below the camera.
			Rect ext = tk2dCam.ScreenExtents;
			Vector3 lowerCam = cam.transform.position;
			if (tk2dCam.CameraSettings.orthographicOrigin == tk2dCameraSettings.OrthographicOrigin.BottomLeft)
			{ 
				lowerCam.y = lowerCam.y + ext.y + height;
			}
			else // orthographic origin == center
			{
				lowerCam.y = lowerCam.y - ext.height * 0.5f + height;
			}

			// The gap is the distance from the current scene's root to that raised bottom, shifted
			// by -10 and made non-negative: a distance of 14 gives 4, and a distance of 6 also
			// gives 4.
			bannerGap = Mathf.Abs(baseHeight + Mathf.Abs (Scene.CurrentScene().transform.position.y - lowerCam.y));
		}



		return bannerGap;
	}

	public static float BannerHeightInWorld(tk2dCamera tk2dCam)
	{
		Camera cam = tk2dCam.ScreenCamera;
		return BannerHeightInWorld(cam);
	}

	/// <summary>
	/// Gives 0 while no banner is shown, otherwise the banner's pixel height converted to world
	/// units for this camera.
	/// </summary>
	public static float BannerHeightInWorld(Camera cam)
	{
		float pixel = 0f;
		float height = 0f;


		if (BannerAnchor.BannerActive)
		{
			pixel = AdManager.GetBannerHeightInPixel();
			height = BMCommon.BMTool.ConvertPixelToWorldLength(cam, pixel);
		}
		return height;
	}

	static public Tweener FadeInBackground(tk2dSlicedSprite bg, float duration, float toAlpha = 1f)
	{
		Debugger.Assert(bg != null);

		// Setting alpha to 0 first makes the fade start from invisible, whatever the sprite showed
		// before.
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0f);

		return HOTween.To(bg, duration, new TweenParms().Prop("color", new Color(bg.color.r, bg.color.g, bg.color.b, toAlpha)));
	}

	static public Tweener Blink(GameObject go, float freq, float startAlpha = 0f)
	{	
		// Any tween on the colored target is killed so that blinks don't stack; a negative
		// frequency only stops the blink and leaves the current color.
		object obj = FindColoredObject(go);
		if (obj != null)
		{
			HOTween.Kill(obj);

			if (freq < 0f)
			{
				return null;
			}

			Color c = obj.GetPropValue<Color>("color");
			c.a = startAlpha;
			obj.SetPropValue("color", c);
			c.a = 1f;

			// One yoyo leg is half a period: freq 2 gives 0.25 s per leg, so alpha goes from
			// startAlpha to 1 and back twice a second, and -1 loops make it repeat forever.
			float duration = 1f / (freq * 2f);
			TweenParms prop = new TweenParms().Prop("color", c).Loops(-1, LoopType.Yoyo);
			return HOTween.To(obj, duration, prop);
		}

		Debug.LogWarning("GameObject [" + go.name + "] Has no color property");
		return null;
	}

	static public Tweener FadeOut(GameObject go, float duration, float toAlpha = 0f)
	{
		Debugger.Assert(go != null);
		object obj = FindColoredObject(go);
		if (obj != null)
		{
			// Complete, not Kill, so a running tween jumps to its end value before alpha is reset
			// to 1 and faded to toAlpha.
			HOTween.Complete(obj);

			Color c = obj.GetPropValue<Color>("color");
			c.a = 1f;
			obj.SetPropValue("color", c);

			c.a = toAlpha;
			TweenParms tp = new TweenParms().Prop("color", c);
			return HOTween.To(obj, duration, tp);
		}
		return null;
	}

	/// <summary>
	/// Stops any color tween and leaves the object fully opaque.
	/// </summary>
	static public void KillColorTween(GameObject go) {
		Debugger.Assert(go != null);

		object obj = FindColoredObject(go);
		if (obj != null) {
			HOTween.Kill(obj);

			Color c = obj.GetPropValue<Color>("color");
			c.a = 1f;
			obj.SetPropValue("color", c);
		}
	}

	/// <summary>
	/// Tk2d sprites and text meshes are checked first and returned as components; only after them
	/// is a material with _Color used. Any object without a Renderer or a shared material gives
	/// null. Renderer.material gives the renderer its own material instance, so the tint does not
	/// reach other renderers.
	/// </summary>
	static public object FindColoredObject(GameObject go)
	{
		if (go.gameObject.GetComponent<Renderer>() == null)
		{
			return null;
		}

		if (go.gameObject.GetComponent<Renderer>().sharedMaterial == null)
		{
			return null;
		}

		tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
		if (sprite != null)
		{
			return sprite;
		}
		
		tk2dTextMesh mesh = go.GetComponent<tk2dTextMesh>();
		if (mesh != null)
		{
			return mesh;
		}

		if (go.GetComponent<Renderer>().sharedMaterial.HasProperty("_Color"))
		{
			return go.GetComponent<Renderer>().material;
		}

		return null;
	}

	/// <summary>
	/// Scale grows from zero to scaleValue on x and y, with z held at 1, and the object is
	/// collapsed before it is activated so it never shows at its old size.
	/// </summary>
	static public Tweener CloseInAnimation(Transform target, float duration, float scaleValue = 1f){
		Debugger.Assert(target != null);

		target.localScale = Vector3.zero;
		target.gameObject.SetActive(true);
		Vector3 sv = new Vector3(scaleValue, scaleValue, 1f);
		return HOTween.To(target, duration, new TweenParms().Prop("localScale", sv));
	}

	static public Tweener CloseOutAnimation(Transform target, float duration){
		Debugger.Assert(target != null);

		return HOTween.To(target, duration, new TweenParms()
			.OnComplete(() => {
				target.gameObject.SetActive(false);
				target.localScale = Vector3.one;
			})
			.Prop("localScale", Vector3.zero));      
	}

	static public Tweener BounceAnimation(Transform target, float duration, float scaleValue){
		Debugger.Assert(target != null);
		
		HOTween.Complete(target);

		Vector3 sv = new Vector3(scaleValue, scaleValue, 1f);

		if (target.gameObject.activeSelf == false) {
			target.gameObject.SetActive (true);
		}

		// The bounce starts at 80% of the target and eases with EaseOutElastic at 1.5, so it
		// overshoots and settles: scaleValue 1 starts at 0.8.
		target.localScale = new Vector3 (scaleValue * 0.8f, scaleValue * 0.8f, 1f);

		TweenParms tp = new TweenParms();
		tp.Prop("localScale", sv);
		tp.Ease(EaseType.EaseOutElastic, 1.5f);
		return HOTween.To(target, duration, tp); 
	}

	static public string FloatToTimeFormat(float time)
	{
		// Fractions are cut off and minutes don't roll into hours: 125.9 gives 02:05 and 3700
		// gives 61:40.
		int timeInt = (int)time;
		int minute = timeInt / 60;
		int sec = timeInt % 60;

		return string.Format("{0:00}:{1:00}", minute, sec);
	}

	static public void RestorePurchase()
	{
		Scene.Lock("Loading...");
		// Consumable items are skipped, so only permanent purchases are granted again, and the
		// wallet is saved after each reward. Package setup and unlocking still run when the
		// restore returns null.
		UncleBill.RestoreAllPurchases((items) =>
			{
				if (items != null)
				{
					foreach (string item in items)
					{
						ShopItem shopItem = UncleBill.GetShopItemByID(item);
						if (shopItem != null)
						{
							if (shopItem.consumable == true)
							{
								continue;
							}
							foreach (ShopItem.Package pack in shopItem.rewards)
							{
								Wallet.Gain(pack.itemId, pack.count, "restore");
								Wallet.Save();
							}
						}
					}

					// Ads stop only if UncleBill.IsRich is true after the grants.
					if (UncleBill.IsRich)
					{
						AdManager.Stop();
						if (BannerAnchor.BannerActive) {
							BannerAnchor.BannerActive = false;
						}
					}

				}
			Director.SetupPackages();
				if (Scene.IsLocked)
				{
					Scene.Unlock();
				}
			});
	}

	static public void RemoveAd(System.Action<bool> callback = null) {
		ShopItem shopItem = UncleBill.GetShopItemByID("adfree");
		Debugger.Assert(shopItem != null);

		Scene.Lock("Loading...");
		// The scene stays locked until the store answers; on success, ads stop and rewards are
		// granted before the callback gets the result.
		UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, (success) =>
			{
				Scene.Unlock();

				if (success)
				{
					AdManager.Stop();
					if (BannerAnchor.BannerActive) {
						BannerAnchor.BannerActive = false;
					}

					foreach (ShopItem.Package pack in shopItem.rewards)
					{
						Wallet.Gain(pack.itemId, pack.count, "iap");
						Wallet.Save();
					}
				}

                callback?.Invoke(success);
				
			});
	}

	public static void PurchaseItem(int itemId, System.Action<bool> callback = null) {
		PurchaseItem (itemId.ToString(), (success) => {
			if (callback != null) {
				callback (success);
			}
		});
	}

	/// <summary>
	/// Unity IAP 구매를 요청합니다.
	/// index - shop_client의 index를 의미하며, 이것은 또한 string으로 변환하면 ID로 사용됩니다.
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void PurchaseItem(string itemId, System.Action<bool> callback = null) {
		ShopItem shopItem = UncleBill.GetShopItemByID(itemId);
		Debugger.Assert(shopItem != null, "PurchasePackage - Shop item is null");

		Scene.Lock("Loading...");
		// Any successful purchase, not only the ad-free item, stops ads and hides the banner.
		UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, (success) =>
			{
				Scene.Unlock();

				if (success)
				{
					foreach (ShopItem.Package pack in shopItem.rewards)
					{
						Wallet.Gain(pack.itemId, pack.count, "iap");
						Wallet.Save();
					}

					AdManager.Stop();
					if (BannerAnchor.BannerActive)	{
						BannerAnchor.BannerActive = false;
					}
				}

				if (callback != null){
					callback(success);
				}
			});
	}

	/// <summary>
	/// 함수를 실행하며 시간을 측정합니다.
	/// </summary>
	/// <param name="blockingAction">Blocking action.</param>
	public static void MeasureCodeExcuteTime(System.Action blockingAction) {
		System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

		blockingAction();

		sw.Stop();
	}


	public static void ShowIndicator() {
		Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator ();
	}

	public static void HideIndicator() {
		Handheld.StopActivityIndicator ();
	}

	static public string ColorToHex(Color32 c, bool isTransparent = false)
	{
		// Alpha is written as FF unless isTransparent asks for the color's own alpha.
		byte tr = 255;
		if (isTransparent)
			tr = c.a;
		return string.Format("{0:X}{1:X}{2:X}{3:X}", c.r, c.g, c.b, tr);
	}

	/// <summary>
	/// The button object is always activated; activate only switches colliders and sets the direct
	/// children's alpha to 1 or 0.4, so a disabled button stays visible but can't be clicked. Only
	/// direct children are visited.
	/// </summary>
	public static void ActivateBtn (GameObject btn, bool activate) {
		if (btn == null) {
			// tutorial 중 버튼의 null이 들어올 수 있음
			return;
		}

		if (!btn.activeSelf) {
			btn.SetActive (true);
		}

		BoxCollider bc = btn.GetComponent<BoxCollider> ();

		if (bc != null) {
			bc.enabled = activate;
		}

		float toAlpha = activate ? 1f : 0.4f;

		foreach (Transform t in btn.transform) {
			object obj = CommonFunc.FindColoredObject(t.gameObject);
			bc =  t.GetComponent<BoxCollider> ();

			if (bc != null) {
				bc.enabled = activate;
			}

			if (obj != null) {
				Color c = obj.GetPropValue<Color> ("color");
				c.a = toAlpha;
				obj.SetPropValue ("color", c);
			}
		}
	}

	public static bool IsPossibleToStartWeekendSale()
	{
		// True on Friday, Saturday and Sunday: DayOfWeek counts Sunday as 0 and Saturday as 6, so
		// >= Friday covers the last two days.
		return calendar.GetDayOfWeek(Today) == DayOfWeek.Sunday
			|| calendar.GetDayOfWeek(Today) >= DayOfWeek.Friday;
	}

	public static bool IsWeekendSaleOn() {
		int dayOfWeek = (int)calendar.GetDayOfWeek(Today);
		int endDayOfWeek = (int)DayOfWeek.Friday;
		int startDayOfWeek = (int)DayOfWeek.Sunday;

		// Monday to Thursday are off, Friday turns on from 17:00 local time, and Saturday and
		// Sunday are on all day.
		if (dayOfWeek < endDayOfWeek && dayOfWeek != startDayOfWeek) {
			return false;
		}

		int hour = calendar.GetHour(DateTime.Now.ToLocalTime());

		if (dayOfWeek == endDayOfWeek) {
			return hour >= 17;
		}
		else {
			return true;
		}
	}

	public static string GetWeekendSaleRemainTime()
	{
		// Days until the next Monday: Friday (5) gives (1-5+7)%7 = 3, so the sale ends at Monday
		// 00:00.
		int saleDay = ((int)DayOfWeek.Monday - (int)Today.DayOfWeek + 7) % 7;
        
		DateTime endDay = Today.AddDays(saleDay);
		TimeSpan remainTime = (endDay - DateTime.Now.ToLocalTime());

		// Days fold into the hour field, so 2 days 5 hours reads 53:mm:ss.
		string text = string.Format("{0:00}:{1:00}:{2:00}", remainTime.Days * 24 + remainTime.Hours, remainTime.Minutes, remainTime.Seconds);

		return text;
	}
    
	public static float GetTargetY(GameObject target)
	{
		MeshRenderer meshRenderer = target.GetComponent<MeshRenderer> ();

		if (meshRenderer == null) {
			return 0f;
		}

		return meshRenderer.bounds.size.y;
	}
    
	/// <summary>
	/// The opposite of IsSevenDayRewardExpired: both count whole 24-hour spans since install, so 6
	/// days 23 hours gives daysPast 7, which is still true.
	/// </summary>
	public static bool HasNextReward() {
		DateTime installed = (BMPlatform.installed).ToLocalTime();
		TimeSpan interval = DateTime.Now.ToLocalTime() - installed;
		int daysPast = interval.Days + 1;

		return daysPast <= 7;
	}

	public static bool IsSevenDayRewardExpired() {
		DateTime installed = (BMPlatform.installed).ToLocalTime();
		TimeSpan interval = DateTime.Now.ToLocalTime() - installed;
		int daysPast = interval.Days; 
		return daysPast >= 7;
	}

	/// <summary>
	/// Stores today's date as yyyy/MM/dd when none is stored or the stored one is at least a day
	/// old; text that fails to parse is left as it is.
	/// </summary>
	public static void UpdateSessionDate() {
		string lastPlayedTime = DataContainer<Data.Root>.Data.gameData.record.lastPlayedTime;

		if (lastPlayedTime == string.Empty) {
			DataContainer<Data.Root>.Data.gameData.record.lastPlayedTime = DateTime.Today.ToString("yyyy/MM/dd");
			DataContainer<Data.Root>.Data.gameData.SaveContext();
		}
		else {
			DateTime lastRecord;
			if (DateTime.TryParse(lastPlayedTime, out lastRecord) == true) {
				TimeSpan diffTime = DateTime.Today.Date - lastRecord;
				if (diffTime.Days > 0) {
					DataContainer<Data.Root>.Data.gameData.record.lastPlayedTime	= DateTime.Today.ToString("yyyy/MM/dd");
					DataContainer<Data.Root>.Data.gameData.SaveContext();
				}
			}
		}
	}

	/// <summary>
	/// Uses the same rule as UpdateSessionDate, so called before the update it tells whether this
	/// is today's first session; text that fails to parse gives false.
	/// </summary>
	public static bool IsTodayFirstSession() {
		string lastPlayedTime = DataContainer<Root>.Data.gameData.record.lastPlayedTime;

		if (lastPlayedTime == string.Empty) {
			return true;
		}

		DateTime lastRecord;
		if (DateTime.TryParse(lastPlayedTime, out lastRecord) == true) {
			TimeSpan diffTime = DateTime.Today.Date - lastRecord;
			return diffTime.Days > 0;
		}

		return false;
	}

	public static void SetStarterPackExpireTime()
	{
		DateTime expireDate;

		// The expiry is three days from now, written as text and read back later with TryParse.
		expireDate = DateTime.Now.AddDays(3);

		PlayerPrefs.SetString("StarterExpireDate", expireDate.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Not available once owned, when no expiry was ever set, or after the expiry has passed.
	/// </summary>
	public static bool IsStarterPackAvailable()
	{
		if (Wallet.GetItemCount("starterpack") > 0)
		{
			return false;
		}

		string expireDate = PlayerPrefs.GetString("StarterExpireDate", string.Empty);

		if (expireDate == string.Empty)
		{
			return false;
		}

		DateTime outDate;
		if (DateTime.TryParse(expireDate, out outDate))
		{
			TimeSpan term = outDate - DateTime.Now;
            
			return term.TotalSeconds > 0;
		}

		return false;
	}

	/// <summary>
	/// True once SetStarterPackExpireTime has run, even after the expiry.
	/// </summary>
	public static bool HasStarterPackExposed()
	{
		return PlayerPrefs.HasKey("StarterExpireDate");
	}

	/// <summary>
	/// Same hour-folding format as the weekend timer; an expired or unreadable value shows
	/// 00:00:00.
	/// </summary>
	public static string GetStarterPackRemainTime()
	{
		string expireDate = PlayerPrefs.GetString("StarterExpireDate", string.Empty);

		DateTime outDate;
		if (DateTime.TryParse(expireDate, out outDate))
		{
			TimeSpan term = outDate - DateTime.Now;

			if (term.TotalSeconds > 0)
			{
				return string.Format("{0:00}:{1:00}:{2:00}", term.Days * 24 + term.Hours, term.Minutes, term.Seconds);
			}
            
			return "00:00:00";
		}
        
		return "00:00:00";
	}
}
