/*
 * Drives the basket scene through command strings to check the box event, the free fabric box with
 * its ad and loading-popup paths, and the cross-promotion leaf rewards. Each test logs in, loads
 * Scene_Basket with Basket, then runs "call", "wait" and "focus" commands. It checks the player,
 * the soms on screen, the played sounds, the analytics events, the opened URLs and the screen text
 * from Program.Show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EventTests : GameTest
{
    /// <summary>
    /// Counts the live objects that carry OneBasketSom, which are the soms in the basket.
    /// </summary>
    static int Soms => Host.Objects.Count(o => o.GetComponent<OneBasketSom>() != null);

    static void Basket()
    {
        SceneManager.LoadScene("Scene_Basket");
        // The wait lets the newly loaded scene settle before any command is sent to it.
        Run("wait 1.5");
    }

    [Fact]
    public void EventBoxGivesSomsEverySixHoursAndHidesAfterTheEvent()
    {
        // New event data keeps an earlier test's opens and dates from leaking in.
        GameManager.Get().myEventData = new EventData();
        Login();
        Basket();
        // Only one box's soms arrive from the two opens: three soms, the count label at 29 and the
        // timer at six hours.
        Run("call Panel_BoxEvent OpenBox", "call Box_Fabric ClickClose", "call Panel_BoxEvent OpenBox");
        Assert.Equal(3, Soms);
        Assert.Equal(3, Player.totalmadesom);
        Assert.Equal(0, Player.makesom);
        string screen = Program.Show();
        Assert.Contains("obj_panel/label_count = \"29\"", screen);
        Assert.Contains("obj_panel/label_timer = \"6hrs\"", screen);

        // the app left in the basket and started again on the same device
        Run("focus false");
        Host.Reset();
        GameManager.Get().myEventData = new EventData();
        GameManager.Get().tplayer = new PlayerState();
        Login();
        // The count of 29 and the three basket soms survive the restart.
        Assert.Equal(29, GameManager.Get().myEventData.openCount);
        Assert.Equal(3, Player.BasketSom.Count);
        // Setting the event end to now means the event is over, so the panel must be gone.
        GameManager.Get().myEventData.EventEndDate = UnbiasedTime.Instance.Now().ToLocalTime().Ticks.ToString();
        Basket();
        Assert.DoesNotContain("Panel_BoxEvent", Program.Show());
    }

    [Fact]
    public void FreeFabricBoxOpensAfterTheLoadingTimeoutThenWaitsAnHour()
    {
        Login();
        Basket();
        Run("call Panel_FreeFebricBox OpenBox", "call Panel_FreeFebricBox OpenBox");
        // The second tap comes while the box is still loading, so it is refused with the error
        // sound.
        Assert.Equal("se_btn_error", AudioController.Played.Last());
        Assert.Contains("Popup_Loading2D", Program.Show());
        // After 14.5 seconds the loading popup gives the box. Opening again right after closing it
        // is refused.
        Run("wait 14.5", "call Box_Fabric ClickClose", "call Panel_FreeFebricBox OpenBox");
        Assert.Equal("se_btn_error", AudioController.Played.Last());
        Assert.Equal(3, Soms);
        Assert.Equal(3, Player.totalmadesom);
        // The saved som data holds three colon-separated entries, one per som.
        Assert.Equal(3, PlayerPrefs.GetString("SOM_DATA").Split(':').Length);
        string screen = Program.Show();
        Assert.DoesNotContain("Popup_Loading2D", screen);
        // The timer now counts down from just under an hour.
        Assert.Contains("Panel_FreeFebricBox/label_timer = \"59:5", screen);
    }

    [Fact]
    public void FreeFabricBoxShowsAFilledAdOnceAndOpensAgainAfterAFailedVideo()
    {
        Login();
        Basket();
        // Loading the basket twice leaves the first panel's ad handlers gone. The single analytics
        // event and the three soms show the reward is not paid twice.
        Basket(); // the first basket's panel is gone, and so must be its ad handlers
        Run("call Panel_FreeFebricBox OpenBox", "wait 2");
        AdColony.Ads.Fill();
        Run("wait 13");
        // The ad is filled, but no box is shown until the reward is granted.
        Assert.DoesNotContain("boxFabric", Program.Show());
        AdColony.Ads.GrantReward();
        Run("call Box_Fabric ClickClose");
        Assert.Equal(3, Soms);
        Assert.Single(Host.AnalyticsEvents, "FREE_FEBRICBOX");
        // an hour later the used ad is not shown again: the loading popup gives the box
        Player.lastFreeFebricBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().AddMinutes(-61).Ticks.ToString();
        Run("focus false", "focus true", "call Panel_FreeFebricBox OpenBox", "wait 14.5", "call Box_Fabric ClickClose");
        Assert.Equal(6, Soms);
        Player.lastFreeFebricBoxTime = UnbiasedTime.Instance.Now().ToLocalTime().AddMinutes(-61).Ticks.ToString();
        // With the video reported ready, the second tap a second later must not be refused.
        UnityEngine.Advertisements.Advertisement.Ready = true;
        Run("focus false", "focus true", "call Panel_FreeFebricBox OpenBox", "wait 1", "call Panel_FreeFebricBox OpenBox");
        Assert.NotEqual("se_btn_error", AudioController.Played.Last());
    }

    [Fact]
    public void CrossPromotionsOfferTheAppsNotInstalledAndPayFiftyLeafOnce()
    {
        Login();
        Basket();
        // The panel's place on the basket screen is fixed at this position.
        Assert.Equal(new Vector3(131, -424, 0), Program.Find("Panel_CrossPromotion").transform.localPosition);
        Run("call Panel_CrossPromotion Request");
        Assert.Equal("https://play.google.com/store/apps/details?id=com.is.monsterdefence", Host.OpenedUrls.Single());
        Assert.Contains("My_CrossPromotion/obj_offer/sprite [cp_offer]", Program.Show());
        // Claiming, confirming, then claiming again and again after reloading the basket must
        // still leave only 50 leaf.
        Run("call My_CrossPromotion GetReward", "call Popup_Confirm OnOK", "wait 1", "call My_CrossPromotion GetReward");
        Basket();
        Run("call My_CrossPromotion GetReward");
        Assert.Equal(50, Player.MyLeaf);
        string screen = Program.Show();
        Assert.DoesNotContain("Popup_Confirm", screen);
        Assert.DoesNotContain("cp_offer", screen);
    }

    [Fact]
    public void CrossPromotionNotReceivedPaysAHundredLeafOnce()
    {
        // When the server reports the promoted app as installed, login pays 100 leaf with a popup.
        // A second basket visit pays nothing more.
        server.cpInstalled = true;
        Login();
        Basket();
        Assert.Equal(100, Player.MyLeaf);
        Assert.Contains("Popup_Confirm", Program.Show());
        Run("call Popup_Confirm OnOK");
        Basket();
        Assert.Equal(100, Player.MyLeaf);
    }
}
