/*
 * Checks the start sequence and the popup stack. It covers login reaching Scene_Tree with a
 * server-issued identity, the language sent by a Thai device, maintenance and update stops,
 * offline retry, data coming back after a restart, and popup depths and closing. The server is set
 * through its fields before Program.Start. Its players.json file is read back to see what the
 * client sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    static string PopupText()
    {
        return ((Popup_Confirm)Program.Find("Popup_Confirm")).label_text.text;
    }

    [Fact]
    public void LoginReachesTheTreeWithThePlayersDataFromTheServer()
    {
        Program.Start();
        Assert.Contains("Scene_Intro/label_version = \"v1.0.0\"", Program.Show());
        Host.Run(1);
        Assert.Equal("Scene_Tree", Scene);
        Assert.True(Player.id > 0);
        Assert.False(string.IsNullOrEmpty(Player.platformID));
        // The customer code is the first eight characters of the platform ID in upper case.
        Assert.Equal(Player.platformID.Substring(0, 8).ToUpperInvariant(), Player.csCode);
        Assert.Equal(Player.platformID, PlayerPrefs.GetString("USER_PLATFORMID"));
    }

    [Fact]
    public void AThaiDeviceLogsInWithTheThaiLanguageCode()
    {
        // The language is set before login and cleared in finally, so later tests start with the
        // default language.
        Environment.SetEnvironmentVariable("SOM_LANGUAGE", "Thai");
        try
        {
            Login();
        }
        finally
        {
            Environment.SetEnvironmentVariable("SOM_LANGUAGE", null);
        }
        // The server's file must hold exactly one player, the one just logged in.
        PlayerData me = JsonConvert.DeserializeObject<List<PlayerData>>(File.ReadAllText(Path.Combine(dataDir, "players.json"))).Single();
        Assert.Equal("LC_THAI", me.language.ToString());
    }

    /// <summary>
    /// Status 2 stops the start with S00201. Status 1 with latest version 10001 stops it with
    /// S00200. Only the status 1 case opens a page before quitting.
    /// </summary>
    [Theory]
    [InlineData(2, 0, "S00201")]
    [InlineData(1, 10001, "S00200")]
    public void MaintenanceOrUpdateStopsTheStart(int status, long latest, string key)
    {
        server.initStatus = status;
        server.latestVersion = latest;
        Program.Start();
        Host.Run(1);
        Assert.Equal("Scene_Intro", Scene);
        Assert.Equal(Localization.Get(key), PopupText());
        Run("call Popup_Confirm OnOK");
        Assert.True(Host.QuitRequested);
        Assert.Equal(status == 1 ? 1 : 0, Host.OpenedUrls.Count);
    }

    [Fact]
    public void OfflineStartRetriesOnOk()
    {
        // With no network, the start stops at the S00203 popup.
        Application.internetReachability = NetworkReachability.NotReachable;
        Program.Start();
        Host.Run(1);
        Assert.Equal(Localization.Get("S00203"), PopupText());
        // Pressing OK while still offline shows the same popup again. After "net on", OK leads to
        // the tree.
        Run("call Popup_Confirm OnOK", "wait 1");
        Assert.Equal(Localization.Get("S00203"), PopupText());
        Run("net on", "call Popup_Confirm OnOK", "wait 1");
        Assert.Equal("Scene_Tree", Scene);
    }

    [Fact]
    public void SavedDataComesBackOnTheNextStart()
    {
        // a device's own data is taken at its first login
        Player.gold = 1234;
        Player.myBookInfo[4] = true;
        OneBasketSom som = new OneBasketSom();
        som.MakeBasketSom(5, OneBasketSom.STATE.RECOVER, true);
        som.SetDeltaRecoverTime(42);
        Player.BasketSom.Add(som);
        Player.SaveGameInfo();
        GameManager.Get().tplayer = new PlayerState();
        Login();
        Assert.Equal(1234L, Player.gold);
        Player.leaf = 7;
        Player.basketcap = 2;
        Player.highestdistance = 321;
        Player.lastFreePaperBoxTime = "99";
        // Losing focus makes the game store the values set after login.
        Run("focus false");

        // quit, then start again with the same data folder and server data file
        Host.Reset();
        // A new server on the same URL and data file stands for the next start of the app.
        server.Stop();
        Server again = new Server(Environment.GetEnvironmentVariable("SOM_SERVER"), Path.Combine(dataDir, "players.json"));
        again.Start();
        try
        {
            GameManager.Get().tplayer = new PlayerState();
            Login();
        }
        finally
        {
            again.Stop();
        }
        // Both the first login's gold and the values set later come back.
        Assert.Equal((1234L, 7L, 2, 321.0, "99"), (Player.gold, Player.leaf, Player.basketcap, Player.highestdistance, Player.lastFreePaperBoxTime));
        Assert.True(Player.myBookInfo[4]);
        Assert.Equal(new[] { "5", "RECOVER", "42" }, Player.BasketSom[0].GetSomData());
    }

    [Fact]
    public void PopupsStackAboveTheSceneAndCloseWithATween()
    {
        Login();
        Popup_Base first = GameManager.Get().ShowPopup("Popup_Confirm");
        Popup_Base second = GameManager.Get().ShowPopup("Popup_YESNO");
        // Each new popup is drawn 100 depth steps above the one before it.
        Assert.Equal(new[] { 4101, 4201 }, new[] { first.GetComponent<UIPanel>().depth, second.GetComponent<UIPanel>().depth });
        // Popups are placed under the object that carries the active scene's name.
        Assert.Equal(Scene, second.transform.parent.name);
        Assert.True(GameManager.Get().HasPopup());
        Run("call Popup_YESNO OnOK", "wait 0.2");
        // 0.2 seconds after OnOK the popup still exists while its closing tween runs. After 0.6
        // seconds in all it is destroyed, which Unity's == null check reports.
        Assert.True(second != null);
        Run("wait 0.4", "call Popup_Confirm OnCancel", "wait 0.6");
        Assert.True(second == null && first == null);
        GameManager.Get().LockScreen();
        // LockScreen shows the loading popup, and UnlockScreen removes it after its tween.
        Assert.Contains("popups: Popup_Loading2D", Program.Show());
        GameManager.Get().UnlockScreen();
        Run("wait 0.6");
        Assert.False(GameManager.Get().HasPopup());
    }
}
