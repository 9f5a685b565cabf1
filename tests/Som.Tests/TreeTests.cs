/*
 * Runs the tree scene after login to check harvesting into the basket, a full basket, the nutrient
 * bought in the shop, the Christmas pot doll, the background tint timing, and growth and gold
 * added after time away or a restart. Commands address scene objects by name, with Cell_SOM#0 and
 * Cell_SOM#1 as separate som cells.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TreeTests : GameTest
{
    [Fact]
    public void AHarvestedSomGoesToTheBasketAndEndsTheFirstTutorialStep()
    {
        Login();
        int basket = Player.BasketSom.Count;
        // Eleven seconds is enough for the first som to grow on the tree.
        Run("wait 11");
        Assert.Equal(1, Player.treeSomCount);
        Run("call Cell_SOM#0 ClickSom", "wait 3");
        Assert.Equal(basket + 1, Player.BasketSom.Count);
        Assert.Equal(1, Player.totalmadesom);
        Assert.Equal(0, Player.treeSomCount);
        // Harvesting the first som moves the tutorial to step 1.
        Assert.Equal(1, Player.tutorial);
        Assert.Contains("se_som_basket_goal", AudioController.Played);
    }

    [Fact]
    public void ASomHarvestedIntoAFullBasketFliesAway()
    {
        Login();
        // The basket is filled to capacity so the harvested som has no room.
        while (Player.BasketSom.Count < Player.GetMaxBasketCapacity)
        {
            OneBasketSom som = new OneBasketSom();
            som.MakeBasketSom(1, OneBasketSom.STATE.WORKING, true);
            Player.BasketSom.Add(som);
        }
        Run("wait 11", "call Cell_SOM#0 ClickSom", "wait 3");
        Assert.Equal(Player.GetMaxBasketCapacity, Player.BasketSom.Count);
        // A som that flies away does not count as made.
        Assert.Equal(0, Player.totalmadesom);
        Assert.Contains("se_som_basket_nogoal", AudioController.Played);
    }

    [Fact]
    public void SomsGrowAtLevelTwoWhileTheNutrientBoughtInTheShopLasts()
    {
        Login();
        // One leaf is enough for the nutrient bought from the harvest tab.
        Player.leaf = 1;
        Run("call Scene_Tree ShowPopupShop", "call Popup_shop ClickHarvestTab", "call Panel_Harvest BuyProduct Nutrient");
        Run("wait 11", "call Cell_SOM#0 ClickSom");
        Assert.Equal(2, Player.BasketSom.Last().char_value);
    }

    [Fact]
    public void DuringTheChristmasEventASomCanBeAPotDollWorthALeaf()
    {
        // An event date a year ahead keeps the event running, and probability 100 makes every
        // harvest a pot doll. Both are cleared in finally.
        Environment.SetEnvironmentVariable("CHRISTMAS_EVENT", DateTime.Now.AddYears(1).ToString("yyyy.MM.dd"));
        Environment.SetEnvironmentVariable("CHRISTMAS_PROBABILITY", "100");
        try
        {
            Login();
            int basket = Player.BasketSom.Count;
            long leaf = Player.leaf;
            Run("wait 11", "call Cell_SOM#0 ClickSom");
            // The pot doll pays one leaf and takes no place in the basket.
            Assert.Equal(leaf + 1, Player.leaf);
            Assert.Equal(basket, Player.BasketSom.Count);
        }
        finally
        {
            Environment.SetEnvironmentVariable("CHRISTMAS_EVENT", null);
            Environment.SetEnvironmentVariable("CHRISTMAS_PROBABILITY", null);
        }
    }

    [Fact]
    public void TheBackgroundIsTintedToTheNextColourEveryEightSeconds()
    {
        Login();
        SpriteRenderer background = ((DayNight_Control)Program.Find("DayNight_Control")).sprite_out;
        Run("wait 14");
        // After 14 seconds the tint's green and blue must both be 182/255, within three decimals.
        Assert.Equal(182 / 255f, background.color.g, 3);
        Assert.Equal(182 / 255f, background.color.b, 3);
    }

    [Fact]
    public void SomsGrownAndGoldEarnedWhileAwayOrInTheBasketAreAdded()
    {
        Login();
        // Two minutes without focus add nothing at once. The catch-up comes on focus, raising the
        // count from 1 to 3.
        Run("wait 11", "focus false", "wait 120");
        Assert.Equal(1, Player.treeSomCount);
        Run("focus true", "wait 2");
        Assert.Equal(3, Player.treeSomCount);
        // After harvesting two, 21 seconds in the basket and a return, three soms show on the tree
        // again.
        Run("call Cell_SOM#0 ClickSom", "call Cell_SOM#1 ClickSom", "call Scene_Tree GoToBasket", "wait 21", "call Scene_Basket GotoTreeScene", "wait 1");
        Assert.Equal(3, Player.treeSomCount);
        Assert.Equal(3, Program.Show().Split('\n').Count(l => l.EndsWith("[som1_]")));
        long gold = Player.gold;
        Run("focus false", "wait 120", "focus true", "wait 2");
        // Gold earned while away is added and shown in a confirm popup.
        Assert.Contains("popups: Popup_Confirm", Program.Show());
        Assert.True(Player.gold > gold);

        // the app closed and started again two minutes later
        Run("call Cell_SOM#0 ClickSom", "focus false");
        gold = Player.gold;
        Host.Reset();
        // Putting the pause time 120 seconds back makes the new start count two minutes away.
        PlayerPrefs.SetString("PAUSE_TIME", UnbiasedTime.Instance.Now().AddSeconds(-120).Ticks.ToString());
        Login();
        Run("wait 2");
        Assert.Contains("popups: Popup_Confirm", Program.Show());
        Assert.True(Player.gold > gold);
        Assert.Equal(3, Player.treeSomCount);
    }
}
