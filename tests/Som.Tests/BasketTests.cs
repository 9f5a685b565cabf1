/*
 * Drives the basket scene frame by frame: each test logs in, fills Player.BasketSom, loads
 * Scene_Basket, runs text commands such as wait, drag, key and call, then checks Player fields,
 * saved PlayerPrefs, the Program.Show dump and the active scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BasketTests : GameTest
{
    /// <summary>
    /// Builds one som of the given level through MakeBasketSom, working unless another state is
    /// named.
    /// </summary>
    static OneBasketSom Som(int level, OneBasketSom.STATE state = OneBasketSom.STATE.WORKING)
    {
        OneBasketSom som = new OneBasketSom();
        som.MakeBasketSom(level, state, true);
        return som;
    }

    // After Login() and any setup: the basket with these soms.
    static void Basket(params OneBasketSom[] soms)
    {
        // Zeroing both scene times and clearing the new-som flag gives every test the same start.
        GameManager.Get().treeSceneTime = GameManager.Get().basketSceneTime = 0;
        GameManager.Get().getNewSom = false;
        Player.BasketSom.AddRange(soms);
        SceneManager.LoadScene("Scene_Basket");
        Host.Frame();
    }

    /// <summary>
    /// Counts soms present as scene objects carrying OneBasketSom, rather than entries in
    /// Player.BasketSom.
    /// </summary>
    static int Soms => Host.Objects.Count(o => o.GetComponent<OneBasketSom>() != null);

    [Fact]
    public void WorkingSomsEarnGoldTheGameSavesAndEscapeGoesBack()
    {
        Login();
        Player.poopspeed = 5;
        Basket(Som(1), Som(2, OneBasketSom.STATE.RECOVER));
        // With poopspeed 5, 4.6 seconds give 5 gold, and the capacity label counts both soms, the
        // resting one included, out of 10.
        Run("wait 4.6");
        Assert.Equal(5, Player.gold);
        Assert.Contains("label_gold = \"5\"", Program.Show());
        Assert.Contains("label_som_capacity = \"2/10\"", Program.Show());
        Run("wait 0.5");
        Assert.Contains("\"gold\":5", PlayerPrefs.GetString("USER_DATA"));
        Run("wait 6");
        Assert.Contains("obj_madeSom/label_madeSom = \"1\"", Program.Show());
        // Losing focus writes SOM_DATA, where the resting som appears with its RECOVER state.
        Run("focus false");
        Assert.Contains(",RECOVER,48.", PlayerPrefs.GetString("SOM_DATA"));
        Run("focus true", "key Escape", "wait 0.1");
        Assert.Equal("Scene_Tree", Scene);
    }

    [Fact]
    public void TimeSpentOnTheTreePaysEachPoopIntervalInTheBasket()
    {
        Login();
        Player.BasketSom.Add(Som(1));
        GameManager.Get().basketSceneTime = 0;
        Run("wait 31", "call Scene_Tree GoToBasket", "wait 0.1");
        Assert.Equal(25, Player.gold);
    }

    [Fact]
    public void DraggingOntoASameLevelSomMergesItAndUnlocksTheBook()
    {
        Login();
        Player.tutorial = 1;
        Basket(Som(1), Som(1));
        Run("wait 1.1");
        Assert.Contains("[tutorial_hand]", Program.Show());
        Assert.Equal(2, Player.tutorial);
        Run("drag OneBasketSom#0 OneBasketSom#1", "wait 0.5");
        Assert.Equal(1, Soms);
        Assert.Equal(2, Assert.Single(Player.BasketSom).char_value);
        Assert.True(Player.myBookInfo[2]);
        Assert.Contains("obj_getNewSom/icon [new_som]", Program.Show());
        Assert.Equal(3, Player.tutorial);
    }

    [Fact]
    public void AutoMergeCostsALeafAndMergesPairsUntilTimeRunsOut()
    {
        Login();
        Basket(Som(1), Som(1), Som(2), Som(5));
        // With no leaf the buy ends in the error sound; with one leaf the first call shows the
        // 10-second offer and the second spends it, merging 1+1 into 2 and then 2+2 into 3, which
        // leaves 3 and 5.
        Run("call Item_AutoMerge BuyItem", "call Item_AutoMerge BuyItem");
        Assert.EndsWith("se_btn_error", Program.Show().Trim());
        Player.leaf = 1;
        Run("call Item_AutoMerge BuyItem");
        Assert.Contains("Auto merge for 10 sec!", Program.Show());
        Run("call Item_AutoMerge BuyItem", "wait 1");
        Assert.Equal(0, Player.leaf);
        Assert.Equal(2, Soms);
        Scene_Basket.Get().AddBasketSom(Som(1));
        Scene_Basket.Get().AddBasketSom(Som(1));
        // Inside the window the two new level-1 soms merge into a 2, giving 3 soms; after 12
        // seconds in all the window is over, so the last pair stays apart, giving 5.
        Run("wait 5");
        Assert.Equal(3, Soms);
        Run("wait 6");
        Scene_Basket.Get().AddBasketSom(Som(1));
        Scene_Basket.Get().AddBasketSom(Som(1));
        Run("wait 6");
        Assert.Equal(5, Soms);
        Assert.Equal(0, Player.deltaAutoMergeTime);
    }

    [Fact]
    public void AutoMergeBoughtOnAnEmptyBasketMergesSomsAddedLater()
    {
        Login();
        Player.leaf = 1;
        Basket();
        // The window starts with no soms at all, yet the pair added a second later still merges.
        Run("call Item_AutoMerge BuyItem", "call Item_AutoMerge BuyItem", "wait 1");
        Scene_Basket.Get().AddBasketSom(Som(1));
        Scene_Basket.Get().AddBasketSom(Som(1));
        Run("wait 5");
        Assert.Equal(1, Soms);
    }

    [Fact]
    public void AWorkingSomChosenForAdventureStartsTheExplore()
    {
        Login();
        Basket(Som(3), Som(1));
        // Som #1 is the working level-1 som: choosing it opens the explore scene as som01 and sets
        // it to RECOVER.
        Run("call Scene_Basket ShowPopupAdventureSelect", "call OneBasketSom#1 OnPress true", "wait 0.1");
        Assert.Equal("Scene_Explore", Scene);
        Assert.Equal("som01", GameManager.Get().exploer_charID);
        Assert.Equal(OneBasketSom.STATE.RECOVER, Player.BasketSom[1].state);
    }

    [Fact]
    public void ARestingSomEndsItsRestForLeaf()
    {
        Login();
        Player.leaf = 5;
        Basket(Som(4, OneBasketSom.STATE.RECOVER));
        // A resting level-4 som asks 2 leaves, and OK takes them from 5, leaving 3, then starts
        // the explore.
        Run("call Scene_Basket ShowPopupAdventureSelect", "call OneBasketSom OnPress true");
        Assert.Contains("End its rest for 2 leaves?", Program.Show());
        Run("call Popup_YESNO OnOK", "wait 0.1");
        Assert.Equal(3, Player.leaf);
        Assert.Equal("Scene_Explore", Scene);
    }

    [Fact]
    public void TooLittleLeafForARestingSomOffersTheLeafShop()
    {
        Login();
        Player.leaf = 1;
        Basket(Som(4, OneBasketSom.STATE.RECOVER));
        // With 1 leaf the first OK spends nothing, and the second OK opens the shop at its leaf
        // page while the basket scene stays loaded.
        Run("call Scene_Basket ShowPopupAdventureSelect", "call OneBasketSom OnPress true", "call Popup_YESNO OnOK");
        Assert.Equal(1, Player.leaf);
        Run("call Popup_YESNO OnOK");
        Assert.True(((Popup_shop)Program.Find("Popup_shop")).goToLeafshop);
        Assert.Equal("Scene_Basket", Scene);
    }
}
