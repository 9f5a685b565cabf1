/*
 * Base behaviour for scenes: Awake keeps the screen awake, lets the app run in the background,
 * scales and fades the scene in, and registers it with GameManager as the current scene, and
 * OnDestroy undoes the registration. When the app loses focus outside the intro and explore scenes
 * it saves player data and stamps PAUSE_TIME. On regaining focus it measures the time away from
 * that stamp and grants offline progress to the tree and the basket. The ShowPopup methods open
 * one copy each of the shop, book, option, coupon and mailbox popups, guarded by flags that the
 * popup callbacks clear.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class Scene_Base : MonoBehaviour, EventListener {

    protected Callback callback;
    public delegate void Callback(int result);

    private DateTime PuaseTime;

    /// <summary>
    /// Each flag blocks a second copy of its popup until that popup's callback runs.
    /// </summary>
    private bool isOpenedShop = false;
    private bool isOpenedBook = false;
    private bool isOpenedOption = false;
    private bool isOpenedCoupon = false;
    private bool isOpenedMailbox = false;

    public virtual void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        TweenAlpha tweenAl = TweenAlpha.Begin(gameObject,0.2f,1,0);
        tweenAl.from = 0;
        TweenScale tweenSc = TweenScale.Begin(gameObject,0.2f, Vector3.one);
        tweenSc.from = Vector3.zero;
        GameManager.Get().AddListener(this);
        GameManager.Get().HandleSceneEntered(this);
    }

    public virtual void OnDestroy()
    {
        GameManager.Get().RemoveListener(this);
        GameManager.Get().HandleSceneLeft(this);
    }

    public virtual void Hide()
    {
        TweenScale.Begin(gameObject, 0.3f, Vector3.zero);
        TweenAlpha tweenAl = TweenAlpha.Begin(gameObject, 0.15f, 0, 0);
        tweenAl.onFinished.Add(new EventDelegate(this, "OnHideFinished"));
    }

    public void OnHideFinished()
    {
        Destroy(gameObject);
    }

    public virtual void HandleEvent(GameEvent e)
    {
    }

    private bool isSaving = false;
    public virtual void OnApplicationFocus(bool focusStatus)
    {
        // The intro scene neither saves nor grants offline progress.
        if (SceneManager.GetActiveScene().name == "Scene_Intro")
        {
            return;
        }

        // DontSaveLoad suspends both the save on losing focus and the offline calculation on
        // regaining it.
        if (GameManager.Get().DontSaveLoad)
            return;

        if (!focusStatus)
        {
            if (SceneManager.GetActiveScene().name != "Scene_Intro" && SceneManager.GetActiveScene().name != "Scene_Explore")
            {
                SavePlayerData();
                // The total made count is reported as a score only while signed in to Google Play
                // Games.
                if (GameManager.Get().isLoginGPGS && Social.localUser.authenticated)
                {
                    GooglePlayServiceManager.Get().ReportScore(GameManager.Get().tplayer.totalmadesom, GooglePlayServiceManager.TYPE.GODOFSOM);
                }
            }
        }
        else
        {
            DateTime now = UnbiasedTime.Instance.Now();
            // With no stamp saved, the default is now, so the time away is zero; a stamp that
            // fails to parse abandons the whole calculation.
            string pauseTimeTic = PlayerPrefs.GetString("PAUSE_TIME", now.Ticks.ToString());

            DateTime loadTime = new DateTime();
            try
            {
                loadTime = new DateTime(long.Parse(pauseTimeTic));
            }
            catch (Exception)
            {
                return;
            }

            TimeSpan ts = now - loadTime;
            double awaySeconds = ts.TotalSeconds;
            // Offline progress applies only when the session came through the intro; otherwise the
            // game restarts at the intro scene.
            if (GameManager.Get().isFromIntro)
            {
                //자동 생성 
                if (SceneManager.GetActiveScene().name == "Scene_Intro")
                {
                    GameManager.Get().isreservedPoop = true;
                }
                else if (SceneManager.GetActiveScene().name != "Scene_Explore")
                {
                    // The stamp is reset before the 40-second check, so even a short absence
                    // restarts the clock for the next one.
                    PlayerPrefs.SetString("PAUSE_TIME", now.Ticks.ToString());
                    //1. 나무에 있는 숨겨진 알
                    float saveSec = 0;
                    // Tree capacity and seconds per som come from the shop rows matching the
                    // player's current TREELEVEL and MAKESOM levels.
                    Shop_info treeLevelInfo = GameManager.Get().shopInfo.Find(obj => obj.KEY == "TREELEVEL" && obj.LEVEL == GameManager.Get().tplayer.treelevel);
                    int treeSom = (int)treeLevelInfo.VALUE;
                    Shop_info makeSomInfo = GameManager.Get().shopInfo.Find(obj => obj.KEY == "MAKESOM" && obj.LEVEL == GameManager.Get().tplayer.makesom);
                    float somMakeSecond = makeSomInfo.VALUE;
                    saveSec = (float)awaySeconds;
                    if (saveSec < 40)
                    {
                        //최소치임으로 리턴
                        return;
                    }

                    int newSom = 0;
                    if (saveSec > somMakeSecond)
                    {
                        // Counts whole soms made while away, capped at the free tree slots: 300
                        // seconds away at 60 seconds per som, on a tree of 10 holding 7, gives
                        // min(5, 3) = 3.
                        newSom = Mathf.Min((int)(saveSec/somMakeSecond),(treeSom - GameManager.Get().tplayer.treeSomCount));   
                    }

                    // Outside the tree scene the count is raised directly and clamped to capacity.
                    // Inside it, the soms are instead added through the tree manager after a delay
                    // of 1, so they appear in the scene.
                    if (SceneManager.GetActiveScene().name != "Scene_Tree")
                    {
                        GameManager.Get().tplayer.treeSomCount += newSom;
                        GameManager.Get().tplayer.treeSomCount = Mathf.Min(treeSom, GameManager.Get().tplayer.treeSomCount);
                    }

                    if (SceneManager.GetActiveScene().name == "Scene_Tree")
                    {
                        CoroutineManager.PerformWithDelay(() =>
                            {
                                for (int i = 0; i < newSom; i++)
                                {
                                    Scene_Tree.Get().somTreeMrg.AddSom(true);
                                }
                            }
                            , 1);
                    }

                    //2. 인벤토리 숨겨진 알 돈좀 벌자
                    List<OneBasketSom> basketSom = GameManager.Get().tplayer.BasketSom;
                    long baksetSomPoopGold = 0;

                    foreach (OneBasketSom tbs in basketSom)
                    {
                        if (tbs.state == OneBasketSom.STATE.WORKING)
                        {
                            //숨겨진 시간
                            float poopSeconds = tbs.GetPoopTime(true);
                            float poopOffSeconds = tbs.GetPoopOffTime();
                            // The time away is capped by GetPoopOffTime, and anything under one
                            // second is skipped. With 600 from GetPoopOffTime, 900 seconds away
                            // and one drop every 30 seconds, the som yields 600/30 = 20 drops of
                            // gold.
                            double countedSeconds = poopOffSeconds<awaySeconds ? poopOffSeconds : awaySeconds;
                            if (countedSeconds < 1)
                            {
                                continue;
                            }
                            //몇개나 생성될 수 있을까.. 생성값은 포유되지 않는다..
                            int newPoopCnt = (int)(countedSeconds / poopSeconds);
                            baksetSomPoopGold += newPoopCnt * tbs.GetPoopGold();
                        }
                        else if (tbs.state == OneBasketSom.STATE.RECOVER)
                        {
                            //숨겨진 시간
                            if (tbs.GetDeltaRecoverTimr() < awaySeconds)
                            {
                                tbs.state = OneBasketSom.STATE.WORKING;
                            }
                            else
                            {
                                float deltaTime = tbs.GetDeltaRecoverTimr() - (float)awaySeconds;
                                tbs.SetDeltaRecoverTime(deltaTime);
                            }
                        }
                    }

                    // 숨겨진 알 계산.. 약간 오버 수준
                    if (baksetSomPoopGold > 0)
                    {
                        // After an ad, the gold is added without a message and the flag is
                        // cleared. Otherwise a confirm popup shows the amount, and the gold is
                        // added right away rather than on its OK.
                        if (GameManager.Get().isWatchAD)
                        {
                            GameManager.Get().isWatchAD = false;
                            GameManager.Get().tplayer.AddGold(baksetSomPoopGold);
                        }
                        else
                        {
                            Popup_Confirm pc = GameManager.Get().ShowPopup("Popup_Confirm") as Popup_Confirm;
                            pc.label_text.text = string.Format(Localization.Get("S00142", true), Utility.BeautyMoney(baksetSomPoopGold, false));
                            Font f = pc.label_text.trueTypeFont;
                            // Requests the glyphs of the message and button text in the dynamic
                            // fonts at sizes 40 and 60 so they are in the font texture.
                            f.RequestCharactersInTexture(Localization.Get("S00142", true), 40, FontStyle.Normal);
                            Font f2 = pc.label_yes.trueTypeFont;
                            f2.RequestCharactersInTexture("OK", 60, FontStyle.Normal);
                            GameManager.Get().tplayer.AddGold(baksetSomPoopGold);
                        }
                    }


                }
            }
            else
            {
                SceneManager.LoadScene("Scene_Intro");
            }
        }
    }

    public void ShowPopupShop()
    {
        AudioController.Play("se_base_btn");
        if (!isOpenedShop)
        {
            isOpenedShop = true;
            Popup_shop popup = GameManager.Get().ShowPopup("Popup_Shop") as Popup_shop;
			popup.Insert_callback ((int result) => {
				isOpenedShop = false;
			});
        }
    }

    public void ShowPopupBook()
    {
        AudioController.Play("se_base_btn");
        // Opening the book clears the new-som flag even when the book is already open.
        GameManager.Get().getNewSom = false;

        if (!isOpenedBook)
        {
            isOpenedBook = true;
            Popup_Book popup = GameManager.Get().ShowPopup("Popup_Book") as Popup_Book;
			popup.Insert_callback ((int result) => {
				isOpenedBook = false;
			});
        }
    }

    public void ShowOption()
    {
        AudioController.Play("se_base_btn");
        if (!isOpenedOption)
        {
            isOpenedOption = true;
            Popup_Option popup = GameManager.Get().ShowPopup("Popup_Option") as Popup_Option;
			popup.Insert_callback ((int result) => {
				isOpenedOption = false;
			});
        }
    }

    public void ShowPopupCoupon()
    {
        AudioController.Play("se_base_btn");
        if (!isOpenedCoupon)
        {
            isOpenedCoupon = true;
            Popup_Coupon popup = GameManager.Get().ShowPopup("Popup_Coupon") as Popup_Coupon;
            popup.Insert_callback((int result) =>
            {
                isOpenedCoupon = false;
            });
        }
    }

    public void ShowPopupMailbox()
    {
        AudioController.Play("se_base_btn");
        if (!isOpenedMailbox)
        {
            isOpenedMailbox = true;
            Popup_Mailbox popup = GameManager.Get().ShowPopup("Popup_Mailbox") as Popup_Mailbox;
            popup.Insert_callback((int result) =>
            {
                isOpenedMailbox = false;
            });
        }
    }

    /// <summary>
    /// Basket soms are saved only while a basket scene instance exists. PAUSE_TIME is stamped last,
    /// and it is the mark OnApplicationFocus measures the next absence from.
    /// </summary>
    public void SavePlayerData()
    {
        if (Scene_Basket.Get() != null)
            Scene_Basket.Get().SaveSomData();
        GameManager.Get().tplayer.SaveAdventureInfo();
        GameManager.Get().tplayer.SaveShopInfo();
        GameManager.Get().tplayer.SaveAdInfo();
        GameManager.Get().tplayer.SaveGameInfo();
        PlayerPrefs.SetString("PAUSE_TIME", UnbiasedTime.Instance.Now().Ticks.ToString());
    }

    private object lockObject = new object();
}
