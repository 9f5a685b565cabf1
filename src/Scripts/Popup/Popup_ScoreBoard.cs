/*
 * Shows the end-of-run score board and offers a bonus for watching an ad. OnScoreBoard slides the
 * popup to the centre, counts the distance, gold and leaf labels up from zero with staggered
 * coroutines, and records a new best distance. ReqeustBonus ignores repeat presses, then
 * OnRequestRewardADs opens a loading popup and RewardAD tries three sources in order: the Unity
 * Ads "rewardedVideo" placement, an AdColony interstitial preloaded in Start, then the Unity Ads
 * "video" placement. Each path that pays the bonus goes through MultipleRewardForAD, which saves
 * and loads the basket scene; whichever callback ends the attempt clears isAlreadyOpenAD.
 */
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;


#pragma warning disable 618

public class Popup_ScoreBoard : MonoBehaviour {
	
	private string ZoneID;
	private string AppID;
	
	private bool IsAdInitialized;
	/// <summary>
	/// Set by the AdColony request callback in Start; RewardAD shows Ad only once this is true.
	/// </summary>
	private bool IsAdAvailable;
	private AdColony.InterstitialAd Ad;
	
	public UILabel label_score;
	public UILabel label_coin;
	public UILabel label_leaf;
	
	/// <summary>
	/// Makes ReqeustBonus ignore presses while an ad attempt runs. The AdColony reward callback,
	/// HandleShowResult, the loading popup callback and the "video" fallback clear it.
	/// </summary>
	private bool isAlreadyOpenAD = false;
	
	/// <summary>
	/// Loading popup of the current ad attempt; RewardAD stops its timer just before it shows an
	/// ad.
	/// </summary>
	private Popup_Loading2D Loading = null;
	
	/// <summary>
	/// The handlers are kept in fields so OnDestroy can remove the same delegates from the static
	/// AdColony events.
	/// </summary>
	private System.Action<string, bool, string, int> onRewardGranted;
	private System.Action<AdColony.InterstitialAd> onRequestInterstitial;

	// Use this for initialization
	void Start () {
		label_score.text	= "0";
		label_leaf.text		= "0";

		AdColony.AppOptions app_options = new AdColony.AppOptions();
		app_options.AdOrientation = AdColony.AdOrientationType.AdColonyOrientationAll;
		ZoneID = "YOUR_ADCOLONY_ZONE_ID";
		AppID = "YOUR_ADCOLONY_APP_ID";

		string[] ads = {
			ZoneID
		};

		// Configures AdColony with the single zone that both the preload below and RewardAD
		// request from.
		AdColony.Ads.Configure(AppID, app_options, ads);

		// A granted AdColony reward ends the attempt, but the bonus is paid only when success is
		// true.
		onRewardGranted = (string reward_name, bool success, string reward_name_ios, int amount) =>
		{
			isAlreadyOpenAD	= false;
			
			if(success)
			{
				MultipleRewardForAD();
			}
		};
		AdColony.Ads.OnRewardGranted += onRewardGranted;
	
		// Stores the loaded interstitial so RewardAD can show it without another request.
		onRequestInterstitial = (ad_) =>
		{
			Ad = ad_;
			IsAdAvailable = true;
		};
		AdColony.Ads.OnRequestInterstitial += onRequestInterstitial;

		AdColony.AdOptions ad_options = new AdColony.AdOptions();
		ad_options.ShowPrePopup = false;
		ad_options.ShowPostPopup = false;
			
		// Preloads an interstitial when the popup starts, so the AdColony fallback in RewardAD may
		// already be available.
		AdColony.Ads.RequestInterstitialAd(ZoneID, ad_options);
	}	
	
	void OnDestroy()
	{
		// The AdColony events are static, so without removing these handlers they would keep
		// calling into this destroyed popup.
		AdColony.Ads.OnRewardGranted -= onRewardGranted;
		AdColony.Ads.OnRequestInterstitial -= onRequestInterstitial;
	}
	
	public void OnScoreBoard()
	{
		// Slides the popup to the local origin over one second.
		Tweener tr =  transform.DOLocalMove(Vector3.zero, 1.0f);
		tr.ChangeEndValue(Vector3.zero, -1);
		
		// score
		double endValue	= Scene_Explore.Get().result_distance;
		
		// A negative distance is shown and compared as 0.
		if(endValue < 0)
		{
			endValue = 0;
		}
		
		// The distance counts up after a 1 s delay over 1 s. Coin and leaf start later, after 2 s,
		// and run 0.5 s each.
		StartCoroutine(SetRunningNumberD(label_score, 0.0f, endValue, 1.0f, 1.0f));
		
		// coin
		StartCoroutine(SetRunningNumberL(label_coin, 0, Scene_Explore.Get().goldCount, 0.5f, 2.0f));
		
		// leaf
		StartCoroutine(SetRunningNumberL(label_leaf, 0, Scene_Explore.Get().leafCount, 0.5f, 2.0f));
		
		// A new best distance is stored. It is reported only when both the game's login flag and
		// Social authentication are set, truncated to a long, e.g. 1234.9 becomes 1234.
		if(GameManager.Get().tplayer.highestdistance < endValue)
		{
			GameManager.Get().tplayer.highestdistance = endValue;
			
			if(GameManager.Get().isLoginGPGS)
			{
				if(Social.localUser.authenticated)
				{
					GooglePlayServiceManager.Get().ReportScore((long)endValue, GooglePlayServiceManager.TYPE.GODOFADVENTURE);
				}
			}
		}
	}
	
	public void GoToBasket()
	{
		// Progress is saved before the scene switch.
		GameManager.Get().tplayer.SaveAdventureInfo();
		SceneManager.LoadScene("Scene_Basket");
	}
	
	public void ReqeustBonus()
	{
		if(!isAlreadyOpenAD)
		{
			isAlreadyOpenAD = true;
			
			OnRequestRewardADs();
		}
	}
	
	// COIN LABEL, LEAF LABEL
	private IEnumerator SetRunningNumberL(UILabel _label, long _sNumber, long _eNumber, float _time, float _delay)
	{
		// Waits _delay, then each frame sets the step to elapsed time over _time and passes it to
		// Utility.myLerp. For example, with _time 0.5 and 0.25 s elapsed the step is 0.5.
		float fDeltaTime = 0.0f;
		float fTotalTime = _time;
		
		long fCurValue	= _sNumber;
		float fStep		= 0.0f;
		
		yield return new WaitForSeconds(_delay);
		
		while(fStep < 1.0f)
		{
			fDeltaTime	+= Time.deltaTime;
			
			fStep	= fDeltaTime / fTotalTime;
			
			fCurValue	= Utility.myLerp(_sNumber, _eNumber, fStep);
			
			// For one frame the label is drawn 5 points larger with a yellow outline, then
			// restored after the yield, so the number pulses on every frame of the count.
			int fsize = _label.fontSize;
			Color ocolor = _label.color;
			int esize = fsize + 5;
			_label.fontSize = esize;
			_label.effectStyle = UILabel.Effect.Outline;
			_label.effectDistance = new Vector2(1, 1);
			_label.effectColor = Color.yellow;
			// The format #,##0 groups thousands and shows no decimals, e.g. 12345 shows as 12,345.
			_label.text	= string.Format("{0:#,##0}", fCurValue);
			yield return 0;
			_label.fontSize = fsize;
			_label.color = ocolor;
			_label.effectStyle = UILabel.Effect.None;
		}
		
		// The last step can pass 1, so the exact end value is written after the loop.
		_label.text		= string.Format("{0:#,##0}", _eNumber);
	}
	
	// distance label
	private IEnumerator SetRunningNumberD(UILabel _label, double _sNumber, double _eNumber, float _time, float _delay)
	{
		// Same pulse as SetRunningNumberL but with doubles, shown to one decimal with an m suffix,
		// e.g. 1234.56 shows as 1,234.6m.
		float fDeltaTime = 0.0f;
		float fTotalTime = _time;
		
		double fCurValue	= _sNumber;
		float fStep		= 0.0f;
		
		yield return new WaitForSeconds(_delay);
		
		while(fStep < 1.0f)
		{
			fDeltaTime	+= Time.deltaTime;
			
			fStep	= fDeltaTime / fTotalTime;
			
			fCurValue	= Utility.myLerp(_sNumber, _eNumber, fStep);
			
			int fsize = _label.fontSize;
			Color ocolor = _label.color;
			int esize = fsize + 5;
			_label.fontSize = esize;
			_label.effectStyle = UILabel.Effect.Outline;
			_label.effectDistance = new Vector2(1, 1);
			_label.effectColor = Color.yellow;
			_label.text	= string.Format("{0:#,##0.0}m", fCurValue);
			yield return 0;
			_label.fontSize = fsize;
			_label.color = ocolor;
			_label.effectStyle = UILabel.Effect.None;
		}
		
		_label.text		= string.Format("{0:#,##0.0}m", _eNumber);
	}
	
	public void OnRequestRewardADs()
	{
		// With no network the button only plays an error sound; no popup or ad attempt starts.
		if(Application.internetReachability.Equals(NetworkReachability.NotReachable))
		{
			AudioController.Play("se_btn_error");
			return;
		}
		
		Popup_Loading2D popup = GameManager.Get().ShowPopup("Popup_Loading2D") as Popup_Loading2D;
		popup.SetTime(14);
		
		// The inserted callback clears the guard and pays the same bonus as a watched ad.
		popup.Insert_callback((result) => 
		{ 
			isAlreadyOpenAD	= false;	
			
			MultipleRewardForAD();
		});
		
		// Kept so RewardAD can stop the popup's timer when an ad is actually shown.
		Loading = popup;
		
		StartCoroutine(RewardAD());
	}
	
	private IEnumerator UnityAD()
	{
		// Polls the default Unity Ads placement every 0.5 s for about 1 s (two waits) and shows it
		// if ready. It sets isWatchAD whether or not an ad played.
		float deltaTime = 0.0f;
		
		while(!Advertisement.IsReady() && deltaTime < 1.0f)
		{
			yield return new WaitForSeconds(0.5f);
			deltaTime += 0.5f;
		}
		
		if(Advertisement.IsReady())
		{
			Advertisement.Show();
		}
		GameManager.Get().isWatchAD = true;
	}
	
	protected void MultipleRewardForAD()
	{
		// Adds four times the run's gold count, e.g. 25 coins collected adds 100, then saves and
		// leaves through GoToBasket.
		GameManager.Get().tplayer.AddGold(Scene_Explore.Get().goldCount * 4);
		
		GoToBasket();
	}
	
	private IEnumerator RewardAD()
	{
		float deltaTime = 0.0f;
		
		// Polls "rewardedVideo" every 0.5 s for up to 4 s (eight waits) before falling back to
		// AdColony.
		while(!Advertisement.IsReady("rewardedVideo") && deltaTime < 4.0f)
		{
			yield return new WaitForSeconds(0.5f);
			deltaTime += 0.5f;
		}
		
		if(Advertisement.IsReady("rewardedVideo"))
		{
			if(Loading != null)
			{
				Loading.StopTime();
			}
			
			// HandleShowResult pays only on Finished and clears the guard for every result.
			var options = new ShowOptions {resultCallback = HandleShowResult};
			Advertisement.Show("rewardedVideo", options);
		}
		else
		{
			deltaTime = 0.0f;
			
			// Unless the preload from Start has already arrived, re-requests the AdColony
			// interstitial twice, at 0 s and 0.5 s, waiting 0.5 s after each request.
			while(!IsAdAvailable && deltaTime < 1.0f)
			{
				AdColony.AdOptions ad_options = new AdColony.AdOptions();
				ad_options.ShowPrePopup = false;
				ad_options.ShowPostPopup = false;
				AdColony.Ads.RequestInterstitialAd(ZoneID, ad_options);
				
				deltaTime += 0.5f;
				
				yield return new WaitForSeconds(0.5f);
			}
			
			if(IsAdAvailable)
			{
				if(Loading != null)
				{
					Loading.StopTime();
				}
				AdColony.Ads.ShowAd(Ad);
			}
			else
			{
				deltaTime = 0.0f;
				
				while(!Advertisement.IsReady("video") && deltaTime < 4.0f)
				{
					yield return new WaitForSeconds(0.5f);
					deltaTime += 0.5f;
				}
				
				// On this path the bonus is paid as soon as Show returns, with no result callback.
				if(Advertisement.IsReady("video"))
				{
					if(Loading != null)
					{
						Loading.StopTime();
					}
					Advertisement.Show("video");
					
					isAlreadyOpenAD = false;
					
					MultipleRewardForAD();
				}
				else
				{
					// no ad was shown: the loading popup's timer pays
					yield break;
				}
			}
		}
		// Reached after a rewarded or AdColony show and after the "video" path; the yield break
		// above skips it.
		GameManager.Get().isWatchAD = true;
	}
	
	private void HandleShowResult (ShowResult result)
    {
        switch (result)
        {
		    case ShowResult.Finished:
		        MultipleRewardForAD();	
		        break;
		    case ShowResult.Skipped:
		      
		        break;
		    case ShowResult.Failed:
		       
		        break;
        }
		
		isAlreadyOpenAD = false;
    }
}

#pragma warning restore 618
