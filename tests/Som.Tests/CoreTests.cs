/*
 * Checks the core helpers and tables. It covers money held as a list of three-digit slots (adding,
 * subtracting and display), the status-code check, and the three tables GameManager loads,
 * including under a locale that writes decimals with a comma. It also checks a save and reload of
 * player state through SaveGameInfo and Load_UserData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

public class CoreTests : GameTest
{
    [Fact]
    public void NumberCalcCarriesBorrowsAndShowsTheUnit()
    {
        // Adding 300 at slot a to 950 gives 1250, so 1 carries into a new third slot and 250
        // stays, which displays as 1.2 with unit b.
        List<int> money = NumberCalc.calcPlus(new List<int> { 0, 950 }, NumberCalc.DIGIT_TYPE.a, 300);
        Assert.Equal(new[] { 0, 250, 1 }, money);
        Assert.Equal("1.2b", NumberCalc.displayMoney(money));
        // Taking 300 from 250 borrows the 1 from the top slot: 1250 - 300 = 950, and the emptied
        // top slot stays in the list as 0.
        money = NumberCalc.calcMinus(money, NumberCalc.DIGIT_TYPE.a, 300);
        Assert.Equal(new[] { 0, 950, 0 }, money);
        Assert.Equal("0.9b", NumberCalc.displayMoney(money));
        // With no higher slot, the value is shown in unit a with one decimal.
        Assert.Equal("999.0a", NumberCalc.displayMoney(new List<int> { 0, 999 }));
        // Worked borrow: 500 - 1700 needs 2 from the top slot, so 2500 - 1700 = 800 and the top
        // slot goes from 5 to 3.
        Assert.Equal(new[] { 0, 800, 3 }, NumberCalc.calcMinus(new List<int> { 0, 500, 5 }, NumberCalc.DIGIT_TYPE.a, 1700));
        Assert.True(StatusCode.isSuccess(StatusCode.SUCCESS));
        Assert.False(StatusCode.isSuccess(-1));
    }

    [Fact]
    public void GameManagerLoadsTheThreeTables()
    {
        GameManager gm = GameManager.Get();
        Assert.Equal(Enumerable.Range(1, 30), gm.somInfo.Select(s => s.INDEX));
        Assert.All(gm.somInfo, s => Assert.True(s.IN_COIN > 0 && s.IN_TIME > 0 && s.HP > 0));
        Assert.Equal(Enumerable.Range(1, gm.adventureLevel.Count), gm.adventureLevel.Select(a => a.LEVEL));
        // Every shop key must have a row at level 0, its starting level.
        Assert.All(gm.shopInfo.GroupBy(s => s.KEY), g => Assert.Equal(0, g.Min(s => s.LEVEL)));
        Assert.Equal(12, gm.shopInfo.Select(s => s.KEY).Distinct().Count());
        // a device whose locale writes decimals with a comma reads the same tables
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE a second GameManager, built through its non-public constructor, parses the
        // tables again, and the parsed numbers must match the ones read under the first culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            GameManager de = (GameManager)Activator.CreateInstance(typeof(GameManager), true);
            Assert.Equal(gm.shopInfo.Select(s => s.VALUE), de.shopInfo.Select(s => s.VALUE));
            Assert.Equal(gm.adventureLevel.Select(a => a.LE_SPEED), de.adventureLevel.Select(a => a.LE_SPEED));
        }
        finally
        {
            // The culture is put back even on failure, because later tests run in this process.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SavedGameInfoLoadsBack()
    {
        PlayerState p = Player;
        p.gold = 500;
        p.leaf = 9;
        p.makesom = 2;
        p.poopspeed = 1;
        p.myBookInfo[7] = true;
        OneBasketSom som = new OneBasketSom();
        som.MakeBasketSom(3, "RECOVER", true);
        som.SetDeltaRecoverTime(12.5f);
        p.BasketSom.Add(som);
        p.SaveGameInfo();
        // A fresh PlayerState before loading makes the asserted values come from the saved data,
        // not from memory.
        GameManager.Get().tplayer = new PlayerState();
        GameManager.Get().Load_UserData();
        Assert.Equal((500L, 9L, 2, 1), (Player.gold, Player.leaf, Player.makesom, Player.poopspeed));
        Assert.True(Player.myBookInfo[7]);
        // The recover time saved as 12.5 must come back as the text "12.5".
        Assert.Equal(new[] { "3", "RECOVER", "12.5" }, Player.BasketSom.Single().GetSomData());
    }
}
