/*
 * Runs the free fabric box, which the player earns by watching a video ad and which then stays
 * locked for 60 minutes from the player's stored lastFreeFebricBoxTime. Start registers the
 * AdColony handlers, requests an interstitial and calls RefreshTime, which works out the countdown
 * that FixedUpdate runs down; OnApplicationFocus repeats that refresh. OpenBox shows a loading
 * popup and starts the UnityAD coroutine, which tries a Unity Ads rewarded video, then an AdColony
 * interstitial, then a plain Unity Ads video. Each grant path stamps the time, calls OpenFebricBox
 * and saves the ad info. These paths are the Unity result handler, the AdColony reward event, the
 * plain-video branch and the popup's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AdColony;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class Panel_FreeFebricBox : MonoBehaviour
{
	public UILabel label_timer;
	public GameObject obj_panel;
	public Animator eventBox_ani;
	public UILabel label_period;
	
	/// <summary>
	/// True while FixedUpdate is running the countdown held in deltaADTime.
	/// </summary>
	bool waitForAD = false;
	/// <summary>
	/// Each RefreshTime recomputes this as "cooldown has passed", and OpenBox refuses to start when
	/// it is false.
	/// </summary>
	bool canWatchAD = false;
	double deltaADTime = 0;

	DateTime lastADtime = new DateTime();
	string ZoneID = "YOUR_ADCOLONY_ZONE_ID";
	string AppID = "YOUR_ADCOLONY_APP_ID";
	bool IsAdInitialized = false;
	/// <summary>
	/// Set by the AdColony request callback once an interstitial has been delivered into Ad, and
	/// cleared after UnityAD shows it.
	/// </summary>
	bool IsAdAvailable = false;
	InterstitialAd Ad;
	/// <summary>
	/// The handlers are kept in fields so that OnDestroy can remove the same delegate instances
	/// from the static Ads events. Removing a newly written lambda would not detach them.
	/// </summary>
	Action<string, bool, string, int> onRewardGranted;
	Action<InterstitialAd> onExpiring;
	Action<InterstitialAd> onRequestInterstitial;

	/// <summary>
	/// Blocks OpenBox while an ad attempt is under way. The reward handler, HandleShowResult, the
	/// plain-video branch, the no-ad branch and the popup callback each clear it.
	/// </summary>
	bool isAlreadyOpenAD = false;
	/// <summary>
	/// This is the popup that OpenBox opens. UnityAD calls StopTime on it just before showing any
	/// ad.
	/// </summary>
	Popup_Loading2D Loading;
	
	public Box_Wooden boxWooden;
	public Box_Fabric boxFabric;
	
	void Start()
	{
		AppOptions appOptions = new AppOptions ();
		appOptions.AdOrientation = AdOrientationType.AdColonyOrientationAll;
		string[] zoneIds = {ZoneID};
		Ads.Configure (AppID, appOptions, zoneIds);
		// An AdColony reward ends the attempt. On success it stamps the time, opens the box, saves
		// and restarts the 60-minute cooldown.
		onRewardGranted = delegate (string reward_name, bool success, string reward_name_ios, int amount) {
			isAlreadyOpenAD = false;
			if (success)
			{
				GameManager.Get().tplayer.lastFreeFebricBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
				
				OpenFebricBox();
				GameManager.Get().tplayer.SaveAdInfo();
				RefreshTime();
			}
		};
		Ads.OnRewardGranted += onRewardGranted;
		// An expiring interstitial is requested again for its own zone.
		onExpiring = delegate (InterstitialAd ad) {
			Ads.RequestInterstitialAd(ad.ZoneId, null);
		};
		Ads.OnExpiring += onExpiring;
		onRequestInterstitial = delegate (InterstitialAd ad_) {
			Ad = ad_;
			IsAdAvailable = true;
		};
		Ads.OnRequestInterstitial += onRequestInterstitial;
		
		AdOptions ad_options = new AdOptions ();
		ad_options.ShowPrePopup = false;
		ad_options.ShowPostPopup = false;
		// Requests one interstitial up front, with AdColony's pre and post popups turned off, so
		// UnityAD may find IsAdAvailable already set.
		Ads.RequestInterstitialAd (ZoneID, ad_options);
		
		RefreshTime();
	}

	void OnDestroy()
	{
		Ads.OnRewardGranted -= onRewardGranted;
		Ads.OnExpiring -= onExpiring;
		Ads.OnRequestInterstitial -= onRequestInterstitial;
	}
	
	void FixedUpdate()
	{	
		if(waitForAD)
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the count drops by
			// that amount on each fixed step.
			deltaADTime -= Time.deltaTime;

			// The hour count is shown as it is, so 7500 s shows "2hrs". Below an hour, 125 s shows
			// "2:05" and 42 s shows "0:42".
			int hour = (int)(deltaADTime/3600);
			if ( hour > 0)
			{
				label_timer.text = string.Format("{0}hrs", hour);
			}
			else 
			{
				int min = (int)(deltaADTime/60);
				int sec = (int)(deltaADTime % 60);
				if(min > 0)
				{ 
					label_timer.text = string.Format("{0}:{1:00}", min, sec);
				}
				else
				{
					label_timer.text = string.Format("0:{0:00}", sec);
				}
			}
			
			if(deltaADTime <= 0)
			{
				waitForAD = false;
				label_timer.text = "Free";
				canWatchAD = true;
				RefreshTime();
			}
		}
	}

	/// <summary>
	/// When focus returns, the countdown is rebuilt from the stored timestamp instead of trusting
	/// what deltaADTime has counted down.
	/// </summary>
	public void OnApplicationFocus(bool focusStatus)
	{		
		if(focusStatus)
		{
			RefreshTime();
		}
	}
	
	public void RefreshTime()
	{				
		var now = UnbiasedTime.Instance.Now().ToLocalTime();
		
		// The cooldown is 60 minutes from the stored ticks. A box taken 20 minutes ago gives a
		// span of 2400 s and a timer starting at "40:00". One taken 90 minutes ago gives a
		// negative span and "Free".
		lastADtime = new DateTime(long.Parse(GameManager.Get().tplayer.lastFreeFebricBoxTime));
		lastADtime = lastADtime.AddMinutes(60f);
		TimeSpan span = lastADtime-now;
		
		if(span.TotalSeconds > 0)
		{
			waitForAD = true;
			deltaADTime = span.TotalSeconds;			
		}
		
		// fix time error
		if(span.TotalSeconds > 24*3600)
		{
			deltaADTime = 24*3600;
			GameManager.Get().tplayer.lastFreeFebricBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
		}
		
		Utility.SetActive(label_timer, true);
		canWatchAD = span.TotalSeconds <= 0;
		if(span.TotalSeconds < 0)
		{
			label_timer.text = "Free";
		}
		
		// The animator's "show" value is 0 when an ad can be watched and 1 while waiting.
		if(canWatchAD)
		{
			eventBox_ani.SetInteger("show", 0);
		}
		else
		{
			eventBox_ani.SetInteger("show", 1);
		}
	}
	
	public void OpenBox()
	{
		// Refuses with the error sound in three cases: no network, an ad attempt already running,
		// or the cooldown not yet over.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			AudioController.Play ("se_btn_error");
			return;
		}
		if (isAlreadyOpenAD) {
			AudioController.Play("se_btn_error");
			return;
		}

		if(!canWatchAD)
		{
			AudioController.Play("se_btn_error");
			return;
		}
			
		if(canWatchAD)
		{
			canWatchAD = false;	
			isAlreadyOpenAD = true;
			// RefreshTime recomputes canWatchAD from the unchanged stored time and may set it back
			// to true. That is why isAlreadyOpenAD, not canWatchAD, stops a second tap from
			// starting another attempt.
			RefreshTime();
			var popup = GameManager.Get().ShowPopup("Popup_Loading2D")as Popup_Loading2D;
			popup.SetTime(14);
			// The popup callback grants the box whatever result it receives. It stamps the time,
			// opens the box, clears the in-progress flag, saves and refreshes.
			popup.Insert_callback((int result)=>{

				{
					GameManager.Get().tplayer.lastFreeFebricBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
					
					OpenFebricBox();
				}
				isAlreadyOpenAD = false;
				GameManager.Get().tplayer.SaveAdInfo();
				RefreshTime();
			});
			Loading = popup;
			StartCoroutine(UnityAD());
		}
	}

	/// <summary>
	/// Tries three ad sources in order. First, after a 0.5 s wait, Unity Ads "rewardedVideo" is
	/// polled every 0.5 s for up to 4 s; if it becomes ready, its result goes to HandleShowResult.
	/// </summary>
	IEnumerator UnityAD()
	{
		float deltaTime = 0;
		yield return new WaitForSeconds (0.5f);
		while(!Advertisement.IsReady("rewardedVideo") && deltaTime < 4.0f)
		{
			yield return new WaitForSeconds (0.5f);
			deltaTime += 0.5f;
		}
		
		if(Advertisement.IsReady("rewardedVideo"))
		{
			if (Loading != null) {
				Loading.StopTime();
			}

			ShowOptions op = new ShowOptions();
			op.resultCallback += HandleShowResult;
			Advertisement.Show("rewardedVideo", op);
		}
		else
		{
			deltaTime = 0;
			// AdColony then gets at most two requests, 0.5 s apart. deltaTime goes 0, 0.5, 1 and
			// the loop stops at 1, unless the request callback sets IsAdAvailable sooner.
			while (!IsAdAvailable && deltaTime < 1) {
				AdOptions ad_options = new AdOptions ();
				ad_options.ShowPrePopup = false;
				ad_options.ShowPostPopup = false;
				Ads.RequestInterstitialAd (ZoneID, ad_options);
				deltaTime += 0.5f;
				yield return new WaitForSeconds (0.5f);
			}

			if(IsAdAvailable)
			{
				if (Loading != null) {
					Loading.StopTime();
				}

				// On this path the reward arrives later through onRewardGranted.
				Ads.ShowAd (Ad);
				IsAdAvailable = false;
			}
			else
			{
				deltaTime = 0;
				// As a last resort, "video" is polled for up to another 4 s.
				while(!Advertisement.IsReady("video") && deltaTime < 4.0f)
				{
					yield return new WaitForSeconds (0.5f);
					deltaTime += 0.5f;
				}
				
				if(Advertisement.IsReady("video"))
				{
					if (Loading != null) {
						Loading.StopTime();
					}

					// The box is granted right after Show is called, without waiting for the
					// video's result.
					Advertisement.Show("video");
					
					{
						GameManager.Get().tplayer.lastFreeFebricBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
						
						OpenFebricBox();
					}
					
					GameManager.Get().tplayer.SaveAdInfo();
					isAlreadyOpenAD = false;
					RefreshTime();
				}
				else
				{
					isAlreadyOpenAD = false;
					// no ad was shown: the loading popup's timer opens the box
					yield break;
				}
			}
		}

		// Reached on each path that showed an ad. The no-ad branch leaves through yield break
		// before this line.
		GameManager.Get ().isWatchAD = true;
	}

	/// <summary>
	/// Only a finished video grants the box. Any other result just ends the attempt, leaving the
	/// stored time, and so the cooldown, unchanged.
	/// </summary>
	private void HandleShowResult(ShowResult result)
	{	
		switch(result)
		{
		case ShowResult.Finished:
			GameManager.Get().tplayer.lastFreeFebricBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
			
			OpenFebricBox();
			isAlreadyOpenAD = false;
			GameManager.Get().tplayer.SaveAdInfo();
			RefreshTime();
			break;
		default:
			isAlreadyOpenAD = false;
			break;
		}
	}
	
	/// <summary>
	/// Uses the same three-item roll as the event panel's fabric box: types 8, 7, 6, 5 and 4 at 9%,
	/// 15%, 20%, 45% and 11% from Random.Range(1, 101). It is logged as FREE_FEBRICBOX.
	/// </summary>
	public void OpenFebricBox() // Fabric
	{
		GameManager.Get().tplayer.SaveAdInfo();
	
		AudioController.Play("se_base_btn");
		AudioController.Play("se_chest_open");

		// Analytics
		string eventID = "FREE_FEBRICBOX";
		var evtParams = new Dictionary<string, object>();
		evtParams.Add("AMOUNT", 1);
		Analytics.CustomEvent(eventID, evtParams);
		
		List<int> randomSom = new List<int>();
		List<OneBasketSom> somList = new List<OneBasketSom>();
		for(int i=0 ; i<3 ; ++i)
		{
			var rnd = UnityEngine.Random.Range(1, 101);
			if(rnd < 10)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(8, OneBasketSom.STATE.WORKING, true);
				// In Scene_Basket the item waits in somList for the box callback; in other scenes
				// it goes straight into the player's BasketSom list.
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[8] = true;
				randomSom.Add(8);
			}
			else if(rnd < 25)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(7, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[7] = true;
				randomSom.Add(7);
			}
			else if(rnd < 45)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(6, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[6] = true;
				randomSom.Add(6);
			}
			else if(rnd < 90)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(5, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[5] = true;
				randomSom.Add(5);
			}
			else
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(4, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[4] = true;
				randomSom.Add(4);
			}
		}
		
		// Exactly three entries exist here, one from each pass of the loop.
		boxFabric.sprite_som1.spriteName = string.Format("{0}@256", randomSom[0]);
		boxFabric.sprite_som2.spriteName = string.Format("{0}@256", randomSom[1]);
		boxFabric.sprite_som3.spriteName = string.Format("{0}@256", randomSom[2]);
		
		Utility.SetActive(boxFabric, true);
		boxFabric.Insert_callback(()=>{
			foreach(var som in somList)
			{
				Scene_Basket.Get().AddBasketSom(som);
				GameManager.Get().tplayer.totalmadesom+=1;
			}
			
			// Unlike the wooden callback, this one also saves the game after adding the held-back
			// items, and it does so even when somList is empty.
			GameManager.Get().tplayer.SaveGameInfo();
		});
	}
	
	public void OpenWoodenBox() // Wooden
	{				
		AudioController.Play("se_base_btn");
		AudioController.Play("se_chest_open");
		
		// Analytics
		string eventID = "EVENT_WOODENBOX";
		var evtParams = new Dictionary<string, object>();
		evtParams.Add("AMOUNT", 1);
		Analytics.CustomEvent(eventID, evtParams);
		
		List<int> randomSom = new List<int>();
		List<OneBasketSom> somList = new List<OneBasketSom>();
		for(int i=0 ; i<5 ; ++i)
		{
			// Same five-item roll and EVENT_WOODENBOX analytics name as the event panel's wooden
			// box: types 14 down to 8, with 9 taking the band 50-89 (40%).
			var rnd = UnityEngine.Random.Range(1, 101);
			if(rnd < 3)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(14, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[14] = true;
				randomSom.Add(14);
			}
			else if(rnd < 8)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(13, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[13] = true;
				randomSom.Add(13);
			}
			else if(rnd < 15)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(12, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[12] = true;
				randomSom.Add(12);
			}
			else if(rnd < 30)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(11, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[11] = true;
				randomSom.Add(11);
			}
			else if(rnd < 50)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(10, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[10] = true;
				randomSom.Add(10);
			}
			else if(rnd < 90)
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(9, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[9] = true;
				randomSom.Add(9);
			}
			else
			{
				OneBasketSom newSom = new OneBasketSom();
				newSom.MakeBasketSom(8, OneBasketSom.STATE.WORKING, true);
				if(Application.loadedLevelName == "Scene_Basket")
				{
					somList.Add(newSom);
				}
				else
				{
					GameManager.Get().tplayer.BasketSom.Add(newSom);
				}
				GameManager.Get().tplayer.myBookInfo[8] = true;
				randomSom.Add(8);
			}
		}
		
		boxWooden.sprite_som1.spriteName = string.Format("{0}@256", randomSom[0]);
		boxWooden.sprite_som2.spriteName = string.Format("{0}@256", randomSom[1]);
		boxWooden.sprite_som3.spriteName = string.Format("{0}@256", randomSom[2]);
		boxWooden.sprite_som4.spriteName = string.Format("{0}@256", randomSom[3]);
		boxWooden.sprite_som5.spriteName = string.Format("{0}@256", randomSom[4]);
		
		Utility.SetActive(boxWooden, true);
		boxWooden.Insert_callback(()=>{
			foreach(var som in somList)
			{
				Scene_Basket.Get().AddBasketSom(som);
				GameManager.Get().tplayer.totalmadesom += 1;	
			}
		});
	}
}
