/*
 * Runs the shop's box panel: a paper box that is free after an ad, with a 30-minute cooldown and a
 * limit of ten ad claims per day, or costs 3 leaves while the cooldown runs, plus fabric, wooden
 * and magic boxes bought with 10, 35 and 90 leaves. RefreshTime derives the cooldown from the
 * player's stored last-claim ticks and FreeAdCount, and FixedUpdate counts it down on the label
 * until the free box comes back. A free open goes through OpenPaperBox, a loading popup and the
 * UnityAD coroutine, which tries a Unity Ads rewarded placement, then AdColony, then a plain Unity
 * video. Every reward path stamps the claim time, increments FreeAdCount, calls RefreshTime and
 * then PaperBox. Each box rolls Random.Range(1, 101), adds soms to the basket scene or the
 * player's list, flags them in myBookInfo, saves and sets the parent's isUpdate flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AdColony;
using System;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;


/// <summary>
/// Holds the four box result views and the UI objects that switch between the free and the paid
/// state of the paper box.
/// </summary>
public class Panel_Box : MonoBehaviour 
{
    /// <summary>
    /// Shop popup whose isUpdate flag is set after every successful box open in this class.
    /// </summary>
    public Popup_shop parent;
    public Box_Paper boxPaper;
    public Box_Fabric boxFabric;
    public Box_Wooden boxWooden;
    public Box_Magic boxMagic;

    /// <summary>
    /// Shows the remaining cooldown as m:ss, written each FixedUpdate while waitForFreeBox is set.
    /// </summary>
    public UILabel label_freeTime;
    /// <summary>
    /// obj_freeBox and obj_NotFreeBox are toggled as a pair: the free one when the cooldown is
    /// over, the paid one while it runs.
    /// </summary>
    public GameObject obj_freeBox;
    public GameObject obj_NotFreeBox;
    /// <summary>
    /// Hidden when the daily ad limit is reached and shown again under the limit.
    /// </summary>
    public GameObject obj_freeTime;
    /// <summary>
    /// Moved to y = 20 when the daily limit is reached and back to the origin otherwise.
    /// </summary>
    public GameObject obj_adBoxPrice;

    // 광고 관련
    private bool waitForFreeBox = false;
    /// <summary>
    /// Gates the ad path of OpenPaperBox. RefreshTime and FixedUpdate set it true once the cooldown
    /// is over. It is cleared when an ad attempt starts and set true again when the ad is skipped
    /// or fails.
    /// </summary>
    private bool canOpenBox;
    /// <summary>
    /// Last free claim time parsed from the stored ticks. RefreshTime shifts it forward 30 minutes
    /// to get the next free time.
    /// </summary>
    System.DateTime lastTime = new System.DateTime();
    /// <summary>
    /// Seconds left on the countdown. RefreshTime sets it and each FixedUpdate reduces it.
    /// </summary>
    private double deltaTime = 0d;
    
    // 광고 관련 변수들
    string ZoneID = "YOUR_ADCOLONY_ZONE_ID";
    string AppID = "YOUR_ADCOLONY_APP_ID";
    bool IsAdInitialized = false;
    bool IsAdAvailable = false;
    /// <summary>
    /// Last interstitial delivered by AdColony. IsAdAvailable is set alongside it and cleared once
    /// ShowAd has been called.
    /// </summary>
    InterstitialAd Ad;
    /// <summary>
    /// The handlers are kept in fields so that OnDestroy can remove exactly the delegate instances
    /// Start added. A new lambda would be a different instance and would not unsubscribe.
    /// </summary>
    Action<string, bool, string, int> onRewardGranted;
    Action<InterstitialAd> onExpiring;
    Action<InterstitialAd> onRequestInterstitial;

    /// <summary>
    /// Loading popup opened for the current free-box attempt. The ad coroutine stops its timer just
    /// before an ad is shown.
    /// </summary>
    Popup_Loading2D Loading;


    /// <summary>
    /// RefreshTime runs first so the free and paid panels and the countdown are right before any ad
    /// setup. AdColony is then configured with the single zone, and the three event handlers are
    /// subscribed.
    /// </summary>
    void Start()
    {       
        RefreshTime();
        AppOptions appOptions = new AppOptions();
        appOptions.AdOrientation = AdOrientationType.AdColonyOrientationAll;
        string[] ZoneIds = { ZoneID };
        Ads.Configure(AppID, appOptions, ZoneIds);

        // AdColony reward callback. On success it stamps the claim time as local ticks, counts one
        // more ad claim, recomputes the cooldown and opens a free paper box. On failure nothing is
        // granted.
        onRewardGranted = (string reward_name, bool success, string reward_name_ios, int amount) =>
        {
            if (success)
            {
                GameManager.Get().tplayer.lastFreePaperBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
                GameManager.Get().tplayer.FreeAdCount++;
                RefreshTime();
                PaperBox();
            }
        };
        Ads.OnRewardGranted += onRewardGranted;
        
        // When a loaded AdColony ad expires, a new one is requested for the same zone so that an
        // ad stays ready. The options are null here.
        onExpiring = ad => Ads.RequestInterstitialAd(ad.ZoneId, null);
        Ads.OnExpiring += onExpiring;
        // Stores the delivered ad and marks it available. UnityAD polls IsAdAvailable to decide
        // whether it can show it.
        onRequestInterstitial = ad_ =>
        {
            Ad = ad_;
            IsAdAvailable = true;
        };
        Ads.OnRequestInterstitial += onRequestInterstitial;

        // Requests the first AdColony ad with the pre-popup and post-popup turned off.
        AdOptions adOptions = new AdOptions();
        adOptions.ShowPrePopup = false;
        adOptions.ShowPostPopup = false;
        Ads.RequestInterstitialAd(ZoneID, adOptions);
    }

    /// <summary>
    /// The Ads events are static, so the handlers must be removed here or they would keep calling
    /// into this destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        Ads.OnRewardGranted -= onRewardGranted;
        Ads.OnExpiring -= onExpiring;
        Ads.OnRequestInterstitial -= onRequestInterstitial;
    }

    /// <summary>
    /// Counts the cooldown down while waitForFreeBox is set. Inside FixedUpdate, Time.deltaTime is
    /// the fixed step, so the count advances once per physics step.
    /// </summary>
    void FixedUpdate()
    {
        if (waitForFreeBox)
        {
            deltaTime -= Time.deltaTime;
            // Example: deltaTime 125.7 gives min 2 and sec 5, shown as 2:05, and 45.3 shows as
            // 0:45. Both casts truncate toward zero, so a small negative leftover such as -0.01
            // still shows 0:00.
            int min = (int)(deltaTime / 60d);
            int sec = (int)(deltaTime % 60d);
            if (min > 0)
            {
                label_freeTime.text = string.Format("{0}:{1:00}", min, sec);
            }
            else
            {
                label_freeTime.text = string.Format("0:{0:00}", sec);
            }
            
            // When the countdown ends, the free box is offered again and RefreshTime re-evaluates
            // from the stored timestamp. This is the only place that clears waitForFreeBox.
            if (deltaTime <= 0d)
            {
                waitForFreeBox = false;
                obj_freeBox.SetActive(true);
                obj_NotFreeBox.SetActive(false);
                canOpenBox = true;
                
                RefreshTime();
            }
        }
    }
    /// <summary>
    /// Recomputes the paper-box cooldown from the stored last-claim ticks and FreeAdCount. It then
    /// sets waitForFreeBox, deltaTime, canOpenBox and the free and paid objects. It is called at
    /// start, when a countdown ends and after each ad reward.
    /// </summary>
    public void RefreshTime()
    {
        // long.Parse throws unless the stored value is a tick count. This class writes that value
        // as local-time Ticks.ToString().
        lastTime = new System.DateTime(long.Parse(GameManager.Get().tplayer.lastFreePaperBoxTime));

        System.DateTime nowDt = UnbiasedTime.Instance.Now().ToLocalTime();
        // Midnight today in local time. Comparing it with lastTime tells whether the last claim
        // happened today.
        System.DateTime nowDtOnly = new System.DateTime(nowDt.Year, nowDt.Month, nowDt.Day);
        
        if (nowDtOnly <= lastTime)
        {
            // Daily limit: with ten or more claims today, the wait runs to the next midnight.
            // Example: at 21:15 the span is 2 h 45 min, so deltaTime is 9900 s. The early return
            // skips the 30-minute rule below.
            if (GameManager.Get().tplayer.FreeAdCount >= 10)
            {
                System.DateTime nextTime = nowDtOnly.AddDays(1);
                System.TimeSpan span = nextTime - nowDt;

                waitForFreeBox = true;
                deltaTime = span.TotalSeconds;
                canOpenBox = false;

                obj_freeBox.SetActive(false);
                obj_NotFreeBox.SetActive(true);
                obj_freeTime.SetActive(false);

                obj_adBoxPrice.transform.localPosition = new Vector3(0, 20, 0);
                return;
            }
            else
            {
                // Under the limit, the countdown text is shown and the price label goes back to
                // its normal position.
                obj_freeTime.SetActive(true);
                obj_adBoxPrice.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            // The first check on a new day resets the claim count. The 30-minute rule below still
            // runs from the old timestamp, so a claim made shortly before midnight can still leave
            // a short wait.
            GameManager.Get().tplayer.FreeAdCount = 0;

        }

        // The next free time is 30 minutes after the last claim. Example: a claim at 14:00 checked
        // at 14:10 gives a timeSpan of 1200 s, which FixedUpdate shows as 20:00.
        lastTime = lastTime.AddMinutes(30);

        System.TimeSpan timeSpan = lastTime - nowDt;


        // This only ever sets waitForFreeBox. A wait that is already running is left for
        // FixedUpdate to finish.
        if (timeSpan.TotalSeconds > 0)
        {
            waitForFreeBox = true;
            deltaTime = timeSpan.TotalSeconds;
        }
                
        // More than 24 hours remaining means the stored timestamp lies well in the future. The
        // countdown is capped at 86400 s and the timestamp is rewritten to the current time.
        if (timeSpan.TotalSeconds > (24 * 60 * 60))
        {
            deltaTime = 24 * 60 * 60;

            GameManager.Get().tplayer.lastFreePaperBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
        }

        // A negative span shows the free box, a positive span shows the paid panel, and canOpenBox
        // follows the same test.
        obj_freeBox.SetActive(timeSpan.TotalSeconds < 0);
        obj_NotFreeBox.SetActive(timeSpan.TotalSeconds > 0);
        canOpenBox = timeSpan.TotalSeconds <= 0;
    }
    
    /// <summary>
    /// Opens the paper box either for 3 leaves while the cooldown runs or through an ad once it is
    /// over. Rejected taps play the error sound and return before the button sound at the end.
    /// </summary>
    public void OpenPaperBox()
    {
        if (waitForFreeBox)
        {
            // With fewer than 3 leaves nothing is spent. Exactly 3 is enough.
            if (GameManager.Get().tplayer.MyLeaf < 3)
            {
                AudioController.Play("se_btn_error");
                return;
            }
            else
            {
                GameManager.Get().tplayer.SubLeaf(3);

                PaperBox(true);
            }
        }
        else
        {
            // The ad path needs a network connection. An offline tap is rejected without changing
            // canOpenBox.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                AudioController.Play("se_btn_error");
                return;
            }
            if (canOpenBox)
            {
                // Cleared at once so repeated taps cannot start a second ad attempt while one is
                // pending.
                canOpenBox = false;
                Loading = GameManager.Get().ShowPopup("Popup_Loading2D") as Popup_Loading2D;

                Loading.SetTime(14);
                // The callback given to the loading popup grants the same reward as a finished ad:
                // it stamps the time, increments the count, calls RefreshTime and opens a free
                // PaperBox.
                Loading.Insert_callback((result) =>
                {
                        GameManager.Get().tplayer.lastFreePaperBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
                        GameManager.Get().tplayer.FreeAdCount++;
                        RefreshTime();
                        PaperBox();
                });
                OnUnityAD();
            }
            else
            {
                AudioController.Play("se_btn_error");
                return;
            }
        }
        AudioController.Play("se_base_btn");
    }


    /// <summary>
    /// Grants and shows one paper-box reward. A paid open always gives a som, and a free open gives
    /// a leaf, gold or a som. Free opens also log FREE_PAPERBOX and save ad info. Both kinds save
    /// the game and set parent.isUpdate.
    /// </summary>
    private void PaperBox(bool _isSellingItem = false)
    {
        AudioController.Play("se_chest_open");
        if (_isSellingItem)
        {
            Analytics.CustomEvent("PAID_PAPERBOX", new Dictionary<string, object>
            {
                { "AMOUNT", 1 }
            });
        }
        else
        {
            Analytics.CustomEvent("FREE_PAPERBOX", new Dictionary<string, object>
            {
                { "AMOUNT", 1 }
            });

            GameManager.Get().tplayer.SaveAdInfo();
        }

        bool isLeaf = false;
        bool isGold = false;
        long gold = 0;

        List<int> gotSomList = new List<int>();

        if (_isSellingItem)
        {
            // The paid roll is over 1..100, since Random.Range excludes its integer upper bound.
            // 1-19 gives som 4 (19%), 20-54 gives som 3 (35%) and 55-100 gives som 2 (46%).
            int rand = UnityEngine.Random.Range(1, 101);
            if (rand < 20)
            {
                OneBasketSom som = new OneBasketSom();
                som.MakeBasketSom(4, OneBasketSom.STATE.WORKING);
                
                // Each som goes into the basket scene when that scene is loaded, and otherwise
                // straight into the player's BasketSom list. The same pattern repeats for every
                // box below.
                if (Application.loadedLevelName == "Scene_Basket")
                {
                    Scene_Basket.Get().AddBasketSom(som);
                }
                else
                {
                    GameManager.Get().tplayer.BasketSom.Add(som);
                }

                // Sets the myBookInfo entry for this som id. The id is also kept in gotSomList to
                // pick the result sprite.
                GameManager.Get().tplayer.myBookInfo[4] = true;
                gotSomList.Add(4);
            }
            else if (rand < 55)
            {
                OneBasketSom som = new OneBasketSom();
                som.MakeBasketSom(3, OneBasketSom.STATE.WORKING);
                
                if (Application.loadedLevelName == "Scene_Basket")
                {
                    Scene_Basket.Get().AddBasketSom(som);
                }
                else
                {
                    GameManager.Get().tplayer.BasketSom.Add(som);
                }

                GameManager.Get().tplayer.myBookInfo[3] = true;
                gotSomList.Add(3);
            }
            else
            {
                OneBasketSom som = new OneBasketSom();
                som.MakeBasketSom(2, OneBasketSom.STATE.WORKING);
                
                if (Application.loadedLevelName == "Scene_Basket")
                {
                    Scene_Basket.Get().AddBasketSom(som);
                }
                else
                {
                    GameManager.Get().tplayer.BasketSom.Add(som);
                }

                GameManager.Get().tplayer.myBookInfo[2] = true;
                gotSomList.Add(2);
            }
        }
        else
        {
            // The free roll gives one leaf on 1-19 (19%), gold on 20-59 (40%) and a som on 60-100
            // (41%). The som is drawn with a second roll that uses the same odds as the paid box.
            int rand = UnityEngine.Random.Range(1, 101);
            if (rand < 20)
            {

                boxPaper.label_gold.text = "1";
                isLeaf = true;
                GameManager.Get().tplayer.AddLeaf(1);
            }
            else if (rand < 60)
            {
                // The gold amount is 1000 to 3000 inclusive, because the integer upper bound 3001
                // is excluded.
                int goldGap = UnityEngine.Random.Range(1000, 3001);

                isGold = true;
                gold = goldGap;
                boxPaper.label_gold.text = string.Format("{0}", Utility.BeautyMoneyTiny(goldGap));
                GameManager.Get().tplayer.AddGold(goldGap);
            }
            else
            {
                int rand2 = UnityEngine.Random.Range(1, 101);
                if (rand2 < 20)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(4, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[4] = true;
                    gotSomList.Add(4);
                }
                else if (rand2 < 55)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(3, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }
                    
                    GameManager.Get().tplayer.myBookInfo[3] = true;
                    gotSomList.Add(3);
                }
                else
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(2, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }
                    
                    GameManager.Get().tplayer.myBookInfo[2] = true;
                    gotSomList.Add(2);
                }
            }
        }
        
        // The gold label is active only for a gold reward. The tween's from, to and delay are then
        // overridden, so the label fades from alpha 0 to 1 after a 2-second delay.
        Utility.SetActive(boxPaper.label_gold, isGold);
        TweenAlpha ta = TweenAlpha.Begin(boxPaper.label_gold.gameObject, 1, 1, 0);
        ta.from = 0;
        ta.to = 1;
        ta.delay = 2;
        
        if (isGold == true)
            boxPaper.sprite_som.spriteName = string.Format("gold@256");
        else if (isLeaf == true)
            boxPaper.sprite_som.spriteName = string.Format("leaf@256");
        else
        {
            // gotSomList[0] exists here, because when neither gold nor a leaf was granted, one of
            // the som branches has added an id. The tree scene's current_som counter is increased
            // only for som rewards.
            boxPaper.sprite_som.spriteName = string.Format("{0}@256", gotSomList[0]);
            if (Application.loadedLevelName == "Scene_Tree")
            {
                Scene_Tree.Get().current_som++;
            }
        }

        Utility.SetActive(boxPaper, true);

        GameManager.Get().tplayer.SaveGameInfo();
        parent.isUpdate = true;
    }

    /// <summary>
    /// Starts the ad fallback chain as a coroutine on this component, so it ends if this object is
    /// destroyed.
    /// </summary>
    public void OnUnityAD()
    {
        this.StartCoroutine(UnityAD());
    }

    /// <summary>
    /// Tries the rewardedVideo placement, then AdColony, then the plain video placement, and waits
    /// a bounded time for each one.
    /// </summary>
    private IEnumerator UnityAD()
    {
        // This local deltaTime shadows the countdown field, so the polling here leaves the
        // free-box timer untouched.
        float deltaTime = 0f;
        // Polls every 0.5 s, up to 8 times (about 4 s), for the rewardedVideo placement.
        while (!Advertisement.IsReady("rewardedVideo") && deltaTime < 4f)
        {
            yield return new WaitForSeconds(0.5f);
            deltaTime += 0.5f;
        }

        if (Advertisement.IsReady("rewardedVideo"))
        {
            if (Loading != null)
            {
                Loading.StopTime();
            }
            ShowOptions options = new ShowOptions();
            // On this path the reward is granted in HandleShowBoxResult, and only for a finished
            // view.
            options.resultCallback = HandleShowBoxResult;
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            deltaTime = 0;
            // AdColony fallback: the loop body runs at most twice (deltaTime 0 and 0.5). Each pass
            // requests an ad and waits 0.5 s, and onRequestInterstitial sets IsAdAvailable when
            // one arrives.
            while (!IsAdAvailable && deltaTime < 1f)
            {
                AdColony.AdOptions adOptions = new AdOptions();
                adOptions.ShowPrePopup = false;
                adOptions.ShowPostPopup = false;
                Ads.RequestInterstitialAd(ZoneID, adOptions);

                deltaTime += 0.5f;
                yield return new WaitForSeconds(0.5f);
            }

            if (IsAdAvailable)
            {
                if (Loading != null)
                {
                    Loading.StopTime();
                }
                // The AdColony reward arrives through onRewardGranted. IsAdAvailable is cleared so
                // the same ad object is not shown again.
                Ads.ShowAd(Ad);
                IsAdAvailable = false;
            }
            else
            {
                deltaTime = 0;
                // Last fallback: waits up to about 4 s for the plain video placement.
                while (!Advertisement.IsReady("video") && deltaTime < 4f)
                {
                    yield return new WaitForSeconds(0.5f);
                    deltaTime += 0.5f;
                }

                if (Advertisement.IsReady("video"))
                {
                    if (Loading != null)
                    {
                        Loading.StopTime();
                    }
                    // This placement is shown without a result callback, so the reward is granted
                    // right away rather than on completion.
                    Advertisement.Show("video");
                    GameManager.Get().tplayer.lastFreePaperBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
                    GameManager.Get().tplayer.FreeAdCount++;
                    RefreshTime();
                    PaperBox();
                }
                else if (IsAdAvailable)
                {
                    Ads.ShowAd(Ad);
                    IsAdAvailable = false;
                }
            }
        }
    }

    /// <summary>
    /// Result of the rewardedVideo placement. A finished view grants the free box like the other
    /// reward paths. A skipped or failed view only sets canOpenBox again so the player can retry.
    /// </summary>
    void HandleShowBoxResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                GameManager.Get().tplayer.FreeAdCount++;
                GameManager.Get().tplayer.lastFreePaperBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();

                RefreshTime();
                PaperBox();
                break;
            case ShowResult.Skipped:
                canOpenBox = true;
                break;
            case ShowResult.Failed:
                canOpenBox = true;
                break;
        }
    }


    /// <summary>
    /// Buys a fabric box for 10 leaves and rolls three soms independently, so duplicates can occur.
    /// With fewer than 10 leaves nothing is spent.
    /// </summary>
    public void OpenFebricBox()
    {
        if (GameManager.Get().tplayer.MyLeaf < 10)
        {
            AudioController.Play("se_btn_error");
            return;
        }
        else
        {
            AudioController.Play("se_base_btn");
            AudioController.Play("se_chest_open");

            Analytics.CustomEvent("PAID_FEBRICBOX", new Dictionary<string, object>
            {
                { "AMOUNT", 1 }
            });

            GameManager.Get().tplayer.SubLeaf(10);
            List<int> gotSomList = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                // Odds per draw: 1-9 gives som 8 (9%), 10-24 som 7 (15%), 25-44 som 6 (20%), 45-89
                // som 5 (45%) and 90-100 som 4 (11%).
                int rand = UnityEngine.Random.Range(1, 101);
                if (rand < 10)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(8, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[8] = true;
                    gotSomList.Add(8);
                }
                else if (rand < 25)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(7, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[7] = true;
                    gotSomList.Add(7);
                }
                else if (rand < 45)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(6, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[6] = true;
                    gotSomList.Add(6);
                }
                else if (rand < 90)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(5, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[5] = true;
                    gotSomList.Add(5);
                }
                else
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(4, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[4] = true;
                    gotSomList.Add(4);
                }
            }

            // gotSomList holds exactly three ids here, one per loop pass in draw order, which fill
            // the three result sprites.
            boxFabric.sprite_som1.spriteName = string.Format("{0}@256", gotSomList[0]);
            boxFabric.sprite_som2.spriteName = string.Format("{0}@256", gotSomList[1]);
            boxFabric.sprite_som3.spriteName = string.Format("{0}@256", gotSomList[2]);

            Utility.SetActive(boxFabric, true);
            GameManager.Get().tplayer.SaveGameInfo();
            parent.isUpdate = true;
        }
    }

    /// <summary>
    /// Buys a wooden box for 35 leaves and rolls five independent soms. With fewer than 35 leaves
    /// nothing is spent.
    /// </summary>
    public void OpenWoodenBox()
    {
        if (GameManager.Get().tplayer.MyLeaf < 35)
        {
            AudioController.Play("se_btn_error");
            return;
        }
        else
        {
            AudioController.Play("se_base_btn");
            AudioController.Play("se_chest_open");

            GameManager.Get().tplayer.SubLeaf(35);

            Analytics.CustomEvent("PAID_WOODENBOX", new Dictionary<string, object>
            {
                { "AMOUNT", 1 }
            });

            List<int> gotSomList = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                // Odds per draw: 1-2 gives som 14 (2%), 3-7 som 13 (5%), 8-14 som 12 (7%), 15-29
                // som 11 (15%), 30-49 som 10 (20%), 50-89 som 9 (40%) and 90-100 som 8 (11%).
                int rand = UnityEngine.Random.Range(1, 101);
                if (rand < 3)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(14, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[14] = true;
                    gotSomList.Add(14);
                }
                else if (rand < 8)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(13, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[13] = true;
                    gotSomList.Add(13);
                }
                else if (rand < 15)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(12, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[12] = true;
                    gotSomList.Add(12);
                }
                else if (rand < 30)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(11, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[11] = true;
                    gotSomList.Add(11);
                }
                else if (rand < 50)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(10, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[10] = true;
                    gotSomList.Add(10);
                }
                else if (rand < 90)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(9, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[9] = true;
                    gotSomList.Add(9);
                }
                else
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(8, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[8] = true;
                    gotSomList.Add(8);
                }
            }

            // The five draws fill the five result sprites in the order they were rolled.
            boxWooden.sprite_som1.spriteName = string.Format("{0}@256", gotSomList[0]);
            boxWooden.sprite_som2.spriteName = string.Format("{0}@256", gotSomList[1]);
            boxWooden.sprite_som3.spriteName = string.Format("{0}@256", gotSomList[2]);
            boxWooden.sprite_som4.spriteName = string.Format("{0}@256", gotSomList[3]);
            boxWooden.sprite_som5.spriteName = string.Format("{0}@256", gotSomList[4]);

            Utility.SetActive(boxWooden, true);
            GameManager.Get().tplayer.SaveGameInfo();
            parent.isUpdate = true;
        }
    }

    /// <summary>
    /// Buys a magic box for 90 leaves and rolls five independent soms. With fewer than 90 leaves
    /// nothing is spent.
    /// </summary>
    public void OpenMagicBox()
    {
        if (GameManager.Get().tplayer.MyLeaf < 90)
        {
            AudioController.Play("se_btn_error");
            return;
        }
        else
        {
            AudioController.Play("se_base_btn");
            AudioController.Play("se_chest_open");

            GameManager.Get().tplayer.SubLeaf(90);

            Analytics.CustomEvent("PAID_MAGICBOX", new Dictionary<string, object>
            {
                { "AMOUNT", 1 }
            });

            List<int> gotSomList = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                // Uses the same thresholds as the wooden box, shifted to higher ids: 1-2 gives som
                // 21 (2%), 3-7 som 20 (5%), 8-14 som 19 (7%), 15-29 som 18 (15%), 30-49 som 17
                // (20%), 50-89 som 16 (40%) and 90-100 som 15 (11%).
                int rand = UnityEngine.Random.Range(1, 101);
                if (rand < 3)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(21, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[21] = true;
                    gotSomList.Add(21);
                }
                else if (rand < 8)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(20, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[20] = true;
                    gotSomList.Add(20);
                }
                else if (rand < 15)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(19, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[19] = true;
                    gotSomList.Add(19);
                }
                else if (rand < 30)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(18, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[18] = true;
                    gotSomList.Add(18);
                }
                else if (rand < 50)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(17, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[17] = true;
                    gotSomList.Add(17);
                }
                else if (rand < 90)
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(16, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[16] = true;
                    gotSomList.Add(16);
                }
                else
                {
                    OneBasketSom som = new OneBasketSom();
                    som.MakeBasketSom(15, OneBasketSom.STATE.WORKING);
                    
                    if (Application.loadedLevelName == "Scene_Basket")
                    {
                        Scene_Basket.Get().AddBasketSom(som);
                    }
                    else
                    {
                        GameManager.Get().tplayer.BasketSom.Add(som);
                    }

                    GameManager.Get().tplayer.myBookInfo[15] = true;
                    gotSomList.Add(15);
                }
            }

            boxMagic.sprite_som1.spriteName = string.Format("{0}@256", gotSomList[0]);
            boxMagic.sprite_som2.spriteName = string.Format("{0}@256", gotSomList[1]);
            boxMagic.sprite_som3.spriteName = string.Format("{0}@256", gotSomList[2]);
            boxMagic.sprite_som4.spriteName = string.Format("{0}@256", gotSomList[3]);
            boxMagic.sprite_som5.spriteName = string.Format("{0}@256", gotSomList[4]);

            Utility.SetActive(boxMagic, true);
            // Only the magic box result hides its obj_button before the game is saved.
            boxMagic.obj_button.SetActive(false);
            GameManager.Get().tplayer.SaveGameInfo();
            parent.isUpdate = true;
        }
    }
}
