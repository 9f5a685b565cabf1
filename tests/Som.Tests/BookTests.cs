/*
 * Checks the popups opened from the base and basket scenes (book, options, ranking, coupon and
 * mailbox) with the shared Login and Run commands, against the GameServer Server held in the
 * inherited server field, which Crowd replaces with one started from a freshly written player
 * file.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class BookTests : GameTest
{
    /// <summary>
    /// Casts whatever Program.Find returns for the target, so a wrong type throws
    /// InvalidCastException.
    /// </summary>
    static T Find<T>(string target) where T : Component
    {
        return (T)Program.Find(target);
    }

    // The server restarted with this many players ahead of the one who logs in next.
    void Crowd(int count)
    {
        // The old server stops before its file is rewritten, and the new one is built from the
        // SOM_SERVER setting and that file.
        server.Stop();
        string file = Path.Combine(dataDir, "players.json");
        File.WriteAllText(file, JsonConvert.SerializeObject(Enumerable.Range(1, count).Select(i => { PlayerData p = new PlayerData(); p.player.id = i; return p; })));
        server = new Server(Environment.GetEnvironmentVariable("SOM_SERVER"), file);
        server.Start();
    }

    [Fact]
    public void BookStopsAtItsEndsAndShowsAnUnlockedSom()
    {
        Login();
        Player.myBookInfo[3] = true;
        Player.BasketSom.Add(new OneBasketSom { char_value = 3 });
        // The book opens on its first page, so going back only plays the error sound.
        Run("call Scene_Base ShowPopupBook", "wait 1", "call Popup_Book ShowPreviousPage");
        Assert.Equal("se_btn_error", AudioController.Played.Last());
        Popup_Book book = Find<Popup_Book>("Popup_Book");
        Assert.False(book.books[1].sprite_som.gameObject.activeSelf);
        Run("call Cell_OneBook#1 OnClick");
        Assert.Equal("No.1", book.label_index.text);
        // Cell #2 shows No.3, the entry unlocked above, with a count of 1 from the one level-3 som
        // in the basket.
        Run("call Cell_OneBook#2 OnClick");
        Assert.Equal("No.3", book.label_index.text);
        Assert.Equal("1", book.label_haveNum.text);
        // From page 1 three steps reach the last page, 4 of 4, and the fourth only plays the error
        // sound.
        Run("call Popup_Book ShowNextPage", "call Popup_Book ShowNextPage", "call Popup_Book ShowNextPage", "call Popup_Book ShowNextPage");
        Assert.Equal("4 of 4", book.label_page.text);
        Assert.Equal("se_btn_error", AudioController.Played.Last());
    }

    [Fact]
    public void OptionsKeepTogglesAndAskTheServerForANickname()
    {
        Login();
        Run("call Scene_Base ShowOption", "wait 1", "call Popup_Option ClickMusic");
        // The read defaults to 1, so 0 shows ClickMusic stored the music volume as off.
        Assert.Equal(0f, PlayerPrefs.GetFloat("VolumeBGM", 1f));
        Run("call UserInput Type Farmer", "call Popup_Option CheckNickName", "wait 0.1");
        Assert.Equal("Farmer", Player.nickName);
        Popup_Option option = Find<Popup_Option>("Popup_Option");
        Assert.False(option.obj_alert.activeSelf);
        // A too-long name is refused: the old name stays and the alert shows.
        Run("call UserInput Type AVeryLongNickname", "call Popup_Option CheckNickName", "wait 0.1");
        Assert.Equal("Farmer", Player.nickName);
        Assert.True(option.obj_alert.activeSelf);
    }

    [Fact]
    public void RankingListsServerRowsAndMarksMine()
    {
        Login();
        Player.totalmadesom = 5;
        Player.SaveGameInfo();
        // Resetting Host and pointing SOM_DATA_DIR elsewhere changes persistentDataPath and with
        // it deviceUniqueIdentifier, so the second login is a new player ranked below the first.
        Host.Reset();
        Environment.SetEnvironmentVariable("SOM_DATA_DIR", Path.Combine(dataDir, "me"));
        GameManager.Get().tplayer = new PlayerState();
        Login();
        Run("call Scene_Tree GoToBasket", "wait 1", "call Scene_Basket ShowLeaderBoard", "wait 1");
        Cell_One_Rank first = Find<Cell_One_Rank>("Cell_One_Rank#0");
        Cell_One_Rank mine = Find<Cell_One_Rank>("Cell_One_Rank#1");
        Assert.Equal(new[] { "1", "목화농부_a0158", string.Format(Localization.Get("S00147"), 5) }, new[] { first.label_rank.text, first.label_nickname.text, first.label_playTime.text });
        Assert.Equal("2", mine.label_rank.text);
        Assert.Equal(Color.white, first.sprite_back.color);
        Assert.Equal(Color.yellow, mine.sprite_back.color);
        Run("call Popup_Rank Click_Left_Menu Tab1", "call Popup_Rank Click_Left_Menu My", "wait 0.1");
        Assert.Equal("0m", mine.label_playTime.text);
        Assert.Equal(Color.yellow, mine.sprite_back.color);
    }

    [Fact]
    public void RankingAsksEachPageOnceAcrossTabs()
    {
        Crowd(40);
        Login();
        // 40 crowd players plus the one logged in make 41 rows, and the count stays 41 after
        // switching tabs and scrolling further.
        Run("call Scene_Tree GoToBasket", "wait 1", "call Scene_Basket ShowLeaderBoard", "wait 1", "call CUIListView Scroll 30", "wait 0.1");
        Popup_Rank rank = Find<Popup_Rank>("Popup_Rank");
        Assert.Equal(41, rank.OnGetItemCount());
        Run("call Popup_Rank Click_Left_Menu Tab1", "wait 0.1", "call Popup_Rank Click_Left_Menu Tab2", "call CUIListView Scroll 40", "wait 0.1");
        Assert.Equal(41, rank.OnGetItemCount());
    }

    [Fact]
    public void MyDistanceRankPastTenThousandIsAPercentOfAll()
    {
        // With 10000 crowd players the new player's rank passes ten thousand, so it shows as a
        // percent, 100.0%.
        Crowd(10000);
        Login();
        Run("call Scene_Tree GoToBasket", "wait 1", "call Scene_Basket ShowLeaderBoard", "wait 1");
        Run("call Popup_Rank Click_Left_Menu My", "wait 0.1", "call Popup_Rank Click_Left_Menu Tab1", "wait 0.1");
        Assert.Contains("label_rank = \"100.0%\"", Program.Show());
    }

    [Fact]
    public void CouponIsCheckedByLengthThenByTheServer()
    {
        server.coupons.Add("ABCDEF123456");
        Login();
        // ABC fails the length check and gets S00181; the stored code first gets S00182, then
        // S00181 when entered again.
        Run("call Scene_Base ShowPopupCoupon", "wait 1", "call UserInput Type ABC", "call Popup_Coupon CheckCoupon");
        UILabel alert = Find<Popup_Coupon>("Popup_Coupon").obj_alert.GetComponent<UILabel>();
        Assert.Equal(Localization.Get("S00181"), alert.text);
        Run("call UserInput Type ABCDEF123456", "call Popup_Coupon CheckCoupon", "wait 0.1");
        Assert.Equal(Localization.Get("S00182"), alert.text);
        Run("call Popup_Coupon CheckCoupon", "wait 0.1");
        Assert.Equal(Localization.Get("S00181"), alert.text);
    }

    [Fact]
    public void MailboxListsGiftBoxesAndPaysEachOnce()
    {
        Login();
        Run("call Scene_Base ShowPopupMailbox", "wait 1");
        Assert.Equal(Localization.Get("S00194"), Find<Cell_OneMailbox>("Cell_OneMailbox").label_subject.text);
        // A receive made with the network off must not leave the loading popup open.
        Run("net off", "call Cell_OneMailbox OnReceive", "wait 0.5", "net on");
        Assert.DoesNotContain("Popup_Loading2D", Program.Show());
        // Two receives with the network back leave 30 leaves, and the reopened mailbox shows its
        // empty mark with no cell left, so Program.Find throws.
        Run("call Cell_OneMailbox OnReceive", "wait 0.5", "call Cell_OneMailbox OnReceive", "wait 0.5");
        Assert.Equal(30, Player.leaf);
        Run("call Popup_Mailbox OnCancel", "wait 1", "call Scene_Base ShowPopupMailbox", "wait 1");
        Assert.True(Find<Popup_Mailbox>("Popup_Mailbox").obj_empty.activeSelf);
        Assert.Throws<InvalidOperationException>(() => Program.Find("Cell_OneMailbox"));
    }
}
